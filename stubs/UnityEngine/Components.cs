// Stands in for Unity's built-in components and assets that the scripts touch (Camera, Light,
// AudioSource, GUIText, GUITexture, Renderer, Animator, colliders, Rigidbody, Physics, textures,
// materials, shaders, SystemInfo). There is no renderer, no speaker and no simulation: they hold the
// values set on them; a sound played prints its clip's name. Colliders are boxes (see Collider); Physics.Raycast and the triggers use them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public int cullingMask = -1;
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get { return (Camera)Array.Find(Object.FindObjectsOfType(typeof(Camera)), c => ((Camera)c).enabled && ((Camera)c).tag == "MainCamera"); }
        }
        // Perspective, 60 degrees of vertical field of view, the screen's aspect.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = (float)Math.Tan(Math.PI / 6) * p.z, w = h * Screen.width / Screen.height;
            return h == 0 ? new Vector3(0.5f, 0.5f, 0) : new Vector3(0.5f + p.x / w / 2, 0.5f + p.y / h / 2, p.z);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = (float)Math.Tan(Math.PI / 6), w = h * Screen.width / Screen.height;
            Vector3 d = new Vector3((position.x / Screen.width - 0.5f) * 2 * w, (position.y / Screen.height - 0.5f) * 2 * h, 1);
            return new Ray(transform.position, transform.rotation * d);
        }
    }

    public class Light : Behaviour { public int cullingMask = -1; }
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("[sound] " + (clip == null ? "" : clip.name)); }
    }
    public class AudioClip : Object { }
    public class GUIText : Behaviour { public string text = ""; }
    public class GUITexture : Behaviour { public Color color; }
    public class Texture : Object { }
    public class Texture2D : Texture { public Texture2D(int width, int height) { } }
    public class Shader : Object { public bool isSupported { get { return false; } } }
    public class Material : Object
    {
        public Material(Shader shader) { }
        public void SetColor(string propertyName, Color color) { }
    }

    public class Renderer : Component
    {
        Material instance;
        public Material sharedMaterial;
        // The object's own copy of sharedMaterial, named "<name> (Instance)".
        public Material material
        {
            get
            {
                if (instance == null && sharedMaterial != null) instance = new Material(null) { name = sharedMaterial.name + " (Instance)" };
                return instance;
            }
            set { instance = value; }
        }
    }
    public class SkinnedMeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public bool GetBool(string name) { bool b; bools.TryGetValue(name, out b); return b; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        // No animation clips, so no transition is ever under way: the next state is none.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }
    public struct AnimatorStateInfo { public bool IsName(string name) { return false; } }

    // Every collider is the axis-aligned unit box of its object, scaled by the object's scale.
    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Bounds bounds
        {
            get { Vector3 s = transform.Lossy(); return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))); }
        }
    }
    public class MeshCollider : Collider { }
    public class CharacterController : Collider { public Vector3 velocity; }
    public class Rigidbody : Component { public bool isKinematic, useGravity = true; }

    public static class Physics
    {
        // The nearest box of an enabled collider, on an active object of the mask's layers, that the ray meets.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (Collider c in Engine.Colliders())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                Vector3 lo = c.bounds.min, hi = c.bounds.max, o = ray.origin, d = ray.direction;
                float near = 0, far = maxDistance;
                if (Slab(o.x, d.x, lo.x, hi.x, ref near, ref far) && Slab(o.y, d.y, lo.y, hi.y, ref near, ref far) && Slab(o.z, d.z, lo.z, hi.z, ref near, ref far))
                {
                    hit = true;
                    maxDistance = near;
                    hitInfo = new RaycastHit { point = o + d * near, collider = c };
                }
            }
            return hit;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-8f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public static class SystemInfo { public static bool supportsImageEffects { get { return false; } } }
}
