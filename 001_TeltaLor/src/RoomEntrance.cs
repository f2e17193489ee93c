/*
 * Holds the destination room and entrance for a zone-change trigger; InteractiveObjectManager
 * fills it for ChangementZone objects.
 */
using UnityEngine;

public class RoomEntrance : MonoBehaviour {
    public Transform entrance;
    public string nextLocationName;
    public int nextLocationId;
    public string nextEntranceId;
    public InteractiveObject interact;
	void Start (){
	}
	
	void Update (){
	}
}
