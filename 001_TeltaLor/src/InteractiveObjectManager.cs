/*
 * Loads this room's interactive objects from the database through a coroutine and wires each into
 * the scene. A record pointing into this room only tags its arrival object "Entrance". Every other
 * record gets an InteractiveComponent, a collider and a layer chosen by its type, and is appended
 * to interactList. A successful load marks the manager ready and retries GameServer.InitState.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteractiveObjectManager : MonoBehaviour {
    public bool initialized = false;
    public List<InteractiveComponent> interactList;
    public GameServer server;
    void Start() {
        server = GetComponent<GameServer>();
        interactList = new List<InteractiveComponent>();
        StartCoroutine(MySQLAccess.GetLocalInteractiveObjects(server.level, AddInteractiveObject, InteractiveObjectsLoaded));
    }
    void LoadInteractiveObjectsOnThisRoom(int idRoom) {
    }
    void AddInteractiveObject(InteractiveObject obj)
    {
        // An object whose destination is this room is an arrival point. Tagging it lets GameServer
        // find it as a spawn entrance, and it is not registered.
        if (obj.idRoomDest == server.level)
        {
            GameObject rd = GameObject.Find(obj.refRoomDest);

            if (rd)
            {
                rd.tag = "Entrance";
            }

            return;
        }
        Debug.LogError("add interact obj");
        GameObject temp = GameObject.Find(obj.ref_unity);
        if (!temp) { Debug.LogError("ref not found " + obj.ref_unity); return; }
        InteractiveComponent ic = temp.AddComponent<InteractiveComponent>();
         
        // An existing collider is reused; otherwise a MeshCollider is added so the object can be
        // hit.
        obj.clickable = temp.GetComponent<Collider>();
		if(obj.clickable == null)
		{
			obj.clickable = temp.AddComponent<MeshCollider>();
		}
        ic.interact = obj;

        switch (obj.type)
        {
            case InteractiveObjectType.PorteLegende:
                temp.layer = LayerMask.NameToLayer("LegendeZone");
                break;
            case InteractiveObjectType.DetailImage:
            case InteractiveObjectType.DetailSansImage:
            case InteractiveObjectType.EvenementSimple:
            case InteractiveObjectType.AnimPnj:
                temp.layer = LayerMask.NameToLayer("ClickableObject");
                Debug.LogError("add clickable obj : " + ic.name + " " + ic.gameObject.name);
                break;
            case InteractiveObjectType.ChangementZone:
                RoomEntrance room = temp.AddComponent<RoomEntrance>();
                // A kinematic, gravity-free Rigidbody lets this static trigger report contacts
                // without moving.
                Rigidbody rigid = temp.AddComponent<Rigidbody>();
                rigid.isKinematic = true;
                rigid.useGravity = false;
                // Builds the scene name that GameServer.Awake parses back: room 12 gives
                // "s12_server".
                room.nextLocationName = "s" + obj.idRoomDest + "_server";
                room.nextLocationId = obj.idRoomDest;
                room.nextEntranceId = obj.refRoomDest;
                room.interact = obj;
                obj.re = room;
                obj.clickable.isTrigger = true;
                temp.layer = LayerMask.NameToLayer("ExitZone");
                break;
            default:
                break;
        }
        // localID equals the object's index in interactList.
        ic.interact.localID = interactList.Count;
        interactList.Add(ic);
    }

    void InteractiveObjectsLoaded(BDDError error)
    {
        if (error == BDDError.Success)
        {
            Debug.LogError("interact obj init");
            initialized = true;
            server.InitState();
        }
        else
        {
            Debug.LogError("interact obj init FAILED");
        }
    }
    void Update() {
    }

    void TriggerInteraction(InteractiveObject io)
    {
        if (io.type == InteractiveObjectType.DetailImage)
        {

        }
        else if (io.type == InteractiveObjectType.DetailImage)
        {

        }
    }
}
