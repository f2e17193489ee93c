/*
 * Links an object to the RoomEntrance it refers to.
 */
using UnityEngine;

public class SurvolQuitZone : MonoBehaviour {
    public RoomEntrance entranceLinked;
}
