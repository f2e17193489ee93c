/*
 * Holds the local player's profile and the list of all players, updates them from lobby RPCs and
 * refreshes the user panel when it is enabled. Owned object ids and their equipped flags sit in
 * two parallel lists matched by index. Description changes, purchases and equipping are sent as
 * requests to the lobby server, and equipping also updates the local flags at once.
 */
using UnityEngine;
using System.Collections.Generic;
using uLobby;
using uZone;
using TeltaLor;
using TalnoNor;

public class UserData : MonoBehaviour
{
	public UserPanel panel;
	
	public PlayerInfo player;
	
	public List<PlayerInfo> players;
	
	public UsersScrollList allUserPanel;
	
	public bool started;
	
	public GroupData gData;
	public ShopData sData;
	public ChatClient chat;

	// Use this for initialization
	void Start ()
	{
		Lobby.AddListener(this);
		players = new List<PlayerInfo>();
	}
	
	void OnDestroy()
	{
		Lobby.RemoveListener(this);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void RefreshPlayers()
	{
		Debug.Log("Ask for groups list");
		Lobby.RPC("GetAllPlayers",Lobby.lobby);
	}
	
	[RPC]
	public void ReceiveAllPlayers(bool dummy, PlayerInfo[] playerInfos)
	{
		Debug.Log("Groups list received");
		players = new List<PlayerInfo>(playerInfos);
		allUserPanel.RefreshSorting();
	}
	
	public void UpdateDescription(string txt)
	{
		Lobby.RPC("SetPlayerDescription",Lobby.lobby,txt);
	}
	
	public void UpdateVisual(PlayerInfo p)
	{
		player.top = p.top;
		player.shoes = p.shoes;
		player.pants = p.pants;
		
		if(panel.enabled)
			panel.Refresh();
	}
	
	[RPC]
	public void SetDescriptionPlayer(string txt)
	{
		player.Description = txt;
		panel.Refresh();
	}
	
	[RPC]
	public void LoadUser(PlayerInfo pData)
	{
		// The group panel is refreshed only on the first user load after the group data has
		// started.
		if(gData.started && !started)
		{
			gData.panel.Refresh();
		}
		
		started = true;
		
		player = pData;
		
		if(gData.started)
		{
			panel.Refresh();
		}
	}
	
	[RPC]
	public void UpdatePrestige(int prestige)
	{
		player.Prestige = prestige;
		if(panel.enabled)
		{
			panel.Refresh();
		}
	}
	
	[RPC]
	public void AddPrestige(int prestige)
	{
		player.Prestige += prestige;
		
		if(panel.enabled)
			panel.Refresh();
	}
	
	[RPC]
	public void AddEcus(int ecus)
	{
		player.Ecus += ecus;
		if(panel.enabled)
		{
			panel.Refresh();
		}
	}
	
	[RPC]
	public void AddObject(int idObj)
	{
		player.objects.Add(idObj);
		// Appended in step with objects so that the indexes match, and each new object starts
		// unequipped.
		player.objectsFitted.Add(false);
		
		chat.Log(LanguageManager.CurrentLanguage.GetEntry("Chat_NewObject"));
	}
	
	public void Equipe(ShopObject so,bool equipe,int index)
	{
		Lobby.RPC("EquipeObject",Lobby.lobby,so.id,equipe);
		// Non-accessory types allow one equipped item per type. For example, with objects [3, 7],
		// flags [true, false] and object 3 of the same type, equipping index 1 gives [false,
		// true].
		if(so.type != ShopObjectType.Accessoire)
		{
			for(int i = 0;i < player.objects.Count;i++)
			{
				ShopObject obj;
				if(sData.dBoutique.TryGetValue(player.objects[i],out obj))
				{
					if(obj.type == so.type)
					{
						if(player.objectsFitted[i])
						{
							player.objectsFitted[i] = false;
						}
					}
				}
			}
		}
		player.objectsFitted[index] = equipe;
	}
	public void BuyObject(ShopObject so)
	{
		Lobby.RPC("BuyObject",Lobby.lobby,so.id);
	}
}
