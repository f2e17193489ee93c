/*
 * Loads this room's doors from the database through a coroutine. A door arriving here only tags
 * its arrival object "Entrance". A door leaving from here gets a copy of modelePorte placed at its
 * departure object and is listed only if its zone object also exists. A successful load marks the
 * manager ready and retries GameServer.InitState.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PorteLegendeManager : MonoBehaviour {
    public bool initialized = false;
    public List<PorteDeLegende> interactList;
    public GameServer server;
    public GameObject modelePorte;
    void Start()
    {
        server = GetComponent<GameServer>();
        interactList = new List<PorteDeLegende>();
        StartCoroutine(MySQLAccess.GetLocalPorte(server.level, AddPorte, PorteLoaded));
    }

    void Update()
    {
    }

    void AddPorte(PorteDeLegende obj)
    {
        Debug.Log("on arrive dans addporte, pour la porte"+obj+", obj.id_arrivee:"+obj.id_arrivee+", obj.depart :"+obj.depart+", obj.ref_unity_depart: "+obj.ref_unity_depart+", obj.ref_unity_zone_depart : "+obj.ref_unity_zone_depart);
        // Arrival door: the tagged object becomes a spawn entrance for GameServer.
        if (obj.id_arrivee == server.level)
        {
            GameObject rd = GameObject.Find(obj.ref_unity_arrivee);

            if (rd)
            {
                rd.tag = "Entrance";
            }

            return;
        }
        
        obj.depart = GameObject.Find(obj.ref_unity_depart);
        if (obj.depart == null)
        {
            Debug.LogError("probleme: " + obj.ref_unity_depart);
            return;
        }
        // The door model is parented to the departure object so it follows it.
        GameObject go = Instantiate(modelePorte, obj.depart.transform.position, obj.depart.transform.rotation) as GameObject;
        go.transform.parent = obj.depart.transform;
        obj.zone = GameObject.Find(obj.ref_unity_zone_depart);
        if (obj.zone == null)
        {
            Debug.LogError("probleme: " + obj.ref_unity_zone_depart);
            return;
        }
        
        // Only doors with both depart and zone found reach the list, which TryAndGetPorte relies
        // on.
        interactList.Add(obj);
    }

    void PorteLoaded(BDDError error)
    {
        if (error == BDDError.Success)
        {
            Debug.LogError("porte obj init");
            initialized = true;
            server.InitState();
        }
        else
        {
            Debug.LogError("porte obj init FAILED");
        }
    }

    /// <summary>
    /// Returns the first listed door whose zone collider's world-space axis-aligned bounds contain
    /// pos. If none match, porte is null and the result is false.
    /// </summary>
    public bool TryAndGetPorte(Vector3 pos, out PorteDeLegende porte)
    {
        for (int i = 0; i < interactList.Count; i++)
        {
            if (interactList[i].zone.collider.bounds.Contains(pos))
            {
                porte = interactList[i];
                return true;
            }
        }

        porte = null;
        return false;
    }
}
