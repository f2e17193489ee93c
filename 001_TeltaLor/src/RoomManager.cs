using UnityEngine;
using uLobby;
using System.Collections.Generic;
using System;
using uZone;

//Cette classe gère la création et l'allocation des instances de Jeu
//Elle tient une liste des instance actuellement démarrées (RoomLobby)
//Elle tient une liste des salles avec leur type

//Quand un client demande une salle particulière, la Roommanager cherche une instance de jeu correspondante.
//Si elle en trouve il envoi au client l'adresse et le port de l'instance.
//Sinon Elle demande que soit créée une instance de jeu, puis envoie au client l'adresse et le port ( uZone se charge de sélectionner le node)

//En parallèle, les client n'ont pas aussi accès à la liste des instances de jeu. Ils ne connaissent leurs destinations qu'à travers le joueur qui demande à aller dans une salle particulière
public class RoomManager: MonoBehaviour, IAccountListener {

    //Dictionnaire permettant de récupérer une salle servant une instance à partir de son ID
    public Dictionary<string, RoomLobby> rooms; //Instance du jeu avec la liste des joueurs.

    private Dictionary<int, GalvinorLocation> levels;  //Niveau du jeu

    public Dictionary<int, GalvinorLocation> destTeleportation;

    public List<RoomRequest> requestBuffer; //On vient mettre ici une requête pour un instance de jeu, en attendant que le serveur de Jeu nous réponde
    public List<RoomRequest> pendingRooms; //Left pending while uZone wait for the spawn of the game instance

    //Accès à tous les joueurs connectés
    public AccountManager accounts;

    public string firstLocName;

    public string firstLocMonument;

    public int firstLocMdl;

    public int startCapacity = 200;

    public int firstRoomId;

    public int FirstRoomId {
        get { return firstRoomId; }
        set { firstRoomId = value; }
    }

    private AllLocationState locState;
    public AllLocationState LocState
    {
        get { return locState; }
        set { locState = value; }
    }

    private FirstRoomIdState idState;
    public FirstRoomIdState IdState
    {
        get { return idState; }
        set { idState = value; }
    }

#region UnityFunc
    void Awake()
    {
        //Initialisation de uZone
        InstanceManager.Initialise();
    }

    // Use this for initialization
    void Start () {
        accounts = GetComponent<AccountManager>();

        Lobby.AddListener(this);
        accounts.AddListener(this);

        rooms = new Dictionary<string,RoomLobby>(startCapacity);

        requestBuffer = new List<RoomRequest>(50);
        pendingRooms = new List<RoomRequest>(20);
        //Connexion à uZone et inscription aux évenements
        InstanceManager.AddListener(this.gameObject);
        InstanceManager.Connect("127.0.0.1", 48000);

        //Récupération des niveaux du jeu depuis la BD avec les contenus pédagogiques associés
        levels = new Dictionary<int, GalvinorLocation>(500);
        destTeleportation = new Dictionary<int, GalvinorLocation>(25);
        MySQLAccess.GetAllGalvinorLocation(levels, ref locState, AddDestTeleportation);
	}
	
	void OnDestroy () {
        Lobby.RemoveListener(this);
	}

    // Update is called once per frame
    void Update () {
        

	}

    

#endregion

#region uZoneFunc
    //uZone callback functions

    void uZone_OnNodeConnected(Node node)
    {
        Debug.Log("Un noeud se connecte");
    }

    void uZone_OnNodeDisconnected(string id)
    {
        Debug.Log("Un noeud se déconnecte");
    }

    void uZone_OnInstanceStarted(GameInstance instance)
    {
        Debug.Log("Instance de " + instance.type + " cree");

        for (int i = 0; i < requestBuffer.Count; i++)
        {
            if (requestBuffer[i].id == instance.requestId)
            {
                requestBuffer[i].instance = instance;
                this.pendingRooms.Add(requestBuffer[i]);

                requestBuffer.RemoveAt(i);

                return;
            }

        }
    }

    void uZone_OnInstanceStopped(string id)
    {
        RoomLobby instance;
        if (rooms.TryGetValue(id,out instance))
        {
            instance.roomLevel.Instances.Remove(instance);
            rooms.Remove(id);
        }
        
    }

    void uZone_OnConnected(string id)
    {
        Debug.Log("Lobby connecté à uZone");
    }

    void uZone_OnDisconnected()
    {
        Debug.Log("Lobby déconnecté d'uZone");
    }

