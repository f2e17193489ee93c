/*
 * On start, turns off every ScreenOverlay effect found on this object or its children, then gives
 * the background GUITexture and each mask child's material the same tint, except masks whose
 * material is TransparentMaterialWithShadows. A missing background, GUITexture or Masques object is
 * skipped without error.
 */
using UnityEngine;

public class LegendAndroid : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
		Component[] effects = this.GetComponentsInChildren(typeof(ScreenOverlay));
		for(int i = 0; i < effects.Length; i++) {
			((MonoBehaviour)effects[i]).enabled = false;
		}
		Transform background = transform.Find("CameraMapping/BackGroundTexture");
		if(background) {
			GUITexture texture = background.gameObject.GetComponent<GUITexture>();
			if(texture) {
				texture.color = new Color(0.35f, 0.35f, 1);
			}
		}
		Transform masks = transform.Find("Masques");
		if(masks) {
			for(int i = 0; i < masks.childCount; i++) {
				// Reading renderer.material gives this object its own copy of the material, so the
				// tint does not touch the shared asset. That copy's name ends in " (Instance)",
				// which the check below relies on.
				Material mat = masks.GetChild(i).gameObject.renderer.material;
				// Masks that use TransparentMaterialWithShadows keep their original colour.
				if(mat && !mat.name.Equals("TransparentMaterialWithShadows (Instance)")) {
					mat.SetColor("_Color", new Color(0.35f, 0.35f, 1));
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
