using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using uLobby;

public class Conversation {

	// Server Variables
	private int initId = -1;
	private GalvinorAccount initAccount;
	private TeltaLor.GameCharacter charac;			// PNJ Dialogue
	private string characName;							// PNJ Name
	private PNJManager pnjManager;

	private Dictionary<LobbyPeer, ConversationState> invitedPlayers = new Dictionary<LobbyPeer, ConversationState>();
	private List<GalvinorAccount> speakers = new List<GalvinorAccount>();

	private int currNodeId = -1;
	private GalvinorAccount currAccount;

	private bool useTimerInvit;
	private bool useTimerVote;
	private float elapsedTime;
	private Dictionary<GalvinorAccount,int> answerVote = new Dictionary<GalvinorAccount, int>();

	private bool useVideo;

	#region Constructor
	public Conversation(int id, GalvinorAccount account, PNJManager manager){
		initId = id;
		initAccount = account;
		pnjManager = manager;
	}

	#endregion

	#region Getter&Setter
	public int InitId{
		get {return initId;}
		set {initId = value;}
	}
	public GalvinorAccount InitAccount{
		get {return initAccount;}
		set {initAccount = value;}
	}
	public TeltaLor.GameCharacter Charac{
		get {return charac;}
		set {charac = value;}
	}
	public string CharacName{
		get {return characName;}
		set {characName = value;}
	}
	public Dictionary<LobbyPeer,ConversationState> InvitedPlayers{
		get{return invitedPlayers;}
		set {invitedPlayers = value;}
	}
	public List<GalvinorAccount> Speakers{
		get{return speakers;}
		set{speakers = value;}
	}
	public int CurrNodeId{
		get{return currNodeId;}
		set{currNodeId = value;}
	}
	public GalvinorAccount CurrAccount{
		get{return currAccount;}
		set{currAccount = value;}
	}
	public bool UseTimerInvit{
		get{return useTimerInvit;}
		set{useTimerInvit = value;}
	}
	public bool UseTimerVote{
		get{return useTimerVote;}
		set{useTimerVote = value;}
	}
	public float ElapsedTime{
		get{return elapsedTime;}
		set{elapsedTime = value;}
	}
	public bool UseVideo{
		get{return useVideo;}
		set{useVideo = value;}
	}
	#endregion

	public bool IsInvitAnswered(){
		for (int i=0; i<invitedPlayers.Count; i++) {
			if (invitedPlayers.ElementAt(i).Value==ConversationState.Waiting) {
				return false;
			}
		}
		return true;
	}

	#region Conversation Manager

	/// <summary>
	/// Envoi la première question au personnage.
	/// </summary>
	/// <returns>L'ID du premier noeud.</returns>
	public int IntroConversation(){
		Lobby.RPC ("HideInfoDialogueBox", initAccount.peerOnLobby);
		if (charac != null) {
			GalvinorDialogue.DialogueNode rootQuestion = initAccount.player.GetIntroDialogue(charac);
			currNodeId = rootQuestion.Id;
			for (int i=0; i<speakers.Count; i++) {
				Lobby.RPC("InitDialogue", speakers[i].peerOnLobby, characName, InitId);
				Lobby.RPC("UpdateQuestionDialogue", speakers[i].peerOnLobby, rootQuestion.Question, initAccount.player.LoginDisplay);
				Lobby.RPC("StartTalkAnim", speakers[i].peerOnLobby, characName);
			}
			return rootQuestion.Id;
		} else {
			Debug.LogError("PNJ not found : "+characName);
			return -1;
		}
	}

	/// <summary>
	/// Envoi la réponse du PNJ aux joueurs.
	/// </summary>
	/// <param name="node">Noeud.</param>
	public void PnjAnswer(GalvinorDialogue.DialogueNode node){
		for (int i=0; i<speakers.Count; i++) {
			if (useVideo) {
				Lobby.RPC("UpdateReponseWithVideo", speakers[i].peerOnLobby, node.Answer, characName, node.VideoId, node.Id, initId);
			} else {
				Lobby.RPC("UpdateReponseWithoutVideo", speakers[i].peerOnLobby, node.Answer, characName, node.Id, initId);
			}
		}

		for (int i=0; i<node.RewardedEvents.Count; i++) {
			pnjManager.AddEvent(node.RewardedEvents[i], currAccount);
		}
	}

