/*
 * Keeps every player group in memory on the lobby server, loads them from the database at startup
 * and handles the group requests that clients send by RPC. Loading runs three database coroutines
 * one after another through OnGroupListLoaded: groups, then pending join requests, then group
 * logs. The result is reported to LobbyManager. Each group RPC checks its sender and queues a
 * GroupSeqEvent. Update takes one event at a time while no database call is pending, and the
 * matching Deferred method checks the state again before it starts a MySQLAccess coroutine.
 * EndGroupEvent then applies the result to groups, players and quests, tells the clients and frees
 * the queue for the next event.
 */
using System.Collections.Generic;
using UnityEngine;
using uLobby;

/// <summary>
/// Member slots in a group are indexed by the player's Type cast to int, and the loops below walk
/// four slots. So a group holds at most one player of each Type.
/// </summary>
public class GroupManager : MonoBehaviour, IAccountListener
{
    private LobbyManager lobbyManager;
    private AccountManager accounts;
    private QuestManager questMan;
    public InternMailManager mailMan;

    private static GroupManager _instance = null;

    /// <summary>
    /// Falls back to searching the scene only while nothing has set the instance yet. Start later
    /// overwrites it with this component.
    /// </summary>
    public static GroupManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GroupManager>();
            }
            return _instance;
        }
    }

    private void Start()
    {
        _instance = this;
    }

    /// <summary>
    /// createdGroups is keyed by group id. allGroups holds the very same GroupInfo objects
    /// (grp.data), so a change made through either collection is seen through the other.
    /// </summary>
    public Dictionary<int, TeltaLor.Group> createdGroups;
    public List<TeltaLor.GroupInfo> allGroups;

    /// <summary>
    /// Set one by one as each loading step succeeds. OnGroupListLoaded reads them to tell which
    /// step has just reported.
    /// </summary>
    private bool groupInfoLoaded;
    private bool groupLogLoaded;
    private bool groupRequestsLoaded;

    /// <summary>
    /// Must run before Update does any work, because grpEvent, which ManageGroupEvent reads, is
    /// created here. The manager components are taken from the same GameObject.
    /// </summary>
    public void Initialise()
    {
        Lobby.AddListener(this);
        lobbyManager = GetComponent<LobbyManager>();
        accounts = GetComponent<AccountManager>();
        questMan = GetComponent<QuestManager>();
        mailMan = GetComponent<InternMailManager>();
        accounts.AddListener(this);

        grpEvent = new Queue<GroupSeqEvent>();
        createdGroups = new Dictionary<int, TeltaLor.Group>();
        allGroups = new List<TeltaLor.GroupInfo>();

        Lobby.AddListener(this);
        // Starts the first loading step. AddGroup is called for each stored group, and
        // OnGroupListLoaded is called once at the end with the error status.
        StartCoroutine(MySQLAccess.GetAllPublicGroups(AddGroup, OnGroupListLoaded));
    }

    private void OnDestroy()
    {
        Lobby.RemoveListener(this);
    }

    /// <summary>
    /// Dictionary.Add throws on a group id that is already present. The list gets the group's data
    /// object, not a copy.
    /// </summary>
    public void AddGroup(TeltaLor.Group grp)
    {
        createdGroups.Add(grp.data.id, grp);
        allGroups.Add(grp.data);
    }

    /// <summary>
    /// Only the player id is kept here. OnAccountManagerInitialized later turns each id into a
    /// player entry and a display name. Requests for an unknown group id are logged and dropped.
    /// </summary>
    public void AddGroupInvitationRequest(int idPlayer,int idGroup)
    {
        TeltaLor.Group grp;
        if (createdGroups.TryGetValue(idGroup, out grp))
        {
            grp.invitationRequestsID.Add(idPlayer);
        }
        else
        {
            Debug.Log("erreur : ajout d'un log à un group inexistant");
        }
    }

    /// <summary>
    /// Appends one stored log line to the group's data, which is what is sent to clients. Unknown
    /// group ids are logged and ignored.
    /// </summary>
    public void AddGroupLog(string log, int idGroup)
    {
        TeltaLor.Group grp;
        if (createdGroups.TryGetValue(idGroup, out grp))
        {
            grp.data.listLog.Add(log);
        }
        else
        {
            Debug.Log("erreur : ajout d'un log à un group inexistant");
        }
    }

    /// <summary>
    /// A GroupId of -1 means the player has no group. Any other id must already be in
    /// createdGroups, or the indexer throws. Each call adds one to nbMembers, so it must be made
    /// exactly once per member account.
    /// </summary>
    public void LinkWithAccount(GalvinorAccount account)
    {
        if (account.player.GroupId == -1) return;

        TeltaLor.Group grp = createdGroups[account.player.GroupId];

        account.player.Groupe = grp;
        account.player.GroupeName = grp.data.name;

        // Places the account in the slot for its Type and copies its display name into the same
        // slot of the client-facing member list.
        grp.membres[(int)account.player.Type] = account;
        grp.data.listMembres[(int)account.player.Type] = account.player.LoginDisplay;
        if (account.player.IsChef)
        {
            grp.chef = account.player.Type;
            grp.data.chef = account.player.Type;
        }
        grp.nbMembers++;
    }

    /// <summary>
    /// One callback serves all three loading steps. On the first call, after the groups load, it
    /// sets groupInfoLoaded and starts the join-request load. On the second it sets
    /// groupRequestsLoaded and starts the log load. On the third it sets groupLogLoaded and reports
    /// success. Any error reports false and stops the chain, and calls after all three flags are
    /// set do nothing.
    /// </summary>
    public void OnGroupListLoaded(BDDError error)
    {
        if (!groupInfoLoaded)
        {
            if (error == BDDError.Success)
            {
                groupInfoLoaded = true;
                StartCoroutine(MySQLAccess.GetAllGroupeInvitationRequest(AddGroupInvitationRequest, OnGroupListLoaded));
            }
            else
            {
                lobbyManager.OnGroupManagerInitialized(false);
                Debug.LogError("Fatal Error : ");
            }
        }
        else if (!groupRequestsLoaded)
        {
            if (error == BDDError.Success)
            {
                groupRequestsLoaded = true;
                StartCoroutine(MySQLAccess.GetAllGroupLog(AddGroupLog, OnGroupListLoaded));
            }
            else
            {
                lobbyManager.OnGroupManagerInitialized(false);
                Debug.LogError("Fatal Error : ");
            }
        }
        else if (!groupLogLoaded)
        {
            if (error == BDDError.Success)
            {
                groupLogLoaded = true;
                lobbyManager.OnGroupManagerInitialized(true);
            }
            else
            {
                lobbyManager.OnGroupManagerInitialized(false);
                Debug.LogError("Fatal Error : ");
            }
        }
    }

    /// <summary>
    /// Linear scan with an exact, case-sensitive string comparison over every known group.
    /// </summary>
    private bool IsGroupNameAvailable(string name)
    {
        for (int i = 0; i < allGroups.Count; i++)
        {
            if (allGroups[i].name == name) return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the first group whose name matches exactly. It gives null and false when no group
    /// matches.
    /// </summary>
    private bool GetGroupByName(string name, out TeltaLor.Group grp)
    {
        foreach (TeltaLor.Group candidate in createdGroups.Values)
        {
            if (candidate.data.name == name)
            {
                grp = candidate;
                return true;
            }
        }
        grp = null;
        return false;
    }

    /// <summary>
    /// These checks give the client an immediate answer. The creation itself is queued, and
    /// CreateGroupDeferred repeats the checks because an earlier queued event may take the name or
    /// put the player in a group first.
    /// </summary>
    [RPC]
    private void CreateGroup(string grpName,string description, LobbyMessageInfo info)
    {
        GalvinorAccount account = accounts.GetAccount(info.sender);

        if (account != null)
        {
            if (account.player.Groupe != null)
            {
                Lobby.RPC("GroupCreationResult", info.sender, GroupError.AlreadyInGroup, grpName);
            }
            else if (IsGroupNameAvailable(grpName))
            {
                GroupSeqEvent evt = new GroupSeqEvent();
                evt.type = GroupSeqEvent.EventType.CreeGroupe;
                evt.sender = account;
                evt.parameter = grpName;
                evt.parameter2 = description;
                // parameter carries the group name and parameter2 the description. EndGroupEvent
                // reads both when it builds the group.
                grpEvent.Enqueue(evt);
            }
            else
            {
                Lobby.RPC("GroupCreationResult", info.sender, GroupError.GroupAlreadyExists, grpName);
            }
        }
        else
        {
            Debug.LogError("Shadow user try to create a group");
        }
    }

    /// <summary>
    /// Runs when the event is dequeued. Only the branch that starts the database call sets
    /// isEventManaged. The other branches leave the queue free, so the next event is handled on a
    /// later frame.
    /// </summary>
    private void CreateGroupDeferred(GroupSeqEvent request)
    {
        GalvinorAccount account = request.sender;
        if (account.IsConnected())
        {
            if (account.player.Groupe != null)
            {
                Lobby.RPC("GroupCreationResult", account.peerOnLobby, GroupError.AlreadyInGroup, request.parameter);
            }
            else if (IsGroupNameAvailable(request.parameter))
            {
                isEventManaged = true;
                // EndGroupEvent receives the same request object once the database call ends.
                StartCoroutine(MySQLAccess.CreateGroup(request, EndGroupEvent));
            }
            else
            {
                Lobby.RPC("GroupCreationResult", account.peerOnLobby, GroupError.GroupAlreadyExists, request.parameter);
            }
        }
        else
        {
            Debug.LogError("Shadow user try to create a group");
        }
    }

    /// <summary>
    /// The sender is the leader answering playerToAdd's join request. A refusal skips the scenario
    /// check, while an acceptance needs the player's scenario to match the leader's. This handler
    /// expects the sender to be in a group, since it reads the leader slot of
    /// account.player.Groupe.
    /// </summary>
    [RPC]
    private void AcceptPlayerInGroup(string playerToAdd, bool response, LobbyMessageInfo info)
    {
        GalvinorAccount account = accounts.GetAccount(info.sender);

        if (account == null)
        {
            Debug.Log("sender unknown");
            return;
        }

        GalvinorAccount otherUser;

        if (accounts.TryGetValue(playerToAdd, out otherUser) && (!response || questMan.IsCompatibleScenario(otherUser, account.player.Groupe.membres[(int)account.player.Groupe.chef])))
        {
            GroupSeqEvent evt = new GroupSeqEvent();
            if (response)
                evt.type = GroupSeqEvent.EventType.AccepteJoueur;
            else
                evt.type = GroupSeqEvent.EventType.RefuseJoueur;

            evt.grp = account.player.Groupe;
            // otherUser is set here, which is how EndGroupEvent and DeletePlayer tell a leader's
            // action apart from the player's own.
            evt.otherUser = otherUser;
            evt.sender = account;
            grpEvent.Enqueue(evt);
        }
        else
        {
        }
    }

    /// <summary>
    /// A request to join groupId. An unknown id is ignored with no reply.
    /// </summary>
    [RPC]
    private void JoinGroupRequest(int groupId, LobbyMessageInfo info)
    {
        GalvinorAccount account = accounts.GetAccount(info.sender);
        if (account == null)
        {
            Debug.Log("sender unknown");
            return;
        }
        TeltaLor.Group grp;
        if (createdGroups.TryGetValue(groupId, out grp))
        {
            GroupSeqEvent evt = new GroupSeqEvent();
            evt.type = GroupSeqEvent.EventType.DemandeJoueur;
            evt.grp = grp;
            evt.sender = account;
            grpEvent.Enqueue(evt);
        }
    }

    /// <summary>
    /// Does no further checks. EndGroupEvent adds the request to the group's lists only if the
    /// database write succeeded.
    /// </summary>
    private void JoinGroupRequestDeferred(GroupSeqEvent request)
    {
        isEventManaged = true;
        StartCoroutine(MySQLAccess.AddGroupRequest(request, EndGroupEvent));
    }

    // Le chef répond à la demande d'adhésion de request.otherUser
    private void AcceptPlayerInGroupDeferred(GroupSeqEvent request)
    {
        GalvinorAccount account = request.otherUser;
        // A refusal always goes to the database. An acceptance needs an empty slot for the
        // player's Type and no current group for the player.
        if (request.type == GroupSeqEvent.EventType.RefuseJoueur || (request.grp.membres[(int)account.player.Type] == null && account.player.Groupe == null))
        {
            isEventManaged = true;
            StartCoroutine(MySQLAccess.JoinGroup(request, EndGroupEvent));
        }
        else if (request.sender.IsConnected())
        {
            // Sends the leader a chat message key: "UserAlreadyInGroup" when the player already
            // has a group, otherwise "SameClassUserInGroup". In this branch the queue is not held.
            Lobby.RPC("ChatMsgReceived", request.sender.peerOnLobby, account.player.Groupe == null ? "SameClassUserInGroup" : "UserAlreadyInGroup", CanalID.Info);
        }
    }

    /// <summary>
    /// The sender answers an invitation to groupId. mailId travels in parameter4 with the event.
    /// Unknown group ids are ignored.
    /// </summary>
    [RPC]
    public void AcceptJoinGroup(int groupId, int mailId, bool response, LobbyMessageInfo info)
    {
        GalvinorAccount account = accounts.GetAccount(info.sender);
        if (account == null)
        {
            Debug.Log("sender unknown");
            return;
        }
        TeltaLor.Group grp;
        if (createdGroups.TryGetValue(groupId, out grp))
        {
            GroupSeqEvent evt = new GroupSeqEvent();
            if (response)
                evt.type = GroupSeqEvent.EventType.AccepteGroupe;
            else
                evt.type = GroupSeqEvent.EventType.RefuseGroupe;
			
			evt.grp = grp;
            evt.parameter4 = mailId;
            evt.sender = account;
            grpEvent.Enqueue(evt);
        }
    }

    /// <summary>
    /// Used for both acceptance and refusal of an invitation. The checks run in this order: still
    /// connected, free slot for the player's Type, no current group, and a scenario compatible with
    /// the leader. Each failure calls SetGroupActionState(false) and, except for the disconnect
    /// case, sends a chat message key, without holding the queue.
    /// </summary>
    private void AcceptJoinGroupDeferred(GroupSeqEvent request)
    {
        GalvinorAccount account = request.sender;
        if (!account.IsConnected())
        {
            Debug.Log("acceptjoin group : sender not connected");
            request.SetGroupActionState(false);
            return;
        }
        TeltaLor.Group grp = request.grp;

        if (grp.membres[(int)account.player.Type] == null)
        {
            if (account.player.Groupe == null)
            {
                if (questMan.IsCompatibleScenario(account, grp.membres[(int)grp.chef]))
                {
                    isEventManaged = true;
                    StartCoroutine(MySQLAccess.JoinGroup(request, EndGroupEvent));
                }
                else
                {
                    Debug.Log("User and groupe have different scenario");
                    request.SetGroupActionState(false);
                    Lobby.RPC("ChatMsgReceived", account.peerOnLobby, "UserAndGroupDiffScenario", CanalID.Info);
                }
            }
            else
            {
                Debug.Log("user already in group");
                request.SetGroupActionState(false);
                Lobby.RPC("ChatMsgReceived", account.peerOnLobby, "UserAlreadyInGroup", CanalID.Info);
            }
        }
        else
        {
            Debug.Log("group member of same class already exists");
            request.SetGroupActionState(false);
            Lobby.RPC("ChatMsgReceived", account.peerOnLobby, "SameClassUserInGroup", CanalID.Info);
        }
    }

    /// <summary>
    /// Only checks that the sender is in a group and the target account exists. Leader rights and
    /// shared membership are checked when the event is dequeued.
    /// </summary>
    [RPC]
    private void DeleteGroupMember(string playerToDelete, LobbyMessageInfo info)
    {
        GalvinorAccount account = accounts.GetAccount(info.sender);

        if (account == null)
        {
            Debug.Log("Shadow user try to delete from grp");
            return;
        }

        TeltaLor.Group grp = account.player.Groupe;

        if (grp == null)
        {
            return;
        }

        GalvinorAccount toDelete;
        if(!accounts.TryGetValue(playerToDelete,out toDelete))
            return;

        GroupSeqEvent evt = new GroupSeqEvent();
        evt.type = GroupSeqEvent.EventType.SupprimeJoueur;
        evt.grp = grp;
        evt.sender = account;
        evt.otherUser = toDelete;
        grpEvent.Enqueue(evt);
    }

    /// <summary>
    /// Goes ahead only when both players have the same GroupId and the sender's Type is the group's
    /// chef. Otherwise the event is dropped silently and the queue stays free.
    /// </summary>
    void DeleteGroupMemberDeferred(GroupSeqEvent request)
    {
        GalvinorAccount account = request.sender;
        GalvinorAccount excluded = request.otherUser;

        if (account.player.GroupId == excluded.player.GroupId && request.grp.chef == account.player.Type)
        {
            isEventManaged = true;
            StartCoroutine(MySQLAccess.ExcludeFromGroup(request, EndGroupEvent));
        }
    }

    /// <summary>
    /// Not queued. The new text is applied in memory, pushed to the other members and then written
    /// to the database with no completion callback. The sender must belong to grpId.
    /// </summary>
    [RPC]
    public void SetGroupDescription(int grpId, string txt, LobbyMessageInfo info)
    {
        GalvinorAccount account = accounts.GetAccount(info.sender);

        if (account == null)
        {
            Debug.Log("sender unknown");
            return;
        }

        if (account.player.Groupe == null || account.player.GroupId != grpId)
        {
            return;
        }

        // The GroupInfo found here is the same object as the group's data, so the text also
        // reaches clients that later receive LoadGroup.
        for (int i = 0; i < allGroups.Count; i++)
        {
            if (allGroups[i].id == grpId)
            {
                allGroups[i].description = txt;
                break;
            }
        }

        // Walks all four member slots and skips empty ones, disconnected ones and the sender.
        for (int i = 0; i < 4; i++)
        {
            GalvinorAccount membre = account.player.Groupe.membres[i];
            if (membre != null && membre != account && membre.IsConnected())
            {
                Lobby.RPC("SetDescription", membre.peerOnLobby, txt);
            }
        }

        StartCoroutine(MySQLAccess.EditDescriptionGroup(grpId, txt));
    }

    /// <summary>
    /// Sends the caller the full list of known groups as an array snapshot.
    /// </summary>
    [RPC]
    public void GetAllGroups(LobbyMessageInfo info)
    {
        Lobby.RPC("ReceiveAllGroups", info.sender, true, allGroups.ToArray());
    }

    /// <summary>
    /// A sender with no group gets QuitNoGroup at once. Otherwise the quit is queued.
    /// </summary>
    [RPC]
    private void QuitGroup(LobbyMessageInfo info)
    {
        GalvinorAccount account = accounts.GetAccount(info.sender);

        if (account == null)
        {
            Debug.Log("Shadow user try to quit grp");
            return;
        }

        TeltaLor.Group grp = account.player.Groupe;

        if (grp == null)
        {
            Lobby.RPC("QuitGroupResult", info.sender, GroupError.QuitNoGroup);
            return;
        }

        GroupSeqEvent evt = new GroupSeqEvent();
        evt.type = GroupSeqEvent.EventType.QuitteGroupe;
        evt.sender = account;
        evt.grp = grp;
        grpEvent.Enqueue(evt);
    }

    /// <summary>
    /// Checks again that the sender still has a group, since an earlier event may already have
    /// removed them. If not, the event is dropped without holding the queue.
    /// </summary>
    void QuitGroupDeferred(GroupSeqEvent request)
    {
        if (request.sender.player.Groupe != null)
        {
            request.sender.IsGroupActionRunning = true;
            isEventManaged = true;
            StartCoroutine(MySQLAccess.QuitGroup(request, EndGroupEvent));
        }
    }

    /// <summary>
    /// Completion callback for every database coroutine started by the Deferred methods. Whatever
    /// the type or error, it clears isEventManaged at the end so Update resumes taking events, and
    /// it resets the event's action state.
    /// </summary>
    public void EndGroupEvent(GroupSeqEvent requestEvent ,BDDError error)
    {
        switch(requestEvent.type)
        {
            case GroupSeqEvent.EventType.CreeGroupe:
                if(error == BDDError.Success)
                {
                    // The group is built from parameter4, the name, the description and the
                    // creator. It is then keyed by grp.data.id in both collections, so that id
                    // must not already exist.
                    TeltaLor.Group grp = new TeltaLor.Group(requestEvent.parameter4,requestEvent.parameter, requestEvent.parameter2,requestEvent.sender);
                    createdGroups.Add(grp.data.id, grp);
                    allGroups.Add(grp.data);
					
					requestEvent.sender.player.GroupId = grp.data.id;
                    requestEvent.sender.player.Groupe = grp;
                    requestEvent.sender.player.GroupeName = grp.data.name;
                    requestEvent.sender.player.IsChef = true;
                    // The creator is the only member and the leader. The group's prestige starts
                    // as the creator's prestige.
                    grp.nbMembers = 1;

                    grp.data.prestige = requestEvent.sender.player.Prestige;

                    if(requestEvent.sender.IsConnected())
                    {
                        Lobby.RPC("GroupCreationResult", requestEvent.sender.peerOnLobby, GroupError.GroupCreated, grp.data.name);
                        Lobby.RPC("LoadGroup", requestEvent.sender.peerOnLobby, grp.data);
						
						// Besides the client, the game server of the player's current room is told
						// the player's new group id.
						Lobby.RPC("ChangeGroupeId",requestEvent.sender.currentRoom.server,requestEvent.sender.player.PlayerId,requestEvent.sender.player.GroupId);
                    }
                    // Group-related quest state is created for the creator whether or not they are
                    // still connected.
                    questMan.CreateGroupEvent(requestEvent.sender);
                }
                else
                {
                    Debug.LogError("Error : group creation in bdd");
                }


            break;
    
            case GroupSeqEvent.EventType.AccepteJoueur:
            case GroupSeqEvent.EventType.AccepteGroupe:
                if(error == BDDError.Success)
                {
                    // For AccepteJoueur otherUser is the accepted player. For AccepteGroupe
                    // otherUser is null, so the sender is the one joining.
                    GalvinorAccount joiner = requestEvent.otherUser ?? requestEvent.sender;
                    RemoveGroupRequest(requestEvent.grp, joiner);
                    joiner.player.GroupId = requestEvent.grp.data.id;
                    joiner.player.Groupe = requestEvent.grp;
                    joiner.player.GroupeName = requestEvent.grp.data.name; ;
                    requestEvent.grp.membres[(int)joiner.player.Type] = joiner;
                    requestEvent.grp.data.listMembres[(int)joiner.player.Type] = joiner.player.LoginDisplay;

                    // Member count and prestige are recomputed from the filled slots rather than
                    // updated step by step. For example, members with prestige 10 and 25 plus a
                    // joiner with 5 give nbMembers 3 and prestige 40.
                    int nbMembers = 0;
                    int prestige = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (requestEvent.grp.membres[i] != null)
                        {
                            nbMembers++;
                            prestige += requestEvent.grp.membres[i].player.Prestige;
                        }
                    }
                    requestEvent.grp.nbMembers = nbMembers;
                    requestEvent.grp.data.prestige = prestige;

                    if (joiner.IsConnected())
                    {
                        Lobby.RPC("LoadGroup", joiner.peerOnLobby, requestEvent.grp.data);
                        Lobby.RPC("ChatMsgReceived", joiner.peerOnLobby, "Vous avez rejoint le groupe " + joiner.player.GroupeName, CanalID.Info);

                        Lobby.RPC("ChangeGroupeId",joiner.currentRoom.server,joiner.player.PlayerId,joiner.player.GroupId);
                    }

                    // The other connected members get the updated group and a join message. The
                    // joiner was already told above.
                    for (int i = 0; i < 4; i++)
                    {
                        if (requestEvent.grp.membres[i] != null && requestEvent.grp.membres[i] != joiner && requestEvent.grp.membres[i].IsConnected())
                        {
                            Lobby.RPC("LoadGroup", requestEvent.grp.membres[i].peerOnLobby, requestEvent.grp.data);
                            Lobby.RPC("ChatMsgReceived", requestEvent.grp.membres[i].peerOnLobby, joiner.player.LoginDisplay + " a rejoint votre groupe", CanalID.Info);
                        }
                    }

                    // The joiner's main quests and events are aligned with those of the player in
                    // the leader slot.
                    questMan.CopyMainQuestsFromGroupAndPlayer(joiner, requestEvent.grp.membres[(int)requestEvent.grp.chef]);
                    questMan.CopyMainEventsFromGroupAndPlayer(joiner, requestEvent.grp.membres[(int)requestEvent.grp.chef]);
                }

            break;

            case GroupSeqEvent.EventType.DemandeGroupe:

            break;

            case GroupSeqEvent.EventType.DemandeJoueur:
                if (error == BDDError.Success)
                {
                    // Stores the requesting player and their display name in parallel lists, then
                    // refreshes every connected member's view of the group.
                    requestEvent.grp.invitationRequests.Add(requestEvent.sender.player);
                    requestEvent.grp.data.listDemandes.Add(requestEvent.sender.player.LoginDisplay);
                    SendGroupToMembers(requestEvent.grp);
                }
            break;

            case GroupSeqEvent.EventType.QuitteGroupe:
                // Quitting and exclusion share DeletePlayer. Which player leaves depends on
                // whether otherUser is set.
                DeletePlayer(requestEvent,error);
            break;

            case GroupSeqEvent.EventType.RefuseGroupe:

            break;

            case GroupSeqEvent.EventType.RefuseJoueur:
                if (error == BDDError.Success)
                {
                    // Removes otherUser's pending request and refreshes the members' view.
                    RemoveGroupRequest(requestEvent.grp, requestEvent.otherUser);
                    SendGroupToMembers(requestEvent.grp);
                }
            break;

            case GroupSeqEvent.EventType.SupprimeJoueur:
                DeletePlayer(requestEvent, error);
            break;
            default:

            break;

        }
        isEventManaged = false;
        requestEvent.SetGroupActionState(false);
    }

    /// <summary>
    /// The display name is removed only when the player was found among the requests, which keeps
    /// the two lists aligned. List.Remove removes only the first match.
    /// </summary>
    void RemoveGroupRequest(TeltaLor.Group grp, GalvinorAccount account)
    {
        if (grp.invitationRequests.Remove(account.player))
            grp.data.listDemandes.Remove(account.player.LoginDisplay);
    }

    /// <summary>
    /// Sends the current group data to every connected member slot.
    /// </summary>
    void SendGroupToMembers(TeltaLor.Group grp)
    {
        for (int i = 0; i < 4; i++)
        {
            if (grp.membres[i] != null && grp.membres[i].IsConnected())
            {
                Lobby.RPC("LoadGroup", grp.membres[i].peerOnLobby, grp.data);
            }
        }
    }

    /// <summary>
    /// The player who leaves is the excluded player when otherUser is set, otherwise the one who
    /// quit. After the decrement, a count of zero or less deletes the group from both collections
    /// and its quest state.
    /// </summary>
    void DeletePlayer(GroupSeqEvent requestEvent , BDDError error)
    {

        if (error == BDDError.Success)
        {
            TeltaLor.Group grp = requestEvent.grp;
            // celui qui quitte le groupe, ou le joueur exclu
            GalvinorAccount account = requestEvent.otherUser ?? requestEvent.sender;

            account.player.Groupe = null;
            account.player.GroupeName = string.Empty;
            account.player.GroupId = -1;

            grp.nbMembers--;

            if (grp.nbMembers <= 0) // delete group
            {
                allGroups.Remove(grp.data);
                createdGroups.Remove(grp.data.id);

                account.player.Groupe = null;
                account.player.GroupeName = string.Empty;
                account.player.GroupId = -1;
                account.player.IsChef = false;

                if (account.IsConnected())
                {
                    Lobby.RPC("LoadNoGroup", account.peerOnLobby, true);

                    Lobby.RPC("ChangeGroupeId", account.currentRoom.server, account.player.PlayerId, -1);
                }

                questMan.DeleteGroupEvent(account, grp);
            }
            else
            {
                // When the group survives, the player's slot and name entry are emptied, and the
                // player's group quest state is removed.
                grp.membres[(int)account.player.Type] = null;
                grp.data.listMembres[(int)account.player.Type] = string.Empty;
                account.player.Groupe = null;
                account.player.GroupeName = string.Empty;
                account.player.GroupId = -1;
                account.player.IsChef = false;

                if (account.IsConnected())
                {
                    Lobby.RPC("LoadNoGroup", account.peerOnLobby, true);

                    Lobby.RPC("ChangeGroupeId",account.currentRoom.server,account.player.PlayerId,-1);
                }

                questMan.DeletePlayerInGroupEvent(account, grp);

                // parameter4 carries the PlayerId of the next leader, or -1 to keep the current
                // one. For example, 42 makes the member in the slot whose PlayerId is 42 the chef,
                // and quest state is updated for that member.
                if (requestEvent.parameter4 != -1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (grp.membres[i] != null && grp.membres[i].player.PlayerId == requestEvent.parameter4)
                        {
                            grp.chef = grp.membres[i].player.Type;
                            grp.data.chef = grp.membres[i].player.Type;
                            grp.membres[i].player.IsChef = true;
                            questMan.ChangeChiefInGroupEvent(grp.membres[i], grp);
                        }
                    }
                }

                // The remaining connected members get the updated group, including any change of
                // leader.
                for (int i = 0; i < 4; i++)
                {
                    if (grp.membres[i] != null && grp.membres[i].IsConnected())
                    {
                        Lobby.RPC("LoadGroup", grp.membres[i].peerOnLobby, grp.data);
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Error : group quit in bdd");
        }
    }

    /// <summary>
    /// Pending group requests in arrival order. isEventManaged is true while the database call for
    /// one event is running, which blocks the queue.
    /// </summary>
    private Queue<GroupSeqEvent> grpEvent;
    private bool isEventManaged;
    /// <summary>
    /// Handles at most one event per call. While the sender or otherUser has a major event running,
    /// only refusals are processed. Other events go to the back of the queue, so with queue [A, B]
    /// and A blocked, B is handled on the next call.
    /// </summary>
    public void ManageGroupEvent()
    {
        if (grpEvent.Count > 0)
        {
            GroupSeqEvent evt = grpEvent.Dequeue();
            if (evt.sender.IsMajorEventRunning || (evt.otherUser != null && evt.otherUser.IsMajorEventRunning))
            {
                switch (evt.type)
                {
                    case GroupSeqEvent.EventType.RefuseGroupe:
                        AcceptJoinGroupDeferred(evt);
                        break;
                    case GroupSeqEvent.EventType.RefuseJoueur:
                        AcceptPlayerInGroupDeferred(evt);
                        break;
                    default:
                        grpEvent.Enqueue(evt);
                        break;
                }
            }
            else
            {
                switch (evt.type)
                {
                    case GroupSeqEvent.EventType.CreeGroupe:
                        CreateGroupDeferred(evt);
                        break;

                    case GroupSeqEvent.EventType.AccepteGroupe:
                        AcceptJoinGroupDeferred(evt);
                        break;

                    case GroupSeqEvent.EventType.AccepteJoueur:
                        AcceptPlayerInGroupDeferred(evt);
                        break;

                    case GroupSeqEvent.EventType.DemandeGroupe:

                        break;

                    case GroupSeqEvent.EventType.DemandeJoueur:
                        JoinGroupRequestDeferred(evt);
                        break;

                    case GroupSeqEvent.EventType.QuitteGroupe:
                        QuitGroupDeferred(evt);
                        break;

                    case GroupSeqEvent.EventType.RefuseGroupe:
                        AcceptJoinGroupDeferred(evt);
                        break;

                    case GroupSeqEvent.EventType.RefuseJoueur:
                        AcceptPlayerInGroupDeferred(evt);
                        break;

                    case GroupSeqEvent.EventType.SupprimeJoueur:
                        DeleteGroupMemberDeferred(evt);
                        break;
                    default:

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Takes at most one event per frame, and none while a database call is pending.
    /// </summary>
    public void Update()
    {
        if (!isEventManaged)
            ManageGroupEvent();
    }

    /// <summary>
    /// Turns the player ids stored during loading into player entries and display names. Ids with
    /// no account are logged and skipped. The success flag is not read.
    /// </summary>
    public void OnAccountManagerInitialized(bool success)
    {
        foreach(KeyValuePair<int,TeltaLor.Group> kp in createdGroups)
        {
            for(int i = 0; i < kp.Value.invitationRequestsID.Count;i++)
            {
                GalvinorAccount account = accounts.GetAccountFromId(kp.Value.invitationRequestsID[i]);
                if (account != null)
                {
                    kp.Value.invitationRequests.Add(account.player);
                    kp.Value.data.listDemandes.Add(account.player.LoginDisplay);
                }
                else
                    Debug.Log("erreur : ajout d'une invitation d'un joueur inexistant");
            }
        }
    }

    #region AccountListener

    /// <summary>
    /// Sends the client either its group data or a no-group notice as soon as it logs in.
    /// </summary>
    public void OnAccountLoggedIn(GalvinorAccount player)
    {
        Debug.LogError("group on login");
        if (player.player.Groupe != null)
        {
            Lobby.RPC("LoadGroup", player.peerOnLobby, player.player.Groupe.data);
        }
        else
        {
            Lobby.RPC("LoadNoGroup", player.peerOnLobby, true);
        }
    }

    /// <summary>
    /// This listener callback and the two below it do nothing in this class.
    /// </summary>
    public void OnAccountLoggedOut(GalvinorAccount player, LobbyPeer p)
    {
    }

    public void OnLogInFailed(string player, LobbyPeer p, AccountError err)
    {

    }

    public void OnLogInGroup(GalvinorAccount player, Dictionary<int, int> grp)
    {

    }

    #endregion AccountListener
}
