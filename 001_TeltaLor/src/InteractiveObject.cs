/*
 * Data record for a clickable object in a scene: names, four rows of descriptions, the events that
 * gate it and the room it leads to. The constructor allocates every array so callers can fill
 * slots without null checks.
 */
using UnityEngine;
using System;

public class InteractiveObject
{
    public int localID;
    public int idObj;
    public InteractiveObjectType type;
    public string[] nom; // 2 noms possible
    public string nom_picture;
    /// <summary>
    /// Allocated as 4 rows of 2 strings each.
    /// </summary>
    public string[][] description; // Basic, vieille, pirate, dore
    public string ref_unity;
    public Collider clickable;
    public bool aventurierOnly;
    public int dispoSiEvent; // event lié à la salle destination, définitif (permet de comparer 2 business object sur la salle localID)
    public int nonDispoSiEvent; // event lié à la salle destination, définitif (permet de comparer 2 business object sur la salle localID)
    public int valideEvent; // event déclanché lors du passage (permet de savoir si on peut passer ou pas)
    public int idRoomDest; // où doit on aller ?
    public string refRoomDest;
    public string ref_affiche_cache;
    // un renseignement sur le panneau d'affichage correspondant
    public RoomEntrance re = null;


    public InteractiveObject()
    {
        nom = new string[2];
        description = new string[4][];
        for (int i = 0; i < 4; i++)
        {
            description[i] = new string[2];
        }
        
        // Only ref_affiche_cache defaults to an empty string; the other strings start null.
        ref_affiche_cache = String.Empty;
    }

    public bool isClickable(Vector3 pos)
    {
        // Needs clickable assigned, since it reads that collider's transform.
        return (pos - clickable.transform.position).sqrMagnitude < 5;
    }
}