	/// <summary>
	/// Envoi la question choisie par le joueur aux autres du chat.
	/// </summary>
	/// <param name="node">Node.</param>
	/// <param name="account">Account.</param>
	public void PlayerQuestion(GalvinorDialogue.DialogueNode node, GalvinorAccount account){
		for (int i=0; i<speakers.Count; i++) {
			Lobby.RPC("UpdateQuestionDialogue", speakers[i].peerOnLobby, node.Question, account.player.LoginDisplay);
		}
	}

	/// <summary>
	/// Ajoute le vote de la chat à la réponse du PNJ souhaité.
	/// </summary>
	/// <returns><c>true</c>, if vote was added, <c>false</c> otherwise.</returns>
	/// <param name="player">Player.</param>
	/// <param name="nodeId">Node identifier.</param>
	public bool AddVote(GalvinorAccount player, int nodeId){
		if (answerVote.Count==0) {
			elapsedTime = 0;
			useTimerVote = true;
		}
		if (!answerVote.ContainsKey(player)) {
			answerVote.Add(player, nodeId);
			if (answerVote.Count==speakers.Count) {
				FindChosenQuestion();	// Trouve la question choisit par le groupe
				for (int i=0; i<speakers.Count; i++) {
					Lobby.RPC("HideInfoDialogueBox", speakers[i].peerOnLobby);
				}
				return true;
			} else {
				Lobby.RPC("ShowInfoDialogueBox", player.peerOnLobby, "Dialog_WaitVote");
				return false;
			}
		} else {
			return false;
		}
	}

	/// <summary>
	/// Trouve la question choisie par le groupe (voter majoritairement).
	/// </summary>
	public void FindChosenQuestion(){
		Dictionary<int, int> occurrences = new Dictionary<int, int> ();
		for (int i=0; i<answerVote.Count; i++) {
			bool isInArray = false;
			for (int j=0; j<occurrences.Count; j++) {
				if (occurrences.ElementAt (j).Key == answerVote.ElementAt (i).Value) {
					occurrences [occurrences.ElementAt (j).Key] = occurrences.ElementAt (j).Value + 1;	// Update counter
					isInArray = true;
					break;
				}
			}	// if key in occurrence yet
			if (!isInArray) {
				occurrences.Add (answerVote.ElementAt (i).Value, 1);
			}
		}	// for all answerVote

		if (occurrences.Count != 0) {
			Dictionary<int, int> maxOcc = new Dictionary<int, int> ();
			int maxQuestion = occurrences.ElementAt (0).Key;
			int maxVote = occurrences.ElementAt (0).Value;
			maxOcc.Add (maxQuestion, maxVote);			// Get first entry

			for (int i=1; i<occurrences.Count; i++) {
				if (occurrences.ElementAt (i).Value > maxVote) {
					maxOcc.Clear ();
					maxQuestion = occurrences.ElementAt (i).Key;
					maxVote = occurrences.ElementAt (i).Value;
					maxOcc.Add (maxQuestion, maxVote);
				} else if (occurrences.ElementAt (i).Value == maxVote) {
					maxOcc.Add (occurrences.ElementAt (i).Key, occurrences.ElementAt (i).Value);
				}	// idem -> on ajoute pour pouvoir prendre par la suite le compte korrespondnat
			}	// for occurrence
			 
			if (maxOcc.Count == 1) {
				currNodeId = maxOcc.ElementAt (0).Key;
				// on regarde juste la liste des votants pour cette question
				List<GalvinorAccount> listOfVotants = new List<GalvinorAccount> ();
				for (int i=0; i<answerVote.Count; i++) {
					if (answerVote.ElementAt (i).Value == currNodeId) {
						listOfVotants.Add (answerVote.ElementAt (i).Key);
					}
				}
				if (listOfVotants.Count > 1) {
					System.Random random = new System.Random ();
					int r = random.Next (0, listOfVotants.Count);
					currAccount = listOfVotants [r];
				} else if (listOfVotants.Count == 1){
					currAccount = listOfVotants [0];
				}
					
			} else if (maxOcc.Count > 1) {
				System.Random random = new System.Random ();
				int r = random.Next(0, maxOcc.Count);
				currNodeId = maxOcc.ElementAt(r).Key;
				List<GalvinorAccount> listOfVotants = new List<GalvinorAccount> ();
				for (int i=0; i<answerVote.Count; i++) {
					if (answerVote.ElementAt (i).Value == currNodeId) {
						listOfVotants.Add (answerVote.ElementAt (i).Key);
					}
				}
				if (listOfVotants.Count > 1) {
					r = random.Next (0, listOfVotants.Count);
					currAccount = listOfVotants [r];
				} else if (listOfVotants.Count == 1){
					currAccount = listOfVotants [0];
				}
			}
		}
		answerVote.Clear ();
	}

