/*
 * Keeps the shared message board in memory and pushes it to players. Messages load from the
 * database once, and until the load callback sets isListReceived, the coroutines that need the
 * list wait one frame at a time. Each peer that has received the full list is kept in peerList and
 * gets new messages and refreshed lists later; disconnected peers are dropped along the way. The
 * CanVote, CanModere and Hide flags are set on the shared message objects for each recipient just
 * before sending, so each send carries that recipient's values.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using uLobby;
using TeltaLor;
using GarmeRix;


public class PartageManager :  MonoBehaviour, IAccountListener  {

	public AccountManager accounts;

	List<PartageMessage> partageList = new List<PartageMessage>();
	/// <summary>
	/// Peers that received the full list and so get updates; pruned when their account is missing
	/// or disconnected.
	/// </summary>
	List<LobbyPeer> peerList = new List<LobbyPeer>();
	bool isListReceived;

	void Start(){
		if (accounts == null)
			accounts = GetComponent<AccountManager>();
		if(accounts == null)
			Debug.LogError("Lien QuestManager => AccountManager introuvable");
		
		Lobby.AddListener(this);
		accounts.AddListener(this);
		StartCoroutine(MySQLAccess.GetPartageInfos(partageList,OnPartageInfosLoaded));
		PartageMessage.RegisterCodec ();
	}

	void OnDestroy(){
		Lobby.RemoveListener(this);
	}

	#region AccountManager Listeners
	
	public void OnAccountLoggedIn(GalvinorAccount player){
		StartCoroutine(GetPartageListForPlayer(player.peerOnLobby));
	}
	
	/// <summary>
	/// Author names and classes can only be filled once accounts are available, so this waits for
	/// the account manager.
	/// </summary>
	public void OnAccountManagerInitialized(bool success){
		if (success)
			StartCoroutine(CompletePartageList());
	}

	public void OnAccountLoggedOut(GalvinorAccount player, LobbyPeer p){}
	
	
	public void OnLogInFailed(string player, LobbyPeer p, AccountError err){}

	public void OnLogInGroup(GalvinorAccount player, Dictionary<int, int> grp){
	}

	#endregion

	void OnPartageInfosLoaded(){
		isListReceived = true;
	}

	/// <summary>
	/// Copies each author's display name and class from their account onto the loaded messages.
	/// </summary>
	IEnumerator CompletePartageList(){
		while(!isListReceived)
			yield return 0;
		for(int i = 0; i< partageList.Count; i++){
			PlayerInfo authorInfo = accounts.GetAccountFromId(partageList[i].IdAuthor).player;
			partageList[i].AuthorName = authorInfo.LoginDisplay;
			partageList[i].AuthorClass = authorInfo.Type;
		}
	}

	IEnumerator GetPartageListForPlayer(LobbyPeer peer){
		while(!isListReceived)
			yield return 0;
		
		PlayerInfo info = accounts.GetAccount(peer).player;


		// Flags are computed for this peer and sent right away, before another recipient's values
		// overwrite them.
		for(int i = 0 ;i < partageList.Count ; i++){
			partageList[i].CanModere = CanModere(partageList[i], info);
			partageList[i].CanVote = CanVote(partageList[i], info);
			partageList[i].Hide = Hide(partageList[i]);
		}
		Lobby.RPC("ReceiveAllPartage", peer, true, partageList.ToArray());
		if(!peerList.Contains(peer))
			peerList.Add(peer);
	}

	[RPC]
	public void AddPartageMessage(string text, LobbyMessageInfo info){
		PartageMessage message = new PartageMessage ();
		message.Text = text;
		PlayerInfo author = accounts.GetAccount (info.sender).player;
		message.IdAuthor = author.PlayerId;
		message.AuthorName = author.LoginDisplay;
		message.AuthorClass = author.Type;
		message.Time = DateTime.Now;
		StartCoroutine(MySQLAccess.AddPartageMessage(message,OnPartageMessageAdded));
	}
	
	/// <summary>
	/// Adds the stored message and sends it to each still-connected listener. i advances only when
	/// the peer is kept, because RemoveAt shifts the next peer into slot i.
	/// </summary>
	void OnPartageMessageAdded(PartageMessage partageInfo){
		partageList.Add(partageInfo);
		int i = 0;
		while(i < peerList.Count){
			GalvinorAccount acc = accounts.GetAccount(peerList[i]);
			if(acc != null && acc.IsConnected()){
				partageInfo.CanModere = CanModere(partageInfo, acc.player);
				partageInfo.CanVote = CanVote(partageInfo, acc.player);
				partageInfo.Hide = Hide(partageInfo);
				Lobby.RPC("ReceiveNewPartage",peerList[i], partageInfo);
				i++;
			}else
				peerList.RemoveAt(i);
		}
	}

	/// <summary>
	/// A player cannot vote on their own message or one from their own group (GroupId -1 means no
	/// group), cannot vote twice on a message, and gets one vote per calendar day across all
	/// messages.
	/// </summary>
	bool CanVote(PartageMessage messageInfo, PlayerInfo player){
		PlayerInfo author = accounts.GetAccountFromId (messageInfo.IdAuthor).player;
		if (author.PlayerId == player.PlayerId || (player.GroupId != -1 && author.GroupId == player.GroupId) 
		    || (player.LastPartageVote.Date == DateTime.Now.Date) || messageInfo.VoteList.Contains(player.PlayerId))
				return false;
			return true;
	}

	/// <summary>
	/// A player may flag a message once, in one category only, and never their own.
	/// </summary>
	bool CanModere(PartageMessage messageInfo, PlayerInfo player){
		PlayerInfo author = accounts.GetAccountFromId (messageInfo.IdAuthor).player;
		if (author.PlayerId == player.PlayerId || messageInfo.HcList.Contains(player.PlayerId) || messageInfo.HsList.Contains(player.PlayerId) 
		    || messageInfo.SpamList.Contains(player.PlayerId) || messageInfo.SpoilerList.Contains(player.PlayerId))
			return false;
		return true;
	}

	/// <summary>
	/// Hidden once the four flag lists add up to five, e.g. HcList 2, HsList 1 and SpamList 2 gives
	/// 5, so hidden.
	/// </summary>
	bool Hide(PartageMessage messageInfo){
		if (messageInfo.HcList.Count + messageInfo.HsList.Count + messageInfo.SpamList.Count + messageInfo.SpoilerList.Count >= 5)
			return true;
		return false;
	}

	[RPC]
	public void VotePartage(int idMessage, LobbyMessageInfo info) {
		GalvinorAccount sender = accounts.GetAccount (info.sender);
		if (sender != null) {
			PlayerInfo player = sender.player;
			PartageMessage partage = partageList.Find (m => m.Id == idMessage);
			if (partage == null)
				return;
			if (!CanVote(partage, player))
				return;
			
			// Set before the database call, so a second vote the same day is refused even before
			// the write completes.
			player.LastPartageVote = DateTime.Now;
			partage.VoteList.Add (player.PlayerId);
			partage.NbVote++;
			
			StartCoroutine(MySQLAccess.VotePartageMessage (partage.Id, player.PlayerId, player.LastPartageVote,OnPartageMessageVoted));
			
			// The voter, not the author, earns one prestige point.
			accounts.AddPrestigeToAccount(sender, 1);
		}
	}
	
	/// <summary>
	/// Recomputes the flags for each connected listener and resends the whole list; moderation uses
	/// this callback too.
	/// </summary>
	void OnPartageMessageVoted(){
		int i = 0;
		while(i < peerList.Count){
			GalvinorAccount acc = accounts.GetAccount(peerList[i]);
			if(acc != null && acc.IsConnected()){
				for(int n = 0 ;n < partageList.Count ; n++){
					partageList[n].CanModere = CanModere(partageList[n], acc.player);
					partageList[n].CanVote = CanVote(partageList[n], acc.player);
					partageList[n].Hide = Hide(partageList[n]);
				}
				Lobby.RPC("ReceiveAllPartage", peerList[i], true, partageList.ToArray());
				i++;
			}else
				peerList.RemoveAt(i);
		}
	}


	[RPC]
	public void ModerationPartage(int idMessage, ModerationType categorie, LobbyMessageInfo info) {
		PlayerInfo player = accounts.GetAccount (info.sender).player;
		PartageMessage message = null;
		// Scans for the message by Id. Unknown ids and players not allowed to moderate it are
		// ignored.
		for(int i = 0; i< partageList.Count; i++){
			if(partageList[i].Id == idMessage){
				message = partageList[i];
			}
		}
		if (message == null || !CanModere(message, player))
			return;
		// Each category records the moderator in its own list and in the database, and then all
		// listeners receive the refreshed list.
		switch (categorie) {
		case ModerationType.HorsCharte:
			message.HcList.Add(player.PlayerId);
			StartCoroutine(MySQLAccess.ModerePartageMessageHorsCharte(message.Id, player.PlayerId, OnPartageMessageVoted));
			break;
		case ModerationType.HorsSujet:
			message.HsList.Add(player.PlayerId);
			StartCoroutine(MySQLAccess.ModerePartageMessageHorsSujet(message.Id, player.PlayerId, OnPartageMessageVoted));
			break;
		case ModerationType.Spam:
			message.SpamList.Add(player.PlayerId);
			StartCoroutine(MySQLAccess.ModerePartageMessageSpam(message.Id, player.PlayerId, OnPartageMessageVoted));
			break;
		case ModerationType.Spoiler:
			message.SpoilerList.Add(player.PlayerId);
			StartCoroutine(MySQLAccess.ModerePartageMessageSpoiler(message.Id, player.PlayerId, OnPartageMessageVoted));
			break;
		}
	}
}
