/*
 * Loads every shop object from the database during the lobby's initialization chain and keeps them
 * both by id and as an ordered list. It then reports success or failure back to LobbyManager so
 * the chain can go on. The list is sent to each client at login and again on request. Examining an
 * owned object becomes a quest event.
 */
using System;
using System.Collections.Generic;
using TalnoNor;
using TeltaLor;
using uLobby;
using UnityEngine;

public class ObjectManager : MonoBehaviour, IAccountListener {
	public Dictionary<int, ShopObject> allObjects;
	public List<ShopObject> boutique;

	public AccountManager accounts;
	public LobbyManager lobbyManager;
	public QuestManager questMan;

	public bool init;

	// Use this for initialization
	private void Start() {
		if (accounts == null) {
			accounts = GetComponent<AccountManager>();
		}
		if (accounts == null) {
			Debug.LogError("Lien QuestManager => AccountManager introuvable");
		}
		// The collections are created here, so Initialise must not run before Start.
		boutique = new List<ShopObject>();
		allObjects = new Dictionary<int, ShopObject>();
		Lobby.AddListener(this);
		accounts.AddListener(this);
	}

	private void OnDestroy() {
		Lobby.RemoveListener(this);
	}

	// Update is called once per frame
	private void Update() {
	}

	public void Initialise() {
		// The database call runs as a coroutine: AddObject is called for each row, then
		// InitialisedObjects once with the result.
		StartCoroutine(MySQLAccess.GetAllObjects(this.AddObject, this.InitialisedObjects));
	}

	public void AddObject(ShopObject so) {
		// Dictionary.Add throws if two rows have the same id.
		allObjects.Add(so.id, so);
		boutique.Add(so);
	}

	public void InitialisedObjects(BDDError error) {
		if (error == BDDError.Success) {
			init = true;
			// Only success lets LobbyManager continue to AccountManager.
			lobbyManager.OnObjectManagerInitialized(true);
			return;
		}
		lobbyManager.OnObjectManagerInitialized(false);
		Debug.LogError("Erreur d'initialisation dans ObjectManager");
	}

	[RPC]
	public void RefreshBoutique(bool dummy, LobbyMessageInfo info) {
		Lobby.RPC("UpdateBoutique", info.sender, boutique.ToArray());
	}

	[RPC]
	public void ExamineObject(int idObj, LobbyMessageInfo info) {
		GalvinorAccount oa = accounts.GetAccount(info.sender);
		// Does nothing unless the player owns the object. Its event_trigger is then passed on to
		// the quest manager.
		if (oa.player.objects.Contains(idObj)) {
			ShopObject so = allObjects[idObj];
			questMan.ReceiveEvent(oa, so.event_trigger, true);
		}
	}

	public void OnAccountManagerInitialized(bool success) {
	}
	public void OnAccountLoggedIn(GalvinorAccount player) {
		Debug.LogError("Init Shop!!! " + boutique.Count);
		// Each player gets the whole shop list as soon as they log in.
		Lobby.RPC("InitShop", player.peerOnLobby, true, boutique.ToArray());
	}
	public void OnAccountLoggedOut(GalvinorAccount player, LobbyPeer p) {
	}
	public void OnLogInFailed(string player, LobbyPeer p, AccountError err) {
	}
	public void OnLogInGroup(GalvinorAccount player, Dictionary<int, int> grp) {
	}

	/// <summary>
	/// Linear scan that returns the first object matching type, Unity id and gender, or null if
	/// none matches.
	/// </summary>
	public ShopObject GetObjectByTypeAndUnityId(ShopObjectType type, int idUnity, PlayerGender genre) {
		for (int i = 0; i < boutique.Count; i++) {
			if (boutique[i].id_unity == idUnity && boutique[i].type == type && boutique[i].genre == genre) {
				return boutique[i];
			}
		}
		return null;
	}
}
