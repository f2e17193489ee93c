/*
 * Holds the client's own player, other players' proxies and non-player characters, and registers
 * itself with the chat taken from GUIManager when it starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerManagerOnClient : MonoBehaviour {
    List<PlayerProxy> playerList;
    public List<PNJOnProxy> pnjList;
    public PlayerOwner ownPlayer;

    public ChatClient chat;
    private bool isSync = true;

    public bool IsSync
    {
        get { return isSync; }
        set { isSync = value; }
    }

    void Awake()
    {
    }

	// Use this for initialization
	void Start () {
        // The list is created only here, so AddNewPlayer works only after Start; 50 is the
        // starting capacity, not a limit.
        playerList = new List<PlayerProxy>(50);
        chat = GUIManager.Instance.chat;
        chat.SetPlayerManager(this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void AddOwner(PlayerOwner player)
    {
        Debug.Log("Owner Set!!!");
        ownPlayer = player;        
    }

    public void AddNewPlayer(PlayerProxy player)
    {
        playerList.Add(player);
    }

    public void AddPNJ(PNJOnProxy pnj)
    {
        pnjList.Add(pnj);
    }
}
