/*
 * Holds the client's copy of the player's group and of the list of all groups, kept in step with
 * the lobby. Request methods send RPCs to the lobby, and the lobby's answers arrive in the [RPC]
 * methods, which update group or groups and refresh the panels. When UserData has started, the
 * player's chef flag and group name follow the loaded group. AskPorte starts a 30-second counter
 * for a legend door vote and hands the dialog to JoinLegendCallbacks.
 */
using UnityEngine;
using System.Collections.Generic;


using uLobby;

public class GroupData : MonoBehaviour 
{

	public GroupPanel panel;
	public TeltaLor.GroupInfo group;
	public List<TeltaLor.GroupInfo> groups;
	public GroupsScrollList allGroupPanel;
	public string tmpName;
	public string tmpDescr;
	public UserData uData;
    public bool started = false;
    public float counter = 0;
    public JoinLegendCallbacks legendCallbacks;

	// Use this for initialization
	void Start () 
	{
		uLobby.Lobby.AddListener (this);
		// Replaced whole by each ReceiveAllGroups answer to RefreshGroups.
		groups = new List<TeltaLor.GroupInfo>();
	}

	void OnDestroy () 
	{
		uLobby.Lobby.RemoveListener (this);
	}
	
	// Update is called once per frame
	void Update () 
	{
        // counter runs down to 0 and is clamped there; only AskPorte sets it.
        if (counter > 0)
        {
            counter -= Time.deltaTime;
        }
        else
        {
            counter = 0;
        }
	}

	public void RefreshGroups()
	{
		Debug.Log ("Ask for groups list");
        uLobby.Lobby.RPC("GetAllGroups", uLobby.Lobby.lobby);
	}

	[RPC] public void ReceiveAllGroups(bool dummy, TeltaLor.GroupInfo[] groupInfos)
	{
		Debug.Log ("Groups list received : " + groupInfos.Length);
		groups = new List<TeltaLor.GroupInfo>(groupInfos);
		allGroupPanel.RefreshSorting();
	}

	public void UpdateDescription(string txt)
	{
        // The local copy changes at once, without waiting for the lobby; SetDescription is the
        // pushed version and also refreshes the panel.
        uLobby.Lobby.RPC("SetGroupDescription", uLobby.Lobby.lobby, group.id, txt);
		group.description = txt;
	}
	
	[RPC] public void SetDescription(string txt)
	{
		group.description = txt;
		panel.Refresh();
	}

	[RPC] public void LoadGroup(TeltaLor.GroupInfo grpData)
	{
        // The user panel is refreshed on the first group load after UserData has started; started
        // then records that group data has arrived.
        if (uData.started && !started)
        {
            uData.panel.Refresh();
        }
        started = true;
        group = grpData;

        if (uData.started)
        {
            // The player is chef when the group's chef value equals player.Type.
            if (group.chef == uData.player.Type)
            {
                uData.player.IsChef = true;
            }
            else
            {
                uData.player.IsChef = false;
            }

            uData.player.GroupeName = grpData.name;

            if (uData.panel.enabled)
            {
                uData.panel.Refresh();
            }

            panel.Refresh();
        }
		// A MessagerieData component on the same object is required; its mail panel is reset on
		// every group load.
		MessagerieData m = GetComponent<MessagerieData>();
		m.panel.ResetMail ();
	}

	[RPC] public void LoadNoGroup(bool dummy)
	{
		Debug.LogError ("LoadNoGroup");
		// With group null, the methods that read group (UpdateDescription, UpdatePrestige,
		// AddGroupePrestige, AcceptGroupRequest) need a LoadGroup first.
		group = null;
        if (uData.started)
        {
            uData.player.GroupeName = string.Empty;
            uData.player.IsChef = false;
        }
		panel.Refresh();
	}
	
	[RPC] public void UpdatePrestige(int prestige)
	{
		// Sets an absolute value, whereas AddGroupePrestige adds a delta and refreshes only while
		// the panel is enabled.
		group.prestige = prestige;
		panel.Refresh();
	}
	
	[RPC] public void AddGroupePrestige(int prestige)
	{
		group.prestige += prestige;
        if (panel.enabled)
        {
            panel.Refresh();
        }
	}
	
	public void QuitGroup()
	{
        uLobby.Lobby.RPC("QuitGroup", uLobby.Lobby.lobby);
	}
	
	[RPC] public void QuitGroupResult(GroupError result)
	{
		panel.logLBL.content.text = LanguageManager.CurrentLanguage.GetEntry("Log_Error") + " " + result.ToString();
	}
	
	public void ExcludeMember(string login)
	{
        uLobby.Lobby.RPC("DeleteGroupMember", uLobby.Lobby.lobby, login);
	}
	
	public void CreateGroup(string grpName, string description)
	{
        uLobby.Lobby.RPC("CreateGroup", uLobby.Lobby.lobby, grpName, description);
	}
	
	[RPC] public void GroupCreationResult(GroupError result, string param)
	{
		// Only a successful creation makes the player chef; every result is passed on to the
		// panel.
		if (result == GroupError.GroupCreated)
		{
			uData.player.IsChef = true;
		}
		panel.CreateResponse(result, param);
	}
	
	public void JoinGroupRequest(int id)
	{
        uLobby.Lobby.RPC("JoinGroupRequest", uLobby.Lobby.lobby, id);
	}
	
	// id : rang de la demande dans group.listDemandes
	public void AcceptGroupRequest(int id)
	{
        // Sends the requesting login found at that index, with true to accept; RefuseGroupRequest
        // sends the same RPC with false.
        uLobby.Lobby.RPC("AcceptPlayerInGroup", uLobby.Lobby.lobby, group.listDemandes[id], true);
	}
	
	public void RefuseGroupRequest(int id)
	{
        uLobby.Lobby.RPC("AcceptPlayerInGroup", uLobby.Lobby.lobby, group.listDemandes[id], false);
	}
	
	[RPC] public void AskPorte(string loginAsking)
	{
        // Starts a 30-second countdown, decremented in Update.
        counter = 30f;
        legendCallbacks.OpenVoteLegend(loginAsking);
	}
	
	[RPC] public void FailPassLegend(bool j1, bool j2, bool j3, bool j4)
	{
		legendCallbacks.OpenFailLegend (j1, j2, j3, j4);
	}
	
	public void VotePassage(bool yes)
	{
		if (yes)
		{
			Debug.Log ("AcceptePassage");
		}
		else
		{
			Debug.Log ("RefusePassage");
		}
        uLobby.Lobby.RPC("ReponsePassagePorte", uLobby.Lobby.lobby, yes);
	}
}