	#endregion

	#region Send to Client
	/// <summary>
	/// Update the list of available question on the client side.
	/// </summary>
	/// <param name="node">Node.</param>
	/// <param name="account">Account.</param>
	public void UpdateAvailableQuestions(GalvinorDialogue.DialogueNode node, GalvinorAccount account){
		List<string[]> list = new List<string[]> ();
		List<int> ids = new List<int> ();
		List<bool> isRoot = new List<bool> ();
		Dictionary<GalvinorDialogue.DialogueNode, bool> questionsToAdd = new Dictionary<GalvinorDialogue.DialogueNode, bool> ();
		if (node.Type == GalvinorDialogue.DialogueNodeType.Normal) {
			questionsToAdd = account.player.GetNextDialogue (charac, node);

			// Filter class & Filter event require & Filter event to deactivate
			for (int i=0;i<questionsToAdd.Count; ) {
				bool isClassOk = false;
				for (int j=0; j<speakers.Count; j++) {
					if (questionsToAdd.ElementAt(i).Key.DispoPlayerClasses.Contains(speakers[j].player.Type)) {
						isClassOk = true;
						break;
					}
				}
				if (!isClassOk) {
					questionsToAdd.Remove (questionsToAdd.ElementAt (i).Key);
				} else {
					bool hasAllEventRequire = true;
					for (int compt = 0; compt<questionsToAdd.ElementAt(i).Key.RequiredEvents.Count; compt++) {
						if (!account.player.Events.Contains (questionsToAdd.ElementAt (i).Key.RequiredEvents [compt])) {
							questionsToAdd.Remove (questionsToAdd.ElementAt (i).Key);
							hasAllEventRequire = false;
							break;
						}
					}	// Is all event are require
					if (hasAllEventRequire) {
						if (account.player.Events.Contains (questionsToAdd.ElementAt (i).Key.DeactivateId)) {
							questionsToAdd.Remove (questionsToAdd.ElementAt (i).Key);
						} else {
							i++;	// we increment because we don't remove this element
						}
					}	// has all event require
				}	// has the good class
			}	// boucle sur les questions a ajouter

			for (int i=0; i<questionsToAdd.Count; i++) {
				questionsToAdd.ElementAt(i).Key.UsedParent = node.Id;
				list.Add (questionsToAdd.ElementAt (i).Key.Question);			// String question
				ids.Add(questionsToAdd.ElementAt(i).Key.Id);					// Int id
				isRoot.Add (questionsToAdd.ElementAt (i).Value);				// Bool root 

				// Allow the rewind button
				if (questionsToAdd.Count >= 2) {
					questionsToAdd.ElementAt (i).Key.AllowRewind = true;
				} else {
					questionsToAdd.ElementAt (i).Key.AllowRewind = false;
				}
			}	// Boucle sur les questions a ajouter

			// Find if curr node is one of root
			bool isInRoot = false;
			for (int i=0; i<charac.Roots.Count; i++) {
				if (charac.Roots [i].Id == node.Id) {
					isInRoot = true;
				}
			}
			if ((!isInRoot) && node.AllowRewind) {
				charac.SimpleRewind.UsedParent = node.UsedParent;
				list.Add (charac.SimpleRewind.Question);
				ids.Add (charac.SimpleRewind.Id);
				isRoot.Add (false);
			}
			// Add Global rewind
			list.Add(charac.GlobalRewind.Question);
			ids.Add(charac.GlobalRewind.Id);
			isRoot.Add(false);

		} else if (node.Type == GalvinorDialogue.DialogueNodeType.Entree || node.Type == GalvinorDialogue.DialogueNodeType.GlobalRewind) {
			questionsToAdd = account.player.GetRootsDialogue(charac);
			// Filter class and Filter event
			for (int i=0; i<questionsToAdd.Count; ) {
				bool isClassOk = false;
				for (int j=0; j<speakers.Count; j++) {
					if (questionsToAdd.ElementAt(i).Key.DispoPlayerClasses.Contains(speakers[j].player.Type)) {
						isClassOk = true;
						break;
					}
				}
				if (!isClassOk) {
					questionsToAdd.Remove (questionsToAdd.ElementAt (i).Key);
				} else {
					bool hasAllEvent = true;
					for (int compt = 0; compt<questionsToAdd.ElementAt(i).Key.RequiredEvents.Count; compt++) {
						if (!account.player.Events.Contains (questionsToAdd.ElementAt (i).Key.RequiredEvents [compt])) {
							questionsToAdd.Remove (questionsToAdd.ElementAt (i).Key);
							hasAllEvent = false;
							break;
						}
					}
					if (hasAllEvent) {
						if (account.player.Events.Contains (questionsToAdd.ElementAt (i).Key.DeactivateId)) {
							questionsToAdd.Remove (questionsToAdd.ElementAt (i).Key);
						} else {
							i++;
						}
					}	// has all event require
				}	// has the good class
			}	// boucle sur les questions a ajouter
			// We add the root not disable 

			for (int i=0; i<questionsToAdd.Count; i++) {
				questionsToAdd.ElementAt(i).Key.UsedParent = node.Id;
				list.Add (questionsToAdd.ElementAt (i).Key.Question);
				ids.Add(questionsToAdd.ElementAt(i).Key.Id);
				isRoot.Add (questionsToAdd.ElementAt (i).Value);
			}
		}	// isRoot or Global Rewind	

		Lobby.RPC("UpdateRadioDialogue", account.peerOnLobby, SerializeDoubleStringList(list), ids.ToArray());
	}

