/*
 * Drives quests and story events on the lobby. Initialise fills the tables from the database, and
 * every event then passes through Give. Give records it once per player, grants linked objects,
 * reveals rooms and opens, starts or ends quests; ending a quest pays rewards and gives its goal
 * event back through Give. Branches (MajorEvent) are put to the launcher or the group and settled
 * by RPC answers or a 30-second timeout. They end in either a room change or the opposite event.
 * Branches still running at shutdown wait in repris until their launcher is back in a room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalvinorQuest;
using TeltaLor;
using uLobby;
using UnityEngine;

// Moteur des quêtes et événements du lobby : charge les définitions, enregistre les événements des joueurs
// (ou de leur groupe), fait avancer et termine les quêtes, donne les récompenses et mène les embranchements.
public class QuestManager : MonoBehaviour, IAccountListener {
	/// <summary>
	/// A branch definition: a choice whose acceptance sends the group to idArrivee/refArrivee.
	/// salle and monument hold French then English, as Initialise builds them.
	/// </summary>
	public class MajorEvent {
		public int id;
		public int idEvenement; // événement de la porte : le choix est accepté
		public int idDesactive; // événement contraire : le choix est refusé
		public string[] salle;
		public string[] monument;
		public int idArrivee;
		public string refArrivee;
	}

	/// <summary>
	/// One launched branch. reponses is indexed through colonne, not by the player class value
	/// itself.
	/// </summary>
	public class CurrentMajorEvent {
		public int id;
		public MajorEvent mEvent;
		public GalvinorAccount Launcher;
		public DateTime dateDepart;
		public int etat; // 0 en cours, 1 accepté, 2 refusé
		public int[] reponses; // aventurier, erudit, technophile, reporter : 0 non demandé, 1 en attente, 2 oui, 3 non
	}

	/// <summary>
	/// Maps player class to a reponses column by swapping classes 2 and 3. For example, class 2
	/// writes index 3, so the array keeps its aventurier, erudit, technophile, reporter order.
	/// </summary>
	private static readonly int[] colonne = { 0, 1, 3, 2 }; // PlayerClassType -> index de reponses

	public Dictionary<int, GalvinorQuest.Event> events = new Dictionary<int, GalvinorQuest.Event>();
	private Dictionary<int, Quest> quests = new Dictionary<int, Quest>();
	/// <summary>
	/// Maps a quest id to events that must all be held to finish that quest, in addition to its
	/// goalEvent.
	/// </summary>
	private Dictionary<int, List<int>> goals = new Dictionary<int, List<int>>(); // but_quete
	/// <summary>
	/// Maps an event id to the events a player must hold before ReceiveEvent accepts it.
	/// </summary>
	private Dictionary<int, List<int>> requis = new Dictionary<int, List<int>>(); // evenement_requis
	private List<int> requisOu = new List<int>(); // événements dont un seul requis suffit
	/// <summary>
	/// Maps an event id to the object ids granted along with it.
	/// </summary>
	private Dictionary<int, List<int>> objets = new Dictionary<int, List<int>>(); // obtient
	private Dictionary<int, MajorEvent> majorEvents = new Dictionary<int, MajorEvent>();
	/// <summary>
	/// Holds branches awaiting answers, keyed by CurrentMajorEvent.id. Resolve removes them, which
	/// is how WaitAnswers knows a branch is already settled.
	/// </summary>
	private Dictionary<int, CurrentMajorEvent> running = new Dictionary<int, CurrentMajorEvent>();
	/// <summary>
	/// Keyed by launcher PlayerId, so only one pending branch per player is kept; a later row for
	/// the same user replaces an earlier one.
	/// </summary>
	private Dictionary<int, CurrentMajorEvent> repris = new Dictionary<int, CurrentMajorEvent>(); // en cours à l'arrêt, par lanceur
	/// <summary>
	/// The highest branch id seen: set from the database at load and raised on each new launch.
	/// </summary>
	private int majorId;

	private AccountManager accounts;
	private RoomManager roomMan;
	private LobbyManager lobbyManager;

	/// <summary>
	/// Caches sibling components and registers listeners. The lobby manager learns whether loading
	/// succeeded only when the coroutine reports its final error code.
	/// </summary>
	public void Initialise() {
		accounts = GetComponent<AccountManager>();
		roomMan = GetComponent<RoomManager>();
		lobbyManager = GetComponent<LobbyManager>();
		accounts.AddListener(this);
		Lobby.AddListener(this);
		StartCoroutine(MySQLAccess.GetAllEventsAndQuests(
			e => events[e.id] = e,
			q => quests[q.id] = q,
			(q, e) => AddTo(goals, q, e),
			(e, r, ou) => { AddTo(requis, e, r); if (ou) requisOu.Add(e); },
			(e, o) => AddTo(objets, e, o),
			(id, ev, porte, depart, sFr, sEn, mFr, mEn, arrivee, refArrivee, desactive) => majorEvents[id] = new MajorEvent {
				id = id, idEvenement = ev, idDesactive = desactive, salle = new[] { sFr, sEn }, monument = new[] { mFr, mEn }, idArrivee = arrivee, refArrivee = refArrivee },
			(id, m, grp, user, date, r1, r2, r3, r4, etat) => {
				// Keeps majorId at or above every stored id, so new branches never reuse one.
				majorId = Math.Max(majorId, id);
				// Only rows with etat 0 (still running) are kept for resuming. majorEvents[m]
				// requires that branch's definition to be loaded already, or the lookup throws.
				if (etat == 0) {
					repris[user] = new CurrentMajorEvent { id = id, mEvent = majorEvents[m], dateDepart = date, reponses = new[] { r1, r2, r3, r4 } };
				}
			},
			error => lobbyManager.OnQuestManagerInitialized(error == BDDError.Success)));
	}

	/// <summary>
	/// Creates the list on first use of a key, so each key ends up with all its values in load
	/// order, duplicates included.
	/// </summary>
	private static void AddTo(Dictionary<int, List<int>> d, int key, int value) {
		List<int> l;
		if (!d.TryGetValue(key, out l)) {
			d.Add(key, l = new List<int>());
		}
		l.Add(value);
	}

	/// <summary>
	/// Returns null for an unknown id instead of throwing.
	/// </summary>
	public Quest GetQuestById(int id) {
		Quest q;
		quests.TryGetValue(id, out q);
		return q;
	}

	// L'embranchement que décide cet événement (accepté ou refusé), sinon -1
	public int GetMajorEvent(int idEvent) {
		// Linear scan: the first definition whose accept or refuse event matches wins.
		foreach (MajorEvent m in majorEvents.Values) {
			if (m.idEvenement == idEvent || m.idDesactive == idEvent) {
				return m.id;
			}
		}
		return -1;
	}

	// Un embranchement resté en cours à l'arrêt garde son lanceur (et son groupe) occupé jusqu'à sa reprise
	public void SetAccountState(GalvinorAccount account) {
		CurrentMajorEvent c;
		// Only a branch loaded at start is found here. Marking the account busy makes
		// StartVoteScenarioChoice reject new launches until Resolve clears the flag.
		if (repris.TryGetValue(account.player.PlayerId, out c)) {
			c.Launcher = account;
			account.IsMajorEventRunning = true;
		}
	}

	public void StartQuests(GalvinorAccount account) {
		foreach (Quest q in quests.Values) {
			// Quests with no prerequisite are offered here; AddQuest still filters them by class
			// and skips duplicates.
			if (q.requiredEvent == -1) {
				AddQuest(account, q);
			}
		}
	}

	public void AddParrainEvent(GalvinorAccount parrain, GalvinorAccount filleul) {
		foreach (GalvinorQuest.Event e in events.Values) {
			// Every Parrain-type event is given to the sponsor, with the sponsored player recorded
			// as origin.
			if (e.type == GalvinorQuest.EventType.Parrain) {
				Give(parrain, e.id, filleul.player);
			}
		}
	}

	// Les embranchements décidés par les deux doivent l'avoir été dans le même sens
	public bool IsCompatibleScenario(GalvinorAccount player, GalvinorAccount chef) {
		foreach (int m in player.majorEventList) {
			int ev = majorEvents[m].idEvenement;
			// For a branch both players decided, holding idEvenement means it was accepted. If the
			// player accepted branch 5 and the chef refused it, only one holds the event and the
			// result is false. Branches decided by only one side are ignored.
			if (chef.majorEventList.Contains(m) && player.player.Events.Contains(ev) != chef.player.Events.Contains(ev)) {
				return false;
			}
		}
		return true;
	}

	// group : l'événement vaut pour tout le groupe du joueur ; checkRequis : vérifier les événements requis du joueur
	public void ReceiveEvent(GalvinorAccount account, int idEvent, bool group, bool checkRequis = true) {
		List<int> r;
		// An event with no entry in requis is not checked. Events in requisOu need any one listed
		// event; the others need all of them. For example, with required {3, 7} and the player
		// holding only 3, an "or" event passes and any other is dropped.
		if (checkRequis && requis.TryGetValue(idEvent, out r)
			&& !(requisOu.Contains(idEvent) ? r.Exists(account.player.Events.Contains) : r.TrueForAll(account.player.Events.Contains))) {
			return;
		}
		// Group members receive the event through Give directly, so their own requirements are
		// never checked.
		if (group && account.player.Groupe != null) {
			ToGroup(account.player.Groupe, idEvent, account.player);
		} else {
			Give(account, idEvent, account.player);
		}
	}

	private void ToGroup(TeltaLor.Group grp, int idEvent, PlayerInfo source) {
		// Null slots in membres are skipped, and the triggering player stays the origin for every
		// member.
		foreach (GalvinorAccount m in grp.membres) {
			if (m != null) {
				Give(m, idEvent, source);
			}
		}
	}

	private void Give(GalvinorAccount account, int idEvent, PlayerInfo source) {
		PlayerInfo p = account.player;
		GalvinorQuest.Event ev;
		// Duplicate or unknown ids stop here. This guard also ends the recursion that EndQuest
		// starts when it gives the goal event.
		if (p.Events.Contains(idEvent) || !events.TryGetValue(idEvent, out ev)) {
			return;
		}
		EventOccured eo = new EventOccured { evenement = ev, joueurOrigine = source.LoginDisplay, date = DateTime.Now };
		p.Events.Add(idEvent);
		p.eventsOccured.Add(eo);
		// StartVoteScenarioChoice and IsCompatibleScenario rely on the branch being recorded in
		// majorEventList.
		int major = GetMajorEvent(idEvent);
		if (major != -1) {
			account.majorEventList.Add(major);
		}
		StartCoroutine(MySQLAccess.AddEventToPlayer(p, eo, source));
		// Database writes happen even while the player is offline. Client and game-server notices
		// go out only when connected, and the game server is told only if the player is in a room.
		if (account.IsConnected()) {
			Lobby.RPC("NewEvent", account.peerOnLobby, eo);
			if (account.currentRoom != null) {
				Lobby.RPC("NewEventOnServer", account.currentRoom.server, p.PlayerId, idEvent);
			}
		}

		List<int> objs;
		if (objets.TryGetValue(idEvent, out objs)) {
			foreach (int o in objs) {
				// Objects the player already owns are skipped; objectsFitted grows alongside
				// objects with an unfitted entry.
				if (p.objects.Contains(o)) {
					continue;
				}
				p.objects.Add(o);
				p.objectsFitted.Add(false);
				StartCoroutine(MySQLAccess.AddObjectToPlayer(p.PlayerId, o));
				if (account.IsConnected()) {
					Lobby.RPC("AddObject", account.peerOnLobby, o);
					if (account.currentRoom != null) {
						Lobby.RPC("AddObject", account.currentRoom.server, p.PlayerId, o);
					}
				}
			}
		}

		GalvinorLocation loc = roomMan.GetLocationFromEvenement(ev);
		if (loc != null && account.IsConnected()) {
			Lobby.RPC("NewRoomDiscovered", account.peerOnLobby, loc);
			// Teleportation is switched on only when the count is exactly two, as the second
			// reachable room appears. OnAccountLoggedIn handles players already past that point.
			if (Destinations(p).Count == 2) {
				Lobby.RPC("ActivateTeleportation", account.peerOnLobby, true);
			}
		}

		foreach (Quest q in quests.Values) {
			if (q.requiredEvent == idEvent) {
				AddQuest(account, q);
			}
		}
		// Iterates a copy because AddQuest above and the nested Give in EndQuest can add to
		// p.quests.
		foreach (ActiveQuest aq in p.quests.ToArray()) {
			// la quête en attente commence : le client la reçoit à nouveau, montrée comme une nouvelle quête
			if (aq.etat == QuestState.Pending && p.Prestige >= aq.quete.requiredPrestige) {
				aq.etat = QuestState.Ongoing;
				aq.active = true;
				StartCoroutine(MySQLAccess.SetQuestState(p, aq));
				StartCoroutine(MySQLAccess.ActiveQuest(p, aq));
				if (account.IsConnected()) {
					Lobby.RPC("NewQuest", account.peerOnLobby, aq);
				}
			}
			List<int> g;
			// A quest that just left Pending can end in the same pass. A quest ends when idEvent
			// is its goal or when every event in its goals list is held; a quest with no goals
			// list ends only on its goalEvent.
			if (aq.etat == QuestState.Ongoing && (aq.quete.goalEvent == idEvent || (goals.TryGetValue(aq.quete.id, out g) && g.TrueForAll(p.Events.Contains)))) {
				EndQuest(account, aq);
			}
		}
	}

	private void AddQuest(GalvinorAccount account, Quest q, QuestState? etat = null) {
		PlayerInfo p = account.player;
		// A class without access is ignored, as is a quest the player already has in any state.
		if (!new[] { q.dispoAventurier, q.dispoErudit, q.dispoReporter, q.dispoTechno }[(int)p.Type] || p.quests.Exists(a => a.quete.id == q.id)) {
			return;
		}
		ActiveQuest aq = new ActiveQuest { quete = q, active = true, show = true,
			etat = etat ?? (p.Prestige >= q.requiredPrestige ? QuestState.Ongoing : QuestState.Pending) };
		p.quests.Add(aq);
		StartCoroutine(MySQLAccess.AddQuestToPlayer(p, aq));
		if (account.IsConnected()) {
			Lobby.RPC("NewQuest", account.peerOnLobby, aq);
		}
	}

	private void EndQuest(GalvinorAccount account, ActiveQuest aq) {
		PlayerInfo p = account.player;
		aq.etat = QuestState.Done;
		aq.active = true;
		StartCoroutine(MySQLAccess.SetQuestState(p, aq));
		StartCoroutine(MySQLAccess.ActiveQuest(p, aq));
		if (account.IsConnected()) {
			Lobby.RPC("EndQuest", account.peerOnLobby, aq.quete.id);
		}
		// Prestige goes through AccountManager, while écus are added here, saved and announced.
		if (aq.quete.rewardedPrestige != 0) {
			accounts.AddPrestigeToAccount(account, aq.quete.rewardedPrestige);
		}
		if (aq.quete.rewardedEcus != 0) {
			p.Ecus += aq.quete.rewardedEcus;
			StartCoroutine(MySQLAccess.AddEcusToPlayer(p, aq.quete.rewardedEcus));
			if (account.IsConnected()) {
				Lobby.RPC("AddEcus", account.peerOnLobby, aq.quete.rewardedEcus);
			}
		}
		// Give returns at once if the player already holds this event, as when idEvent was itself
		// the goal.
		Give(account, aq.quete.goalEvent, p);
	}

	// Les salles où le joueur peut se téléporter
	private List<GalvinorLocation> Destinations(PlayerInfo p) {
		List<GalvinorLocation> dest = new List<GalvinorLocation>();
		GalvinorQuest.Event ev;
		foreach (int id in p.Events) {
			// Each held event that maps to a location adds one entry; no deduplication is done
			// here.
			if (events.TryGetValue(id, out ev) && roomMan.GetLocationFromEvenement(ev) != null) {
				dest.Add(roomMan.GetLocationFromEvenement(ev));
			}
		}
		return dest;
	}

	// Événements de l'histoire principale : ceux des quêtes principales et des embranchements
	private bool IsMainEvent(int id) {
		List<int> g;
		foreach (Quest q in quests.Values) {
			// An id counts as main if a Main quest requires it, has it as goal or lists it among
			// its goals, or if it decides a branch.
			if (q.type == QuestType.Main && (q.requiredEvent == id || q.goalEvent == id || (goals.TryGetValue(q.id, out g) && g.Contains(id)))) {
				return true;
			}
		}
		return GetMajorEvent(id) != -1;
	}

	#region Groupe
	public void CreateGroupEvent(GalvinorAccount account) {
		Give(account, (int)IdEvent.GroupCreation, account.player);
	}

	public void CopyMainQuestsFromGroupAndPlayer(GalvinorAccount member, GalvinorAccount chef) {
		foreach (ActiveQuest aq in chef.player.quests.ToArray()) {
			if (aq.quete.type == QuestType.Main) {
				// The member gets each main quest in the chief's current state, still filtered by
				// class and duplicates.
				AddQuest(member, aq.quete, aq.etat);
			}
		}
	}

	public void CopyMainEventsFromGroupAndPlayer(GalvinorAccount member, GalvinorAccount chef) {
		foreach (int id in chef.player.Events.ToArray()) {
			if (IsMainEvent(id)) {
				// Only events the member lacks are added, with the chief as origin.
				Give(member, id, chef.player);
			}
		}
		// The whole group, the joining member included, then gets GroupAdd; member.player.Groupe
		// must already be set here.
		ToGroup(member.player.Groupe, (int)IdEvent.GroupAdd, member.player);
	}

	public void DeleteGroupEvent(GalvinorAccount account, TeltaLor.Group grp) {
		Give(account, (int)IdEvent.GroupQuit, account.player);
	}

	public void DeletePlayerInGroupEvent(GalvinorAccount account, TeltaLor.Group grp) {
		// The leaver gets GroupQuit, then every member still in grp does; Give drops any repeat.
		Give(account, (int)IdEvent.GroupQuit, account.player);
		ToGroup(grp, (int)IdEvent.GroupQuit, account.player);
	}

	public void ChangeChiefInGroupEvent(GalvinorAccount newChief, TeltaLor.Group grp) {
		ToGroup(grp, (int)IdEvent.GroupNewChief, newChief.player);
	}
	#endregion

	#region Embranchements
	private void LaunchMajorEvent(CurrentMajorEvent c) {
		// Dictionary.Add throws if this id is already running.
		running.Add(c.id, c);
		TeltaLor.Group grp = c.Launcher.player.Groupe;
		// When the launcher has no group, only the launcher is asked.
		foreach (GalvinorAccount m in grp == null ? new[] { c.Launcher } : grp.membres) {
			if (m == null || !m.IsConnected()) {
				continue;
			}
			// Connected members are marked pending (1), while disconnected ones keep 0 and do not
			// block the vote. Members of the same class share one column.
			c.reponses[colonne[(int)m.player.Type]] = 1;
			if (grp == null) {
				Lobby.RPC("DisplayMajorChoiceAlone", m.peerOnLobby, c.id);
			} else {
				Lobby.RPC("DisplayMajorChoiceGroup", m.peerOnLobby, c.id, m == c.Launcher, c.mEvent.salle, c.mEvent.monument);
			}
		}
		StartCoroutine(WaitAnswers(c));
	}

	// L'embranchement resté en cours reprend quand son lanceur est de retour dans une salle (comme à son lancement) :
	// le choix est redemandé
	private IEnumerator Resume(GalvinorAccount account) {
		// Polls every frame until the launcher appears in a room's connected list or logs out.
		while (account.IsConnected() && (account.currentRoom == null || !account.currentRoom.connectedPlayers.Contains(account))) {
			yield return 0;
		}
		CurrentMajorEvent c;
		// Rechecks repris so a second Resume started by a later login cannot relaunch the same
		// branch.
		if (account.IsConnected() && repris.TryGetValue(account.player.PlayerId, out c)) {
			repris.Remove(account.player.PlayerId);
			LaunchMajorEvent(c);
		}
	}

	private IEnumerator WaitAnswers(CurrentMajorEvent c) {
		// The window is fixed at 30 seconds. If answers already settled the branch, its id is gone
		// from running and nothing happens.
		yield return new WaitForSeconds(30f);
		if (running.ContainsKey(c.id)) {
			Resolve(c);
		}
	}

	// Accepté si tous ceux à qui on a demandé ont dit oui : le groupe passe la porte ; sinon l'événement contraire
	private void Resolve(CurrentMajorEvent c) {
		running.Remove(c.id);
		// Pending (1) and refused (3) both fail, but unasked (0) does not. At timeout, {2, 0, 1,
		// 0} is refused and {2, 0, 2, 0} is accepted.
		bool ok = !Array.Exists(c.reponses, r => r == 1 || r == 3);
		c.etat = ok ? 1 : 2;
		// Frees the launcher to start another branch.
		c.Launcher.IsMajorEventRunning = false;
		StartCoroutine(MySQLAccess.UpdateMajorEvent(c));
		if (ok) {
			lobbyManager.ChangeLegendPrecis(c.Launcher, c.mEvent.idArrivee, c.mEvent.refArrivee, c.mEvent.idEvenement, true);
		} else {
			// The refusal event goes to the whole group and still checks the launcher's own
			// requirements.
			ReceiveEvent(c.Launcher, c.mEvent.idDesactive, true);
		}
	}
	#endregion

	#region RPC
	[RPC]
	public void ServerEvent(int playerId, int idEvent, LobbyMessageInfo info) {
		GalvinorAccount account;
		// An unknown player id is ignored; otherwise the event applies to the player's group.
		if (accounts.TryGetValue(playerId, out account)) {
			ReceiveEvent(account, idEvent, true);
		}
	}

	[RPC]
	public void StartVoteScenarioChoice(int playerId, int majorEventId, LobbyMessageInfo info) {
		GalvinorAccount account;
		MajorEvent m;
		if (!accounts.TryGetValue(playerId, out account) || !majorEvents.TryGetValue(majorEventId, out m)
			|| account.IsMajorEventRunning || account.majorEventList.Contains(m.id)) {
			return;
		}
		account.IsMajorEventRunning = true;
		// The new id is above every previous one and at least the seconds elapsed since a fixed
		// epoch, so ids keep increasing across restarts.
		majorId = Math.Max(majorId + 1, (int)(DateTime.Now - new DateTime(2000, 1, 1)).TotalSeconds); // embranchement_encours.id
		CurrentMajorEvent c = new CurrentMajorEvent { id = majorId, mEvent = m, Launcher = account, dateDepart = DateTime.Now, reponses = new int[4] };
		// LaunchMajorEvent is handed to the database coroutine as its callback.
		StartCoroutine(MySQLAccess.AddNewMajorEvent(c, LaunchMajorEvent));
	}

	[RPC]
	public void ReponseChoixImportant(int majorEv, bool answer, LobbyMessageInfo info) {
		GalvinorAccount account = accounts.GetAccount(info.sender);
		CurrentMajorEvent c;
		if (account == null || !running.TryGetValue(majorEv, out c)) {
			return;
		}
		int i = colonne[(int)account.player.Type];
		// Only a pending column takes an answer, so the first answer for a column counts and later
		// ones are dropped.
		if (c.reponses[i] == 1) {
			c.reponses[i] = answer ? 2 : 3;
		}
		// Settles early once no column is still pending.
		if (Array.IndexOf(c.reponses, 1) == -1) {
			Resolve(c);
		}
	}

	[RPC]
	public void ShowQuest(int idQuest, bool show, LobbyMessageInfo info) {
		PlayerInfo p = accounts.GetAccount(info.sender).player;
		ActiveQuest aq = p.quests.Find(a => a.quete.id == idQuest);
		aq.show = show;
		StartCoroutine(MySQLAccess.SetQuestShow(p, aq));
	}

	[RPC]
	public void SeenQuest(int idQuest, bool active, LobbyMessageInfo info) {
		PlayerInfo p = accounts.GetAccount(info.sender).player;
		ActiveQuest aq = p.quests.Find(a => a.quete.id == idQuest);
		aq.active = active;
		StartCoroutine(MySQLAccess.ActiveQuest(p, aq));
	}
	#endregion

	#region IAccountListener
	public void OnAccountLoggedIn(GalvinorAccount account) {
		List<GalvinorLocation> dest = Destinations(account.player);
		// The last argument turns teleportation on at login when more than one destination is
		// known.
		Lobby.RPC("InitQuests", account.peerOnLobby, true, account.player.quests.ToArray(), account.player.eventsOccured.ToArray(), dest.ToArray(), dest.Count > 1);
		if (repris.ContainsKey(account.player.PlayerId)) {
			// Resume waits for the launcher to enter a room before asking for the choice again.
			StartCoroutine(Resume(account));
		}
	}

	/// <summary>
	/// These account notifications need no action here.
	/// </summary>
	public void OnAccountManagerInitialized(bool success) {}
	public void OnLogInFailed(string pseudo, LobbyPeer user, AccountError error) {}
	public void OnAccountLoggedOut(GalvinorAccount user, LobbyPeer peer) {}
	public void OnLogInGroup(GalvinorAccount user, Dictionary<int, int> connected) {}
	#endregion
}
