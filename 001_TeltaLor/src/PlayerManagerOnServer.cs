/*
 * Collects server-side player objects; the list exists only after Start, and its 50 is a starting
 * capacity, not a cap.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerManagerOnServer : MonoBehaviour {
    List<PlayerOnServer> playerList;

	// Use this for initialization
	void Start () {
        playerList = new List<PlayerOnServer>(50);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void AddNewPlayer(PlayerOnServer player)
    {
        playerList.Add(player);
    }
}
