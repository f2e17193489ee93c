/*
 * Server-side state and logic for one connected player in a room. Start sizes per-object flag
 * lists to match the server's interactive-object and PNJ lists, then registers the player with
 * GameServer and PathFindManager. Once the OwnerInit RPC sets playerInit, Update checks each frame
 * whether the player is near legend doors, PNJs and interactive objects, and sends button and
 * visibility RPCs to the owning client only when a flag changes. Clicks from the client arrive
 * through the ClickAction and MovePlayer RPCs. These lead to a zone change (ValideTraverse), a
 * legend door, a detail panel or a pending conversation, and a pending conversation is only sent
 * to the lobby once the pathfinder reports arrival.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerOnServer : uLink.MonoBehaviour {
	/// <summary>
	/// Cooldown in milliseconds, measured from Awake. If the object was created at 5000 and a zone
	/// change comes in at 5600, the difference is 600, which is under 1000, so ValideTraverse
	/// refuses it.
	/// </summary>
	private const ulong HANDOVER_COOLDOWN = 1000;
	/// <summary>
	/// Set just before SendPlayerAway so that any later ValideTraverse call on this object returns
	/// early.
	/// </summary>
	public bool isAlreadyHandovering = false;
	public TeltaLor.PlayerInfo player;
	/// <summary>
	/// Name of the PNJ picked by a PNJ click; it is sent with StartConversation once the player
	/// reaches the destination.
	/// </summary>
	private string pnjName = string.Empty;
	/// <summary>
	/// Owning client. Every per-player RPC in this class is sent to this player, and it is assigned
	/// in uLink_OnNetworkInstantiate.
	/// </summary>
	public uLink.NetworkPlayer net;
	public PathFindManager pathFindManager;
	private ulong timeWhenCreated;
	public GameServer server;
	private CharacterController character;
	public Animator animController;
	public bool hasClicked = false;
	private Vector3 lookAt = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// Timestamp of the last accepted MovePlayer message; messages with an equal or older timestamp
	/// are dropped.
	/// </summary>
	private double serverLastTimestamp;
	private bool startConversationAsked;
	private bool isGoingToPnj;
	/// <summary>
	/// Conversation id received through GoToPnj and sent with JoinConversation on arrival; it is -1
	/// until then.
	/// </summary>
	private int convId=-1;
	public bool clickedOnExit;

	public RoomEntrance lastClicked;
	public RoomEntrance collidingEntrance;

	/// <summary>
	/// openedDoors and closeDoors grow together, so index i refers to the same door in both, and
	/// that index is also the one sent to the client.
	/// </summary>
	public List<PorteDeLegende> openedDoors;
	public List<bool> closeDoors;
	/// <summary>
	/// closeInteract and closeInteractHide are indexed by position in
	/// server.interactManager.interactList, and closeCharac by position in server.PNJList. A true
	/// value in closeInteractHide means the client currently has that object hidden.
	/// </summary>
	public List<bool> closeInteract;
	public List<bool> closeInteractHide;
	public List<bool> closeCharac;
	/// <summary>
	/// Single-bit layer masks built from layer indices in Start, for example layer 9 gives 1
	/// &lt;&lt; 9 = 512.
	/// </summary>
	private int survolDoor;
	private int legendeDoor;

	public Vector3 LookAt
	{
		get { return lookAt; }
		set { lookAt = value; }
	}

	/// <summary>
	/// Runs before Start, so the handover cooldown counts from the moment the object is created.
	/// </summary>
	private void Awake(){
		this.timeWhenCreated = uLink.Network.timeInMillis;
	}

	void Start () {
		// The flag lists are sized once from the server's lists as they are at this moment, so
		// their indices only stay valid while those lists keep the same order and length.
		closeDoors 		= new List<bool>();
		closeInteract	= new List<bool>();
		closeInteractHide	= new List<bool>();
    	closeCharac		= new List<bool>();
		survolDoor 	= (1 << LayerMask.NameToLayer("SurvolPorte"));
		legendeDoor 		= (1 << LayerMask.NameToLayer("PorteLegende"));

		// Finds the server by object name; if no object is named GameServer, Start throws a
		// NullReferenceException here.
		server = GameObject.Find("GameServer").GetComponent<GameServer>();
		
		character = GetComponent<CharacterController>();
		
		// Deactivates the skinned mesh children of this server-side copy.
		foreach (SkinnedMeshRenderer child in GetComponentsInChildren(typeof(SkinnedMeshRenderer)))
			child.gameObject.SetActive(false);

		openedDoors = new List<PorteDeLegende>();
		for(int i = 0; i < server.interactManager.interactList.Count; i++) {
			closeInteract.Add(false);
    		closeInteractHide.Add(true);
		}
		for(int i = 0; i < server.PNJList.Count; i++) {
    		closeCharac.Add(false);
		}

		server.AddNewPlayer(this);
		pathFindManager = server.GetComponent<PathFindManager>();
		pathFindManager.AddPlayer(gameObject);
		// The destination is set twice, ending on a point 0.1 units along x, so the pathfinder
		// starts with a destination right beside the spawn point.
		Vector3 targetPos = new Vector3(transform.position.x+.1f, transform.position.y, transform.position.z);
		pathFindManager.SetPlayerDestination(gameObject, transform.position);
		pathFindManager.SetPlayerDestination(gameObject, targetPos);
	}


	/// <summary>
	/// The argument is ignored. Update does nothing until this RPC has been received.
	/// </summary>
	[RPC]
	public void OwnerInit(bool dummy) {
		this.playerInit = true;
	}

	void OnDestroy() {
	   this.pathFindManager.RemovePlayer(gameObject);
	}

	/// <summary>
	/// Only the first PNJ with a matching name is handled, because of the break. The client gets
	/// FarBtn for it, and its flag is removed from closeCharac.
	/// </summary>
	public void DeleteBtnPNJ(string name) {
		  

		  for(int i = 0; i<server.PNJList.Count; i++) {
		    if(server.PNJList[i].Charac.Name == name) {
    			this.networkView.RPC("FarBtn", net, InteractionType.PNJ, i, "PNJ_Pos_"+server.PNJList[i].Charac.Name);
		    	closeCharac.RemoveAt(i);
    			break;
		    }
		  }
	}
	
	bool playerInit;
	void Update () {
		if(!playerInit) return;
		
		// Distances are measured in the horizontal plane because the target's y is replaced with
		// the player's y. For a player at (0,5,0) and a door start at (3,0,0), the distance is 3,
		// which is under 4, so the door counts as near.
		for(int i = 0; i < this.openedDoors.Count; i++) {
			Vector3 pdl_depart = new Vector3(openedDoors[i].depart.transform.position.x, this.gameObject.transform.position.y, openedDoors[i].depart.transform.position.z);
			if(Vector3.Distance(this.gameObject.transform.position, pdl_depart) < 4)
			{
				// NearBtn and FarBtn are sent only when the flag flips, not every frame.
				if(!this.closeDoors[i])
				{
					this.networkView.RPC("NearBtn", net, InteractionType.Legend, i, openedDoors[i].ref_unity_depart);
					this.closeDoors[i] = true;
				}
			}
			else
			{
				if(this.closeDoors[i])
				{
					this.networkView.RPC("FarBtn", net, InteractionType.Legend, i, openedDoors[i].ref_unity_depart);
					this.closeDoors[i] = false;
				}
			}
		}

		for(int i = 0; i < server.PNJList.Count; i++) {
			Vector3 pnj_pos = new Vector3(server.PNJList[i].transform.position.x, this.gameObject.transform.position.y, server.PNJList[i].transform.position.z);
			if(Vector3.Distance(this.gameObject.transform.position, pnj_pos) < 2.5f)
			{
				if(!this.closeCharac[i])
				{
					this.networkView.RPC("NearBtn", net, InteractionType.PNJ, i, "PNJ_Pos_"+server.PNJList[i].Charac.Name);
					this.closeCharac[i] = true;
				}
			}
			else
			{
				if(this.closeCharac[i])
				{
					this.networkView.RPC("FarBtn", net, InteractionType.PNJ, i, "PNJ_Pos_"+server.PNJList[i].Charac.Name);
					this.closeCharac[i] = false;
				}
			}
		}

		// Availability rule: an aventurierOnly object is hidden for any non-Aventurier type.
		// Otherwise a dispoSiEvent other than -1 requires the player to hold that event. A
		// nonDispoSiEvent held by the player hides the object in every case. For example,
		// dispoSiEvent 4 and nonDispoSiEvent 7 with events {4,7} gives false.
		for(int i = 0; i < server.interactManager.interactList.Count; i++) {
					bool displayBtn = false;
					if(this.player.Type != TeltaLor.PlayerClassType.Aventurier
					   && server.interactManager.interactList[i].interact.aventurierOnly) {
					} else if(server.interactManager.interactList[i].interact.dispoSiEvent != -1) {
						// check if player has conditional event
						if(this.player.events.Contains(server.interactManager.interactList[i].interact.dispoSiEvent)) {
							displayBtn = true;
						} else displayBtn = false;
					} else displayBtn = true;
					if(server.interactManager.interactList[i].interact.nonDispoSiEvent != -1
						&& this.player.events.Contains(server.interactManager.interactList[i].interact.nonDispoSiEvent)) {
						displayBtn = false;
					}


					// ShowBtn and HideBtn are sent only on a change of visibility. ChangementZone
					// objects are sent as Zone and all other types as Detail.
					if(displayBtn && this.closeInteractHide[i]) {
						if(server.interactManager.interactList[i].interact.ref_affiche_cache != string.Empty)
							this.networkView.RPC("ShowObject", net, server.interactManager.interactList[i].interact.ref_affiche_cache);
						if(server.interactManager.interactList[i].interact.type != InteractiveObjectType.ChangementZone)
						this.networkView.RPC("ShowBtn", net, InteractionType.Detail, i, server.interactManager.interactList[i].interact.ref_unity);
						else
							this.networkView.RPC("ShowBtn", net, InteractionType.Zone, i, server.interactManager.interactList[i].interact.ref_unity);
						closeInteractHide[i] = false;
					} else if(!displayBtn && !this.closeInteractHide[i]) {
						if(server.interactManager.interactList[i].interact.ref_affiche_cache != string.Empty)
							this.networkView.RPC("HideObject", net, server.interactManager.interactList[i].interact.ref_affiche_cache);
						if(server.interactManager.interactList[i].interact.type != InteractiveObjectType.ChangementZone)
							this.networkView.RPC("HideBtn", net, InteractionType.Detail, i, server.interactManager.interactList[i].interact.ref_unity);
						else
							this.networkView.RPC("HideBtn", net, InteractionType.Zone, i, server.interactManager.interactList[i].interact.ref_unity);
						closeInteractHide[i] = true;
					}


					// Only non-zone objects get distance checks here; zone proximity is handled by
					// OnTriggerEnter and OnTriggerExit.
					if(displayBtn) {
						Vector3 interact_pos = new Vector3(server.interactManager.interactList[i].transform.position.x, this.gameObject.transform.position.y, server.interactManager.interactList[i].transform.position.z);
						if(server.interactManager.interactList[i].interact.type != InteractiveObjectType.ChangementZone) {
							if(Vector3.Distance(this.gameObject.transform.position, interact_pos) < 2.5f) {
								if(!this.closeInteract[i]) {
									this.networkView.RPC("NearBtn", net, InteractionType.Detail, i, server.interactManager.interactList[i].interact.ref_unity);
									this.closeInteract[i] = true;
								}
							} else if(this.closeInteract[i]) {
								this.networkView.RPC("FarBtn", net, InteractionType.Detail, i, server.interactManager.interactList[i].interact.ref_unity);
								this.closeInteract[i] = false;
							}
						}
					}
		}

		// A pending StartConversation is checked first, so at most one lobby request goes out per
		// frame. Both checks need the player within 0.5 of the pathfinder destination.
		if (this.startConversationAsked == true && this.pathFindManager.IsCloseToDestination (this.gameObject, 0.5f)) {
			this.startConversationAsked = false;
			uLobby.Lobby.RPC("StartConversation", uLobby.Lobby.lobby, this.player, this.pnjName);
			this.pathFindManager.SetPlayerLookAt(this.gameObject,this.pnjName);
		} else if (isGoingToPnj == true && this.pathFindManager.IsCloseToDestination (this.gameObject, 0.5f)) {
			isGoingToPnj = false;
			uLobby.Lobby.RPC("JoinConversation", uLobby.Lobby.lobby, this.convId, this.player);
		}
	}

	/// <summary>
	/// The entrance's interact.localID is used as an index into closeInteract, so it has to equal
	/// that object's position in interactList.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		var entrance = other.GetComponent<RoomEntrance>();
		if (entrance != null) {
			collidingEntrance = entrance;
			Debug.LogError("OntriggerEnter");
			Debug.LogError(entrance.name);
			Debug.LogError("entrance interact: "+entrance.interact.ToString());
			Debug.LogError("entrance id: "+entrance.interact.localID);

			if(!closeInteract[entrance.interact.localID]) {
					this.networkView.RPC("NearBtn", net, InteractionType.Zone, entrance.interact.localID, entrance.interact.ref_unity);
					this.closeInteract[entrance.interact.localID] = true;
				}
		} else {
			Debug.LogError("with no entrance or already in collision box");
		}
	}

	void OnTriggerExit(Collider other) {
		RoomEntrance re = other.GetComponent<RoomEntrance>();
		// The button is cleared only when leaving the entrance that was entered last.
		if(re != null && re == collidingEntrance) {
			if(closeInteract[re.interact.localID])
			{
				this.networkView.RPC("FarBtn", net, InteractionType.Zone, re.interact.localID, re.interact.ref_unity);
				this.closeInteract[re.interact.localID] = false;
			}
		}
	}

	/// <summary>
	/// idZone indexes interactList, and the target entrance is read through it. The checks run in
	/// this order: handover already under way, creation cooldown, and, when running as server, that
	/// the owner is still connected.
	/// </summary>
	public void ValideTraverse(int idZone) {
		Debug.LogError("Traverse?");
		RoomEntrance re = server.interactManager.interactList[idZone].interact.re;
		if (this.isAlreadyHandovering) {
			Debug.LogError("already handover");
			return;
		}

		if (uLink.Network.timeInMillis - this.timeWhenCreated < PlayerOnServer.HANDOVER_COOLDOWN) {
			Debug.LogError("room changed too soon");
			return;
		}
		Debug.LogError("not already handover");

		if (uLink.Network.isServer)
		{
			if (!this.networkView.owner.isConnected) return;
		}
		Debug.LogError("well connected");
		// An open zone needs the dispoSiEvent condition met and the nonDispoSiEvent not held. A
		// valideEvent the player lacks is reported to the lobby through ServerEvent before the
		// player is sent away.
		if(!re.interact.aventurierOnly) {
			if(re.interact.dispoSiEvent == -1
				|| (re.interact.dispoSiEvent != -1
				&& this.player.events.Contains(re.interact.dispoSiEvent))) {
				if(re.interact.nonDispoSiEvent == -1
					|| (re.interact.nonDispoSiEvent != -1
					&& !this.player.events.Contains(re.interact.nonDispoSiEvent))) {
					if(re.interact.valideEvent != -1
						&& !player.events.Contains(re.interact.valideEvent))
						uLobby.Lobby.RPC("ServerEvent", uLobby.Lobby.lobby, player.PlayerId, re.interact.valideEvent);
		if(re.interact.valideEvent != -1
			&& !this.player.events.Contains(re.interact.valideEvent))
			uLobby.Lobby.RPC("ServerEvent", uLobby.Lobby.lobby, player.PlayerId, re.interact.valideEvent);
		// Setting the flag before SendPlayerAway means any later traversal request for this object
		// is refused.
		isAlreadyHandovering = true;
		server.SendPlayerAway(this, re.nextLocationId,re.nextEntranceId);
					}
				}
			}
		// Adventurer-only zones go through the same event checks but only for players of type
		// Aventurier; other types get no response.
		if(re.interact.aventurierOnly) {
			if(this.player.Type == TeltaLor.PlayerClassType.Aventurier ) {
				if(re.interact.dispoSiEvent == -1
				   || (re.interact.dispoSiEvent != -1
				        && this.player.events.Contains(re.interact.dispoSiEvent))) {
					if(re.interact.nonDispoSiEvent == -1
					   || (re.interact.nonDispoSiEvent != -1
					       && !this.player.events.Contains(re.interact.nonDispoSiEvent))) {
						if(re.interact.valideEvent != -1
						   && !player.events.Contains(re.interact.valideEvent))
							uLobby.Lobby.RPC("ServerEvent", uLobby.Lobby.lobby, player.PlayerId, re.interact.valideEvent);
		if(re.interact.valideEvent != -1
		   && !this.player.events.Contains(re.interact.valideEvent))
			uLobby.Lobby.RPC("ServerEvent", uLobby.Lobby.lobby, player.PlayerId, re.interact.valideEvent);
		isAlreadyHandovering = true;
		server.SendPlayerAway(this, re.nextLocationId,re.nextEntranceId);
					}
				}
		}
		}
	}

	void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo msg) {
		this.net = msg.networkView.owner;
		// Stores this component on the network player so that code holding the NetworkPlayer can
		// reach it.
		this.net.localData = this;
		// The player's PlayerInfo comes from the instantiation's initial data, and the creation
		// timestamp becomes the first floor for MovePlayer ordering.
		this.player = msg.networkView.initialData.Read<TeltaLor.PlayerInfo>();
		this.serverLastTimestamp = msg.timestamp;
	}

	/// <summary>
	/// Write order is position, velocity, rotation, five appearance ints, then the Walk and Parle
	/// booleans. Any reader must consume them in this exact order.
	/// </summary>
	void uLink_OnSerializeNetworkViewOwner(uLink.BitStream stream, uLink.NetworkMessageInfo info) {
		if (stream.isWriting) {
			// owner as client writes

			stream.Write<Vector3>(this.transform.position);
			stream.Write<Vector3>(this.character.velocity);
			stream.Write<Quaternion>(this.transform.rotation);
			stream.WriteInt32(player.skin);
			stream.WriteInt32(player.hair);
			stream.WriteInt32(player.top);
			stream.WriteInt32(player.pants);
			stream.WriteInt32(player.shoes);
			stream.Write<bool>(this.animController.GetBool("Walk"));
			stream.Write<bool>(this.animController.GetBool("Parle"));

		} else {
			// owner as server reads

		}
	}

	/// <summary>
	/// Writes the same layout as the owner callback above, so all observers decode one format.
	/// </summary>
	void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info) {
		if (stream.isWriting) {
			// server as owner writes
			stream.Write<Vector3>(this.transform.position);
			stream.Write<Vector3>(this.character.velocity);
			stream.Write<Quaternion>(this.transform.rotation);
			stream.WriteInt32(player.skin);
			stream.WriteInt32(player.hair);
			stream.WriteInt32(player.top);
			stream.WriteInt32(player.pants);
			stream.WriteInt32(player.shoes);
			stream.Write<bool>(this.animController.GetBool("Walk"));
			stream.Write<bool>(this.animController.GetBool("Parle"));

		} else {
			// server as client reads
			
		}
	}




	// Synchronize ClickAction
	[RPC]
	private void ClickAction(int id, InteractionType actionType, uLink.NetworkMessageInfo info)
	{
		// RPCs from anyone other than the owning client are ignored.
		if (info.sender != this.networkView.owner)
			return;
		// choose between click action
		switch (actionType)
		{
		case InteractionType.Zone:
			// Each case bounds-checks id against the list it indexes, and an invalid id simply
			// ends the switch.
			if (id < 0 || id >= server.interactManager.interactList.Count)
				break;
			ValideTraverse(id);
			break;
		
		case InteractionType.Legend:
			if (id < 0 || id >= openedDoors.Count)
				break;
			// If the door triggers an event the player does not hold yet, a door with a majorEvent
			// starts a lobby vote instead of letting the player through. In every other case the
			// player passes through the legend door.
			if(openedDoors[id].eventTriggered != -1 &&
			   !this.player.events.Contains(openedDoors[id].eventTriggered)) {
				if(openedDoors[id].majorEvent != -1) {
					uLobby.Lobby.RPC("StartVoteScenarioChoice", uLobby.Lobby.lobby, this.player.PlayerId, this.openedDoors[id].majorEvent);
				} else {
					this.server.ThroughLegend(this, openedDoors[id]);
				}
			} else {
				this.server.ThroughLegend(this, openedDoors[id]);

			}
			
			break;

		case InteractionType.Detail:
			if (id < 0 || id >= server.interactManager.interactList.Count)
				break;
			// A detail click cancels any pending conversation.
			this.startConversationAsked = false;
			ClickDetail(id);
			break;

		case InteractionType.PNJ:
			if (id < 0 || id >= server.PNJList.Count)
				break;
			// Only records the request; StartConversation is sent from Update once the pathfinder
			// reports arrival.
			this.startConversationAsked = true;
			this.pnjName = server.PNJList[id].Charac.Name;
			break;
		
		default:
			break;
		}
	}
	
	/// <summary>
	/// Applies the same availability rules as the buttons in Update. EvenementSimple objects show
	/// no panel but can still report their valideEvent.
	/// </summary>
	public void ClickDetail(int id) {
		InteractiveObject thisObj = server.interactManager.interactList[id].interact;
		if(!thisObj.aventurierOnly
		   || (thisObj.aventurierOnly && this.player.Type == TeltaLor.PlayerClassType.Aventurier)) {
		if(thisObj.dispoSiEvent == -1
		   || (thisObj.dispoSiEvent != -1
		    && this.player.events.Contains(thisObj.dispoSiEvent))) {

			if(thisObj.nonDispoSiEvent == -1
			   || (thisObj.nonDispoSiEvent != -1
			    && !this.player.events.Contains(thisObj.nonDispoSiEvent))) {

					// Cas DESCRIPTION
					if(thisObj.type == InteractiveObjectType.EvenementSimple) {
					} else {
					   Debug.LogError("display");
			              // The description shown is the entry at the player's class type cast to
			              // int.
			              this.networkView.RPC("DisplayDetail", net, thisObj.nom, thisObj.description[(int)player.Type], thisObj.nom_picture, thisObj.type);
					}
					if(thisObj.valideEvent != -1
					   && !this.player.events.Contains(thisObj.valideEvent))
						uLobby.Lobby.RPC("ServerEvent", uLobby.Lobby.lobby, player.PlayerId, thisObj.valideEvent);
			}
		}
		}
	}
	
	// Synchronize MovePlayer
    [RPC]
    private void MovePlayer(Vector3 dir, Vector3 origine, uLink.NetworkMessageInfo info)
    {
    	Ray r = new Ray(origine, dir);
    	
    	// ignore altered messages
        if (info.sender != this.networkView.owner || info.timestamp <= this.serverLastTimestamp)
            return;
        this.serverLastTimestamp = info.timestamp;
        RaycastHit hit;
        // Only a hit on the given layer mask moves the player. Moving cancels a pending
        // conversation.
        if (Physics.Raycast(r, out hit, Mathf.Infinity, 256)) {
			this.startConversationAsked = false;
			this.pathFindManager.SetPlayerDestination(gameObject, hit.point);
        }
    }

	[RPC]
	public void GoToPnj(Vector3 pos,int id){
		// tell the pathfinder to take care of that AI
		this.pathFindManager.SetPlayerDestination(gameObject, pos);
		// The stored id and flag let Update send JoinConversation once the destination is reached.
		this.convId = id;
		this.isGoingToPnj = true;				
		
	}

	[RPC]
	public void StartTalkAnim(string characName){
		this.animController.SetBool("Walk", false);
		this.animController.SetBool("Parle", true);
		for (int i = 0; i < this.server.PNJList.Count; i++)
		{
			// There is no break, so every PNJ with this name starts its talk animation.
			if (this.server.PNJList[i].Charac.Name.CompareTo(characName) == 0)
			{
				this.server.PNJList[i].StartPNJTalkAnimOnServer();
			}
		}
	}

	[RPC]
	public void StartIdleAnimAndPNJ(string characName){
		this.animController.SetBool("Walk", false);
		this.animController.SetBool("Parle", false);
		for (int i = 0; i < this.server.PNJList.Count; i++)
		{
			if (this.server.PNJList[i].Charac.Name.CompareTo(characName) == 0)
			{
				// Like StartTalkAnim, this applies to every PNJ with a matching name.
				this.server.PNJList[i].StartPNJIdleAnimOnServer(characName);
			}
		}
	}

	[RPC]
	public void StartIdleAnim(){
		this.animController.SetBool("Walk", false);
		this.animController.SetBool("Parle", false);
	}

	// Open a legend door
    public void OpenPorteLegende(PorteDeLegende porte)
    {
    	// Opening a door the player already has does nothing. A new door's index, Count-1, matches
    	// its closeDoors entry and is sent to the client.
    	if (this.openedDoors.Contains(porte)) return;
    	this.networkView.RPC("ChatMsgReceivedFromServer", this.net, "Chat_DoorOpened", CanalID.Info);
    	
    	
    	// Open the door
    	this.openedDoors.Add(porte);
    	this.closeDoors.Add(false);
    	this.networkView.RPC("OpenPorteLegende", this.net, porte.ref_unity_depart, this.openedDoors.Count-1);

    	// Send for others of the group
    	if(this.player.GroupId != -1)
    	for(int i = 0; i < this.server.playerList.Count; i++)
    	{
    		if(this.server.playerList[i].player.PlayerId!=this.player.PlayerId
    		   && this.server.playerList[i].player.GroupId==this.player.GroupId)
			{
    			this.server.playerList[i].OpenPorteLegendeOther(porte, this, true);
    		}
    	}
    }
    
    // Open a legend door for other player of the same group
    public void OpenPorteLegendeOther(PorteDeLegende porte, PlayerOnServer source, bool onDirect=false)
    {
    	// Same duplicate check, so a door already opened by this player is not added twice.
    	if (this.openedDoors.Contains(porte)) return;
    	
			if(onDirect)
				this.networkView.RPC("ChatInfoMsgReceivedFromServer", this.net, "Chat_DoorOpenedByOther",  new string[]{"%player%", source.player.LoginDisplay});
    	
    	// Open the door
    	this.openedDoors.Add(porte);
    	this.closeDoors.Add(false);
    	this.networkView.RPC("OpenPorteLegende", this.net, porte.ref_unity_depart, this.openedDoors.Count-1);
    }
    
    public void ClosePorteLegende(PorteDeLegende porte)
    {
    	// Only tells the client to close the door by its arrival reference; openedDoors and
    	// closeDoors are left as they are.
    	this.networkView.RPC("ClosePorteLegende", this.net, porte.ref_unity_arrivee);
    }

}
