/*
 * Keeps the client's received mail in two lists, unread and read, each newest first, and mirrors
 * every change to the lobby server by RPC. The server pushes mail in through SendOnClient and
 * answers each send through MessageSent. UI actions call OnReadMail, DeleteMail,
 * SendMessageOnServer and the invitation methods. A mail that is read moves from the unread list
 * to the front of the read list. GUIManager is told when a mail arrives unread and when reading a
 * mail leaves no unread mail.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/**
 * Messagerie client
 * Permet l'envoi et la reception de messages
 */
public class MessagerieData : MonoBehaviour {
	public List<SelleDex.InternMail> mailsReceivedRead;
	public List<SelleDex.InternMail> mailsReceivedUnRead;
	private bool isSending;
	public MessageriePanel panel;

	void Awake() {
		// Persists across scene loads, so the mail lists and the lobby listener registration
		// outlive the scene that created them.
		DontDestroyOnLoad(this);
		mailsReceivedRead = new List<SelleDex.InternMail>();
		mailsReceivedUnRead = new List<SelleDex.InternMail>(); 
	}

	// Use this for initialization
	void Start () {
		// Registering with the lobby is what lets the server call the [RPC] methods below;
		// OnDestroy removes the registration.
		uLobby.Lobby.AddListener(this);
	}
	
	void OnDestroy() {
		uLobby.Lobby.RemoveListener(this);
	}

	// Update is called once per frame
	void Update () {
	}
	
	/**
	 * Marque le mail comme lu dans la base de donnée
	 */
	public void OnReadMail(SelleDex.InternMail mail) {
        Debug.Log("onReadMail");
		// The server is told first, using the id set by SendOnClient; the local lists are updated
		// without waiting for a reply.
		uLobby.Lobby.RPC("OnReadMail", uLobby.LobbyPeer.lobby, mail.id);
		mail.read = true;
		mailsReceivedUnRead.Remove(mail);
		mailsReceivedRead.Insert(0, mail);
		if (mailsReceivedUnRead.Count == 0) {
            GUIManager.Instance.AllMessagesRead();
		}
	}

	/**
	 * Supprime le mail de la base de donnée
	 */
	public void DeleteMail(SelleDex.InternMail mail) {
        Debug.Log("onDeleteMail");
		uLobby.Lobby.RPC("OnDeleteMail", uLobby.LobbyPeer.lobby, mail.id);
		// The read flag decides which list holds the mail, so it must match the list the mail
		// actually sits in.
		if (mail.read) {
			mailsReceivedRead.Remove(mail);
		} else {
			mailsReceivedUnRead.Remove(mail);
		}
	}
	
	[RPC]
	public void SendOnClient(SelleDex.InternMail mail, int mailRef) {
		Debug.Log("Reception d'un mail de "+mail.source);
		// Stores the server's reference as the mail id; OnReadMail, DeleteMail and the invitation
		// calls all send this id back.
		mail.id = mailRef;
		if (mail.read) {
			mailsReceivedRead.Insert(0, mail);
		} else {
			mailsReceivedUnRead.Insert(0, mail);
			GUIManager.Instance.NewMessage();
		}
	}

	[RPC]
	public void MessageSent(MailError error, string comment) {
		switch (error) {
			case MailError.MailSent:
				panel.SetError(LanguageManager.CurrentLanguage.GetEntry("Log_MailSent"));
				Debug.Log("Message envoyé!");
				break;
			case MailError.WrongUser:
				// For WrongUser the comment carries the rejected player name, which replaces
				// %Player% in the localized text.
				panel.SetError(LanguageManager.CurrentLanguage.GetEntry("Log_DestUserError").Replace("%Player%",comment));
				Debug.Log("L'utilisateur "+comment+" n'existe pas. Le message n'a donc pas été envoyé!");
				break;
			case MailError.TooManyDest:
				panel.SetError(LanguageManager.CurrentLanguage.GetEntry("Log_TooManyDest"));
				Debug.Log("Trop de joueur en destination. On ne peut envoyé de mail qu'à 10 personnes maximum!");
				break;
			default:
				panel.SetError(LanguageManager.CurrentLanguage.GetEntry("Log_MailError"));
				Debug.Log("Erreur inconnue lors de l'envoi du message");
				break;
		}
		// Clears the pending-send flag whatever the outcome, so SendMessageOnServer accepts the
		// next mail.
		isSending = false;
	}

	/**
	 * Envoi le mail dans la base de donnée et verifie s'il y a bien le destinataire
	 */
	public void SendMessageOnServer(string dest, string obj, string mailText, int linkedGroup) {
		if (!isSending) {
            Debug.Log("Le message est en cours d'envoi (grp:"+ linkedGroup + ")");
			isSending = true;
			uLobby.Lobby.RPC("SendMailOnServer", uLobby.LobbyPeer.lobby, dest, obj, mailText, linkedGroup);
		} else {
			Debug.Log("Un message est déjà en cours d'envoi!!!");
		}
	}

	/**
	 * Envoi l'acceptation d'une invitation à un partage ou un challenge sur le serveur
	 */
	public void AcceptInvitation(SelleDex.InternMail mail) {
        Debug.Log("Accepte invitation");
		uLobby.Lobby.RPC("AcceptJoinGroup", uLobby.LobbyPeer.lobby, mail.groupLinked, mail.id, true);
		// Accept and refuse use the same RPC and differ only in the last argument; afterwards the
		// linked group is set to -1, so the mail no longer refers to the group.
		mail.groupLinked = -1;
	}
	/**
	 * Envoi le refus d'une invitation à un partage ou un challenge sur le serveur
	 */
	public void RefuseInvitation(SelleDex.InternMail mail) {
        Debug.Log("Refuse invitation");
		uLobby.Lobby.RPC("AcceptJoinGroup", uLobby.LobbyPeer.lobby, mail.groupLinked, mail.id, false);
		mail.groupLinked = -1;
	}
}
