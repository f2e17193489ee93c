/*
 * Relays internal mail between lobby clients and the MySQLAccess database coroutines. Start
 * registers with AccountManager and Lobby, and OnDestroy removes both registrations. At login it
 * fetches the player's stored messages, passing SendMessage as the callback that pushes each one
 * to the client. SendMailOnServer checks the recipients and starts a database send whose
 * callbacks, TransferMail and SendMailResult, notify the recipients and the sender. The delete and
 * read RPCs change a mail's state for the calling player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using uLobby;


public class InternMailManager : MonoBehaviour, IAccountListener
{
	public AccountManager accounts;
	public GroupManager groupMan;

	void Start()
	{
		// Falls back to an AccountManager on the same GameObject when none is assigned in the
		// inspector.
		if(accounts == null)
			accounts = GetComponent<AccountManager>();
		
		if(accounts == null)
			Debug.LogError("Lien InternMail => AccountManager introuvable");
		
		accounts.AddListener(this);
		// Lobby registration lets clients call the [RPC] methods below.
		Lobby.AddListener(this);
    }
	
	// Update is called once per frame
	void Update() {}
	
	void OnDestroy()
	{
		Lobby.RemoveListener(this);
		if(accounts != null)
			accounts.listeners.Remove(this);
	}
	
	public void OnAccountManagerInitialized(bool success) {}
	public void OnAccountLoggedIn(GalvinorAccount player) 
    {
        StartCoroutine(MySQLAccess.GetAllMessagePlayer(player, this.SendMessage));
    }

    public void OnAccountLoggedOut(GalvinorAccount player, LobbyPeer p) { }
    public void OnLogInFailed(string player, LobbyPeer p, AccountError err) { }
    public void OnLogInGroup(GalvinorAccount player, Dictionary<int, int> grp) { }

    //################ SEND INTERN MAIL



    public void SendMessage(SelleDex.InternMail mail, GalvinorAccount account, BDDError error = BDDError.Success)
    {
        // The error argument is ignored. The mail and its id go to the account's lobby peer.
        Lobby.RPC("SendOnClient", account.peerOnLobby, mail, mail.id);
    }

   
    //################ GET MAIL DATA

    [RPC]
    public void SendMailOnServer(string dest, string obj, string mailText, int linkedGroup, LobbyMessageInfo info)
    {
        // Expediteur
        GalvinorAccount expediteur = accounts.GetAccount(info.sender);

        // L'expiditeur et les destinataires sont dans la BDD
        List<GalvinorAccount> destList = new List<GalvinorAccount>(10);
        
        // For example, "anna;bob,carl" gives three names.
        string[] split = dest.Split(new char[]{',', ';'});
        // Exactly 10 recipients is still allowed.
        if (split.Length > 10) //Si le message est addressé a plus que 10 personnes
        {
            if (expediteur != null)
                Lobby.RPC("MessageSent", expediteur.peerOnLobby , MailError.TooManyDest, string.Empty);
            return;
        }

        for(int i=0; i<split.Length; ++i)
        {
            GalvinorAccount a;
            // The first unknown name stops the send before anything is stored and reports the
            // uncleaned name to the sender.
            if (accounts.TryGetValue(ULinkUtil.CleanString(split[i]), out a))
                destList.Add(a);
            else
            {
                if (expediteur != null)
                    Lobby.RPC("MessageSent", expediteur.peerOnLobby, MailError.WrongUser, split[i]);
                return;
            }
        }
        // Pads the list to ten entries with nulls, so three recipients get seven nulls.
        for (int i = split.Length; i < 10; ++i )
            destList.Add(null);

        if (expediteur != null)
            StartCoroutine(MySQLAccess.SendMail(destList, dest, obj, mailText, linkedGroup, expediteur, this.TransferMail, this.SendMailResult));
    }


    public void TransferMail(GalvinorAccount dest, SelleDex.InternMail mail, int mailRef)
    {
        // An offline recipient only produces a log entry here.
        if (dest.IsConnected())
        {
            Lobby.RPC("SendOnClient", dest.peerOnLobby, mail, mailRef);
        }
        else
        {
            Debug.LogError("User " + dest.player.LoginDisplay + " not connected : mail not transfered");
        }
    }

    public void SendMailResult(GalvinorAccount account, bool sent)
    {

        // Nothing is reported if the sender has disconnected. A failed send reports Unknown.
        if (account.IsConnected())
        {
            if(sent)
                Lobby.RPC("MessageSent", account.peerOnLobby, MailError.MailSent, string.Empty);
            else
                Lobby.RPC("MessageSent", account.peerOnLobby, MailError.Unknown, string.Empty);
        }
    }

    //################ DELETE

    [RPC]
    public void OnDeleteMail(int mailID, LobbyMessageInfo info)
    {
        GalvinorAccount expediteur = accounts.GetAccount(info.sender);

        // The client-supplied mailID is paired with the caller's own PlayerId.
        if (expediteur != null)
            StartCoroutine(MySQLAccess.SetDeleteMailState(mailID, expediteur.player.PlayerId, true));
    }

    //################ READ MAIL
    [RPC]
    public void OnReadMail(int mailID, LobbyMessageInfo info)
    {
        GalvinorAccount expediteur = accounts.GetAccount(info.sender);

        if (expediteur != null)
            StartCoroutine(MySQLAccess.SetReadMailState(mailID, expediteur.player.PlayerId, true));
    }
}
