/*
 * Keeps the lobby server's in-memory registry of player accounts, indexed by name, numeric id and
 * connected lobby peer, and routes login, account creation, logout, shop and equipment requests
 * through it. At startup Initialise starts a MySQLAccess coroutine that feeds each stored player
 * into Add, along with their events, quests and objects; OnPlayerListLoaded then links sponsors to
 * the players they sponsored and tells every registered IAccountListener whether loading
 * succeeded. Each login or creation request is stored in logRequest under a fresh GUID, so the
 * waiting peer can be found when the result arrives. OnLogInEvent removes that entry and then
 * either binds the peer to the account or reports the failure to the listeners. Changes to ecus,
 * prestige, objects and descriptions are applied to the in-memory player, written through
 * MySQLAccess coroutines, and pushed to clients with Lobby.RPC.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using uLobby;

public class AccountManager : MonoBehaviour  {

	/// <summary>
	/// Lazily resolved singleton: the first access searches the scene with FindObjectOfType, and
	/// Start later assigns it explicitly.
	/// </summary>
	private static AccountManager _instance = null;

	/// <summary>
	/// Returns null if no AccountManager exists in the scene and Start has not yet run.
	/// </summary>
	public static AccountManager Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(AccountManager)) as AccountManager;
			}
			return _instance;
		}
	}

	
	/// <summary>
	/// Appended to the plain password before hashing, both in CreateAccount and in LogUser; if it
	/// changes, hashes stored under the old value no longer match at login.
	/// </summary>
	public string saltKey = "SALT_KEY_PLACEHOLDER";
	/// <summary>
	/// The three dictionaries point at the same GalvinorAccount objects; pseudoList and idList are
	/// filled by Add/AddNew, while peerList holds an entry only between Connect and Disconnect.
	/// </summary>
	public Dictionary<string, GalvinorAccount> pseudoList;
	public Dictionary<int, GalvinorAccount> idList;
	public Dictionary<LobbyPeer, GalvinorAccount> peerList;
	/// <summary>
	/// Only the starting capacity passed to the dictionaries in Awake; it is not a limit, because
	/// the dictionaries grow past it.
	/// </summary>
	public int capacite = 200;
	
	/// <summary>
	/// Static, flat list of every loaded PlayerInfo, scanned linearly by LogUser, CreateAccount and
	/// the group queries; their IsConnected flags are read here rather than from the accounts.
	/// </summary>
	private static List<TeltaLor.PlayerInfo> playerList = new List<TeltaLor.PlayerInfo>();
	
	/// <summary>
	/// roomMan and questMan fall back to components on the same GameObject in Start, while groupMan
	/// and objMan have no fallback and must be assigned before Add or the shop RPCs run.
	/// </summary>
	public RoomManager roomMan;
	public QuestManager questMan;
	public GroupManager groupMan;
	public ObjectManager objMan;
	
	
	/// <summary>
	/// Notified in registration order for initialization, login, login failure and logout.
	/// </summary>
	public List<IAccountListener> listeners;
	/// <summary>
	/// Maps a request GUID to the waiting peer; it is bidirectional, so LogOut can drop a pending
	/// request knowing only the peer.
	/// </summary>
	public BiDictionary<string, LobbyPeer> logRequest;
	
	
	/// <summary>
	/// Awake builds the collections before any Start runs, so other components can call AddListener
	/// from their own Start.
	/// </summary>
	public void Awake()
	{
		listeners = new List<IAccountListener>(5);
		pseudoList = new Dictionary<string, GalvinorAccount>(capacite);
		idList = new Dictionary<int, GalvinorAccount>(capacite);
		peerList = new Dictionary<LobbyPeer, GalvinorAccount>(capacite);
		logRequest = new BiDictionary<string, LobbyPeer>(20);
	}
	
	/// <summary>
	/// Unregisters from Lobby so that lobby calls no longer reach a destroyed component.
	/// </summary>
	void OnDestroy()
	{
		Lobby.RemoveListener(this);
	}
	
	public void AddListener(IAccountListener listener)
	{
		this.listeners.Add(listener);
	}
	
	/// <summary>
	/// Registering with Lobby is what lets lobby peers reach the [RPC] methods below.
	/// </summary>
	public void Start()
	{
		_instance = this;
		Lobby.AddListener(this);
		if(roomMan == null) roomMan = GetComponent<RoomManager>();
		// Only logs; nothing stops execution, and later quest or room calls would then fail on the
		// null reference.
		if(roomMan == null) Debug.LogError("Fatal Error : RoomManager non referencé dans AccountManager");
		if(questMan == null) questMan = GetComponent<QuestManager>();
		if(questMan == null) Debug.LogError("Fatal Error : QuestManager non referencé dans AccountManager");
	}
	
	// Appelé par le LobbyManager à l'initialisation du serveur en ligne de commande
	public void Initialise()
	{
		Debug.Log("Start accountManager");
		
		// The coroutine receives one callback for players, events, quests and objects plus a
		// completion callback; AddObjectToPlayer indexes idList directly, so a player's objects
		// must arrive after that player has been added.
		StartCoroutine(
			MySQLAccess.GetAllPublicPlayerInfo(
				this.Add, 
				this.AddEventToPlayer, 
				this.AddQuestToPlayer, 
				this.AddObjectToPlayer, 
				this.OnPlayerListLoaded
			)
		);
	}
	
	/// <summary>
	/// Sponsorship links are built here, after the full load, so a sponsor loaded after the player
	/// it sponsored is still found.
	/// </summary>
	public void OnPlayerListLoaded(BDDError error)
	{
		Debug.Log("PlayerListInit");
		bool success = false;
		if(error == BDDError.Success)
		{
			success = true;
		}
		
		for(int i=0; i<playerList.Count; i++)
		{
			if(playerList[i].ParrainId != -1)
			{
				GalvinorAccount parrain = this.GetAccountFromId(playerList[i].ParrainId);
				GalvinorAccount filleul = this.GetAccountFromId(playerList[i].PlayerId);
				// An unknown sponsor id is skipped silently, and the player simply has no link.
				if(parrain != null)
					parrain.filleuls.Add(filleul);
			}
		}
		
		// Listeners are notified on failure as well, with success set to false.
		foreach(IAccountListener listener in this.listeners)
		{
			listener.OnAccountManagerInitialized(success);
		}
	}
		
	// Ajoute un player à la liste 
	public void Add(TeltaLor.PlayerInfo player)
	{
		Debug.Log("AddPLayer "+player.Name);
		GalvinorAccount account = new GalvinorAccount(player, "start");
		this.pseudoList.Add(player.Name, account);
		this.idList.Add(player.PlayerId, account);
		
		playerList.Add(player);
		this.groupMan.LinkWithAccount(account);
		this.questMan.SetAccountState(account);
	}
	
	// Ajoute un objet au player
	public void AddObjectToPlayer(int idPlayer, int idObject, bool fitted)
	{
		// The indexer throws KeyNotFoundException for an unknown player, whereas the event and
		// quest loaders ignore unknown ids.
		GalvinorAccount account = this.idList[idPlayer];
		// objects and objectsFitted are parallel lists: the same index describes the same owned
		// item, so every insertion must push to both.
		account.player.objects.Add(idObject);
		account.player.objectsFitted.Add(fitted);
	}
	
	// Ajoute un player à la liste 
	public GalvinorAccount AddNew(TeltaLor.PlayerInfo player)
	{
		Debug.Log("AddPLayer "+player.Name);
		GalvinorAccount account = new GalvinorAccount(player, "start");
		this.pseudoList.Add(player.Name, account);
		this.idList.Add(player.PlayerId, account);
		
		playerList.Add(player);
		this.questMan.StartQuests(account);
		if(player.ParrainId != -1)
		{
			GalvinorAccount parrain = this.GetAccountFromId(player.ParrainId);
			parrain.filleuls.Add(account);
			this.questMan.AddParrainEvent(parrain, account);
		}
		this.groupMan.LinkWithAccount(account);
		return account;
	}
	
	// Ajoute un event au player, si playerId != originalPlayer : évènement de groupe
	public void AddEventToPlayer(int playerId, int idEvent, int originalPlayer, DateTime date)
	{
		GalvinorAccount account;
		if(this.idList.TryGetValue(playerId, out account))
		{
			TeltaLor.PlayerInfo player = account.player;
			GalvinorAccount originalPlayerAccount;
			// Group events take their origin name from the original player when that player is
			// known. For example, playerId 12 and originalPlayer 7 store the event on 12 with
			// joueurOrigine set to 7's LoginDisplay; an unknown 7 falls back to 12's own name.
			if(playerId != originalPlayer && this.idList.TryGetValue(originalPlayer, out originalPlayerAccount))
			{
				player = originalPlayerAccount.player;
			}
			
			GalvinorQuest.EventOccured evSave = new GalvinorQuest.EventOccured();
			// On an unknown id the error is logged, but the id is still recorded, with evenement
			// left at its default value.
			if(!this.questMan.events.TryGetValue(idEvent, out evSave.evenement))
			{
				Debug.LogError("evenement inconnu : "+idEvent);
			}
			
			evSave.joueurOrigine = player.LoginDisplay;
			evSave.date = date;
			
			account.player.Events.Add(idEvent);
			account.player.eventsOccured.Add(evSave);
			// -1 means the event maps to no major event, so majorEventList is unchanged.
			int majorEvent = this.questMan.GetMajorEvent(idEvent);
			if(majorEvent != -1)
			{
				account.majorEventList.Add(majorEvent);
			}
		}
	}
	
	// Ajoute une quête au player
	public void AddQuestToPlayer(int playerId, int idQuest, GalvinorQuest.QuestState etat, bool active, bool show)
	{
		GalvinorAccount account;
		if(this.idList.TryGetValue(playerId, out account))
		{
			GalvinorQuest.ActiveQuest sauvegarde = new GalvinorQuest.ActiveQuest();
			sauvegarde.quete = this.questMan.GetQuestById(idQuest);
			// An unknown quest id is logged, but the entry is still appended with a null quete.
			if(sauvegarde.quete == null)
			{
				Debug.LogError("Id quest inconnu");
			}
			sauvegarde.etat = etat;
			sauvegarde.active = active;
			sauvegarde.show = show;
			
			account.player.quests.Add(sauvegarde);
		}
	}
	
	
	public bool TryGetValue(string pseudo, out GalvinorAccount account)
	{
		return this.pseudoList.TryGetValue(pseudo, out account);
	}
	
	public bool TryGetValue(int idPlayer, out GalvinorAccount account)
	{
		return this.idList.TryGetValue(idPlayer, out account);
	}

	public GalvinorAccount GetAccount(string pseudo)
	{
		GalvinorAccount account;
		if(this.pseudoList.TryGetValue(pseudo, out account))
		{
			return account;
		}
		return null;
	}
	
	public GalvinorAccount GetAccount(LobbyPeer peer)
	{
		GalvinorAccount account;
		if(this.peerList.TryGetValue(peer, out account))
		{
			return account;
		}
		return null;
	}
	
	public bool AccountExists(string pseudo)
	{
		return this.pseudoList.ContainsKey(pseudo);
	}
	
	/// <summary>
	/// Unknown names also return false.
	/// </summary>
	public bool IsLoggedIn(string pseudo)
	{
		GalvinorAccount account;
		if(this.pseudoList.TryGetValue(pseudo, out account))
		{
			return account.connectedOnLobby;
		}
		return false;
	}
	
	// Tentative de login terminée
	public void OnLogInEvent(string pseudo, string idRequest, BDDError error)
	{
		Debug.Log("OnLoginEvent");
		LobbyPeer peer;
		// A missing request id means the result is dropped; this happens, for example, when LogOut
		// already removed the entry because the peer left while the check was running.
		if(this.logRequest.TryGetValue(idRequest, out peer))
		{
			this.logRequest.RemoveByKey(idRequest);
		}
		else
		{
			return;
		}
		Debug.Log("Peer Found");
		switch (error)
		{
		
		case BDDError.Success: 
			GalvinorAccount account = this.Connect(pseudo, peer);
			Dictionary<int, int> connectedPlayersFromGroup = GetConnectedPlayersFromGroup(pseudo);
			
			// LoadUser is sent before any listener runs, so the client holds its player data
			// first.
			Lobby.RPC("LoadUser", account.peerOnLobby, account.player);
			// With no connected group mate in another room, listeners get OnAccountLoggedIn at
			// once; otherwise they get OnLogInGroup with the mates' id→room map, and
			// OnAccountLoggedIn is left to ValidateLogIn once a starting location is chosen.
			if(connectedPlayersFromGroup.Count == 0)
			{
				foreach(IAccountListener listener in this.listeners)
				{
					listener.OnAccountLoggedIn(account);
				}
			}
			else
			{
				foreach(IAccountListener listener in this.listeners)
				{
					listener.OnLogInGroup(account, connectedPlayersFromGroup);
				}
			}
			break;
		
		case BDDError.MultipleConnection:
			foreach(IAccountListener listener in this.listeners)
			{
				listener.OnLogInFailed(pseudo, peer, AccountError.MultipleConnection);
			}
			break;
			
		case BDDError.MultipleConnectionSameMail :
			foreach(IAccountListener listener in this.listeners)
			{
				listener.OnLogInFailed(pseudo, peer, AccountError.MultipleConnectionSameMail);
			}
			break;
			
		case BDDError.Password:
			foreach(IAccountListener listener in this.listeners)
			{
				listener.OnLogInFailed(pseudo, peer, AccountError.Password);
			}
			break;
		
		// Every other code, including BDDError.Pseudo from LogUser, reaches listeners as
		// AccountError.Error.
		default :
			foreach(IAccountListener listener in this.listeners)
			{
				listener.OnLogInFailed(pseudo, peer, AccountError.Error);
			}
			break;
		}
	}

	// Le joueur a choisi son lieu de départ (LocationChosen)
	public bool ValidateLogIn(LobbyPeer peer, int room)
	{
		// Fails for a peer that was never bound by Connect; a room of -1 keeps the player's
		// current Room.
		GalvinorAccount account;
		if(peerList.TryGetValue(peer, out account))
		{
			if(room != -1)
			{
				account.player.Room = room;
			}
			foreach(IAccountListener listener in this.listeners)
			{
				listener.OnAccountLoggedIn(account);
			}
			return true;
		}
		return false;
	}
	
	public void LogIn(string pseudo, string mdp, LobbyPeer peer)
	{
		// The GUID is registered before LogUser because LogUser calls OnLogInEvent synchronously,
		// and OnLogInEvent looks the peer up by this id.
		Guid g = Guid.NewGuid();
		string idRequest = g.ToString();
		this.logRequest.Add(idRequest, peer);
		Debug.Log("start routine");
		LogUser(pseudo, mdp, idRequest);
	}
	
	public void CreateAccount(string id, string mail, string mdpasse, string description, 
		TeltaLor.PlayerGender gender, TeltaLor.PlayerClassType classe, string parrainName, string ip,
		int idSkin, int idHair, LobbyPeer peer)
	{
		Guid g = Guid.NewGuid();
		string idRequest = g.ToString();
		// Registered first because every path, including the early rejections below, reports
		// through OnCreateAccountEvent, which needs the entry to find the peer.
		this.logRequest.Add(idRequest, peer);
		
		// Only the cleaned login and sponsor name are checked; the raw id is still passed as the
		// second PlayerInfo argument.
		string newId = ULinkUtil.CleanString(id);
		string newParrainName = ULinkUtil.CleanString(parrainName);
		int parrainIdFound = -1;
		
		// Vérifie si l'id est trop court ou si l'id/mail ne sont pas déja pris
		if(newId.Length < 6)
		{
			// The length is checked after cleaning, so a login whose cleaned form has 5 characters
			// is rejected with LoginTooShort.
			this.OnCreateAccountEvent(idRequest, NewAccountErrorCode.LoginTooShort, null);
			return;
		}
		else
		{
			// A single pass does three things: it rejects an existing name, rejects an email held
			// by a currently connected player, and records the sponsor's id. A name clash returns
			// even if the sponsor was already found, and an unmatched sponsor leaves -1.
			foreach(TeltaLor.PlayerInfo currentPlayer in playerList)
			{
				if(currentPlayer.Name.Equals(newId))
				{
					this.OnCreateAccountEvent(idRequest, NewAccountErrorCode.ExistingId, null);
					return;
				}
				
				if(currentPlayer.Email.Equals(mail) && currentPlayer.IsConnected)
				{
					this.OnCreateAccountEvent(idRequest, NewAccountErrorCode.ExistingMailConnected, null);
					return;
				}
				// Names in playerList are unique, because Add and AddNew throw on a duplicate
				// before appending, so at most one sponsor matches.
				if(currentPlayer.Name == newParrainName)
				{
					parrainIdFound = currentPlayer.PlayerId;
				}
			}
		}
		
		// Same formula as the check in LogUser, so the account can log in right away with the same
		// password.
		string password = ULinkUtil.Md5Sum(mdpasse + this.saltKey);
		System.Random rng = new System.Random();
		// Next(0, 7) yields 0 to 6 inclusive, which is cast to PlayerColor.
		int color = rng.Next(0, 7);
		int firstRoomId = roomMan.FirstRoomId;
		
		TeltaLor.PlayerInfo newPlayer = new TeltaLor.PlayerInfo(newId, id, mail, password, description, gender, classe, parrainIdFound, (TeltaLor.PlayerColor)color, ip, firstRoomId);
		
		// The starter outfit depends on gender and class: clothing indices go in top/pants/shoes,
		// and three object ids are pushed with fitted=true in matching pairs, keeping the parallel
		// lists aligned. A class not listed gets neither. The else branch covers every gender
		// other than Femme.
		if(gender == TeltaLor.PlayerGender.Femme)
		{
			switch(newPlayer.Type )
			{
			case TeltaLor.PlayerClassType.Aventurier :
				newPlayer.top = 4;
				newPlayer.pants = 3;
				newPlayer.shoes = 2;
				newPlayer.objects.Add(25);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(35);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(39);
				newPlayer.objectsFitted.Add(true);
				break;
			case TeltaLor.PlayerClassType.Erudit :
				newPlayer.top = 1;
				newPlayer.pants = 1;
				newPlayer.shoes = 1;
				newPlayer.objects.Add(14);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(16);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(15);
				newPlayer.objectsFitted.Add(true);
				break;
			case TeltaLor.PlayerClassType.Reporter :
				newPlayer.top = 3;
				newPlayer.pants = 2;
				newPlayer.shoes = 3;
				newPlayer.objects.Add(26);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(34);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(40);
				newPlayer.objectsFitted.Add(true);
				break;
			case TeltaLor.PlayerClassType.Technophile :
				newPlayer.top = 0;
				newPlayer.pants = 0;
				newPlayer.shoes = 0;
				newPlayer.objects.Add(20);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(21);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(22);
				newPlayer.objectsFitted.Add(true);
				break;
			}
		}
		else
		{
			switch(newPlayer.Type )
			{
			case TeltaLor.PlayerClassType.Aventurier :
				newPlayer.top = 3;
				newPlayer.pants = 3;
				newPlayer.shoes = 2;
				newPlayer.objects.Add(31);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(38);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(42);
				newPlayer.objectsFitted.Add(true);
				break;
			case TeltaLor.PlayerClassType.Erudit :
				newPlayer.top = 6;
				newPlayer.pants = 4;
				newPlayer.shoes = 3;
				newPlayer.objects.Add(32);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(45);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(43);
				newPlayer.objectsFitted.Add(true);
				break;
			case TeltaLor.PlayerClassType.Reporter :
				newPlayer.top = 7;
				newPlayer.pants = 5;
				newPlayer.shoes = 4;
				newPlayer.objects.Add(33);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(46);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(44);
				newPlayer.objectsFitted.Add(true);
				break;
			case TeltaLor.PlayerClassType.Technophile :
				newPlayer.top = 0;
				newPlayer.pants = 0;
				newPlayer.shoes = 0;
				newPlayer.objects.Add(17);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(18);
				newPlayer.objectsFitted.Add(true);
				newPlayer.objects.Add(19);
				newPlayer.objectsFitted.Add(true);
				break;
			}
		}
		// The skin and hair chosen by the client are set after the outfit and do not depend on
		// class.
		newPlayer.skin = idSkin;
		newPlayer.hair = idHair;
		
		// AddUtilisateur persists the player and reports back through OnCreateAccountEvent with
		// the same idRequest.
		this.StartCoroutine(
			MySQLAccess.AddUtilisateur(newPlayer, idRequest, this.OnCreateAccountEvent)
		);
	}
	
	// Appelé par le script MySQLAccess après AddUtilisateur
	public void OnCreateAccountEvent(string idRequest, NewAccountErrorCode errorCode, TeltaLor.PlayerInfo newPlayer = null)
	{
		LobbyPeer peer;
		// Results for a request that is no longer pending are ignored, as in OnLogInEvent.
		if(this.logRequest.TryGetValue(idRequest, out peer))
		{
			if(errorCode == NewAccountErrorCode.Success)
			{
				Lobby.RPC("CreateAccountOK", peer);
				GalvinorAccount newAccount = this.AddNew(newPlayer);
				this.questMan.StartQuests(newAccount);
				
				GalvinorAccount parrain;
				// Sponsor bonus: the sponsor gets 5 prestige through AddPrestigeToAccount, which
				// also updates group prestige and clients, and 5 ecus in the database and in
				// memory, with an RPC only if connected. The new player gets 5 of each with no
				// RPC, because the LoadUser sent by OnLogInEvent carries this same player object
				// with the bonus included.
				if(newPlayer.ParrainId != -1 && this.idList.TryGetValue(newAccount.player.ParrainId, out parrain))
				{
					this.AddPrestigeToAccount(parrain, 5);
					this.StartCoroutine(MySQLAccess.AddEcusToPlayer(parrain.player.PlayerId, 5));
					parrain.player.Ecus+= 5;
					if(parrain.IsConnected())
					{
						Lobby.RPC("AddEcus", parrain.peerOnLobby, 5);
					}
					newPlayer.Ecus+= 5;
					newPlayer.Prestige+= 5;
					this.StartCoroutine(MySQLAccess.AddPrestigeToPlayer(newPlayer.PlayerId, 5));
					this.StartCoroutine(MySQLAccess.AddEcusToPlayer(newPlayer.PlayerId, 5));
				}
				// The login reuses the pending idRequest, so OnLogInEvent both binds the peer and
				// removes the request entry.
				this.OnLogInEvent(newPlayer.Name, idRequest, BDDError.Success);
				newPlayer.IsConnected = true; // as LogUser does after a login
			}
			else
			{
				// Failure path: the entry is removed here because OnLogInEvent, which would
				// otherwise remove it, is not reached.
				Lobby.RPC("CreateAccountError", peer, errorCode);
				this.logRequest.RemoveByKey(idRequest); 
			}
		}
		else
		{
			return;
		}
	}
	
	// Le joueur se déconnecte
	public void LogOut(LobbyPeer peer)
	{
		GalvinorAccount account;
		// Listeners run before Disconnect, so they still see the account bound to its peer and
		// room. A peer that was only waiting on a login or creation result just loses its pending
		// entry, and a result that arrives later is dropped.
		if(this.peerList.TryGetValue(peer, out account))
		{
			foreach(IAccountListener listener in this.listeners)
			{
				listener.OnAccountLoggedOut(account, peer);
			}
			this.Disconnect(account);
		}
		else if(this.logRequest.ContainsValue(peer))
		{
			this.logRequest.RemoveByValue(peer);
		}
	}
	
	/// <summary>
	/// The pseudo must exist in pseudoList; peerList.Add throws if this peer is already bound to an
	/// account.
	/// </summary>
	public GalvinorAccount Connect(string pseudo, LobbyPeer peer)
	{
		GalvinorAccount account;
		if(!this.pseudoList.TryGetValue(pseudo, out account))
		{
			Debug.Log("ErreurTryGet : "+pseudo);
		}
		this.peerList.Add(peer, account);
		account.Connect(peer);
		return account;
	}
	
	/// <summary>
	/// Expects a known pseudo; like the id overload, it leaves player.IsConnected unchanged.
	/// </summary>
	public GalvinorAccount Disconnect(string pseudo)
	{
		GalvinorAccount account;
		this.pseudoList.TryGetValue(pseudo, out account);
		this.peerList.Remove(account.peerOnLobby);
		account.Deconnect();
		return account;
	}
	
	public GalvinorAccount Disconnect(int idPlayer)
	{
		GalvinorAccount account;
		this.idList.TryGetValue(idPlayer, out account);
		this.peerList.Remove(account.peerOnLobby);
		account.Deconnect();
		return account;
	}
	
	/// <summary>
	/// Unlike the name and id overloads, this one also clears player.IsConnected, which LogUser,
	/// CreateAccount and the group queries read.
	/// </summary>
	public void Disconnect(GalvinorAccount account)
	{
		peerList.Remove(account.peerOnLobby);
		account.player.IsConnected = false;
		account.Deconnect();
	}

	/// <summary>
	/// Checks run in order: the player is already connected (MultipleConnection), then another
	/// connected player shares its email (MultipleConnectionSameMail), then the hash differs
	/// (Password), then the name is not found (Pseudo). For example, if A and B share an email and
	/// B is online, A is refused even with the correct password.
	/// </summary>
	public void LogUser(string pseudo, string password, string idUser)
	{
		bool accountFind = false;
		pseudo = ULinkUtil.CleanString(pseudo);
		if(playerList != null)
		{
			for(int i=0; i<playerList.Count; i++) // Parcours de tous les players
			{
				TeltaLor.PlayerInfo player = playerList[i];
				
				if(player.Name.Equals(pseudo)) // Recherche d'un player avec le pseudo donné
				{
					if(player.IsConnected)
					{
						OnLogInEvent(pseudo, idUser, BDDError.MultipleConnection);
						return;
					}
					
					for(int j=0; j<playerList.Count; j++) // Recherche de joueurs connectés avec le même mail, => IP locales
					{
						if(i != j && player.Email.Equals(playerList[j].Email) && playerList[j].IsConnected)
						{
							OnLogInEvent(pseudo, idUser, BDDError.MultipleConnectionSameMail);
							return;
						}
					}
					
					
					string md = ULinkUtil.Md5Sum(password + this.saltKey);
					if(player.Password.Equals(md)) // Verification mdp
					{
						OnLogInEvent(pseudo, idUser, BDDError.Success);
						// Set after OnLogInEvent has run, so the listeners notified there still
						// see the player as not yet connected in playerList.
						player.IsConnected = true;
						accountFind = true;
					}
					else
					{
						OnLogInEvent(pseudo, idUser, BDDError.Password);
						return;
					}
					// Leaving the loop with accountFind true prevents the Pseudo error below.
					break;
				}
			}
		}
		else
		{
			Debug.Log("fakeplayerlist nulle");
		}
		
		if(!accountFind)
		{
			OnLogInEvent(pseudo, idUser, BDDError.Pseudo);
		}
	}
	
	/// <summary>
	/// Returns playerId→Room for connected members of the same group who are in a different Room.
	/// For example, with self in room 10, mate 21 online in room 10 and mate 22 online in room 14,
	/// the result is {22: 14}. It is empty for an unknown name or a group id of -1.
	/// </summary>
	public Dictionary<int, int> GetConnectedPlayersFromGroup(string pseudo)
	{
		Dictionary<int, int> connectedPlayersFromGroup = new Dictionary<int, int>();
		
		for(int i=0; i<playerList.Count; i++) // Parcours de tous les players
		{
			TeltaLor.PlayerInfo player = playerList[i];
			
			if(player.Name.Equals(pseudo)) // Joueur trouvé
			{
				int groupId = player.GroupId;
				
				if(groupId != -1) // Si le joueur est de groupe
				{
					for(int j=0; j<playerList.Count; j++)
					{
						if(i != j) // On cherche des joueurs dans le même groupe
						{
							TeltaLor.PlayerInfo other = playerList[j];
							if(other.GroupId == groupId && other.IsConnected && other.Room != player.Room) // Autre joueur trouvé dans le groupe
							{
								connectedPlayersFromGroup.Add(other.PlayerId, other.Room);
							}
						}
					}
				}
				break;
			}
		}
		return connectedPlayersFromGroup;
	}
	
	/// <summary>
	/// Unlike the previous query, this one compares currentRoom.instance instead of the Room id,
	/// and both names must resolve in pseudoList for a mate's peer to be returned.
	/// </summary>
	public List<LobbyPeer> GetConnectedPlayersFromGroupInSameRoom(string pseudo)
	{
		List<LobbyPeer> connectedPlayersFromGroupInSameRoom = new List<LobbyPeer>();
		
		for(int i=0; i<playerList.Count; i++) // Parcours de tous les players
		{
			TeltaLor.PlayerInfo player = playerList[i];
			
			if(player.Name.Equals(pseudo)) // Joueur trouvé
			{
				int groupId = player.GroupId;
				
				if(groupId != -1) // Si le joueur est de groupe
				{
					for(int j=0; j<playerList.Count; j++)
					{
						if(i != j) // On cherche des joueurs dans le même groupe
						{
							TeltaLor.PlayerInfo other = playerList[j];
							
							GalvinorAccount accP;
							GalvinorAccount acc;
							// Autre joueur trouvé dans le groupe
							if(other.GroupId == groupId && other.IsConnected && this.TryGetValue(pseudo, out accP) && this.TryGetValue(other.Name, out acc) && accP.currentRoom.instance == acc.currentRoom.instance)
							{
								connectedPlayersFromGroupInSameRoom.Add(acc.peerOnLobby);
							}
						}
					}
				}
				break;
			}
		}
		return connectedPlayersFromGroupInSameRoom;
	}
	
	public string GetLoginDisplayFromId(int id)
	{
		GalvinorAccount account;
		if(this.idList.TryGetValue(id, out account))
		{
			return account.player.LoginDisplay;
		}
		// Returns an empty string for an unknown id.
		return string.Empty;
	}
	
	public GalvinorAccount GetAccountFromId(int id)
	{
		GalvinorAccount account;
		if(this.idList.TryGetValue(id, out account))
		{
			return account;
		}
		return null;
	}
	
	
	// Fonctions RPC pour le lobby
	
	[RPC]
	public void GetAllPlayers(LobbyMessageInfo info)
	{
		// Sends the requester every PlayerInfo in the static list.
		Lobby.RPC("ReceiveAllPlayers", info.sender, true, playerList.ToArray());
	}
	
	[RPC]
	public void SetPlayerDescription(string descr, LobbyMessageInfo info)
	{
		GalvinorAccount account;
		// Only a sender bound by Connect can edit; the description is saved, changed in memory,
		// and the whole player is resent with LoadUser.
		if(this.peerList.TryGetValue(info.sender, out account))
		{
			this.StartCoroutine(MySQLAccess.EditDescriptionPlayer(account.player.PlayerId, descr));
			account.player.Description = descr;
			Lobby.RPC("LoadUser", account.peerOnLobby, account.player);
		}
	}
	
	/// <summary>
	/// Adds prestige to the player and, when the player has a group, to the group's data too. Each
	/// connected member in membres slots 0 to 3 receives AddGroupePrestige, so membres needs at
	/// least four slots. A connected player then also receives its own AddPrestige.
	/// </summary>
	public void AddPrestigeToAccount(GalvinorAccount oa, int prestige)
	{
		oa.player.Prestige += prestige;
		this.StartCoroutine(
			MySQLAccess.AddPrestigeToPlayer(
				oa.player,
				prestige
			)
		);
		
		// Prestige de groupe
		if(oa.player.Groupe != null)
		{
			oa.player.Groupe.data.prestige += prestige;
			// On synchronise le prestige du groupe
			if(oa.player.Groupe.membres[0] != null && oa.player.Groupe.membres[0].IsConnected())
			{
				Lobby.RPC("AddGroupePrestige", oa.player.Groupe.membres[0].peerOnLobby, prestige);
			}
			if(oa.player.Groupe.membres[1] != null && oa.player.Groupe.membres[1].IsConnected())
			{
				Lobby.RPC("AddGroupePrestige", oa.player.Groupe.membres[1].peerOnLobby, prestige);
			}
			if(oa.player.Groupe.membres[2] != null && oa.player.Groupe.membres[2].IsConnected())
			{
				Lobby.RPC("AddGroupePrestige", oa.player.Groupe.membres[2].peerOnLobby, prestige);
			}
			if(oa.player.Groupe.membres[3] != null && oa.player.Groupe.membres[3].IsConnected())
			{
				Lobby.RPC("AddGroupePrestige", oa.player.Groupe.membres[3].peerOnLobby, prestige);
			}
		}
		
		if(oa.IsConnected())
		{
			Lobby.RPC("AddPrestige", oa.peerOnLobby, prestige);
		}
	}
	
	
	[RPC]
	public void BuyObject(int idObject, LobbyMessageInfo info)
	{
		GalvinorAccount account;
		TalnoNor.ShopObject currentObject;
		// Any failed condition rejects the purchase silently. For example, a player with 30 ecus
		// buying an item priced 25 passes if class and prestige fit, ends with 5 ecus, and owns
		// the object unfitted.
		if(this.peerList.TryGetValue(info.sender, out account) && this.objMan.allObjects.TryGetValue(idObject, out currentObject) // Ok compte et objet
			&& !account.player.objects.Contains(idObject) // L'objet n'est pas déja en possession
			&& currentObject.IsAvailableForClass(account.player.Type) && account.player.Prestige >= currentObject.prestige // Verif classe et prestige
			&& account.player.Ecus >= currentObject.shopPrice && currentObject.type != TalnoNor.ShopObjectType.Quest // Le joueur a l'argent
		)
		{
			// The price is passed as a negative amount to deduct it.
			this.StartCoroutine(MySQLAccess.AddEcusToPlayer(account.player.PlayerId, -currentObject.shopPrice)); // On actualise l'objet en BDD
			this.StartCoroutine(MySQLAccess.AddObjectToPlayer(account.player.PlayerId, idObject)); // On actualise l'objet en BDD
			account.player.objects.Add(idObject);
			account.player.objectsFitted.Add(false);
			account.player.Ecus -= currentObject.shopPrice;
			
			// The room server is told which player gained the object, while the buyer's own client
			// gets only the object id and the ecus change.
			Lobby.RPC("AddObject",account.currentRoom.server, account.player.PlayerId, idObject);
			Lobby.RPC("AddObject",info.sender, idObject);
			Lobby.RPC("AddEcus",info.sender, -currentObject.shopPrice);			
		}
	}
	
	[RPC]
	public void EquipeObject(int idObject, bool equipe, LobbyMessageInfo info)
	{
		bool success = false;
		int saveId = -1; // contient l'id de l'objet déjà équipé, s'il y en a un
		
		GalvinorAccount account = this.GetAccount(info.sender);
		// Only owned objects can be equipped; i is kept as the object's index into the parallel
		// objectsFitted list.
		for(int i=0; i<account.player.objects.Count; i++)
		{
			if(account.player.objects[i] == idObject)
			{			
				TalnoNor.ShopObject currentObject;
				if(this.objMan.allObjects.TryGetValue(idObject, out currentObject))
				{
					// A Top, Pants or Shoes item succeeds only when it differs from the current
					// slot id_unity, and saveId keeps the previous value. An Accessoire always
					// succeeds and touches no slot. For example, with top 4, a top whose id_unity
					// is 6 sets top to 6 with saveId 4.
					if(currentObject.type == TalnoNor.ShopObjectType.Top && account.player.top != currentObject.id_unity)
					{
						success = true;
						saveId = account.player.top;
						account.player.top = currentObject.id_unity;
					}
					if(currentObject.type == TalnoNor.ShopObjectType.Pants && account.player.pants != currentObject.id_unity)
					{
						success = true;
						saveId = account.player.pants;
						account.player.pants = currentObject.id_unity;
					}
					if(currentObject.type == TalnoNor.ShopObjectType.Shoes && account.player.shoes != currentObject.id_unity)
					{
						success = true;
						saveId = account.player.shoes;
						account.player.shoes = currentObject.id_unity;
					}
					if(currentObject.type == TalnoNor.ShopObjectType.Accessoire)
					{
						success = true;
					}
					
					if(success)
					{
						account.player.objectsFitted[i] = equipe;
						// Mise à jour de la BDD
						this.StartCoroutine(MySQLAccess.EquipeObject(account.player, account.player.PlayerId, idObject, equipe));
						
						// Si l'objet correspond à un top, pantalon, chaussure => Plus déséquiper l'ancienne pièce
						if(currentObject.type != TalnoNor.ShopObjectType.Accessoire)
						{
							// The previously worn piece is found from its type, its saved id_unity
							// and the new object's genre, and is marked unfitted in both the
							// database and memory.
							TalnoNor.ShopObject oldCurrentObject = objMan.GetObjectByTypeAndUnityId(currentObject.type, saveId, currentObject.genre);
							for(int j=0; j<account.player.objects.Count; j++)
							{
								if(account.player.objects[j] == oldCurrentObject.id && account.player.objectsFitted[j])
								{
									this.StartCoroutine(MySQLAccess.EquipeObject(account.player, account.player.PlayerId, oldCurrentObject.id, false));
									account.player.objectsFitted[j] = false;
									break;
								}
							}
						}
						// The room server gets the type as an int together with id_unity, so it
						// can update the player's look.
						Lobby.RPC("EquipeObject", account.currentRoom.server, account.player.PlayerId, idObject, (int)currentObject.type, currentObject.id_unity, equipe);
					}
				}
				break;
			}
		}
	}
}
