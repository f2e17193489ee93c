/*
 * Server-side manager of non-player characters and the group dialogues players hold with them. At
 * start it loads character records from the database, builds one character per distinct name and
 * loads every character's dialogue nodes into one shared list. Lobby RPCs decide whether a
 * character is shown to a player, open or join conversations, gather invitation answers and
 * question votes, and pass the chosen node to the conversation. Update runs two 30-second timers
 * per conversation, one for invitations and one for votes. When a timer ends, all invitations are
 * answered or a vote completes, a coroutine moves the conversation on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using uLobby;
using TeltaLor;
using GalvinorDialogue;

public class PNJManager : MonoBehaviour {

	public AccountManager accounts;
	public QuestManager questMan;
	/// <summary>
	/// One character per distinct record name, stored lower-cased; FindPNJ compares names exactly,
	/// so lookups need the lower-case name.
	/// </summary>
	private List<GameCharacter> PNJList = new List<GameCharacter>();
	/// <summary>
	/// Dialogue nodes of all characters in one list, filled by the loading coroutines and searched
	/// by node Id.
	/// </summary>
	private List<DialogueNode> nodeList = new List<DialogueNode>();
	/// <summary>
	/// Open conversations. The invitation sends the starter's PlayerId as its id, and later RPCs
	/// look conversations up by comparing that id with InitId.
	/// </summary>
	private List<Conversation> convList = new List<Conversation>();
	/// <summary>
	/// Raw records, possibly several per name. They are used for deduplication at load and for the
	/// visibility checks in ShouldAddPNJ.
	/// </summary>
	private List<GameCharacterInfo> characInfoList = new List<GameCharacterInfo>();
	
	public void Start(){
		
		Lobby.AddListener(this);

		// The list is filled asynchronously, and OnGameCharacterInfosLoaded runs when the
		// coroutine calls back.
		StartCoroutine(MySQLAccess.GetGameCharacterInfos(characInfoList,OnGameCharacterInfosLoaded));
	}
	
	void OnDestroy(){
		Lobby.RemoveListener(this);
	}
	
	/// <summary>
	/// Keeps only the last record of each name: a record is skipped when a later one has the same
	/// name. With names A, B, A, index 0 is skipped and indexes 1 and 2 create two characters. Each
	/// character then loads its own dialogue nodes into nodeList.
	/// </summary>
	public void OnGameCharacterInfosLoaded(){
		
		for(int indexOutter=0;indexOutter<characInfoList.Count;indexOutter++){
			
			bool isLastWithName=true;
			for(int indexInner=(indexOutter+1);indexInner<characInfoList.Count;indexInner++){
				if(characInfoList[indexOutter].CharacName.Equals(characInfoList[indexInner].CharacName)){
					isLastWithName=false;
					break;
				}
			}
			if(isLastWithName){
				GameCharacter pnj = new GameCharacter(characInfoList[indexOutter].CharacName.ToLower());
				PNJList.Add(pnj);
				StartCoroutine(MySQLAccess.GetCharacterDialogue(pnj,nodeList));
			}

		}

	}
	

	/// <summary>
	/// Advances each conversation's timers using frame time. The vote branch is checked only while
	/// the invitation timer is off, so a conversation counts down one timer at a time.
	/// </summary>
	public void Update(){

		for(int i=0;i<convList.Count;i++){
			Conversation conv = convList[i];
			if(conv.UseTimerInvit){
				
				conv.ElapsedTime+=Time.deltaTime;
				
				///End of chrono for the invitations
				if(conv.ElapsedTime>=30){
					// Cleared first so later frames do not start the intro again.
					conv.UseTimerInvit=false;
					
					for(int j=0;j<conv.InvitedPlayers.Count;j++){
						if(conv.InvitedPlayers.ElementAt(j).Value==ConversationState.Waiting){
							Lobby.RPC("HideDialogueInvit",conv.InvitedPlayers.ElementAt(j).Key);
						}
					}
					StartCoroutine(UpdateConversationIntro(conv));
				}
				
			}
			else if(conv.UseTimerVote){
				
				conv.ElapsedTime+=Time.deltaTime;
				
				// When vote time runs out, the choice is settled from the votes cast so far and
				// the conversation continues with it.
				if(conv.ElapsedTime>=30){
					
					conv.UseTimerVote=false;
					
					for(int j=0;j<conv.Speakers.Count;j++){
						Lobby.RPC("HideInfoDialogueBox",conv.Speakers[j].peerOnLobby);
					}

					conv.FindChosenQuestion();
					
					StartCoroutine(UpdateConversation(convList[i]));
					
				}
				
			}
		}
		
		
	}
	

	/// <summary>
	/// Linear search by exact name; logs and returns null when no character has that name.
	/// </summary>
	public GameCharacter FindPNJ(string name){

		for(int i=0;i<PNJList.Count;i++){

			if(PNJList[i].Name.Equals(name)){
				return PNJList[i];
			}
		}
		Debug.LogError("PNJ not found : "+name);
		return null;
	}
	
	/// <summary>
	/// Shows the video panel when the character has videos and runs the intro to get the first
	/// node. After a one-second wait, the character answers with that node.
	/// </summary>
	public IEnumerator UpdateConversationIntro(Conversation conv){
		
		if(conv.UseVideo){
			conv.ShowVideoPanel();
		}

		conv.UseTimerInvit=false;
		
		int nodeId = conv.IntroConversation();
		
		yield return new WaitForSeconds(1);
		DialogueChosen(nodeId,conv);
		
	}
	
	/// <summary>
	/// Replays the chosen question for the current speaker from the node matching CurrNodeId. After
	/// a one-second wait, the character answers that same node.
	/// </summary>
	public IEnumerator UpdateConversation(Conversation conv){
		
		conv.UseTimerVote=false;

		
		for(int i=0;i<nodeList.Count;i++){
			
			if(nodeList[i].Id == conv.CurrNodeId){
				
				conv.PlayerQuestion(nodeList[i],conv.CurrAccount);
				break;
			}
		}
		
		yield return new WaitForSeconds(1);

		DialogueChosen(conv.CurrNodeId,conv);
	}
	
	public void AddEvent(int idEvent, GalvinorAccount player){
		questMan.ReceiveEvent(player, idEvent, true, false);		
	}
	
	/// <summary>
	/// Finds the node by Id and hands it to the conversation as the character's answer.
	/// </summary>
	public DialogueNode DialogueChosen(int nodeId, Conversation conv){
		
		DialogueNode chosenNode=null;

		for(int j=0;j<nodeList.Count;j++){
			
			chosenNode = nodeList[j];
			if(chosenNode.Id == nodeId){
				
				conv.PnjAnswer(chosenNode);
				break;
			}
		}
		return chosenNode;
	}


	public bool RemoveConversation(Conversation conv){
		return convList.Remove(conv);
	}
	
	/// <summary>
	/// Offers the questions that follow a node. A SimpleRewind node is swapped for its UsedParent
	/// node, so the players get the parent's questions again. Nothing happens when the node or the
	/// conversation id is not found.
	/// </summary>
	public void FindNextQuestions(int nodeId, int convId, GalvinorAccount account){
		
		for(int j=0;j<nodeList.Count;j++){
			
			if(nodeList[j].Id == nodeId){
				
				DialogueNode node = nodeList[j];
				if(node.Type == DialogueNodeType.SimpleRewind){
					for(int k=0;k<nodeList.Count;k++){
						if(nodeList[k].Id == node.UsedParent){
							node = nodeList[k];
							break;
						}
					}
				}
				
				for(int k=0;k<convList.Count;k++){
					
					if(convList[k].InitId == convId){
						Conversation conv = convList[k];
						conv.UpdateAvailableQuestions(node, account);
						break;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Tells the calling peer to instantiate or destroy a character. Records match on name
	/// (case-insensitively) and room, and one matching record that makes the character visible is
	/// enough.
	/// </summary>
	[RPC]
	public void ShouldAddPNJ(string characName, Vector3 pos, int roomId, string playerName, LobbyMessageInfo info){
		
		Debug.LogError("Check if pnj must be added/deleted");
		
		bool charNameFound=false;
		bool shouldAddChar=false;
		
		GalvinorAccount playerAccount = accounts.GetAccount(playerName);
		
		for(int i=0;i<characInfoList.Count;i++){
			
			GameCharacterInfo characInfo = characInfoList[i];

			if(characInfo.CharacName.ToLower().Equals(characName.ToLower()) && characInfo.RoomId == roomId){
				
				charNameFound=true;
				
				// Shown by default; hidden once the player has the hide event, unless they also
				// have the show event. Example: HideEventId 5, ShowEventId 7, events {5} gives
				// hidden, events {5,7} gives shown.
				if(characInfo.ShowAtStart){
					
					if(characInfo.HideEventId != -1){
						
						if(playerAccount.player.Events.Contains(characInfo.HideEventId)){		
							
							if(playerAccount.player.Events.Contains(characInfo.ShowEventId)){
								shouldAddChar=true;
								break;
							}
							
						}
						else{
							shouldAddChar=true;
							break;
						}
					}
					else{
						shouldAddChar=true;
						break;
					}
					

				}
				else{
					
					// Hidden by default; shown only when a show event is set, the player has it
					// and the player lacks the hide event.
					if(characInfo.ShowEventId!=-1){
						
						if(playerAccount.player.Events.Contains(characInfo.ShowEventId)){

												
							if(!playerAccount.player.Events.Contains(characInfo.HideEventId)){
								shouldAddChar=true;
								break;
							}
							
						}
						
					}
					


				}
			}
			
			
		}
		// An unknown character only logs; a known but invisible one is destroyed on the sender.
		if(!charNameFound){
			Debug.LogError("Could not find information for game character : "+characName);
		}
		else if(shouldAddChar){
			// Position and peer are written on the shared character object before it is sent.
			GameCharacter pnj = FindPNJ(characName.ToLower());
			pnj.InitPos = pos;
			pnj.Peer = info.sender;
			Lobby.RPC("InstantiatePNJ",info.sender,pnj);
			
			Debug.Log("PNJ added : "+characName);
		}
		else{
			Lobby.RPC("DestroyPNJ",info.sender,characName.ToLower());
		}
		
	}

	/// <summary>
	/// Only accepted from server peers. If a conversation with this character already includes a
	/// group member in the player's room, the player joins it midway. Otherwise a new conversation
	/// is created and those group members are invited.
	/// </summary>
	[RPC]
	public void StartConversation(PlayerInfo info, string pnj, LobbyMessageInfo msgInfo){
		
		if(msgInfo.sender.type != LobbyPeerType.Server)
			return;
		GalvinorAccount acc = accounts.GetAccount(info.Name);
					
		List<LobbyPeer> friendsPeer = accounts.GetConnectedPlayersFromGroupInSameRoom(info.Name);
		
		
		for(int i=0;i<convList.Count();i++){
			
			Conversation conv = convList[i];
			
			if(conv.CharacName.Equals(pnj)){
				
				for(int j=0;j<friendsPeer.Count;j++){
					
					if(conv.IsMember(friendsPeer[j])){
						
						conv.Speakers.Add(acc);
						

						
						// The joiner gets the questions of the node the conversation is currently
						// on.
						for(int k=0;k<nodeList.Count;k++){
							if(nodeList[k].Id == conv.CurrNodeId){
								Lobby.RPC("ShowInfoDialogueBox",acc.peerOnLobby, "Dialog_Joining");
								
								if(conv.UseVideo){
									Lobby.RPC("ShowVideoPanel",acc.peerOnLobby);
								}
								Lobby.RPC("InitDialogue",acc.peerOnLobby,pnj,conv.InitId);
								conv.UpdateAvailableQuestions(nodeList[k],acc);
								break;
							}
						}
						
						return;
					}
				}
				
			}
		}
		
		Conversation convNew= new Conversation(info.PlayerId,acc,this);
		convList.Add(convNew);
		convNew.Speakers.Add(acc);
		
		convNew.Charac = FindPNJ(pnj);
		convNew.CharacName = pnj;
		convNew.UseVideo = convNew.Charac.HasVideos();
		convNew.CurrAccount = acc;
		
		
		for(int i=0;i<friendsPeer.Count;i++){
			
			Lobby.RPC("ShowDialogueInvit",friendsPeer[i],info.LoginDisplay,pnj,info.PlayerId);
			convNew.InvitedPlayers.Add(friendsPeer[i],ConversationState.Waiting);
		}
		
		// With nobody to invite, the intro starts at once; otherwise the starter waits up to 30
		// seconds for answers.
		if(friendsPeer.Count != 0){
			Lobby.RPC("ShowInfoDialogueBox",acc.peerOnLobby, "Dialog_WaitJoin");
			convNew.ElapsedTime=0;
			convNew.UseTimerInvit=true;
		}
		else{
			StartCoroutine(UpdateConversationIntro(convNew));
		}
		
	}
	
	[RPC]
	public void GoToConversation(int invitId, LobbyMessageInfo info){
		
		GalvinorAccount player = accounts.GetAccount(info.sender);
		for(int i=0;i<convList.Count;i++){
			if(convList[i].InitId == invitId){
				Conversation conv = convList[i];
				
				Vector3 pnjPos = conv.Charac.InitPos;
				
				Lobby.RPC("UpdateConversationPosition",player.peerOnLobby,pnjPos,invitId);
				break;
			}
		}
	}
	
	/// <summary>
	/// Adds the player as a speaker and marks their invitation Yes. When IsInvitAnswered returns
	/// true, the intro starts without waiting for the 30-second timer.
	/// </summary>
	[RPC]
	public void JoinConversation(int invitId, PlayerInfo info){
		
		Debug.LogError(info.LoginDisplay +" joined conversation");
		
		GalvinorAccount player = accounts.GetAccount(info.Name);
		for(int i=0;i<convList.Count;i++){
			if(convList[i].InitId == invitId){
				Conversation conv = convList[i];
				
				conv.Speakers.Add(player);
				
				
				Dictionary<LobbyPeer, ConversationState> dict = conv.InvitedPlayers;
				
				for(int j=0;j<dict.Count();j++){
					
					if(dict.ElementAt(j).Key == player.peerOnLobby){
						dict[dict.ElementAt(j).Key] = ConversationState.Yes;
						
						if(conv.IsInvitAnswered()){
							StartCoroutine(UpdateConversationIntro(conv));
						}
						break;
					}
				}	
				break;
			}
		}

	}
	
	
	/// <summary>
	/// Like JoinConversation, but marks the sender No and adds no speaker.
	/// </summary>
	[RPC]
	public void DeclineConversation(int invitId, LobbyMessageInfo info){
		
		for(int i=0;i<convList.Count;i++){
			if(convList[i].InitId == invitId){
				
				Conversation conv = convList[i];
				
				Dictionary<LobbyPeer, ConversationState> dict = conv.InvitedPlayers;
				for(int j=0;j<dict.Count();j++){
					
					if(dict.ElementAt(j).Key == info.sender){
						dict[dict.ElementAt(j).Key] = ConversationState.No;
						
						if(conv.IsInvitAnswered()){
							StartCoroutine(UpdateConversationIntro(conv));
						}
						break;
					}
				}	
				
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Records the sender's vote. When AddVote returns true, the conversation moves on without
	/// waiting for the vote timer.
	/// </summary>
	[RPC]
	public void DialogueVote(int nodeId, int convId, LobbyMessageInfo info){
		
		for(int i=0;i<convList.Count;i++){
			if(convList[i].InitId == convId){
				
				GalvinorAccount player = accounts.GetAccount(info.sender);
				if(convList[i].AddVote(player,nodeId)){
					StartCoroutine(UpdateConversation(convList[i]));
				}
				
				break;
			}
		}
	}
	
	/// <summary>
	/// A convId of -1 from a server peer means no conversation id is known for the player. The
	/// first conversation that has that player by name is cleaned up for them.
	/// </summary>
	[RPC]
	public void QuitDialogue(int convId, string playerName, LobbyMessageInfo info){
		
		GalvinorAccount player = accounts.GetAccount(info.sender);
		
		if(convId != -1){
			for(int i=0;i<convList.Count;i++){
				if(convList[i].InitId == convId){
					
					if(convList[i].UseVideo){
						Lobby.RPC("StopVideos",player.peerOnLobby);
					}
					
					convList[i].RemoveFromSpeakers(player);
					
					break;
				}
			}
		}
		else if(info.sender.type == LobbyPeerType.Server){
			for(int i=0;i<convList.Count;i++){
				if(convList[i].IsMember(playerName)){
					
					convList[i].Clean(playerName);
					
					break;
				}
			}
		}
		
	}
	
	/// <summary>
	/// Sends the character's sorted video list to the named player, and only when it has at least
	/// one video.
	/// </summary>
	[RPC]
	public void DownloadVideosPNJ(string pnjName, string playerName){
		
		// Send videos of PNJ
		GameCharacter PNJ = FindPNJ(pnjName);
		if(PNJ != null){
			List<string> PNJVideos = PNJ.GetSortedVideos();
			
			if (PNJVideos.Count != 0){
				GalvinorAccount playerAccount = accounts.GetAccount(playerName);
				string[] videosArray = FindPNJ(pnjName).GetSortedVideos().ToArray();
				Lobby.RPC("DownloadVideos", playerAccount.peerOnLobby, true, (object)videosArray);
				
			}
		}
		else{
			Debug.LogError("Could not find pnj in list : "+pnjName);
		}
		
		
	}
	
	/// <summary>
	/// Plays a random idle video for the requesting player when the conversation uses video, then
	/// always offers the next questions for nodeId.
	/// </summary>
	[RPC]
	public void PlayIdle(string pnjName, int nodeId, int convId, LobbyMessageInfo info){
		
		GalvinorAccount player = accounts.GetAccount(info.sender);
		
		for(int i=0;i<convList.Count;i++){
			if(convList[i].InitId == convId){
				if(convList[i].UseVideo){
					DialogueNode node = FindPNJ(pnjName).GetRandomIdle();

					Lobby.RPC("PlayIdleVideo", player.peerOnLobby, node.VideoId, pnjName);

				}
				break;
			}
		}
		
		FindNextQuestions(nodeId,convId,player);
	}

	[RPC]
	public void FindNextQuestionsRPC(int nodeId, int convId, LobbyMessageInfo info){
		
		GalvinorAccount player = accounts.GetAccount(info.sender);
		FindNextQuestions(nodeId,convId,player);

	}
}
