// The client's scenes: the start scene (index 0, and 9 where QuitFunction returns), the room scenes
// (index = room id, with the interaction buttons PlayerOwner finds under the room's objects) and the
// network prefabs. With no screen, a watcher prints what the user would see
// change: the panels shown (and the buttons, text fields (those on), other labels' and a message box's text and (choices) of the one on top), the
// `log` label of the one on top, the connection status label, the detail window, the lobby connection state,
// the chat's new lines and the mails come in, the PNJs present in the room and the video playing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using static GameScenes;

public static class ClientScene
{
    static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

    public static void Register()
    {
        Prefabs();
        Engine.RegisterScene(0, "client", Build);
        Engine.RegisterScene(9, "client", Build);
        foreach (int n in Rooms)
            Engine.RegisterScene(n, "s" + n, () =>
            {
                foreach (GameObject g in Layout(n))
                {
                    UIButtonInteraction b = Child(g, "Bouton").AddComponent<UIButtonInteraction>();
                    b.content.text = g.name;
                    b.enabled = false;
                }
                new GameObject("ClientManager").AddComponent<PlayerManagerOnClient>();
                MainCamera();
            });
        Engine.BeforeUpdate += Watch;
    }

    static void Build()
    {
        (GameObject.Find("Quit") ?? new GameObject("Quit")).AddComponent<QuitFunction>();
        var gui = new GameObject("GUI");
        GUIManager gm = gui.AddComponent<GUIManager>();
        LanguageManager lang = gui.AddComponent<LanguageManager>();
        gui.AddComponent<GUIInit>();
        gm.fader = gui.AddComponent<FaderScreen>();
        lang.SupportedLanguages.Add(Lang("fr", "fr-FR"));
        lang.SupportedLanguages.Add(Lang("en", "en-US"));

        UIBox options = Panel<UIBox>(gui, "Options");
        Button(options, "Français", gui, "SetLanguage", "0");
        Button(options, "English", gui, "SetLanguage", "1");
        UIBox connexion = Panel<UIBox>(gui, "Connexion");
        gm.labConn = Child(connexion.gameObject, "labConn").AddComponent<UILabel>();
        // Log in, or open the account creation (its preview: one blank variant of each hair and skin).
        ExistingAccountCallbacks existing = connexion.gameObject.AddComponent<ExistingAccountCallbacks>();
        existing.id = Field(connexion, "login", false);
        existing.mdp = Field(connexion, "password", true);
        existing.log = Child(connexion.gameObject, "log").AddComponent<UILabel>();
        Button(connexion, "Se connecter", connexion.gameObject, "OnMouseUpAsButton", null);
        UIBox account = Panel<UIBox>(gui, "NewAccount");
        Button(connexion, "Créer un compte", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = account.GetComponent<GUI_Panel>();
        NewAccountCallbacks create = account.gameObject.AddComponent<NewAccountCallbacks>();
        create.id = Field(account, "newlogin", false);
        create.mail = Field(account, "mail", false);
        create.mdp = Field(account, "newpassword", true);
        create.confirmationMdp = Field(account, "confirmation", true);
        create.description = Field(account, "description", false);
        create.parrain = Field(account, "parrain", false);
        create.genre = Child(account.gameObject, "Genre").AddComponent<UIGenreButton>();
        create.genre.overrideSkin.skin = new GUISkin();
        create.classe = Child(account.gameObject, "Classe").AddComponent<UIRadioButton>();
        create.log = Child(account.gameObject, "log").AddComponent<UILabel>();
        Button(account, "Créer", account.gameObject, "OnMouseUpAsButton", null);
        User3DDisplay display = gm.display3D = create.genre.display = Hidden(gui, "Display3D").AddComponent<User3DDisplay>();
        (display.homme = Child(display.gameObject, "Homme")).AddComponent<Customizer>();
        (display.femme = Child(display.gameObject, "Femme")).AddComponent<Customizer>();
        gm.maxManHair = gm.maxManSkin = gm.maxWomanHair = gm.maxWomanSkin = 1;
        UIBitmap screen = Panel<UIBitmap>(gui, "Video");
        VideoPanelCallbacks video = screen.gameObject.AddComponent<VideoPanelCallbacks>();
        video.bitmap = screen;
        video.panel = screen.GetComponent<GUI_Panel>();
        video.connectionPanel = connexion.GetComponent<GUI_Panel>();
        video.infoDialogueBoxCallbacks = Panel<UIMessageBox>(gui, "InfoDialogueBox").gameObject.AddComponent<InfoDialogueBoxCallbacks>();
        video.valideDialogueCallbacks = Panel<UIBox>(gui, "Dialogue").gameObject.AddComponent<ValideDialogueCallbacks>();
        Child(screen.gameObject, "VideoManager").AddComponent<MediaPlayerCtrl>();
        UIButton skip = Button(screen, "passer_button", screen.gameObject, "OnClicPasserIntro", null);
        skip.hasKey = true;
        skip.keyContent.text = "Video_Passer";

        gm.UserMenu = Hidden(gui, "UserMenu").AddComponent<ToggleMenu>();
        gm.UserMenu.gameObject.AddComponent<UIToggle>();
        gm.GroupMenu = Hidden(gui, "GroupMenu").AddComponent<ToggleMenu>();
        gm.GroupMenu.gameObject.AddComponent<UIToggle>();
        UIBox chatBox = Hidden(gui, "ChatBox").AddComponent<UIBox>();
        gm.chat = Child(chatBox.gameObject, "Chat").AddComponent<ChatClient>();
        gm.chat.box = chatBox;
        gm.chat.overrideSkin.skin = new GUISkin();
        // The chat's controls, closed (as CloseChat leaves them) until "Chat" opens it: the line, sent by
        // its return key or "Envoyer", the output channel ("Canal": Room, Group, World) and the filters.
        // (Drawn in this order, so the lines "click Chat", "click Canal", "type chat …", "click Envoyer" act in turn.)
        ChatClient chat = gm.chat;
        chat.ouvre = Button(chatBox, "Chat", chat.gameObject, "OpenChat", null);
        chat.zone = Button(chatBox, "Canal", chat.gameObject, "ChangeZone", null);
        chat.txtField = Field(chatBox, "chat", false);
        chat.txtField.OnReturnKeyMessage.MessageDestination = chat.gameObject;
        chat.txtField.OnReturnKeyMessage.functionToCall = "EnterMessage";
        chat.ok = Button(chatBox, "Envoyer", chat.gameObject, "EnterMessage", null);
        chat.txtField.enabled = chat.ok.enabled = false;
        (chat.ferme = Button(chatBox, "Fermer le chat", chat.gameObject, "CloseChat", null)).gameObject.SetActive(false);
        chat.topBar = Child(chatBox.gameObject, "TopBar").AddComponent<UIEmptyNode>();
        chat.localTg = Child(chatBox.gameObject, "Local").AddComponent<UIToggle>();
        chat.groupeTg = Child(chatBox.gameObject, "Groupe").AddComponent<UIToggle>();
        chat.mondeTg = Child(chatBox.gameObject, "Monde").AddComponent<UIToggle>();
        GameObject partage = Hidden(gui, "PartagePanel");
        partage.AddComponent<PartageCallbacks>();
        Child(partage, "PartageText").AddComponent<UITextField>().controlName = "partage";
        Child(partage, "MessageScrollList").AddComponent<ScrollPartage>();
        Child(partage, "FiltreRadio").AddComponent<UIRadioButton>();
        GameObject moderation = Child(partage, "ModerationPopup");
        moderation.AddComponent<UIBox>();
        moderation.AddComponent<ModerationPopupCallbacks>();
        Child(moderation, "CategorieRadio").AddComponent<UIRadioButton>();

        gm.logo = Hidden(gui, "Logo").AddComponent<UIBitmap>();
        gm.leftCorner = Hidden(gui, "LeftCorner").AddComponent<UIBitmap>();
        gm.rightCorner = Hidden(gui, "RightCorner").AddComponent<UIBitmap>();

        var data = new GameObject("ClientData");
        UserData user = data.AddComponent<UserData>();
        GroupData group = data.AddComponent<GroupData>();
        data.AddComponent<MessagerieData>();
        data.AddComponent<PartageData>();
        QuestData quests = data.AddComponent<QuestData>();
        data.AddComponent<ShopData>();
        PNJDialogueClient pnjClient = data.AddComponent<PNJDialogueClient>();
        pnjClient.videoPanelCallbacks = video;
        user.gData = group;
        group.uData = user;

        // What the login's replies fill: the group panel (no group), the quest and travel panels, the quest box.
        GroupPanel groupPanel = group.panel = Panel<UIBox>(gui, "GroupPanel").gameObject.AddComponent<GroupPanel>();
        groupPanel.data = group;
        groupPanel.uData = user;
        // Opened from the group menu ("Groupe", then "Mon groupe"); no group: "Nouveau" opens the creation form
        // (name, description, "Créer" or "Annuler"); the player's group: its name, prestige, description.
        gm.GroupMenu.GetComponent<UIToggle>().content.text = "Groupe";
        Button(gm.GroupMenu.GetComponent<UIToggle>(), "Mon groupe", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = groupPanel.GetComponent<GUI_Panel>();
        UIEmptyNode noGroup = groupPanel.noGroup = Child(groupPanel.gameObject, "NoGroup").AddComponent<UIEmptyNode>();
        Button(noGroup, "Nouveau", groupPanel.gameObject, "OnCreateChoice", null);
        UIEmptyNode form = groupPanel.createGroupe = Child(groupPanel.gameObject, "CreateGroupe").AddComponent<UIEmptyNode>();
        groupPanel.createNameTF = Field(form, "groupname", false);
        groupPanel.createDescriptionTF = Field(form, "groupdescription", false);
        groupPanel.createBtn = Button(form, "Créer", groupPanel.gameObject, "OnCreateGroup", null);
        groupPanel.cancelBtn = Button(form, "Annuler", groupPanel.gameObject, "OnCancelCreation", null);
        UIEmptyNode mine = groupPanel.userGroup = Child(groupPanel.gameObject, "UserGroup").AddComponent<UIEmptyNode>();
        groupPanel.titre = Child(mine.gameObject, "Titre").AddComponent<UILabel>();
        groupPanel.prestige = Child(mine.gameObject, "Prestige").AddComponent<UILabel>();
        groupPanel.description = Child(mine.gameObject, "Description").AddComponent<ScrollLabel>();
        groupPanel.chefOptions = Child(mine.gameObject, "Chef").AddComponent<UIEmptyNode>();
        groupPanel.logLBL = Child(groupPanel.gameObject, "log").AddComponent<UILabel>();
        // The mail panel, opened from the user menu ("Joueur", then "Courrier", which blinks when a mail comes):
        // "Écrire" opens the form (recipients, subject, text, "Expédier"); its message (LoadGroup resets it) says how it went.
        MessagerieData mailData = data.GetComponent<MessagerieData>();
        MessageriePanel mails = mailData.panel = Panel<UIBox>(gui, "MessageriePanel").gameObject.AddComponent<MessageriePanel>();
        mails.data = mailData;
        gm.UserMenu.GetComponent<UIToggle>().content.text = "Joueur";
        UIButton courrier = Button(gm.UserMenu.GetComponent<UIToggle>(), "Courrier", null, "OnMouseUp", null);
        courrier.gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = mails.GetComponent<GUI_Panel>();
        gm.toBlinkOnMessage = new UIControl[] { courrier };
        Button(mails.GetComponent<UIBox>(), "Écrire", mails.gameObject, "OnWriteMessage", null);
        mails.affichageMessage = Child(mails.gameObject, "Message", false).AddComponent<UIEmptyNode>();
        UIEmptyNode write = mails.nouveauMessage = Child(mails.gameObject, "NouveauMessage", false).AddComponent<UIEmptyNode>();
        mails.destinataires = Field(write, "maildest", false);
        mails.objet = Field(write, "mailobjet", false);
        mails.contenu = Field(write, "mailtexte", false);
        mails.envoyer = Button(write, "Expédier", mails.gameObject, "OnSendMessage", null);
        mails.error = Child(mails.gameObject, "log").AddComponent<UILabel>();
        QuestPanelManager questPanel = quests.panel = Panel<UIBox>(gui, "QuestPanel").gameObject.AddComponent<QuestPanelManager>();
        questPanel.manager = quests;
        questPanel.titleQuest = Child(questPanel.gameObject, "Titre").AddComponent<UILabel>();
        questPanel.descriptionQuest = Child(questPanel.gameObject, "Description").AddComponent<UILabel>();
        questPanel.recompenseQuest = Child(questPanel.gameObject, "Recompense").AddComponent<UILabel>();
        questPanel.cacheQuest = Child(questPanel.gameObject, "Cacher").AddComponent<UIButton>();
        UIBox travel = Panel<UIBox>(gui, "TravelPanel");
        TravelPanel travelPanel = quests.teleportPanel = travel.gameObject.AddComponent<TravelPanel>();
        travelPanel.panel = travel.GetComponent<GUI_Panel>();
        travelPanel.qData = quests;
        // Opened from the user menu ("Voyager", on once two places are known): a place's "<monument> : <name>", then "Partir".
        travelPanel.choice = Child(travel.gameObject, "Choix").AddComponent<ScrollRadio>();
        travelPanel.choice.overrideSkin.skin = new GUISkin();
        Button(travel, "Partir", travel.gameObject, "Teleportation", null);
        travelPanel.menuButton = Button(gm.UserMenu.GetComponent<UIToggle>(), "Voyager", null, "OnMouseUp", null);
        travelPanel.menuButton.gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = travelPanel.panel;
        gm.referencedPanels = new[] { options.GetComponent<GUI_Panel>(), video.panel, video.connectionPanel, account.GetComponent<GUI_Panel>(),
                                      groupPanel.GetComponent<GUI_Panel>(), mails.GetComponent<GUI_Panel>(), travelPanel.panel };
        UIMessageBox endBox = Panel<UIMessageBox>(gui, "EndQuestBoxPanel");
        EndQuestBoxCallback endQuest = quests.endQuestBox = endBox.gameObject.AddComponent<EndQuestBoxCallback>();
        quests.endquestPanel = endQuest.panel = endBox.GetComponent<GUI_Panel>();
        endQuest.box = endBox;
        endBox.OnClickYes.functionToCall = "OnOk";
        endBox.OnClickNo.functionToCall = "OnCancel";
        endQuest.qData = quests;
        endQuest.queteTitle = Child(endBox.gameObject, "Titre").AddComponent<UILabel>();
        endQuest.description = Child(endBox.gameObject, "Description").AddComponent<UILabel>();
        endQuest.gains = Child(endBox.gameObject, "Gains").AddComponent<UILabel>();

        // What a detail's click and a quest's rewards reach: the detail window (active until its Start
        // hides it) and its images, the user panel (closed) and the chat.
        DetailOpener details = gm.details = Child(gui, "Details").AddComponent<DetailOpener>();
        details.overrideSkin.skin = new GUISkin();
        details.btn = Button(details, "Fermer", details.gameObject, "ClicFerme", null);
        details.currentStack = Child(gui, "DetailStack").AddComponent<DetailStack>();
        UserPanel userPanel = user.panel = Panel<UIBox>(gui, "UserPanel").gameObject.AddComponent<UserPanel>();
        userPanel.userData = user;
        userPanel.titre = Child(userPanel.gameObject, "Titre").AddComponent<UILabel>();
        userPanel.classe = Child(userPanel.gameObject, "Classe").AddComponent<UILabel>();
        userPanel.prestige = Child(userPanel.gameObject, "Prestige").AddComponent<UILabel>();
        userPanel.ecus = Child(userPanel.gameObject, "Ecus").AddComponent<UILabel>();
        userPanel.description = Child(userPanel.gameObject, "Description").AddComponent<ScrollLabel>();
        userPanel.groupName = Child(userPanel.gameObject, "Groupe").AddComponent<ScrollLabel>();
        userPanel.display = display;
        display.hCust = display.homme.GetComponent<Customizer>();
        display.wCust = display.femme.GetComponent<Customizer>();
        user.chat = gm.chat;

        // A PNJ's dialogue: the panel (the last line said, the questions as (choices), "Valider" votes for the one
        // chosen, "Passer" ends a video answer, "Quitter"), the info box (a wait, no button) and the invitation
        // box of a group mate's dialogue ("Oui" walks to the PNJ and joins, "Non").
        ValideDialogueCallbacks dialogue = gm.dialogueCallbacks = pnjClient.valideDialogueCallbacks = video.valideDialogueCallbacks;
        dialogue.panel = dialogue.GetComponent<GUI_Panel>();
        dialogue.videoPanelCallbacks = video;
        dialogue.scrollDialogue = Child(dialogue.gameObject, "Texte").AddComponent<ScrollDialogue>();
        dialogue.scrollDialogue.overrideSkin.skin = new GUISkin();
        dialogue.questionChoisie = Child(dialogue.gameObject, "QuestionChoisie").AddComponent<UILabel>();
        dialogue.sep = Child(dialogue.gameObject, "Sep").AddComponent<UIBox>();
        dialogue.scrollRadio = Child(dialogue.gameObject, "Questions", false).AddComponent<ScrollRadio>();
        dialogue.scrollRadio.overrideSkin.skin = new GUISkin();
        dialogue.questionRadio = Child(dialogue.gameObject, "QuestionRadio", false).AddComponent<UIRadioButton>();
        dialogue.valider = Button(dialogue.GetComponent<UIBox>(), "Valider", dialogue.gameObject, "OnMouseUpAsButton", null);
        dialogue.passer = Button(dialogue.GetComponent<UIBox>(), "Passer", dialogue.gameObject, "OnClicPasser", null);
        Button(dialogue.GetComponent<UIBox>(), "Quitter", dialogue.gameObject, "OnClicQuitter", null);
        InfoDialogueBoxCallbacks info = pnjClient.infoDialogueBoxCallbacks = video.infoDialogueBoxCallbacks;
        info.panel = info.GetComponent<GUI_Panel>();
        info.messageBox = info.GetComponent<UIMessageBox>();
        info.messageBox.type = MessageBoxType.NoButton;
        UIMessageBox invitation = Panel<UIMessageBox>(gui, "JoinDialogueBox");
        JoinDialogueBoxCallbacks join = pnjClient.joinDialogueBoxCallbacks = invitation.gameObject.AddComponent<JoinDialogueBoxCallbacks>();
        join.panel = invitation.GetComponent<GUI_Panel>();
        join.messageBox = invitation;
        invitation.OnClickYes.functionToCall = "OnClickYes";
        invitation.OnClickNo.functionToCall = "OnClickNo";

        var lobby = new GameObject("LobbyClient");
        LoginClient login = lobby.AddComponent<LoginClient>();
        lobby.AddComponent<GameClient>();
        login.version = "1.0";
        login.existingAccountCallbacks = existing;
        login.newAccountCallbacks = create;
        login.chooseLocationCallbacks = Hidden(gui, "ChooseLocation").AddComponent<ChooseLocationCallbacks>();
        login.joinInstanceBoxCallbacks = Hidden(gui, "JoinInstanceBox").AddComponent<JoinInstanceBoxCallbacks>();

        var sound = new GameObject("Sound");
        sound.AddComponent<SoundManager>().source = sound.AddComponent<AudioSource>();
        new GameObject("ClientManager").AddComponent<PlayerManagerOnClient>();
        MainCamera();
    }

    static Language Lang(string ext, string culture)
    {
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang", ext + ".txt");
        return new Language { LanguageExtension = ext, CultureInfoString = culture, LangFile = new TextAsset(File.ReadAllText(file)) };
    }

    static void MainCamera()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
    }

    // Under the GUI, inactive until shown: a panel whose control is T.
    static T Panel<T>(GameObject gui, string name) where T : UIControl
    {
        GameObject p = Hidden(gui, name);
        p.AddComponent<GUI_Panel>();
        return p.AddComponent<T>();
    }

    static UITextField Field(UIControl panel, string name, bool password)
    {
        UITextField f = Child(panel.gameObject, name).AddComponent<UITextField>();
        f.controlName = name;
        f.passwordField = password;
        return f;
    }

    static GameObject Hidden(GameObject gui, string name) { return Child(gui, name, false); }

    static UIButton Button(UIControl parent, string label, GameObject to, string call, string parameter)
    {
        UIButton b = Child(parent.gameObject, label).AddComponent<UIButton>();
        b.content.text = label;
        b.OnClickMessage.MessageDestination = to;
        b.OnClickMessage.functionToCall = call;
        b.OnClickMessage.useParameter = parameter != null;
        b.OnClickMessage.parameter = parameter ?? "";
        return b;
    }

    static void Watch()
    {
        GUIManager gm = GUIManager.Instance;
        var login = UnityEngine.Object.FindObjectOfType<LoginClient>();
        if (gm != null)
        {
            string panels = string.Join(" + ", gm.currentlyDisplayed.ConvertAll(p => p.PanelName).ToArray()), log = "", boxButtons = "";
            if (gm.currentlyDisplayed.Count > 0)
                foreach (UIControl c in gm.currentlyDisplayed[gm.currentlyDisplayed.Count - 1].GetComponentsInChildren<UIControl>())
                {
                    panels += !c.enabled ? "" : c is UIButton ? " [" + c.content.text + "]" : c is UITextField ? " <" + ((UITextField)c).controlName + ">"
                        : c is UILabel && c.name != "log" && c != gm.labConn && c.content.text != "" ? " \"" + c.content.text + "\""
                        : c is ScrollRadio ? string.Concat(((ScrollRadio)c).contentList.ConvertAll(o => " (" + o.text + ")").ToArray())
                        : c is ScrollDialogue && !string.IsNullOrEmpty(((ScrollDialogue)c).text) ? " " + ((ScrollDialogue)c).text : "";
                    if (c is UILabel && c.name == "log") log = c.content.text;
                    if (c is UIMessageBox) boxButtons = Buttons((UIMessageBox)c);
                }
            panels += boxButtons;
            Show("screen", panels);
            Show("log", log);
            Show("status", gm.labConn.content.text);
            DetailOpener d = gm.details;
            Show("detail", d != null && d.show ? d.cTitle.text + " : " + d.cDescr.text + " [" + d.btn.content.text + "]" : "");
        }
        if (login != null) Show("lobby", login.currentState.ToString());
        if (gm != null && gm.chat != null) Chat(gm.chat);
        MessagerieData mails = UnityEngine.Object.FindObjectOfType<MessagerieData>();
        if (mails != null) Mails(mails);
        PlayerManagerOnClient players = UnityEngine.Object.FindObjectOfType<PlayerManagerOnClient>();
        if (players != null) Show("pnj", string.Join(" ", players.pnjList.FindAll(p => p != null).ConvertAll(p => p.name.Replace("@Proxy(Clone)", "")).ToArray()));
        MediaPlayerCtrl player = UnityEngine.Object.FindObjectOfType<MediaPlayerCtrl>();
        Show("video", player != null ? Path.GetFileName(player.m_strFileName) + " " + player.CurrentState : "");
    }

    // Each mail come in unread: its sender and subject.
    static readonly HashSet<SelleDex.InternMail> seen = new HashSet<SelleDex.InternMail>();

    static void Mails(MessagerieData data)
    {
        for (int i = data.mailsReceivedUnRead.Count - 1; i >= 0; i--)
            if (seen.Add(data.mailsReceivedUnRead[i])) Console.WriteLine("[mail] " + data.mailsReceivedUnRead[i].source + " : " + data.mailsReceivedUnRead[i].mailObject);
    }

    // Each new line of the chat, with its channel (its colour on screen).
    static readonly FieldInfo allMsg = typeof(ChatClient).GetField("allMsg", BindingFlags.NonPublic | BindingFlags.Instance);
    static ChatClient.MessageLine lastLine;

    static void Chat(ChatClient chat)
    {
        var lines = (LinkedList<ChatClient.MessageLine>)allMsg.GetValue(chat);
        var news = new List<string>();
        for (var n = lines.Last; n != null && n.Value != lastLine; n = n.Previous) news.Insert(0, "[chat] " + n.Value.canal + ": " + n.Value.content.text);
        if (lines.Last != null) lastLine = lines.Last.Value;
        foreach (string l in news) Console.WriteLine(l);
    }

    // The buttons a message box draws itself.
    static string Buttons(UIMessageBox box)
    {
        Language l = LanguageManager.CurrentLanguage;
        return (box.message != "" ? " \"" + box.message + "\"" : "") + (box.type == MessageBoxType.OkButton ? " [" + l.GetEntry("General_Ok") + "]"
            : box.type == MessageBoxType.YesNoButton ? " [" + l.GetEntry("General_Yes") + "] [" + l.GetEntry("General_No") + "]" : "");
    }

    static void Show(string what, string now)
    {
        string was;
        shown.TryGetValue(what, out was);
        if ((was ?? "") == now) return;
        shown[what] = now;
        Console.WriteLine("[" + what + "] " + now);
    }
}
