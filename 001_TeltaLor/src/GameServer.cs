/*
 * Runs one room instance of the game server. It reads its room number from the scene name and
 * starts the uLink server on the uZone-assigned port. InitState then holds back the lobby
 * connection until the server, the character-info list and both object managers on the same
 * GameObject have finished loading. After that the lobby drives most work through RPCs: it queues
 * arriving players in pendingPlayers, which uLink_OnPlayerConnected consumes to spawn the matching
 * avatar, and PNJs are spawned and removed through InstantiatePNJ and DestroyPNJ. playerList is
 * the shared roster that the per-player RPCs search by PlayerId or Name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class GameServer : uLink.MonoBehaviour
{
	/// <summary>
	/// Connected players. It is searched linearly by PlayerId or Name, and AddNewPlayer is the only
	/// method here that adds to it.
	/// </summary>
	public List<PlayerOnServer> playerList;

	/// <summary>
	/// Players announced by the lobby but not yet connected. Each entry is removed by
	/// uLink_OnPlayerConnected once a client with the same login connects.
	/// </summary>
	public List<PlayerRequestor> pendingPlayers;

	/// <summary>
	/// Never assigned in this class. DestroyPNJ and NewEventOnServer compare its names against
	/// lowercased strings.
	/// </summary>
	public List<PNJ> PNJNameList;

	/// <summary>
	/// Spawned PNJ components: InstantiatePNJ adds to it and DestroyPNJ removes from it, alongside
	/// the IsPresent flags in PNJNameList.
	/// </summary>
	public List<PNJOnServer> PNJList;

	public InteractiveObjectManager interactManager;

	public PorteLegendeManager porteManager;

	public GalvinorLocation currentLocation;

	public GameObject proxyHomme;

	public GameObject ownerHomme;

	public GameObject creatorHomme;

	public GameObject proxyFemme;

	public GameObject ownerFemme;

	public GameObject creatorFemme;

	public string instanceID;

	public string lobbyIP = "127.0.0.1";

	public int lobbyPort = 45000;

	public int maxConnections = 40;

	public int level;

	public GameObject[] entrances;

	/// <summary>
	/// Set once uLink reports the server is up; it is one of the four conditions InitState checks.
	/// </summary>
	private bool initialized;

	private bool initPNJDone;

	/// <summary>
	/// Set when gcList has finished loading.
	/// </summary>
	private bool initPnjList;

	/// <summary>
	/// Character records loaded in Start; NewEventOnServer filters them by RoomId and by show or
	/// hide event id.
	/// </summary>
	private List<TeltaLor.GameCharacterInfo> gcList;

	public bool InitPNJDone
	{
		get
		{
			return this.initPNJDone;
		}
		set
		{
			this.initPNJDone = value;
		}
	}

	public void Awake()
	{
		Application.targetFrameRate = 300;
		uLink.Network.isAuthoritativeServer = true;
		uLink.Network.useDifferentStateForOwner = true;
		// The six prefabs are the proxy, owner and creator views for each gender, passed together
		// to Network.Instantiate when a player spawns.
		this.proxyHomme = Resources.Load<GameObject>("Homme@Proxy");
		this.ownerHomme = Resources.Load<GameObject>("Homme@Owner");
		this.creatorHomme = Resources.Load<GameObject>("Homme@Creator");
		this.proxyFemme = Resources.Load<GameObject>("Femme@Proxy");
		this.ownerFemme = Resources.Load<GameObject>("Femme@Owner");
		this.creatorFemme = Resources.Load<GameObject>("Femme@Creator");
		// The room number comes from the scene name: "s12_server" loses "_server" and then every
		// "s", leaving "12". Any other letters left in the name would make int.Parse throw.
		this.level = int.Parse(Application.loadedLevelName.Replace("_server", string.Empty).Replace("s", string.Empty));
	}

	private void Start()
	{
		this.PNJList = new List<PNJOnServer>();
		this.porteManager = base.GetComponent<PorteLegendeManager>();
		this.interactManager = base.GetComponent<InteractiveObjectManager>();
		this.playerList = new List<PlayerOnServer>(this.maxConnections);
		this.pendingPlayers = new List<PlayerRequestor>(this.maxConnections);
		Debug.LogError("Started3");
		Debug.LogError((!uZone.InstanceManager.Server.isInitialized) ? "NoInit" : "Init");
		Debug.LogError((!uZone.InstanceManager.Server.isConnected) ? "Disconn" : "Conn");
		// Called directly rather than from a uZone event. It reads the lobby address from the
		// command line and starts the uLink server, whose uLink_OnServerInitialized later sets
		// initialized.
		this.uZone_OnConnected(uZone.InstanceManager.Server.instanceId);
		this.gcList = new List<TeltaLor.GameCharacterInfo>();
		// Loads asynchronously; GameCharacterInfosLoaded then marks the list ready and retries
		// InitState.
		base.StartCoroutine(MySQLAccess.GetGameCharacterInfos(this.gcList, new MySQLAccess.GetGameCharacterInfosDelegate(this.GameCharacterInfosLoaded)));
		this.currentLocation = MySQLAccess.GetGalvinorLocation(this.level);
		if (this.currentLocation == null)
		{
			Debug.LogError("Current game location not found in bdd!!!");
		}
	}

	public void GameCharacterInfosLoaded()
	{
		this.initPnjList = true;
		this.InitState();
	}

	private void uZone_OnInstanceStarted(uZone.GameInstance instance)
	{
		Debug.LogError("Instance de " + instance.type + " cree");
	}

	private void Update()
	{
	}

	/// <summary>
	/// Retried from each loader callback, so it proceeds only on a call where all four flags are
	/// true.
	/// </summary>
	public void InitState()
	{
		if (this.initialized && this.initPnjList && this.porteManager.initialized && this.interactManager.initialized)
		{
			// Runs after the managers have finished because AddPorte and AddInteractiveObject tag
			// arrival objects "Entrance" while loading, and those tags are what this search finds.
			// entrances[0] becomes the default spawn point.
			this.entrances = GameObject.FindGameObjectsWithTag("Entrance");
			uLobby.Lobby.AddListener(this);
			uLobby.Lobby.ConnectAsServer(this.lobbyIP, this.lobbyPort);
		}
	}

	private void OnDestroy()
	{
		uLobby.Lobby.RemoveListener(this);
	}

	/// <summary>
	/// Scans for "-LobbyIP value" and "-LobbyPort value" pairs. A port that does not parse, such as
	/// "-LobbyPort abc", keeps the current value, 45000 by default.
	/// </summary>
	private void FillLobbyParametersFromCommandLine()
	{
		Debug.LogError("FillLobbyIpAndPort!");
		for (int i = 0; i < uZone.InstanceManager.Server.cmdArgs.Length; i++)
		{
			if (uZone.InstanceManager.Server.cmdArgs[i] == "-LobbyIP")
			{
				this.lobbyIP = uZone.InstanceManager.Server.cmdArgs[i + 1];
			}
			if (uZone.InstanceManager.Server.cmdArgs[i] == "-LobbyPort")
			{
				int port;
				if (int.TryParse(uZone.InstanceManager.Server.cmdArgs[i + 1], out port))
				{
					this.lobbyPort = port;
				}
			}
		}
	}

	public void uZone_OnConnected(string id)
	{
		Debug.LogError("uzone connected : listening port set at " + uZone.InstanceManager.Server.gameServerPort + " with " + this.maxConnections + "connections max");
		this.instanceID = id;
		this.FillLobbyParametersFromCommandLine();
		// maxConnections also set the initial capacity of playerList and pendingPlayers in Start.
		uLink.Network.InitializeServer(this.maxConnections, uZone.InstanceManager.Server.gameServerPort);
	}

	private void uZone_OnDisconnected()
	{
		Debug.LogError("uzone disconnected");
	}

	private void uLink_OnServerInitialized()
	{
		Debug.LogError("on ulink init");
		this.initialized = true;
		this.InitState();
	}

	private void uLink_OnServerUninitialized()
	{
		Debug.LogError("on ulink uninit");
	}

	private void uLink_OnPlayerApproval(uLink.NetworkPlayerApproval approval)
	{
		// The room number is handed back to the client as approval data.
		approval.Approve(new object[]
		{
			this.level
		});
	}

	private void uZone_OnTerminate()
	{
		Debug.LogError("uzone terminate");
	}

	private void uLobby_OnConnected()
	{
		Debug.LogError("on lobby connected");
		// Registers this instance with the lobby under the id captured in uZone_OnConnected.
		uLobby.Lobby.RPC("RegisterInstance", uLobby.Lobby.lobby, new object[]
		{
			this.instanceID
		});
	}

	private void uLink_OnPlayerConnected(uLink.NetworkPlayer player)
	{
		Debug.LogError("On player connected");
		// The login string is matched against pendingPlayers by Name. A client with no pending
		// entry stays connected but gets no avatar.
		string login = player.loginData.ReadString();
		if (login != null)
		{
			// Only the first matching entry is used and then removed, so a second entry queued for
			// the same name waits for a later connection.
			for (int i = 0; i < this.pendingPlayers.Count; i++)
			{
				if (this.pendingPlayers[i].info.Name == login)
				{
					// A named entrance spawns the player at the object of that name, using its
					// rotation, and falls back to entrances[0] if no name matches. "start" instead
					// places the player at entrances[0] plus the saved info.position offset, with
					// identity rotation.
					if (this.pendingPlayers[i].entrance != "start")
					{
						GameObject spawnPoint = this.entrances[0];
						for (int j = 0; j < this.entrances.Length; j++)
						{
							if (this.entrances[j].name == this.pendingPlayers[i].entrance)
							{
								spawnPoint = this.entrances[j];
								break;
							}
						}
						Debug.LogError("Instantie joueur");
						if (this.pendingPlayers[i].info.Gender == TeltaLor.PlayerGender.Homme)
						{
							uLink.Network.Instantiate<TeltaLor.PlayerInfo>(player, this.proxyHomme, this.ownerHomme, this.creatorHomme, spawnPoint.transform.position, spawnPoint.transform.rotation, uLink.NetworkGroup.unassigned, this.pendingPlayers[i].info);
						}
						else
						{
							uLink.Network.Instantiate<TeltaLor.PlayerInfo>(player, this.proxyFemme, this.ownerFemme, this.creatorFemme, spawnPoint.transform.position, spawnPoint.transform.rotation, uLink.NetworkGroup.unassigned, this.pendingPlayers[i].info);
						}
					}
					else
					{
						GameObject spawnPoint = this.entrances[0];
						Debug.LogError(this.entrances[0].name);
						if (this.pendingPlayers[i].info.Gender == TeltaLor.PlayerGender.Homme)
						{
							uLink.Network.Instantiate<TeltaLor.PlayerInfo>(player, this.proxyHomme, this.ownerHomme, this.creatorHomme, spawnPoint.transform.position + this.pendingPlayers[i].info.position, Quaternion.identity, uLink.NetworkGroup.unassigned, this.pendingPlayers[i].info);
						}
						else
						{
							uLink.Network.Instantiate<TeltaLor.PlayerInfo>(player, this.proxyFemme, this.ownerFemme, this.creatorFemme, spawnPoint.transform.position + this.pendingPlayers[i].info.position, Quaternion.identity, uLink.NetworkGroup.unassigned, this.pendingPlayers[i].info);
						}
					}
					uLobby.Lobby.RPC("PlayerEnteredInRoom", uLobby.Lobby.lobby, new object[]
					{
						login,
						uZone.InstanceManager.Server.instanceId
					});
					// A Trigger of -1 means the location has no event. Otherwise the event is sent
					// only if the player lacks it: Trigger 7 reaches the lobby only when
					// info.events does not contain 7.
					if (this.currentLocation != null && this.currentLocation.Trigger != -1 && !this.pendingPlayers[i].info.events.Contains(this.currentLocation.Trigger))
					{
						uLobby.Lobby.RPC("ServerEvent", uLobby.Lobby.lobby, new object[]
						{
							this.pendingPlayers[i].info.PlayerId,
							this.currentLocation.Trigger
						});
					}
					this.InitPNJ(this.pendingPlayers[i].info.Name);
					this.pendingPlayers.RemoveAt(i);
					break;
				}
			}
		}
	}

	/// <summary>
	/// A newcomer whose GroupId is not -1 replays the openedDoors of the first listed player in the
	/// same group before joining the roster. Members after that first one are not consulted.
	/// </summary>
	public void AddNewPlayer(PlayerOnServer player)
	{
		if (player.player.GroupId != -1)
		{
			for (int i = 0; i < this.playerList.Count; i++)
			{
				if (this.playerList[i].player.GroupId == player.player.GroupId)
				{
					for (int j = 0; j < this.playerList[i].openedDoors.Count; j++)
					{
						player.OpenPorteLegendeOther(this.playerList[i].openedDoors[j], this.playerList[i], false);
					}
					break;
				}
			}
		}
		this.playerList.Add(player);
	}

	private void uLink_OnPlayerDisconnected(uLink.NetworkPlayer player)
	{
		Debug.LogError("On player disconnected");
		// localData may be null for a client that never got a PlayerOnServer. Network objects and
		// RPCs are cleared either way, but the lobby is notified only for a known player.
		PlayerOnServer playerOnServer = (PlayerOnServer)player.localData;
		if (this.playerList.Remove(playerOnServer))
		{
			Debug.LogError("Player disconnected");
		}
		uLink.Network.DestroyPlayerObjects(player);
		uLink.Network.RemoveRPCs(player);
		if (playerOnServer == null)
		{
			return;
		}
		uLobby.Lobby.RPC("PlayerQuitTheRoom", uLobby.Lobby.lobby, new object[]
		{
			playerOnServer.player.Name,
			uZone.InstanceManager.Server.instanceId
		});
		uLobby.Lobby.RPC("QuitDialogue", uLobby.Lobby.lobby, new object[]
		{
			-1,
			playerOnServer.player.Name
		});
	}

	/// <summary>
	/// Hands the move to the lobby first, then tells the client with GoingToChangeRoom.
	/// ForceTeleport does the same without an entrance, and ThroughLegend only notifies the lobby.
	/// </summary>
	public void SendPlayerAway(PlayerOnServer p, int roomId, string entrance)
	{
		Debug.LogError("SendPlayerAway");
		uLobby.Lobby.RPC(uLobby.LobbyMessageFlags.doNotCompress, "ChangeRoom", uLobby.Lobby.lobby, new object[]
		{
			p.player.Name,
			roomId,
			entrance
		});
		p.networkView.RPC("GoingToChangeRoom", p.net);
	}

	public void ThroughLegend(PlayerOnServer p, PorteDeLegende porte)
	{
		Debug.LogError("ChangeLegend");
		uLobby.Lobby.RPC(uLobby.LobbyMessageFlags.doNotCompress, "ChangeLegend", uLobby.Lobby.lobby, new object[]
		{
			p.player.Name,
			porte.id_arrivee,
			porte.ref_unity_arrivee,
			porte.eventTriggered
		});
	}

	public void ForceTeleport(PlayerOnServer p, int room)
	{
		uLobby.Lobby.RPC(uLobby.LobbyMessageFlags.doNotCompress, "ForceChangeRoom", uLobby.Lobby.lobby, new object[]
		{
			p.player.Name,
			room
		});
		p.networkView.RPC("GoingToChangeRoom", p.net);
	}

	/// <summary>
	/// Only sends requests. For each PNJ not yet present whose "PNJ_Pos_" dummy exists, the lobby
	/// gets its name, position, room and the player's name. Spawning happens only in
	/// InstantiatePNJ.
	/// </summary>
	public void InitPNJ(string playerName)
	{
		for (int i = 0; i < this.PNJNameList.Count; i++)
		{
			if (!this.PNJNameList[i].IsPresent)
			{
				string pnjName = this.PNJNameList[i].name;
				GameObject pnjPos = GameObject.Find("PNJ_Pos_" + pnjName);
				if (!pnjPos)
				{
					Debug.LogError("PNJ_Pos_" + pnjName + " dummy not found");
					continue;
				}
				Debug.LogError("PNJ_Pos_" + pnjName + " dummy found");
				uLobby.Lobby.RPC("ShouldAddPNJ", uLobby.Lobby.lobby, new object[]
				{
					this.PNJNameList[i].name,
					pnjPos.transform.position,
					this.level,
					playerName
				});
			}
		}
	}

	/// <summary>
	/// Spawns the first absent PNJ whose name equals charac.Name exactly, at its dummy's position
	/// and rotation. IsPresent is set first, so a repeated request for the same name is ignored.
	/// </summary>
	[RPC]
	public void InstantiatePNJ(TeltaLor.GameCharacter charac)
	{
		for (int i = 0; i < this.PNJNameList.Count; i++)
		{
			if (this.PNJNameList[i].name.Equals(charac.Name) && !this.PNJNameList[i].IsPresent)
			{
				GameObject pnjPos = GameObject.Find("PNJ_Pos_" + charac.Name);
				this.PNJNameList[i].IsPresent = true;
				PNJOnServer pnj = uLink.Network.Instantiate<TeltaLor.GameCharacter>(this.PNJNameList[i].proxyPrefab, this.PNJNameList[i].ownerPrefab, pnjPos.transform.position, pnjPos.transform.rotation, uLink.NetworkGroup.unassigned, charac).GetComponent<PNJOnServer>();
				this.PNJList.Add(pnj);
				// Every connected player gets one new false entry in closeCharac for the spawned
				// PNJ.
				for (int j = 0; j < this.playerList.Count; j++)
				{
					this.playerList[j].closeCharac.Add(false);
				}
				break;
			}
		}
	}

	/// <summary>
	/// The incoming name is lowercased before comparing, and the scene object is found by Unity's
	/// default clone name: prefab "X" gives "X(Clone)". State changes only when that object is
	/// found: IsPresent is cleared, each player's button is removed, the list entry is dropped and
	/// the network object is destroyed.
	/// </summary>
	[RPC]
	public void DestroyPNJ(string name)
	{
		Debug.LogError("DeletePNJ CB");
		for (int i = 0; i < this.PNJNameList.Count; i++)
		{
			if (this.PNJNameList[i].name.Equals(name.ToLower()) && this.PNJNameList[i].IsPresent)
			{
				Debug.LogError("PNJToDelete");
				GameObject pnjObject = GameObject.Find(this.PNJNameList[i].ownerPrefab.name + "(Clone)");
				if (pnjObject)
				{
					Debug.LogError("DeletePNJ");
					this.PNJNameList[i].IsPresent = false;
					for (int j = 0; j < this.playerList.Count; j++)
					{
						this.playerList[j].DeleteBtnPNJ(name);
					}
					this.PNJList.Remove(pnjObject.GetComponent<PNJOnServer>());
					uLink.Network.Destroy(pnjObject);
				}
			}
		}
	}

	/// <summary>
	/// StartingPlayer and PreparePlayerArriving both queue the player only when the message came
	/// from the lobby; they differ only in logging.
	/// </summary>
	[RPC]
	public void StartingPlayer(TeltaLor.PlayerInfo player, string entranceID, uLobby.LobbyMessageInfo info)
	{
		if (info.sender == uLobby.LobbyPeer.lobby)
		{
			this.pendingPlayers.Add(new PlayerRequestor(player, entranceID));
		}
	}

	[RPC]
	public void PreparePlayerArriving(TeltaLor.PlayerInfo player, string entranceID, uLobby.LobbyMessageInfo info)
	{
		if (info.sender == uLobby.LobbyPeer.lobby)
		{
			this.pendingPlayers.Add(new PlayerRequestor(player, entranceID));
			Debug.LogError("Add pending : " + player.Name);
		}
	}

	/// <summary>
	/// Lobby-only: redirects a connected player's client to another server address, and ignores
	/// unknown logins.
	/// </summary>
	[RPC]
	public void SendPlayerToRoom(string login, string ip, int port, uLobby.LobbyMessageInfo info)
	{
		if (info.sender == uLobby.LobbyPeer.lobby)
		{
			for (int i = 0; i < this.playerList.Count; i++)
			{
				if (this.playerList[i].player.Name == login)
				{
					uLink.Network.RedirectConnection(this.playerList[i].net, ip, port);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sends one lobby request per configured PNJ, whether present or not.
	/// </summary>
	[RPC]
	public void DownloadVideosLocation(string playerId)
	{
		for (int i = 0; i < this.PNJNameList.Count; i++)
		{
			uLobby.Lobby.RPC("DownloadVideosPNJ", uLobby.Lobby.lobby, new object[]
			{
				this.PNJNameList[i].name,
				playerId
			});
		}
	}

	/// <summary>
	/// Records the event for the player, then asks the lobby again about every PNJ of this room
	/// whose record shows or hides on that event. For example, evId 5 matches records with
	/// ShowEventId or HideEventId 5 and RoomId equal to level. Present PNJs are included, unlike in
	/// InitPNJ.
	/// </summary>
	[RPC]
	public void NewEventOnServer(int playerId, int evId)
	{
		for (int i = 0; i < this.playerList.Count; i++)
		{
			if (this.playerList[i].player.PlayerId == playerId)
			{
				this.playerList[i].player.events.Add(evId);
				for (int j = 0; j < this.PNJNameList.Count; j++)
				{
					for (int k = 0; k < this.gcList.Count; k++)
					{
						if (this.gcList[k].RoomId == this.level && this.PNJNameList[j].name == this.gcList[k].CharacName.ToLower() && (this.gcList[k].HideEventId == evId || this.gcList[k].ShowEventId == evId))
						{
							GameObject pnjPos = GameObject.Find("PNJ_Pos_" + this.PNJNameList[j].name);
							if (pnjPos)
							{
								Debug.LogError("CheckPNJAfterEvent");
								uLobby.Lobby.RPC("ShouldAddPNJ", uLobby.Lobby.lobby, new object[]
								{
									this.gcList[k].CharacName.ToLower(),
									pnjPos.transform.position,
									this.level,
									this.playerList[i].player.Name
								});
							}
						}
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// objects and objectsFitted are parallel lists, and each new object starts unfitted.
	/// </summary>
	[RPC]
	public void AddObject(int playerId, int idObject)
	{
		for (int i = 0; i < this.playerList.Count; i++)
		{
			if (this.playerList[i].player.PlayerId == playerId)
			{
				this.playerList[i].player.objects.Add(idObject);
				this.playerList[i].player.objectsFitted.Add(false);
				break;
			}
		}
	}

	/// <summary>
	/// The slot is chosen by type: Top, Pants and Shoes set top, pants or shoes to idUnity, and any
	/// other type changes nothing.
	/// </summary>
	[RPC]
	public void EquipeObject(int playerId, int idObject, int type, int idUnity, bool equipe)
	{
		for (int i = 0; i < this.playerList.Count; i++)
		{
			if (this.playerList[i].player.PlayerId == playerId)
			{
				if (type == (int)TalnoNor.ShopObjectType.Top)
				{
					this.playerList[i].player.top = idUnity;
				}
				if (type == (int)TalnoNor.ShopObjectType.Pants)
				{
					this.playerList[i].player.pants = idUnity;
				}
				if (type == (int)TalnoNor.ShopObjectType.Shoes)
				{
					this.playerList[i].player.shoes = idUnity;
				}
				break;
			}
		}
	}

	/// <summary>
	/// A GroupId of -1 means no group, which AddNewPlayer reads when a player joins.
	/// </summary>
	[RPC]
	public void ChangeGroupeId(int playerId, int groupId)
	{
		for (int i = 0; i < this.playerList.Count; i++)
		{
			if (this.playerList[i].player.PlayerId == playerId)
			{
				this.playerList[i].player.GroupId = groupId;
				break;
			}
		}
	}
}