    void uZone_OnError(ErrorCode error)
    {
        Debug.Log("Uzone erreur");
        Debug.LogError(error.ToString());

        switch(error)
        {
            case ErrorCode.BadMessageBody :
                Debug.LogError("BadMessageBody");
                break;
            case ErrorCode.BadMessageHeader :
                Debug.LogError("BadMessageHeader");
                break;
            case ErrorCode.GameNotAvailable :
                Debug.LogError("GameNotAvailable");
                break;
            case ErrorCode.NodeNotAvailable :
                Debug.LogError("NodeNotAvailable");
                break;
            case ErrorCode.InstanceStartFailed :
                Debug.LogError("InstanceStartFailed");
                break;
            case ErrorCode.NoPortAvailable :
                Debug.LogError("NoPortAvailable");
                break;
            case ErrorCode.UnknownError :
                Debug.LogError("UnknownError");
                break;
        }
    }
#endregion

    public void AddDestTeleportation(int evenement, int idLieu)
    {
        GalvinorLocation lieu;
        if (levels.TryGetValue(idLieu, out lieu))
        {
            this.destTeleportation.Add(evenement, lieu);
        }
        else
        {
            Debug.LogError("Teleportation destination not found in location list");
        }
    }

    public GalvinorLocation GetLocationFromId(int id)
    {
        GalvinorLocation loc;
        if (levels.TryGetValue(id, out loc))
        {
            return loc;
        }
        else
        {
            return null;
        }
    }

    public GalvinorLocation GetLocationFromEvenement(GalvinorQuest.Event ev)
    {
        GalvinorLocation loc;
        if (destTeleportation.TryGetValue(ev.id, out loc))
        {
            return loc;
        }
        else
        {
            return null;
        }
    }

    public int GetLocationMDLFromId(int id)
    {
        GalvinorLocation loc;
        if (levels.TryGetValue(id, out loc))
        {
            return loc.Mdl;
        }
        else
        {
            return -1;
        }
    }

    public void ForceRoom(int roomId,GalvinorAccount user,bool start,string entrance = "start")
    {
        GalvinorLocation ostloc;
        if (levels.TryGetValue(roomId, out ostloc))
        {
            user.player.Room = ostloc.LevelID;
        }
        else {
            if (levels.TryGetValue(firstRoomId, out ostloc))
            {
                user.player.Room = firstRoomId;
            }
            else
            {
                Debug.LogError("RoomManager, ForceRoom : No room found for player:" + user.player.PlayerId);
            }
        }

        StartCoroutine(MySQLAccess.UpdateUserLocation(user.player));
    }


