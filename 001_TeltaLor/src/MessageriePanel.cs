/*
 * Drives the in-game mail panel: reading a selected mail, composing a new message or a reply, and
 * answering group invitations. SetMail fills the reading view and decides which action buttons
 * show. The write view is opened by the OpenWritePanel overloads and sent through MessagerieData
 * with msgToGroup, which ties the message to a group when it is an invitation. The reading and
 * writing views are toggled against each other, and most entry points clear the error label first.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using TeltaLor;

public class MessageriePanel : MonoBehaviour
{    
    public UIEmptyNode nouveauMessage;
    public UITextField destinataires;
    public UITextField objet;
    public UITextField contenu;
    public UIButton envoyer;

    public UIEmptyNode affichageMessage;
    public UILabel enTete;
    public UILabel titreMail;
    public ScrollLabel corpsDeTexte;
    public UIButton repondre;
    public UIButton repondreTous;

    public UIButton accepte;
    public UIButton refuse;

	public UIButton supprime;

    public UILabel error;

    public MessagerieData data;
    public GroupData gData; 
    public UserData uData;

    /// <summary>
    /// The mail shown in the reading view; reply, reply-all, accept, refuse and delete all act on
    /// it.
    /// </summary>
    public SelleDex.InternMail currentMail;

    /// <summary>
    /// Recipients of currentMail split on ',' and ';'; more than one entry enables reply-all.
    /// </summary>
    private string[] destTab;

    /// <summary>
    /// Group id sent with the next message; -1 means none.
    /// </summary>
    private int msgToGroup = -1;
    
    void Start()
    {}

    void Update()
    {}

    public void SetMail(SelleDex.InternMail mail, bool active)
    {
        SetError(string.Empty);
        currentMail = mail;
        // Header placeholders are filled with the sender and the date's day, month, year and hour;
        // for 3 May at 14:20, %Day% becomes 3, %Month% becomes 5 and %Hour% becomes 14, with no
        // minutes shown.
        enTete.content.text = LanguageManager.CurrentLanguage.GetEntry("Mail_Header").Replace("%Source%", mail.source).Replace("%Day%",mail.date.Day.ToString()).Replace("%Month%",mail.date.Month.ToString()).Replace("%Year%",mail.date.Year.ToString()).Replace("%Hour%",mail.date.Hour.ToString());
        titreMail.content.text = mail.mailObject.ToUpper();
        enTete.Estimate();
        corpsDeTexte.content.text = mail.mailText;

        // "a;b" gives two entries, while an empty destination still gives one, so reply-all stays
        // off.
        destTab = currentMail.destination.Split(',',';');

        // With active false only the texts are filled, and the visibility of the view and buttons
        // is left as it was.
        if (active)
        {
            affichageMessage.gameObject.SetActive(true);
            if (destTab.Length > 1)
            {
                repondreTous.localEnableState = true;
            }
            else
            {
                repondreTous.localEnableState = false;
            }

            // Accept and refuse replace delete only for a mail linked to a group, and only while
            // the player has no group.
            if (currentMail.groupLinked != -1 && gData.group == null)
            {
                accepte.gameObject.SetActive(true);
                refuse.gameObject.SetActive(true);
				supprime.gameObject.SetActive(false);
            }
            else
            {
                accepte.gameObject.SetActive(false);
                refuse.gameObject.SetActive(false);
				supprime.gameObject.SetActive(true);
            }
        }

	}
	
	public void SetError(string errortxt)
    {
        error.content.text = errortxt;
    }

    public void OnAccepte()
    {
        Debug.Log("Accepte invitation");
        data.AcceptInvitation(currentMail);
    }

    public void OnRefuse()
    {
        Debug.Log("Refuse invitation");
        data.RefuseInvitation(currentMail);
    }

	public void OnSupprime()
	{
        affichageMessage.gameObject.SetActive(false);
		data.DeleteMail(currentMail);
	}

    public void OnRepondre()
    {
        OnRespondToMessage(currentMail.source, "Re:" + currentMail.mailObject);
    }

    public void OnRepondreATous()
    {
        string destinataires;
        // Replaces the player's own login in the recipient list with the sender, so reply-all
        // reaches the sender and the other recipients but not the player. The lookarounds match
        // the login only as a whole entry between separators or string ends, ignoring case and
        // surrounding spaces; Regex.Escape makes the login literal, and doubling '$' keeps the
        // sender from being read as a substitution. Example: "Ann; Me,Bob" from sender Zed, for
        // player "me", gives "Ann; Zed,Bob".
        if (uData.player != null)
            destinataires = Regex.Replace(currentMail.destination, @"(?<=(^|[,;])\s*)" + Regex.Escape(uData.player.LoginDisplay) + @"(?=\s*([,;]|$))"
                                          , currentMail.source.Replace("$", "$$"), RegexOptions.IgnoreCase);
        else
            destinataires = currentMail.destination.Replace("LoginDeMonPerso", currentMail.source);
        OnRespondToMessage(destinataires, "Re:" + currentMail.mailObject);    
    }

    public void OnRespondToMessage(string dest, string subj)
    {
        OpenWritePanel(dest, subj);
        affichageMessage.gameObject.SetActive(false);
    }

    public void OnInviteMessage(string dest)
    {
        // Invitations put the group name in the subject and pass the group id, which makes
        // recipient and subject read-only; gData.group must be set.
        OpenWritePanel(dest, LanguageManager.CurrentLanguage.GetEntry("Mail_HeaderInvitation").Replace("%Groupe%",gData.group.name), gData.group.id);
        affichageMessage.gameObject.SetActive(false);
    }

    public void OnWriteMessage()
    {
		// This overload shows the write view without clearing the fields, so a draft left by
		// CloseWritePanel reappears.
		OpenWritePanel ();
        affichageMessage.gameObject.SetActive(false);

	}

	public void OnMailReadSelected(int mailIndex)
	{
		CloseWritePanel ();
        SetMail(data.mailsReceivedRead[mailIndex], true);
	}

	public void OnMailUnReadSelected(int mailIndex)
	{
		CloseWritePanel ();
        // The mail is taken by index before OnReadMail is called, so the index still refers to the
        // unread list as it was.
        SelleDex.InternMail newMail = data.mailsReceivedUnRead[mailIndex];

        data.OnReadMail(newMail);

        SetMail(newMail, true);
	}

	public void OnSendMessage()
	{
        // The field texts are sent as they are, with the group id last set by OpenWritePanel.
        data.SendMessageOnServer(destinataires.content.text, objet.content.text, contenu.content.text, msgToGroup);
		CloseWritePanel ();
        ClearWriteFields();      
	}

	public void OnCancelMessage()
	{
		CloseWritePanel ();
        ClearWriteFields();    
	}

    public void OpenWritePanel(string dest, string subject, int linkedGroup = -1)
    {
        SetError(string.Empty);
        destinataires.text = dest;
        objet.text = subject;


        msgToGroup = linkedGroup;

        // A linked group locks recipient and subject so an invitation's target and subject can't
        // be edited; otherwise both become editable again.
        if (linkedGroup != -1)
        {
            destinataires.nonEditable = true;
            objet.nonEditable = true;
        }
        else
        {
            destinataires.nonEditable = false;
            objet.nonEditable = false;
        }

        // The body is always emptied, even when recipient and subject are prefilled.
        contenu.text = string.Empty;
        nouveauMessage.gameObject.SetActive(true);
    }

	public void OpenWritePanel()
	{
        SetError(string.Empty);
		nouveauMessage.gameObject.SetActive (true);
	}

	public void CloseWritePanel()
	{
        SetError(string.Empty);
		nouveauMessage.gameObject.SetActive (false);
    }

	public void ClearWriteFields()
	{
        SetError(string.Empty);
		destinataires.text = string.Empty;
		objet.text = string.Empty;
		contenu.text = string.Empty;
	}

    public void ResetMail()
    {
        SetError(string.Empty);
        // Redraws the current mail in the reading view; nothing happens if no mail has been shown
        // yet.
        if(currentMail != null)
        {
            SetMail(currentMail, true);
        }     
    } 
}
