/*
 * Base for camera effects. Start turns the component off when image effects or the shader are
 * unsupported. Subclasses read material, which is built from shader on first use and destroyed on
 * disable.
 */
using UnityEngine;

[RequireComponent(typeof (Camera))]
[AddComponentMenu("")]
public class ImageEffectBase : MonoBehaviour {
	
    public Shader shader;
	
	private Material m_Material;
	
	protected virtual void Start(){
		if (!SystemInfo.supportsImageEffects){
			enabled = false;
			return;
		}

		if(!shader || !shader.isSupported)
			enabled = false;
	}
	
	protected Material material{
		get{
            // Built lazily. After OnDisable destroys it, Unity's null check is true again, so the
            // next read builds a new one.
            if (m_Material == null){
                m_Material = new Material(shader);
                // HideAndDontSave stops Unity from cleaning up this material, which is why
                // OnDisable destroys it by hand.
                m_Material.hideFlags = HideFlags.HideAndDontSave;	
			}
			return m_Material;	
		}	
	}
	
	protected virtual void OnDisable() {
		if (m_Material) {
			DestroyImmediate(m_Material);
		}
	}
}
