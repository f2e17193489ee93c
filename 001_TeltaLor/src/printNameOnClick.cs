/*
 * Writes this GameObject's name to the console when a mouse click on its collider is released.
 */
using UnityEngine;

public class printNameOnClick : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnMouseUp(){
		print(gameObject.name);
		
	}
}
