/*
 * Lobby front end for the game. It starts the managers in a fixed chain: GroupManager, then
 * QuestManager, ObjectManager and AccountManager, and opens the network lobby only at the end. It
 * answers client RPCs for login, account creation, chat and room travel. It also runs the group
 * "door passage" vote. When a grouped player asks to move, each other connected member must accept
 * within 30 seconds before the whole group moves. Open votes are held in demandePassage, keyed by
 * group id. WaitAskTime and ReponsePassagePorte both end a vote through ResolvePassagePorte.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using GalvinorQuest;
using System.Text.RegularExpressions;
using TeltaLor;
using System.Linq;
using UnityEngine;

public class LobbyManager : MonoBehaviour, IAccountListener {
	public int listenPort = 45000;
	public int maxConnection = 1024;
	public int startCapacity = 200;

	public Dictionary<string, GalvinorAccount> pendingUsers;
	public List<GalvinorAccount> usersInRoom;

	public AccountManager accounts;
	public RoomManager roomMan;
	public GroupManager groupMan;
	public QuestManager questMan;
	public ObjectManager objMan;

	/// <summary>
	/// One pending group move. The three bool arrays are indexed by member slot (0–3): demande
	/// means the slot was asked, repondu means it answered, and reponses holds its answer.
	/// </summary>
	public class PassagePorte
	{
		public int id;
		public bool[] reponses;
		public bool[] repondu;
		public bool[] demande;
		public bool isRunning;
		public GalvinorAccount account;
		public int roomId;
		public string entrance;
		public int eventAssociated;

		public PassagePorte(GalvinorAccount account, int destRoom, string entrance, int eventAssociated)
		{
			// The key is the group id, so a group can have only one open request at a time.
			id = account.player.GroupId;
			reponses = new bool[4];
			repondu = new bool[4];
			demande = new bool[4];
			isRunning = true;
			this.account = account;
			roomId = destRoom;
			this.entrance = entrance;
			this.eventAssociated = eventAssociated;
		}
	}

	/// <summary>
	/// Open passage requests by group id. Entries are added in ChangeLegendPrecis and removed only
	/// in ResolvePassagePorte.
	/// </summary>
	private Dictionary<int, PassagePorte> demandePassage = new Dictionary<int, PassagePorte>();

	/// <summary>
	/// Registers the serialization codecs for the custom types sent over RPC. This runs in Awake,
	/// so it happens before any Start and before the lobby opens.
	/// </summary>
	private void Awake() {
		Application.targetFrameRate = 300;
		Quest.RegisterQuestCodec();
		ActiveQuest.RegisterActiveQuestCodec();
		GalvinorQuest.Event.RegisterEventCodec();
		EventOccured.RegisterEventOccuredCodec();

		GroupInfo.RegisterGroupInfoCodec();
		TalnoNor.ShopObject.RegisterObjectCodec();
		GalvinorLocation.RegisterGalvinorLocCodec();
	}

	// Use this for initialization
	private void Start() {
		uLobby.Lobby.AddListener(this);
		// Each manager reference set in the inspector takes precedence. Otherwise it is looked up
		// on the same GameObject. objMan has no lookup and is used as assigned.
		if (accounts == null) {
			accounts = GetComponent<AccountManager>();
		}
		if (accounts == null) {
			Debug.LogError("Fatal Error : AccountManager non referencé dans LobbyManager");
		}
		accounts.AddListener(this);

		if (roomMan == null) {
			roomMan = gameObject.GetComponent<RoomManager>();
		}
		if (roomMan == null) {
			Debug.LogError("Fatal Error : RoomManager non referencé dans LobbyManager");
		}
		if (groupMan == null) {
			groupMan = gameObject.GetComponent<GroupManager>();
		}
		if (questMan == null) {
			questMan = gameObject.GetComponent<QuestManager>();
		}
		Debug.Log("start lobbymanager");
		// Starts the initialization chain. Each later step runs from the previous manager's
		// completion callback below.
		groupMan.Initialise();
	}

	private void OnDestroy() {
		uLobby.Lobby.RemoveListener(this);
	}

	// Update is called once per frame
	private void Update() {
	}

	// Pour éviter toutes les conditions d'entrecroisement des initialisations asynchrones
	//    on fait une "queue" des initialisations, et on déclenche l'initialisation du lobby
	//    à la fin

	//    GroupManager -> QuestManager -> ObjectManager -> AccountManager -> Lobby

	public void OnGroupManagerInitialized(bool success) {
		if (success) {
			questMan.Initialise();
			return;
		}
		Debug.LogError("Fatal Error : Unable to load group listing");
	}

	public void OnQuestManagerInitialized(bool success) {
		if (success) {
			objMan.Initialise();
			return;
		}
		Debug.LogError("Fatal Error : Unable to load quests listing");
	}

	public void OnObjectManagerInitialized(bool success) {
		if (success) {
			accounts.Initialise();
			return;
		}
		Debug.LogError("Fatal Error : Unable to load objects listing");
	}

	public void OnAccountManagerInitialized(bool success) {
		Debug.Log("OnAccountManagerInitialized");
		if (success) {
			Debug.Log("Try to InitializeLobby");
			// The lobby starts listening only here, after every manager has loaded its data. A
			// failure at any step stops the chain with an error log.
			uLobby.Lobby.InitializeLobby(maxConnection, listenPort);
			return;
		}
		Debug.LogError("Fatal Error : Unable to load player listing");
	}

	public void uLobby_OnLobbyInitialized() {
		Debug.Log("Lobby initialized");
	}

	private void uLobby_OnPeerConnected(uLobby.LobbyPeer peer) {
		if (peer.type == uLobby.LobbyPeerType.Client) {
			Debug.Log("PlayerConnecterToLobby");
			// Every new client first gets a secured channel. Once that is ready,
			// OnSecurityInitialized tells the client with an unencrypted OnEncryptionSet message.
			uLobby.Lobby.InitializeSecurity(peer);
		}
	}
	private void uLobby_OnPeerDisconnected(uLobby.LobbyPeer peer) {
		if (peer.type == uLobby.LobbyPeerType.Client) {
			// A disconnect is treated as a logout only if the peer was bound to an account.
			GalvinorAccount oa = accounts.GetAccount(peer);
			if (oa != null) {
				accounts.LogOut(peer);
			}
		}
	}

	private void uLobby_OnSecurityInitialized(uLobby.LobbyPeer peer) {
		uLobby.Lobby.RPC(uLobby.LobbyMessageFlags.Unencrypted, "OnEncryptionSet", peer);
	}

	private void uLobby_OnSecurityUninitialized(uLobby.LobbyPeer peer) {
	}

	public void OnAccountLoggedIn(GalvinorAccount player) {
		Debug.Log(player.player.Name + " vient de se logger");
		// Removes the security set up on connect before confirming the login. The player is then
		// sent to the room stored in their player info, entering at "start".
		uLobby.Lobby.UninitializeSecurity(player.peerOnLobby);
		uLobby.Lobby.RPC("LogInOK", player.peerOnLobby);
		roomMan.RequestRoom(player.player.Room, player, true, "start");
	}

	public void OnLogInFailed(string pseudo, uLobby.LobbyPeer user, AccountError error) {
		Debug.Log(pseudo + " log in fail");
		// Any error not listed below, including unknown ones, gets the generic bad-credentials
		// message.
		switch (error) {
		case (AccountError.MultipleConnectionSameMail):
			uLobby.Lobby.RPC("LogInError", user, "Un compte associé à la même adresse mail est déjà connecté.");
			break;
		case (AccountError.MultipleConnection):
			uLobby.Lobby.RPC("LogInError", user, "Ce compte est déjà connecté.");
			break;
		case (AccountError.Password):
			uLobby.Lobby.RPC("LogInError", user, "Le mot de passe est incorrect.");
			break;
		default:
			uLobby.Lobby.RPC("LogInError", user, "Mauvais identifiants");
			break;
		}
	}

	public void OnAccountLoggedOut(GalvinorAccount user, uLobby.LobbyPeer peer) {
		if (peer != null) {
			Debug.Log(user.player.Name + " log out");
		}
	}

	public void OnLogInGroup(GalvinorAccount user, Dictionary<int, int> connected) {
		// noms gets six strings per connected member whose location is known: login display, two
		// names, two monuments and Mdl. rooms starts with the user's own room and gets one id per
		// such member. For example, two located members give 12 names and 3 rooms.
		List<string> noms = new List<string>();
		List<int> rooms = new List<int>();
		rooms.Add(user.player.Room);
		for (int i = 0; i < connected.Count; i++) {
			GalvinorLocation ol = roomMan.GetLocationFromId(connected.ElementAt(i).Value);
			if (ol != null) {
				noms.Add(accounts.GetLoginDisplayFromId(connected.ElementAt(i).Key));
				noms.Add(ol.name[0]);
				noms.Add(ol.name[1]);
				noms.Add(ol.monument[0]);
				noms.Add(ol.monument[1]);
				noms.Add(ol.Mdl.ToString());
				rooms.Add(connected.ElementAt(i).Value);
			}
		}
		GalvinorLocation oloc = roomMan.GetLocationFromId(user.player.Room);
		if (oloc != null) {
			// Nothing is sent when the user's own room has no known location.
			uLobby.Lobby.RPC("UpdateGUI", user.peerOnLobby, oloc.name[0], oloc.name[1], oloc.monument[0], oloc.monument[1], oloc.Mdl, noms.ToArray(), rooms.ToArray());
		}
	}

	[RPC]
	public void LogInRequest(string login, string pwd, uLobby.LobbyMessageInfo info) {
		Debug.Log("Login Request");
		accounts.LogIn(login, pwd, info.sender);
	}

	[RPC]
	public void LogOutRequest(uLobby.LobbyMessageInfo info) {
		accounts.LogOut(info.sender);
	}

	[RPC]
	public void CreateAccountRequest(string id, string mail, string mdp, string description, PlayerGender gender, PlayerClassType classe, string parrainId, string ip, int idSkin, int idHair, uLobby.LobbyMessageInfo info) {
		Debug.LogWarning("Lobby Manager - Create account request received");
		accounts.CreateAccount(id, mail, mdp, description, gender, classe, parrainId, ip, idSkin, idHair, info.sender);
	}

	[RPC]
	public void ChatMsgSent(string txt, CanalID canal, uLobby.LobbyMessageInfo info) {
		GalvinorAccount user = accounts.GetAccount(info.sender);
		// Replaces each occurrence of a fixed word with four asterisks before the message is
		// relayed.
		if (txt.Contains("salami")) {
			txt = txt.Replace("salami", "****");
		}
		List<uLobby.LobbyPeer> dests;
		switch (canal) {
		case CanalID.World:
			dests = uLobby.Lobby.GetClients();
			break;
		case CanalID.Group:
			if (user.player.GroupId != -1)
				dests = user.player.Groupe.GetUserPeers();
			else return;
			break;
		default:
			return;
		}
		if (dests != null)
			uLobby.Lobby.RPC("ChatMsgReceived", dests, user.player.LoginDisplay + "> " + txt, canal);
	}

	[RPC]
	public void ChangeRoom(string user, int roomId, string entrance, uLobby.LobbyMessageInfo info) {
		// Only server peers may move a user here. Calls from clients are ignored.
		if (info.sender.type == uLobby.LobbyPeerType.Server) {
			GalvinorAccount oa = accounts.GetAccount(user);
			roomMan.RequestRoom(roomId, oa, false, entrance);
			return;
		}
	}

	[RPC]
	public void ForceChangeRoom(string user, int idRoom, uLobby.LobbyMessageInfo info) {
		if (info.sender.type == uLobby.LobbyPeerType.Server) {
			GalvinorAccount oa = accounts.GetAccount(user);
			roomMan.RequestRoom(idRoom, oa, false, "start");
			return;
		}
		GalvinorAccount oa2 = accounts.GetAccount(info.sender);
		// A client may move only its own account: the account bound to the sender must be the same
		// account as the one named by user.
		if (oa2 == null || oa2 != accounts.GetAccount(user)) {
			return;
		}
		roomMan.RequestRoom(idRoom, oa2, false, "start");
	}

	[RPC]
	public void VoyagerVers(int idRoom, uLobby.LobbyMessageInfo info) {
		GalvinorAccount oa = accounts.GetAccount(info.sender);
		roomMan.RequestRoom(idRoom, oa, false, "start");
	}

	[RPC]
	public void ChangeLegend(string user, int destRoom, string entrance, int eventAssociated, uLobby.LobbyMessageInfo info) {
		if (info.sender.type == uLobby.LobbyPeerType.Server) {
			GalvinorAccount account = accounts.GetAccount(user);
			if (account == null) {
				return;
			}
			ChangeLegendPrecis(account, destRoom, entrance, eventAssociated);
		}
	}

	public void ChangeLegendPorte(GalvinorAccount oa, PorteDeLegende porte) {
		ChangeLegendPrecis(oa, porte.id_arrivee, porte.ref_unity_arrivee, porte.eventTriggered);
	}

	/// <summary>
	/// A player without a group moves at once. With a group, every other connected member is asked,
	/// unless direct is set or no other member is online. In those cases the whole group moves at
	/// once. A second request from a group with a vote already open is ignored.
	/// </summary>
	public void ChangeLegendPrecis(GalvinorAccount account, int destRoom, string entrance, int eventAssociated, bool direct = false) {
		Debug.LogError("ChangeLegend");
		if (account.player.Groupe != null) {
			if (demandePassage.ContainsKey(account.player.GroupId))
				return;
			PassagePorte passagePorte = new PassagePorte(account, destRoom, entrance, eventAssociated);
			bool autreMembreEnLigne = false;
			for (int i = 0; i < 4; i++) {
				if (account.player.Groupe.membres[i] != null) {
					// Member slots are indexed by player type. The requester's own slot counts as
					// asked, answered and accepted.
					if ((int)account.player.Type == i) {
						passagePorte.reponses[i] = true;
						passagePorte.repondu[i] = true;
						passagePorte.demande[i] = true;
						continue;
					}
					if (account.player.Groupe.membres[i].IsConnected()) {
						passagePorte.demande[i] = true;
						autreMembreEnLigne = true;
					}
				}
			}
			if (!autreMembreEnLigne || direct) {
				SendAllGroup(account, destRoom, entrance, eventAssociated);
			} else {
				for (int j = 0; j < 4; j++) {
					if (passagePorte.demande[j]) {
						uLobby.Lobby.RPC("AskPorte", account.player.Groupe.membres[j].peerOnLobby, account.player.LoginDisplay);
					}
				}
				demandePassage.Add(passagePorte.id, passagePorte);
				// Other members must answer within 30 seconds, or the vote is decided as it
				// stands.
				StartCoroutine(WaitAskTime(30f, passagePorte));
			}
		} else {
			Debug.LogError("User alone => send");
			roomMan.RequestRoom(destRoom, account, false, entrance);
			if (eventAssociated != -1)
				questMan.ReceiveEvent(account, eventAssociated, true);
		}
	}

	public IEnumerator WaitAskTime(float waitSeconds, PassagePorte pPorte) {
		float elapsedTime = 0;
		// Counts time one frame at a time. The loop also ends early if ReponsePassagePorte
		// resolves the vote first; isRunning is then false, so it is not resolved twice.
		while (elapsedTime < waitSeconds && pPorte.isRunning) {
			yield return elapsedTime;
			elapsedTime += Time.deltaTime;
		}
		Debug.LogError("WaitAskEnd");
		if (pPorte.isRunning) {
			Debug.LogError("WaitAskEnd : time elapsed");
			ResolvePassagePorte(pPorte);
		}
	}

	/// <summary>
	/// The group moves only if every asked slot said yes. A slot that did not answer counts as no.
	/// For example, demande {T,T,F,T} with reponses {T,T,F,F} fails. The requester then gets
	/// (true,true,true,false), where a slot that was never asked reads true.
	/// </summary>
	public void ResolvePassagePorte(PassagePorte pPorte) {
		pPorte.isRunning = false;
		bool ok = true;
		for (int i = 0; i < 4; i++) {
			if (pPorte.demande[i] && !pPorte.reponses[i]) {
				ok = false;
			}
		}
		if (ok) {
			SendAllGroup(pPorte);
		} else if (pPorte.account.IsConnected()) {
			uLobby.Lobby.RPC("FailPassLegend", pPorte.account.peerOnLobby, pPorte.demande[0] == pPorte.reponses[0], pPorte.demande[1] == pPorte.reponses[1], pPorte.demande[2] == pPorte.reponses[2], pPorte.demande[3] == pPorte.reponses[3]);
		}
		demandePassage.Remove(pPorte.id);
	}

	public void SendAllGroup(PassagePorte pPorte) {
		SendAllGroup(pPorte.account, pPorte.roomId, pPorte.entrance, pPorte.eventAssociated);
	}

	/// <summary>
	/// Connected members are moved with RequestRoom, and offline members with ForceRoom. The event,
	/// if not -1, is sent once, for the requesting account only. account must have a group.
	/// </summary>
	public void SendAllGroup(GalvinorAccount account, int roomId, string entrance, int eventAssociated) {
		for (int i = 0; i < 4; i++) {
			if (account.player.Groupe.membres[i] != null) {
				if (account.player.Groupe.membres[i].IsConnected()) {
					roomMan.RequestRoom(roomId, account.player.Groupe.membres[i], false, entrance);
					continue;
				}
				roomMan.ForceRoom(roomId, account.player.Groupe.membres[i], false, entrance);
			}
		}
		if (eventAssociated != -1)
			questMan.ReceiveEvent(account, eventAssociated, true);
	}

	[RPC]
	public void ReponsePassagePorte(bool yes, uLobby.LobbyMessageInfo info) {
		GalvinorAccount oa = accounts.GetAccount(info.sender);
		if (oa == null) {
			return;
		}
		if (oa.player.Groupe != null) {
			Debug.LogError("reponse passage " + oa.player.GroupId);
			PassagePorte pPorte;
			// An answer with no open request for the group, for example after the timeout, is
			// ignored.
			if (!demandePassage.TryGetValue(oa.player.GroupId, out pPorte)) {
				Debug.LogError("can't find demande");
				return;
			}
			bool ok = true;
			for (int i = 0; i < 4; i++) {
				if (!pPorte.demande[i]) {
					continue;
				}
				// Records the sender's answer in its own slot. The vote resolves as soon as every
				// asked slot has answered.
				if ((int)oa.player.Type == i) {
					pPorte.repondu[i] = true;
					pPorte.reponses[i] = yes;
				}
				if (!pPorte.repondu[i]) {
					ok = false;
				}
			}
			if (ok) {
				Debug.LogError("resolve");
				ResolvePassagePorte(pPorte);
			}
		}
	}

	[RPC]
	public void LocationChosen(int locId, uLobby.LobbyMessageInfo info) {
		if (accounts.ValidateLogIn(info.sender, locId)) {
			uLobby.Lobby.RPC("ChooseLocationOK", info.sender);
		}
	}

	[RPC]
	public void JoinInstance(string instanceId, uLobby.LobbyMessageInfo info) {
		GalvinorAccount oa = accounts.GetAccount(info.sender);
		RoomLobby rl;
		if (!roomMan.rooms.TryGetValue(instanceId, out rl)) {
			Debug.LogError("Instance id could not be found");
			return;
		}
		// Joins the room instance by its string key, entering at "start".
		roomMan.PlayerEnterRoom(oa, rl, "start", false);
	}
}