    public void RequestRoom(int roomId,GalvinorAccount user, bool start, string entrance = "start")
    {
        GalvinorLocation ostloc;
        if (levels.TryGetValue(roomId, out ostloc))
        {
            user.player.Room = roomId;
        }
        else
        {
            if (levels.TryGetValue(firstRoomId, out ostloc))
            {
                user.player.Room = firstRoomId;
            }
            else {
                Debug.LogError("RoomManager, RequestRoom : No room found for player:" + user.player.PlayerId);
                return;
            }
        }


        //On vérifie si une instance du jeu correspondante au type de Room n'est pas déjà démarrée
        //Si c'est le cas on retourne l'instance directement au Lobby
        //Sinon on envoi à uZone une demande de création d'instance
        RoomLobby selectedInstance = null;
        for (int i = 0; i < ostloc.Instances.Count && selectedInstance == null; i++)
        {
            switch (ostloc.Type)
            {
                case RoomType.FREE:
                    if (ostloc.Instances[i].NbPlayers < ostloc.MaxPlayers)
                    {
                        if (user.player.GroupId != -1)
                        {
                            List<GalvinorAccount> l_user = ostloc.Instances[i].connectedPlayers;
                            for (int j = 0; j < l_user.Count; j++)
                            {
                                if (l_user[j].player.GroupId == user.player.GroupId)
                                {
                                    PlayerEnterRoom(user, ostloc.Instances[i], entrance, start);
                                    return;
                                }
                            }
                            if (ostloc.Instances[i].NbPlayers <= ostloc.MaxPlayers - user.player.Groupe.nbMembers)
                            {
                                selectedInstance = ostloc.Instances[i];
                            }
                        }
                        else
                        {
                            PlayerEnterRoom(user, ostloc.Instances[i], entrance, start);
                            return;
                        }
                    }
                    break;
                case RoomType.GROUP:
                    if (ostloc.Instances[i].NbPlayers != 0 && ostloc.Instances[i].connectedPlayers[0].player.GroupId == user.player.GroupId && user.player.GroupId != -1)
                    {
                        PlayerEnterRoom(user, ostloc.Instances[i], entrance, start);
                        return;
                    }
                    else if (ostloc.Instances[i].NbPlayers == 0)
                    {
                        selectedInstance = ostloc.Instances[i];
                    }
                    break;
            }
        }

        if (selectedInstance != null)
        {
            PlayerEnterRoom(user, selectedInstance, entrance, start);
            
            //In case of Public, invit player in group automatically to go on the Same instance of game
            if (ostloc.Type == RoomType.FREE && (user.player.GroupId != -1))
            {
                for (int i = 0; i < ostloc.Instances.Count; i++)
                {
                    List<GalvinorAccount> l_user = ostloc.Instances[i].connectedPlayers;
                    for (int j = 0; j < l_user.Count; j++)
                    {
                        if (l_user[j].player.PlayerId != user.player.PlayerId 
                            && l_user[j].player.GroupId == user.player.GroupId)
                        {
                            Lobby.RPC("ChangeInstanceInvit", l_user[j].peerOnLobby, selectedInstance.instance.id,user.player.LoginDisplay,user.player.Gender);
                        }
                    }
                }
            }

            return;
        }

        //Ajout de requête pour les joueurs qui veulent aller dans cet endroit
        //Pour les public Instancier le buffer est inutile, surtout si on invite les joueurs qui veulent aller dans cet endroit
        for (int i = 0; i < requestBuffer.Count; i++)
        {
            if(requestBuffer[i].request == ostloc)
            {
                switch(ostloc.Type)
                {
                    case RoomType.FREE :
                        if( requestBuffer[i].playerRequesting.Count < requestBuffer[i].request.MaxPlayers)
                        {
                            requestBuffer[i].playerRequesting.Add(new RoomRequestor(user,start,entrance));
                            user.roomEntrance = entrance;
                            return;
                        }
                        break;
                    case RoomType.GROUP :
                        if (requestBuffer[i].playerRequesting.Count > 0 && (requestBuffer[i].playerRequesting[0].user.player.GroupId == user.player.GroupId) && (user.player.GroupId != -1))
                        {
                            requestBuffer[i].playerRequesting.Add(new RoomRequestor(user,start,entrance));
                            user.roomEntrance = entrance;
                            return;
                        }
                        break;
                }
            }
        }

        //Création de la requête puis envoi à uZone + ajout à la liste des requêtes
        //StartGameInstance returns the client Request ID. Not the instance ID. The mannager guarranted this reqId : when an instance starts it calls OnInstanceStarted with this reqId.
        int instanceReqId = InstanceManager.StartGameInstance(ostloc.GameInstance);
        RoomRequest newReference = new RoomRequest(instanceReqId, ostloc);
        newReference.playerRequesting.Add(new RoomRequestor(user,start,entrance));
        requestBuffer.Add(newReference);
        Debug.Log("AjoutRequeteNewRoom");
    }


    public void PlayerEnterRoom(GalvinorAccount user, RoomLobby room, string entrance, bool start)
    {
        if (start)
        {
            Lobby.RPC("StartingPlayer",room.server, user.player,entrance);
            Lobby.RPC("DirectConnectAtStart",user.peerOnLobby, user.player.Name, room.instance.ip, room.instance.port);            
        }
        else
        {
            Lobby.RPC("PreparePlayerArriving", room.server, user.player,entrance );
            Lobby.RPC("SendPlayerToRoom",user.currentRoom.server,user.player.Name, room.instance.ip, room.instance.port);
        }
    }

#region Lobby_Server_RPC_
    

    //Callback function des joueurs de uLobby
    //Appelée quand un utilisateur n'est plus dans le jeu
    [RPC]
    void PlayerQuitTheRoom(string user,string id,LobbyMessageInfo info)
    {
        RoomLobby instance;
        if (rooms.TryGetValue(id,out instance) && instance.server == info.sender)
        {
            GalvinorAccount userAccount;
            if (accounts.TryGetValue(user, out userAccount))
            {
                instance.RemovePlayer(userAccount);
            }
            else
            {
                Debug.Log("Deconnection d'un joueur inconnu dans une salle");
            }
        }
        else
        {
            Debug.Log("Deconnection d'un joueur à une salle inconnue!!!");
        }
    }

    //Callback function des joueurs de uLobby
    //Appelée quand un utilisateur rentre dans une partie
    [RPC]
    void PlayerEnteredInRoom(string user,string id,LobbyMessageInfo info)
    {
        RoomLobby instance;
        if (rooms.TryGetValue(id, out instance) && instance.server == info.sender)
        {
            GalvinorAccount userAccount;
            if (accounts.TryGetValue(user, out userAccount))
            {
                instance.AddPlayer(userAccount);
                userAccount.SetRoom(instance);
                StartCoroutine(MySQLAccess.UpdateUserLocation(userAccount.player));

                Lobby.RPC("EnableTeleportation", userAccount.peerOnLobby, (instance.roomLevel.Mdl == 0 && instance.roomLevel.Type == RoomType.FREE));
                Lobby.RPC("DownloadVideosLocation", instance.server, user);
            }
            else
            {
                Debug.Log("Connexion d'un joueur inconnu dans une salle");
            }
        }
        else
        {
            Debug.Log("Connection d'un joueur à une salle inconnue!!!");
        }
    }

