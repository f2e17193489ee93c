/*
 * Animates portal doors. OpenPorteLegende spawns a door under a named scene object at near-zero
 * scale, and Update grows it to full size. ClosePorteLegende hands an existing door, or a newly
 * spawned one, to Update to shrink and destroy. openPorte and closePorte hold the doors in motion
 * and openedPorte holds those fully open, with each door's sound volume following its scale.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Porte client
 * Permet de faire apparaître les portes de la légende Galvinor
 */
public class PorteData : MonoBehaviour {
     
	/// <summary>
	/// Set in Start, so it is null until this component has started.
	/// </summary>
	public static PorteData instance;
	public GameObject modelePorte;
	public List<GameObject> openedPorte;
	public List<GameObject> openPorte;
	public List<GameObject> closePorte;
	public float speedOpening = 1f;
     
	// Use this for initialization
	void Start ()
	{
		instance = this;
		openedPorte = new List<GameObject>();
		openPorte = new List<GameObject>();
		closePorte = new List<GameObject>();
	}
    
	void Update(){
		// At speedOpening 1, a door grows from 0.001 to full size in about one second.
		float speed = Time.deltaTime * speedOpening;
		for(int i = 0; i<openPorte.Count;i++){
			float size = openPorte[i].transform.localScale.x + speed;
			if(size > 1f){
				openPorte[i].transform.localScale = new Vector3(1f, 1f, 1f);
				openedPorte.Add(openPorte[i]);
				openPorte[i].audio.volume = 0.4f;
				// Removing from the list being walked and then stepping i back keeps the next door
				// from being skipped.
				openPorte.RemoveAt(i);
				i--;
			}else{
				openPorte[i].transform.localScale = new Vector3(size,size,size);
				openPorte[i].audio.volume = size * 0.4f;
			}
		}
		for(int i = 0 ; i<closePorte.Count;i++){
			float size = closePorte[i].transform.localScale.x - speed;
			// Doors below 0.001 are removed and destroyed; the others get a volume in proportion
			// to their scale, at most 0.4.
			if(size < 0.001f){
				GameObject g = closePorte[i];
				closePorte.RemoveAt(i);
				i--;
				Destroy(g);
			}else{
				closePorte[i].transform.localScale = new Vector3(size,size,size);
				closePorte[i].audio.volume = size * 0.4f;
			}
		}
	}
     
	/**
	 * Ouvre une porte à une position
	 */
	public void OpenPorteLegende(string porte) {
		GameObject p = GameObject.Find(porte);
         
		GameObject p1 = Instantiate(modelePorte, p.transform.position, p.transform.rotation) as GameObject;
		p1.transform.parent = p.transform;
		p1.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		p1.audio.volume = 0.001f;
		openPorte.Add(p1);
	}
     
	public void ClosePorteLegende(string porte){
		GameObject p = GameObject.Find(porte);
		if(p.transform.childCount > 0){
			Transform t = p.transform.GetChild(0);
			// The door is the first child unless that child's name lacks "porte_de_legende". In
			// that case the second child is taken without a name check, and with only one child
			// nothing happens.
			if(!t.name.Contains("porte_de_legende")){
				if(p.transform.childCount > 1){
					t = p.transform.GetChild(1);
				}else{
					return;
				}
			}
			// Taken out of both open lists so Update does not grow the door while it shrinks it.
			openPorte.Remove(t.gameObject);
			openedPorte.Remove(t.gameObject);
			closePorte.Add(t.gameObject);
		}else{
			// With no child present, a full-size door is spawned only to be closed.
			GameObject p1 = Instantiate(modelePorte, p.transform.position, p.transform.rotation) as GameObject;
			p1.transform.parent = p.transform;
			p1.transform.localScale = new Vector3(1f, 1f, 1f);
			p1.audio.volume = 0.4f;
			closePorte.Add(p1);
		}
		
		
	}
     
	/**
	 * Detruit les portes ouvertes si l'on change de Level via les portails
	 */
	public void OnLevelWasLoaded(int level) {
		// Doors from the previous level are dropped from the lists so Update no longer touches
		// them.
		openedPorte.Clear();
		openPorte.Clear();
		closePorte.Clear();
	}
}
