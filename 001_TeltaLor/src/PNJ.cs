/*
 * An inspector-serialisable PNJ entry holding a name, its owner and proxy prefabs, and a runtime
 * presence flag that GameServer sets on spawn and clears on removal.
 */
using System;
using UnityEngine;

[Serializable]
public class PNJ
{
    public string name;
    public GameObject ownerPrefab;
    public GameObject proxyPrefab;
    /// <summary>
    /// Private and unserialised, so it starts false each run.
    /// </summary>
    private bool isPresent;

    public bool IsPresent
    {
        get
        {
            return this.isPresent;
        }
        set
        {
            this.isPresent = value;
        }
    }
}
