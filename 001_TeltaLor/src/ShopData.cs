/*
 * Keeps the shop catalogue sent by the lobby server, both keyed by id and in arrival order, and
 * reports each item inspection to the server before opening the details view for the local
 * player's type.
 */
using UnityEngine;
using System.Collections.Generic;
using uLobby;
using uZone;
using TalnoNor;

public class ShopData : MonoBehaviour
{
	public UserData uData;
	public GroupData gData;
	public Dictionary<int,ShopObject> dBoutique;
	public List<ShopObject> lBoutique;

	// Use this for initialization
	void Start ()
	{
		dBoutique = new Dictionary<int, ShopObject>();
		lBoutique = new List<ShopObject>();
		Lobby.AddListener(this);
	}
	
	void OnDestroy()
	{
		Lobby.RemoveListener(this);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	[RPC]
	public void InitShop(bool dummy,ShopObject[] shop)
	{
		Debug.Log("Receive " + shop.Length);
		for(int i = 0;i < shop.Length;i++)
		{
			shop[i].content = new GUIContent();
			shop[i].content.image = Resources.Load(shop[i].ref_unity,typeof(Texture)) as Texture;
			// A duplicate id makes Add throw, which ends the loop with the earlier items already
			// stored in both collections.
			dBoutique.Add(shop[i].id,shop[i]);
			lBoutique.Add(shop[i]);
		}
	}
	
	public void ExamineObject(ShopObject so)
	{
		Lobby.RPC("ExamineObject",Lobby.lobby,so.id);
		GUIManager.Instance.details.OpenObject(so,uData.player.Type);
	}
}
