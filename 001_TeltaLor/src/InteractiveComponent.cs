/*
 * Attached at runtime to scene objects to carry their InteractiveObject record.
 */
using UnityEngine;

public class InteractiveComponent : MonoBehaviour {
    public InteractiveObject interact;
	void Start (){
	}
	
	void Update (){
	}
}