	/// <summary>
	/// Serializes the double string list.
	/// </summary>
	/// <returns>The double string list.</returns>
	/// <param name="list">List.</param>
	public string[] SerializeDoubleStringList(List<string[]> list){
		string[] array = new string[list.Count * 2];
		for (int i=0; i<list.Count; i++) {
			array[i*2] = list[i][0];
			array[i*2+1] = list[i][1];
		}
		return array;
	}
	#endregion

	#region Manage Speakers

	/// <summary>
	/// Removes from speakers.
	/// </summary>
	/// <param name="account">Account.</param>
	public void RemoveFromSpeakers(GalvinorAccount account){
		if (speakers.Remove(account)) {
			Debug.Log ("Account remove from speakers successfully");
			if (speakers.Count == 0) {
				Lobby.RPC ("StartIdleAnimAndPNJ", account.peerOnLobby, characName);
				if (pnjManager.RemoveConversation (this)) {
					Debug.Log ("Conversation removed");
				}
			} else {
				Lobby.RPC ("StartIdleAnim", account.peerOnLobby);
			}
		}		
	}

	/// <summary>
	/// Clean this instance.
	/// </summary>
	/// <param name="playerName">Player name.</param>
	public void Clean(string playerName){
		int i = 0;
		while (i < speakers.Count) {
			if (!speakers[i].IsConnected() || speakers[i].player.Name.Equals(playerName)) {
				speakers.RemoveAt (i);
			} else {
				i++;
			}
		}	// on nettoie la liste des speakers

		if (speakers.Count == 0) {
			Lobby.RPC ("StartPNJIdleAnimOnServer", charac.Peer, characName);
			if (pnjManager.RemoveConversation (this)) {
				Debug.Log ("Conversation removed");
			}
		}
	}

	/// <summary>
	/// Determines whether the specified LobbyPeer is member.
	/// </summary>
	/// <returns><c>true</c> if this instance is member the specified peer; otherwise, <c>false</c>.</returns>
	/// <param name="peer">Peer.</param>
	public bool IsMember(LobbyPeer peer){
		for (int i = 0; i < speakers.Count(); i++) {
			if (speakers [i].peerOnLobby == peer) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Determines whether the specified playerName is member.
	/// </summary>
	/// <returns><c>true</c> if this instance is member the specified playerName; otherwise, <c>false</c>.</returns>
	/// <param name="playerName">Player name.</param>
	public bool IsMember(string playerName){
		for (int i = 0; i < speakers.Count(); i++) {
			if (speakers [i].player.Name.Equals(playerName) ) {
				return true;
			}
		}
		return false;
	}

	#endregion

	#region Video

	/// <summary>
	/// Shows the video panel.
	/// </summary>
	public void ShowVideoPanel(){
		if (useVideo) {
			for (int i=0; i<speakers.Count(); i++) {
				Lobby.RPC("ShowVideoPanel", speakers[i].peerOnLobby);
			}
		}
	}

	#endregion
}
