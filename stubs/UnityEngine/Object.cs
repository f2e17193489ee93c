// Stands in for Unity's object model (UnityEngine.Object with the "fake null" of destroyed objects,
// GameObject, Component, Transform, Behaviour, MonoBehaviour) and the small types around it. The
// lifecycle, messages and coroutines that drive these objects are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Equality and conversion to bool treat a destroyed object exactly like null, while Equals
    /// stays plain reference equality; a component's name is read from and written to its
    /// GameObject.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public string name
        {
            get { var c = this as Component; return c != null ? c.go.name : _name; }
            set { var c = this as Component; if (c != null) c.go.name = value; else _name = value; }
        }
        public HideFlags hideFlags { get; set; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { if (obj) Engine.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        // Keeps the whole root object of obj (always a component here) across scene loads.
        public static void DontDestroyOnLoad(Object obj)
        {
            var c = obj as Component;
            GameObject g = c != null ? c.go : obj as GameObject;
            if (g != null) g.transform.root.go.ddol = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { Object[] a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
        // Components of the given type on active objects, as an array of that type (so `as Light[]` works).
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            // Only components are gathered, so asking for GameObject finds nothing in this stub,
            // unlike Unity, which returns the active GameObjects.
            foreach (GameObject g in Engine.all)
                if (g.activeInHierarchy)
                    foreach (Component c in g.comps)
                        if (type.IsInstanceOfType(c)) found.Add(c);
            var a = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(a);
            return a;
        }
        // Clones the whole hierarchy; the clone is named "<name>(Clone)".
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelf = true, ddol, asset;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            comps.Add(transform);
            Engine.all.Add(this);
        }
        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.go.activeInHierarchy); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.Changed(this);
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return comps.Find(type.IsInstanceOfType); }
        public T AddComponent<T>() where T : Component { return (T)Engine.Add(this, typeof(T)); }
        // This object and its descendants, active ones only.
        internal List<Component> InChildren(Type type, List<Component> into)
        {
            if (!activeInHierarchy) return into;
            into.AddRange(comps.FindAll(type.IsInstanceOfType));
            foreach (Transform t in transform.children) t.go.InChildren(type, into);
            return into;
        }
        public void SendMessage(string methodName, SendMessageOptions options) { Engine.Message(this, methodName, new object[0], options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Message(this, methodName, new[] { value }, options); }
        /// <summary>
        /// Only a whole-name match is tried here, so a name containing '/' never finds a child by
        /// path, unlike Unity, which walks the hierarchy for such a name.
        /// </summary>
        public static GameObject Find(string name) { return Engine.all.Find(g => g.name == name && g.activeInHierarchy); }
        /// <summary>
        /// Any tag is accepted here, and one that no object carries gives an empty array, unlike
        /// Unity, which throws for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.all.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public AudioSource audio { get { return go.audio; } }
        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component
        {
            List<Component> l = go.InChildren(typeof(T), new List<Component>());
            return l.Count > 0 ? (T)l[0] : null;
        }
        public Component[] GetComponentsInChildren(Type type) { return go.InChildren(type, new List<Component>()).ToArray(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.InChildren(typeof(T), new List<Component>()).ConvertAll(c => (T)c).ToArray(); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
    }

    // Local position, rotation and scale under the parent; world values are composed from them.
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        internal Transform() { hasChanged = true; }

        // Set by every change of this transform or of one above it (the UI recomputes its rects on it).
        public bool hasChanged { get; set; }
        void Changed() { hasChanged = true; foreach (Transform c in children) c.Changed(); }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }
        internal Vector3 Lossy() { return _parent == null ? ls : Vector3.Scale(_parent.Lossy(), ls); }

        public Vector3 localPosition { get { return lp; } set { lp = value; Changed(); } }
        public Quaternion localRotation { get { return lr; } set { lr = value; Changed(); } }
        public Vector3 localScale { get { return ls; } set { ls = value; Changed(); } }
        public Vector3 position
        {
            get { return _parent == null ? lp : _parent.rotation * Vector3.Scale(_parent.Lossy(), lp) + _parent.position; }
            set { localPosition = _parent == null ? value : Div(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.Lossy()); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? lr : _parent.rotation * lr; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        // Re-parenting keeps the world position, rotation and scale.
        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (ReferenceEquals(value, _parent)) return;
                Vector3 p = position, s = Lossy();
                Quaternion r = rotation;
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (value != null) value.children.Add(this);
                position = p; rotation = r; localScale = value == null ? s : Div(s, value.Lossy());
                Engine.Changed(go);
            }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        // A "a/b" path of child names, inactive children included.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
                if ((t = t.children.Find(c => c.name == part)) == null) return null;
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }
        public void Rotate(Vector3 axis, float angle) { localRotation = lr * Quaternion.AngleAxis(angle, axis); }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get { return en; }
            set { if (en == value) return; en = value; Engine.Changed(go); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, on;
        public static void print(object message) { Debug.Log(message); }
        public Coroutine StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); return new Coroutine(); }
        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, next = Time.time + time, rate = -1 }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });
        }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
    }

    public sealed class Coroutine { internal Coroutine() { } }
    public sealed class AsyncOperation { internal AsyncOperation() { } }
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    // [RPC] marks the methods the network stand-ins call; it lives here only.
    [AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