    //Fonction appelé depuis GameInstance pour enregistrer l'instance auprès du serveur et trouver sa salle associée
    [RPC]
    void RegisterInstance(string instanceID,LobbyMessageInfo info)
    {
        Debug.Log("Une instance vient de s'enregistrer");

        for (int i = 0; i < pendingRooms.Count; i++)
        {
            if (pendingRooms[i].instance.id == instanceID)
            {
                GalvinorLocation requestLoc = pendingRooms[i].request;

                RoomLobby lobby = new RoomLobby(info.sender,pendingRooms[i].request,pendingRooms[i].instance);
                foreach (RoomRequestor requestor in pendingRooms[i].playerRequesting)
                {
                    PlayerEnterRoom(requestor.user, lobby, requestor.roomEntrance, requestor.start);
                    //In case of public, inviting user in group
                    if (requestLoc.Type == RoomType.FREE && requestor.user.player.GroupId != -1)
                    {
                        for (int j = 0; j < requestLoc.Instances.Count; j++)
                        {
                            for (int k = 0; k < requestLoc.Instances[j].connectedPlayers.Count; k++)
                            {
                                if (requestLoc.Instances[j].connectedPlayers[k].player.PlayerId != requestor.user.player.PlayerId
                                    && requestLoc.Instances[j].connectedPlayers[k].player.GroupId == requestor.user.player.GroupId)
                                {
                                    Lobby.RPC("ChangeInstanceInvit", requestLoc.Instances[j].connectedPlayers[k].peerOnLobby, lobby.instance.id, requestor.user.player.LoginDisplay, requestor.user.player.Gender);
                                }
                            }
                        }
                    }
                }
                this.rooms.Add(pendingRooms[i].instance.id, lobby);
                requestLoc.Instances.Add(lobby);
                this.pendingRooms.RemoveAt(i);
                return;
            }
        }
    }

    //CallBack AccountManager uLOBBY

    public void OnAccountManagerInitialized(bool success)
    {
    }


    public void OnAccountLoggedIn(GalvinorAccount player)
    {
    }

    public void OnLogInFailed(string pseudo, LobbyPeer user, AccountError error)
    {
    }

    public void OnAccountLoggedOut(GalvinorAccount user,LobbyPeer peer)
    {
        //Le joueur s'est déjà déconnecté manuellement de sa salle. Normalement execute rien.
        RoomLobby instance = user.currentRoom;
        if (instance != null)
        {
            instance.RemovePlayer(user);
        }

        //Gestion du cas où il était en attente de l'arrivée d'une instance
        for (int i = 0; i < requestBuffer.Count; i++)
        {
            for (int j = 0; j < requestBuffer[i].playerRequesting.Count; j++)
            {
                if (user.player.PlayerId == requestBuffer[i].playerRequesting[j].user.player.PlayerId)
                {
                    requestBuffer[i].playerRequesting.RemoveAt(j);
                    break;
                }
            }
        }

        for (int i = 0; i < pendingRooms.Count; i++)
        {
            for (int j = 0; j < pendingRooms[i].playerRequesting.Count; j++)
            {
                if (user.player.PlayerId == pendingRooms[i].playerRequesting[j].user.player.PlayerId)
                {
                    pendingRooms[i].playerRequesting.RemoveAt(j);
                    break;
                }
            }
        }
    }

    public void OnLogInGroup(GalvinorAccount user, Dictionary<int, int> connected)
    {
    }
#endregion

    public class RoomRequestor
    {
        public GalvinorAccount user;
        public string roomEntrance;
        public bool start;

        public RoomRequestor(GalvinorAccount user,bool first, string entrance)
        {
            this.user = user;
            this.roomEntrance = entrance;
            this.start = first;

        }

    }

    public class RoomRequest
    {
        public int id;
        public GalvinorLocation request;

        public List<RoomRequestor> playerRequesting;
        public GameInstance instance;

        public Dictionary<GalvinorAccount, GalvinorAccount> invited;

        public RoomRequest(int id,GalvinorLocation req)
        {
            this.id = id;
            request = req;
            playerRequesting = new List<RoomRequestor>();
            invited = new Dictionary<GalvinorAccount, GalvinorAccount>();
        }
    }
        
}
