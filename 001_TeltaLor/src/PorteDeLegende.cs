/*
 * Database record of a door between rooms: departure and arrival room ids and scene-object names.
 * PorteLegendeManager resolves depart and zone from those names at load.
 */
using UnityEngine;

public class PorteDeLegende
{
    public int id;
    public int id_depart;
    public int id_arrivee;
    public string ref_unity_depart;
    public string ref_unity_arrivee;
    public string[] motcle;
    public string ref_unity_zone_depart;
    public int event_active;
    public int event_inactive;
    public int eventTriggered;
    public int majorEvent;
    public string destRoom;
    /// <summary>
    /// Filled by PorteLegendeManager.AddPorte.
    /// </summary>
    public GameObject depart;
    public GameObject zone;
}
