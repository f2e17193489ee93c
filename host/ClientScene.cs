// The client's scenes: the start scene (index 0, and 9 where QuitFunction returns), the room scenes
// (index = room id, with the interaction buttons PlayerOwner finds under the room's objects) and the
// network prefabs. With no screen, a watcher prints what the user would see
// change: the panels shown (and the buttons, text fields (those on), other labels' and a message box's text, (choices) and mail lists' (rows) of the one on top), the
// `log` label of the one on top, the connection status label, the detail window, the appearance preview, the room's buttons within
// reach, the lobby connection state, the other players' avatars in the room, the clothes the avatar wears,
// the chat's new lines (and whether it is open, its channel and the channels it shows), the mails come in, the news list,
// the PNJs present in the room and the video playing.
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
                new GameObject("Portes").AddComponent<PorteData>().modelePorte = Resources.Load<GameObject>("porte_de_legende");
                // Above the middle of the room, looking down: a click on the screen points at the ground under it.
                Transform cam = MainCamera().transform;
                cam.position = new Vector3(0, 20, 0);
                cam.rotation = Quaternion.AngleAxis(90, new Vector3(1, 0, 0));
            });
        Engine.BeforeUpdate += Watch;
    }

    static void Build()
    {
        QuitFunction quit = (GameObject.Find("Quit") ?? new GameObject("Quit")).AddComponent<QuitFunction>();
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
        // The choices: the gender's two pictures ("Homme", "Femme"), the class ("Aventurier", "Érudit", …),
        // the appearance arrows ("Cheveux <", "Cheveux >", "Peau <", "Peau >") and the sponsor ("parrain");
        // the preview shows the model of the gender with the variants of hair, skin and clothes chosen.
        create.genre.manStyle = create.genre.manStyle_en = new GUIStyle { name = create.genre.manStyleName = "Homme" };
        create.genre.womanStyle = create.genre.womanStyle_en = new GUIStyle { name = create.genre.womanStyleName = "Femme" };
        create.classe.hasKeyList = true;
        foreach (string key in new[] { "Aventurier", "Erudit", "Reporter", "Technophile" }) create.classe.contentKeyList.Add(new GUIContent(key));
        Button(account, "Cheveux <", account.gameObject, "LeftHair", null);
        Button(account, "Cheveux >", account.gameObject, "RightHair", null);
        Button(account, "Peau <", account.gameObject, "LeftSkin", null);
        Button(account, "Peau >", account.gameObject, "RightSkin", null);
        User3DDisplay display = gm.display3D = create.genre.display = Hidden(gui, "Display3D").AddComponent<User3DDisplay>();
        Model(display.homme = Child(display.gameObject, "Homme"));
        Model(display.femme = Child(display.gameObject, "Femme"));
        gm.maxManHair = gm.maxWomanHair = 3;
        gm.maxManSkin = gm.maxWomanSkin = 2;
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
        // The channel toggles, one on at a time as tabs ("Chat local" at first): ChangeCanal shows the lines of
        // the one turned on (and the info lines) and writes to its channel; only a click calls it.
        chat.localTg.content.text = "Chat local";
        chat.groupeTg.content.text = "Chat groupe";
        chat.mondeTg.content.text = "Chat monde";
        foreach (UIToggle t in new[] { chat.localTg, chat.groupeTg, chat.mondeTg })
        {
            t.onlyByGUI = true;
            t.OnToggleChange.MessageDestination = chat.gameObject;
            t.OnToggleChange.functionToCall = "ChangeCanal";
        }
        chat.localTg.state = true;
        chat.grp_msg_enabled = chat.world_msg_enabled = false;
        // The news panel (GUIInit links its children), opened from the user menu ("Joueur", then "Partage"): the
        // text and "Partager"; the filter ("Récents", "Votes", "Auteurs"); the messages, each with "Voter" and
        // "Signaler", which opens the report box: a category ("Hors charte", "Hors sujet", "Spam", "Spoiler"),
        // then "Signaler ce message" or "Retour".
        GameObject partage = Panel<UIBox>(gui, "PartagePanel").gameObject;
        partage.AddComponent<PartageCallbacks>();
        Child(partage, "PartageText").AddComponent<UITextField>().controlName = "partage";
        Button(partage.GetComponent<UIBox>(), "Partager", partage, "OnClicPartage", null);
        ScrollPartage newsList = Child(partage, "MessageScrollList").AddComponent<ScrollPartage>();
        newsList.overrideSkin.skin = new GUISkin();
        UIRadioButton filtre = Child(partage, "FiltreRadio").AddComponent<UIRadioButton>();
        foreach (string f in new[] { "Récents", "Votes", "Auteurs" }) filtre.contentList.Add(new GUIContent(f));
        filtre.OnClickMessage.MessageDestination = newsList.gameObject;
        filtre.OnClickMessage.functionToCall = "OnFiltreChange";
        GameObject moderation = Child(partage, "ModerationPopup");
        moderation.AddComponent<UIBox>();
        moderation.AddComponent<ModerationPopupCallbacks>();
        UIRadioButton categorie = Child(moderation, "CategorieRadio").AddComponent<UIRadioButton>();
        foreach (string c in new[] { "Hors charte", "Hors sujet", "Spam", "Spoiler" }) categorie.contentList.Add(new GUIContent(c));
        Button(moderation.GetComponent<UIBox>(), "Signaler ce message", moderation, "OnClicVoteModeration", null);
        Button(moderation.GetComponent<UIBox>(), "Retour", moderation, "OnClicRetourModeration", null);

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
        // The groups: the list from the group menu ("Groupes"), a row per group (click its name), the search
        // field "groupsearch", "Places libres" (a free place for my class) and the sort buttons (Nom, Membres, Date,
        // Prestige, Avancement; again: the other way). A row opens the group's info: its members, "Rejoindre"
        // (a request to its leader). My group's panel: its members and, for the leader, the requests ("Accepter", "Refuser").
        UIBox groupsBox = Panel<UIBox>(gui, "GroupsPanel");
        GroupsScrollList groups = group.allGroupPanel = Child(groupsBox.gameObject, "Groups").AddComponent<GroupsScrollList>();
        groups.overrideSkin.skin = new GUISkin();
        groups.data = group;
        groups.udata = user;
        groups.searchfield = Field(groupsBox, "groupsearch", false);
        (groups.filter = Child(groupsBox.gameObject, "Filtre").AddComponent<UIToggle>()).content.text = "Places libres";
        SearchSortBar sortBar = groups.sortBar = groupsBox.gameObject.AddComponent<SearchSortBar>();
        sortBar.callbacksReceiver = groups.gameObject;
        foreach (string sort in new[] { "Nom", "Membres", "Date", "Prestige", "Avancement" })
        {
            UIMultiStatesButton b = Child(groupsBox.gameObject, sort).AddComponent<UIMultiStatesButton>();
            b.content.text = sort;
            sortBar.sortButtons.Add(b);
            sortBar.sortButtonsCallbacks.Add("RefreshSorting");
        }
        groups.sName = sortBar.sortButtons[0];
        groups.sMember = sortBar.sortButtons[1];
        groups.sDate = sortBar.sortButtons[2];
        groups.sPrestige = sortBar.sortButtons[3];
        groups.sAvancement = sortBar.sortButtons[4];
        Button(gm.GroupMenu.GetComponent<UIToggle>(), "Groupes", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = groupsBox.GetComponent<GUI_Panel>();
        UIBox infoBox = Panel<UIBox>(gui, "GroupInfoPanel");
        GroupInfoPanel info = groups.panel = infoBox.gameObject.AddComponent<GroupInfoPanel>();
        groups.GroupInfoWindow = infoBox.GetComponent<GUI_Panel>();
        info.data = group;
        info.uData = user;
        info.nom = Child(infoBox.gameObject, "Nom").AddComponent<UILabel>();
        info.prestige = Child(infoBox.gameObject, "Prestige").AddComponent<UILabel>();
        info.description = Child(infoBox.gameObject, "Description").AddComponent<ScrollLabel>();
        (info.membres = Child(infoBox.gameObject, "Membres").AddComponent<ScrollOtherGroupMembers>()).overrideSkin.skin = new GUISkin();
        info.rejoindre = Button(infoBox, "Rejoindre", infoBox.gameObject, "OnJoinGroup", null);
        ScrollGroupMembers members = Child(mine.gameObject, "Membres").AddComponent<ScrollGroupMembers>();
        members.overrideSkin.skin = new GUISkin();
        members.data = group;
        ScrollGroupRequest requests = Child(groupPanel.chefOptions.gameObject, "Demandes").AddComponent<ScrollGroupRequest>();
        requests.overrideSkin.skin = new GUISkin();
        requests.data = group;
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
        // The mails received, unread ("NonLus") then read ("Lus"), a row "<SUBJECT> De : <sender>" each; a click on one
        // opens it in the reading view: header, subject, text, "Répondre", "Répondre à tous", "Supprimer"
        // (an invitation's "Accepter", "Refuser" instead of "Supprimer").
        mails.gData = group;
        mails.uData = user;
        foreach (bool read in new[] { false, true })
        {
            ScrollMessages list = Child(mails.gameObject, read ? "Lus" : "NonLus").AddComponent<ScrollMessages>();
            list.data = mailData;
            list.panel = mails;
            list.readMails = read;
            list.overrideSkin.skin = new GUISkin();
        }
        UIControl view = mails.affichageMessage;
        mails.enTete = Child(view.gameObject, "EnTete").AddComponent<UILabel>();
        mails.titreMail = Child(view.gameObject, "Titre").AddComponent<UILabel>();
        mails.corpsDeTexte = Child(view.gameObject, "Texte").AddComponent<ScrollLabel>();
        mails.repondre = Button(view, "Répondre", mails.gameObject, "OnRepondre", null);
        mails.repondreTous = Button(view, "Répondre à tous", mails.gameObject, "OnRepondreATous", null);
        mails.supprime = Button(view, "Supprimer", mails.gameObject, "OnSupprime", null);
        mails.accepte = Button(view, "Accepter", mails.gameObject, "OnAccepte", null);
        mails.refuse = Button(view, "Refuser", mails.gameObject, "OnRefuse", null);
        newsList.data = data.GetComponent<PartageData>();
        Button(gm.UserMenu.GetComponent<UIToggle>(), "Partage", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = partage.GetComponent<GUI_Panel>();
        QuestPanelManager questPanel = quests.panel = Panel<UIBox>(gui, "QuestPanel").gameObject.AddComponent<QuestPanelManager>();
        questPanel.manager = quests;
        questPanel.titleQuest = Child(questPanel.gameObject, "Titre").AddComponent<UILabel>();
        questPanel.descriptionQuest = Child(questPanel.gameObject, "Description").AddComponent<UILabel>();
        questPanel.recompenseQuest = Child(questPanel.gameObject, "Recompense").AddComponent<UILabel>();
        // Opened from the user menu ("Quêtes"): the quests' names (ongoing, hidden, done); a name's click shows the
        // quest (title, description, rewards) and "Cacher" (then "Afficher") hides or shows it.
        questPanel.cacheQuest = Button(questPanel.GetComponent<UIBox>(), "Cacher", questPanel.gameObject, "OnCacheQuete", null);
        ScrollQuete questList = Child(questPanel.gameObject, "Liste").AddComponent<ScrollQuete>();
        questList.data = quests;
        questList.panel = questPanel;
        questList.overrideSkin.skin = new GUISkin();
        Button(gm.UserMenu.GetComponent<UIToggle>(), "Quêtes", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = questPanel.GetComponent<GUI_Panel>();
        // The events journal, in the group panel: each event the player got, its date and the player it came from.
        ScrollEvenements journal = Child(groupPanel.gameObject, "Journal").AddComponent<ScrollEvenements>();
        journal.data = groupPanel.logData = quests;
        journal.panel = groupPanel;
        journal.overrideSkin.skin = new GUISkin();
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
        // The start location's choice (at login, when group mates are in other rooms): a place, then "Valider".
        UIBox locations = Panel<UIBox>(gui, "ChooseLocation");
        ChooseLocationCallbacks choose = locations.gameObject.AddComponent<ChooseLocationCallbacks>();
        choose.panel = locations.GetComponent<GUI_Panel>();
        choose.location = Child(locations.gameObject, "Lieux").AddComponent<UIRadioButton>();
        Button(locations, "Valider", locations.gameObject, "OnMouseUpAsButton", null);
        // The shop ("Joueur", then "Boutique"): the écus, a row an object on sale (its name opens its detail) and its
        // "Acheter <prix>écus" ("<name> + Acheter <prix>écus"). The inventory ("Joueur", then "Inventaire"): a row an
        // object owned (its name examines it) and its toggle ("<name> +") that wears it.
        ShopData shop = user.sData = data.GetComponent<ShopData>();
        shop.uData = user;
        shop.gData = group;
        ShopPanel shopPanel = Panel<UIBox>(gui, "ShopPanel").gameObject.AddComponent<ShopPanel>();
        shopPanel.uData = user;
        shopPanel.ecusdispo = Child(shopPanel.gameObject, "Ecus").AddComponent<UILabel>();
        ScrollShopObjects onSale = Child(shopPanel.gameObject, "Objets").AddComponent<ScrollShopObjects>();
        onSale.overrideSkin.skin = new GUISkin();
        onSale.data = shop;
        onSale.uData = user;
        onSale.panel = shopPanel;
        Button(gm.UserMenu.GetComponent<UIToggle>(), "Boutique", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = shopPanel.GetComponent<GUI_Panel>();
        UIBox inventory = Panel<UIBox>(gui, "InventairePanel");
        ScrollInventaire owned = Child(inventory.gameObject, "Objets").AddComponent<ScrollInventaire>();
        owned.overrideSkin.skin = new GUISkin();
        owned.data = shop;
        owned.uData = user;
        Button(gm.UserMenu.GetComponent<UIToggle>(), "Inventaire", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = inventory.GetComponent<GUI_Panel>();
        // Quit the game from the user menu ("Quitter").
        Button(gm.UserMenu.GetComponent<UIToggle>(), "Quitter", quit.gameObject, "OnQuitGame", null);
        // In my group's panel: "Quitter"; "Modifier" the description (field "groupdesc", "Valider" or "Annuler");
        // "Écrire au groupe" (the mail form, to all members); the leader's "Exclure" on each other member; the journal.
        // In a group's info: "Écrire au chef".
        groupPanel.mPanel = info.mPanel = mails;
        groupPanel.mPanel_gui = info.mPanel_GUI = mails.GetComponent<GUI_Panel>();
        Button(mine, "Quitter", groupPanel.gameObject, "OnQuitGroup", null);
        groupPanel.editDesc = Button(mine, "Modifier", groupPanel.gameObject, "OnEditDescription", null);
        groupPanel.descriptionEdition = Child(mine.gameObject, "Edition", false).AddComponent<UIEmptyNode>();
        groupPanel.descriptionTF = Field(groupPanel.descriptionEdition, "groupdesc", false);
        Button(groupPanel.descriptionEdition, "Valider", groupPanel.gameObject, "OnValideDescription", null);
        Button(groupPanel.descriptionEdition, "Annuler", groupPanel.gameObject, "OnCancelDescription", null);
        Button(mine, "Écrire au groupe", groupPanel.gameObject, "OnSendMsgToGroup", null);
        Button(infoBox, "Écrire au chef", infoBox.gameObject, "OnSendMessage", null);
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
        // The legend door's box: a group mate's request to cross ("Oui", "Non"), or, to the one who asked, that it was sent and who refused.
        UIMessageBox legendBox = Panel<UIMessageBox>(gui, "PassLegendBox");
        JoinLegendCallbacks legend = group.legendCallbacks = legendBox.gameObject.AddComponent<JoinLegendCallbacks>();
        legend.data = group;
        legend.uData = user;
        legend.passLegend = legendBox;
        legend.passLegendPanel = legendBox.GetComponent<GUI_Panel>();
        legendBox.OnClickYes.functionToCall = "OnOkLegend";
        legendBox.OnClickNo.functionToCall = "OnRefuseLegend";

        // What a detail's click and a quest's rewards reach: the detail window (active until its Start
        // hides it) and its images, the user panel (closed) and the chat.
        DetailOpener details = gm.details = Child(gui, "Details").AddComponent<DetailOpener>();
        details.overrideSkin.skin = new GUISkin();
        details.btn = Button(details, "Fermer", details.gameObject, "ClicFerme", null);
        details.currentStack = Child(gui, "DetailStack").AddComponent<DetailStack>();
        details.currentStack.details = new[] { new Texture2D(1, 1) { name = "Fontaine" }, new Texture2D(1, 1) { name = "Statue" } };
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
        // The own profile ("Joueur", then "Profil"): "Modifier" opens the description's field, "Valider" saves it.
        userPanel.mPanel_GUI = mails.GetComponent<GUI_Panel>();
        Button(gm.UserMenu.GetComponent<UIToggle>(), "Profil", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = userPanel.GetComponent<GUI_Panel>();
        userPanel.descriptionNode = Child(userPanel.gameObject, "DescriptionNode").AddComponent<UIEmptyNode>();
        Button(userPanel.descriptionNode, "Modifier", userPanel.gameObject, "OnEditDescription", null);
        userPanel.descriptionEdition = Child(userPanel.gameObject, "DescriptionEdition", false).AddComponent<UIEmptyNode>();
        userPanel.descriptionTF = Field(userPanel.descriptionEdition, "profildescription", false);
        Button(userPanel.descriptionEdition, "Valider", userPanel.gameObject, "OnValideDescription", null);
        Button(userPanel.descriptionEdition, "Annuler", userPanel.gameObject, "OnCancelDescription", null);
        // The player list ("Joueur", then "Joueurs"): search field, "Sans groupe" filter, sort buttons; a name's
        // row opens that player's profile ("Écrire" a mail, "Inviter" into the leader's group).
        UIBox profileBox = Panel<UIBox>(gui, "UserInfoPanel");
        UserInfoPanel infoPanel = profileBox.gameObject.AddComponent<UserInfoPanel>();
        infoPanel.data = user;
        infoPanel.gData = group;
        infoPanel.display = display;
        infoPanel.mPanel_GUI = mails.GetComponent<GUI_Panel>();
        infoPanel.msgPanel = mails;
        infoPanel.nom = Child(profileBox.gameObject, "Nom").AddComponent<UILabel>();
        infoPanel.classe = Child(profileBox.gameObject, "Classe").AddComponent<UILabel>();
        infoPanel.prestige = Child(profileBox.gameObject, "Prestige").AddComponent<UILabel>();
        infoPanel.ecus = Child(profileBox.gameObject, "Ecus").AddComponent<UILabel>();
        infoPanel.description = Child(profileBox.gameObject, "Description").AddComponent<UILabel>();
        infoPanel.membre = Child(profileBox.gameObject, "Groupe").AddComponent<UILabel>();
        Button(profileBox, "Écrire", profileBox.gameObject, "OnSendMessage", null);
        infoPanel.invite = Button(profileBox, "Inviter", profileBox.gameObject, "OnInvite", null);
        UIBox players = Panel<UIBox>(gui, "UsersPanel");
        Button(gm.UserMenu.GetComponent<UIToggle>(), "Joueurs", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = players.GetComponent<GUI_Panel>();
        UsersScrollList users = user.allUserPanel = Child(players.gameObject, "Liste").AddComponent<UsersScrollList>();
        users.overrideSkin.skin = new GUISkin();
        users.data = user;
        users.gData = group;
        users.panel = infoPanel;
        users.UserInfoWindow = profileBox.GetComponent<GUI_Panel>();
        users.searchfield = Field(players, "search", false);
        (users.filter = Child(players.gameObject, "Filtre").AddComponent<UIToggle>()).content.text = "Sans groupe";
        users.filter.OnToggleChange.MessageDestination = users.gameObject;
        users.filter.OnToggleChange.functionToCall = "RefreshSorting";
        users.sortBar = Child(players.gameObject, "Tri").AddComponent<SearchSortBar>();
        users.sortBar.callbacksReceiver = users.gameObject;
        foreach (string sort in new[] { "Trier par nom:SortByName", "Trier par classe:SortByClass", "Trier par groupe:SortByGroupName" })
        {
            UIMultiStatesButton b = Child(users.sortBar.gameObject, sort.Split(':')[0]).AddComponent<UIMultiStatesButton>();
            b.content.text = sort.Split(':')[0];
            users.sortBar.sortButtons.Add(b);
            users.sortBar.sortButtonsCallbacks.Add(sort.Split(':')[1]);
        }
        users.sName = users.sortBar.sortButtons[0];
        users.sClass = users.sortBar.sortButtons[1];
        users.sGroup = users.sortBar.sortButtons[2];
        // The small options ("Joueur", then "Options"): the language, the forum and help links.
        UIBox smallOptions = Panel<UIBox>(gui, "SmallOptions");
        Button(gm.UserMenu.GetComponent<UIToggle>(), "Options", null, "OnMouseUp", null).gameObject.AddComponent<DisplayPanelOnClick>().panelToOpen = smallOptions.GetComponent<GUI_Panel>();
        Button(smallOptions, "Français", gui, "SetLanguage", "0");
        Button(smallOptions, "English", gui, "SetLanguage", "1");
        Button(smallOptions, "Forum", gui, "OpenForum", null);
        Button(smallOptions, "Aide", gui, "OpenAide", null);
        gm.referencedPanels = new[] { options.GetComponent<GUI_Panel>(), video.panel, video.connectionPanel, account.GetComponent<GUI_Panel>(),
                                      groupPanel.GetComponent<GUI_Panel>(), mails.GetComponent<GUI_Panel>(), travelPanel.panel,
                                      userPanel.GetComponent<GUI_Panel>(), profileBox.GetComponent<GUI_Panel>(), players.GetComponent<GUI_Panel>(),
                                      smallOptions.GetComponent<GUI_Panel>(), choose.panel, partage.GetComponent<GUI_Panel>(),
                                      shopPanel.GetComponent<GUI_Panel>(), inventory.GetComponent<GUI_Panel>(), questPanel.GetComponent<GUI_Panel>(),
                                      groupsBox.GetComponent<GUI_Panel>(), infoBox.GetComponent<GUI_Panel>() };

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
        InfoDialogueBoxCallbacks waitBox = pnjClient.infoDialogueBoxCallbacks = video.infoDialogueBoxCallbacks;
        waitBox.panel = waitBox.GetComponent<GUI_Panel>();
        waitBox.messageBox = waitBox.GetComponent<UIMessageBox>();
        waitBox.messageBox.type = MessageBoxType.NoButton;
        UIMessageBox invitation = Panel<UIMessageBox>(gui, "JoinDialogueBox");
        JoinDialogueBoxCallbacks joinDialogue = pnjClient.joinDialogueBoxCallbacks = invitation.gameObject.AddComponent<JoinDialogueBoxCallbacks>();
        joinDialogue.panel = invitation.GetComponent<GUI_Panel>();
        joinDialogue.messageBox = invitation;
        invitation.OnClickYes.functionToCall = "OnClickYes";
        invitation.OnClickNo.functionToCall = "OnClickNo";

        var lobby = new GameObject("LobbyClient");
        LoginClient login = lobby.AddComponent<LoginClient>();
        lobby.AddComponent<GameClient>();
        login.version = "1.0";
        login.existingAccountCallbacks = existing;
        login.newAccountCallbacks = create;
        login.chooseLocationCallbacks = choose;
        // A group mate's invitation to his new instance of the room: "Oui" joins it, "Non" stays.
        UIMessageBox joinBox = Panel<UIMessageBox>(gui, "JoinInstanceBox");
        JoinInstanceBoxCallbacks join = login.joinInstanceBoxCallbacks = joinBox.gameObject.AddComponent<JoinInstanceBoxCallbacks>();
        join.panel = joinBox.GetComponent<GUI_Panel>();
        join.messageBox = joinBox;
        joinBox.OnClickYes.functionToCall = "OnClickYes";
        joinBox.OnClickNo.functionToCall = "OnClickNo";

        var sound = new GameObject("Sound");
        SoundManager sounds = sound.AddComponent<SoundManager>();
        sounds.source = sound.AddComponent<AudioSource>();
        sounds.click = new AudioClip { name = "click" };
        sounds.eventHappens = new AudioClip { name = "event" };
        new GameObject("ClientManager").AddComponent<PlayerManagerOnClient>();
        MainCamera();
    }

    static Language Lang(string ext, string culture)
    {
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang", ext + ".txt");
        return new Language { LanguageExtension = ext, CultureInfoString = culture, LangFile = new TextAsset(File.ReadAllText(file)) };
    }

    // A model of the preview: blank variants of each part (as many as the arrows and the clothes of the classes reach).
    static void Model(GameObject model)
    {
        Customizer c = model.AddComponent<Customizer>();
        c.skins = Variants(model, "Peau", 2);
        c.hairs = Variants(model, "Cheveux", 3);
        c.tops = Variants(model, "Haut", 8);
        c.pants = Variants(model, "Pantalon", 6);
        c.shoes = Variants(model, "Chaussures", 5);
    }

    static GameObject[] Variants(GameObject model, string part, int count)
    {
        var parts = new GameObject[count];
        for (int i = 0; i < count; i++) parts[i] = Child(model, part + i, i == 0);
        return parts;
    }

    static GameObject MainCamera()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        return cam;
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
                    panels += !c.enabled ? "" : c is UIButton || c is UIMultiStatesButton || c is UIToggle ? " [" + c.content.text + "]" : c is UITextField ? " <" + ((UITextField)c).controlName + ">"
                        : c is UILabel && c.name != "log" && c != gm.labConn && c.content.text != "" ? " \"" + c.content.text + "\""
                        : c is ScrollRadio ? string.Concat(((ScrollRadio)c).contentList.ConvertAll(o => " (" + o.text + ")").ToArray())
                        : c is ScrollMessages ? " " + c.name + ":" + Rows((ScrollMessages)c) : c is ScrollLabel && c.content.text != "" ? " \"" + c.content.text + "\""
                        : c is UsersScrollList ? string.Concat(Engine.Drawn(c).ConvertAll(t => " (" + t + ")").ToArray())
                        : c is UIRadioButton ? string.Concat(((UIRadioButton)c).contentList.ConvertAll(o => " (" + o.text + ")").ToArray())
                        : c is ScrollShopObjects || c is ScrollInventaire ? " " + string.Join(" ", Engine.Controls(c).ToArray())
                        : c is UIGenreButton ? " (" + ((UIGenreButton)c).manStyleName + ") (" + ((UIGenreButton)c).womanStyleName + ")"
                        : c is ScrollEvenements ? string.Concat(((ScrollEvenements)c).data.evenements.ConvertAll(e => " (" + e.evenement.description[LanguageManager.currentID] + " : " + e.joueurOrigine + ")").ToArray())
                        : c is ScrollQuete ? string.Concat(((ScrollQuete)c).data.quetes.ConvertAll(q => " (" + q.quete.name[LanguageManager.currentID].ToUpper() + ")").ToArray())
                        : c is ScrollDialogue && !string.IsNullOrEmpty(((ScrollDialogue)c).text) ? " " + ((ScrollDialogue)c).text : GroupRows(c);
                    if (c is UILabel && c.name == "log") log = c.content.text;
                    if (c is UIMessageBox) boxButtons = Buttons((UIMessageBox)c);
                }
            panels += boxButtons;
            Show("screen", panels);
            Show("log", log);
            Show("status", gm.labConn.content.text);
            DetailOpener d = gm.details;
            Show("detail", d != null && d.show ? d.cTitle.text + " : " + d.cDescr.text + (d.content.image != null ? " (image " + d.content.image.name + ")" : "") + " [" + d.btn.content.text + "]" : "");
            Show("preview", gm.display3D != null && gm.display3D.gameObject.activeInHierarchy ? Preview(gm.display3D) : "");
        }
        if (login != null) Show("lobby", login.currentState.ToString());
        Show("players", string.Join(", ", Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(PlayerProxy)), p => ((PlayerProxy)p).info?.LoginDisplay)));
        Show("room", string.Concat(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(UIButtonInteraction)), o => Near((UIButtonInteraction)o))).Trim());
        PlayerManagerOnClient players = UnityEngine.Object.FindObjectOfType<PlayerManagerOnClient>();
        if (players != null && players.ownPlayer != null) Show("avatar", Worn(players.ownPlayer.GetComponent<Customizer>()));
        if (gm != null && gm.chat != null) Chat(gm.chat);
        GroupData group = UnityEngine.Object.FindObjectOfType<GroupData>();
        if (group != null) Show("legend", group.legendCallbacks.passLegend.gameObject.activeInHierarchy ? Buttons(group.legendCallbacks.passLegend).Trim() : "");
        MessagerieData mails = UnityEngine.Object.FindObjectOfType<MessagerieData>();
        if (mails != null) Mails(mails);
        PartageData news = UnityEngine.Object.FindObjectOfType<PartageData>();
        if (news != null && news.PartageList != null) Show("partage", News(news));
        if (players != null) Show("pnj", string.Join(" ", players.pnjList.FindAll(p => p != null).ConvertAll(p => p.name.Replace("@Proxy(Clone)", "")).ToArray()));
        MediaPlayerCtrl player = UnityEngine.Object.FindObjectOfType<MediaPlayerCtrl>();
        Show("video", player != null ? Path.GetFileName(player.m_strFileName) + " " + player.CurrentState : "");
    }

    // The news as their list draws them (from its end, hidden ones left out), with the buttons on for this player.
    static string News(PartageData data)
    {
        var news = new List<string>();
        for (int i = data.PartageList.Count - 1; i >= 0; i--)
        {
            GarmeRix.PartageMessage m = data.PartageList[i];
            if (!m.Hide) news.Add(m.AuthorName + " : " + m.Text + " (" + m.NbVote + ")" + (m.CanVote ? " [Voter]" : "") + (m.CanModere ? " [Signaler]" : ""));
        }
        return string.Join(" | ", news.ToArray());
    }

    // A room's interaction button the player can click (shown, and near).
    static string Near(UIButtonInteraction b) { return b.show && b.enabled ? " [" + b.content.text + "]" : ""; }

    // The clothes the avatar wears: the top, pants and shoes shown.
    static string Worn(Customizer c)
    {
        return "haut " + Array.FindIndex(c.tops, p => p.activeInHierarchy) + ", bas " + Array.FindIndex(c.pants, p => p.activeInHierarchy) + ", chaussures " + Array.FindIndex(c.shoes, p => p.activeInHierarchy);
    }

    // Each mail come in unread: its sender and subject.
    static readonly HashSet<SelleDex.InternMail> seen = new HashSet<SelleDex.InternMail>();

    static void Mails(MessagerieData data)
    {
        for (int i = data.mailsReceivedUnRead.Count - 1; i >= 0; i--)
            if (seen.Add(data.mailsReceivedUnRead[i])) Console.WriteLine("[mail] " + data.mailsReceivedUnRead[i].source + " : " + data.mailsReceivedUnRead[i].mailObject);
    }

    // A mail list's rows as clicked: "<SUBJECT> De : <sender>".
    static string Rows(ScrollMessages list)
    {
        List<SelleDex.InternMail> l = list.readMails ? list.data.mailsReceivedRead : list.data.mailsReceivedUnRead;
        return string.Concat(l.ConvertAll(m => " (" + m.mailObject.ToUpper() + " De : " + m.source + ")").ToArray());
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
        Show("chatbox", (chat.displayed ? "open" : "closed") + ", writes " + chat.currentCanal + ", shows" + (chat.room_msg_enabled ? " Room" : "")
            + (chat.grp_msg_enabled ? " Group" : "") + (chat.world_msg_enabled ? " World" : "") + (chat.info_msg_enabled ? " Info" : ""));
    }

    // The 3D preview: the model shown and the variant of each part it wears.
    static string Preview(User3DDisplay display)
    {
        GameObject model = display.homme.activeInHierarchy ? display.homme : display.femme;
        Customizer c = model.GetComponent<Customizer>();
        Func<GameObject[], int> worn = parts => Array.FindIndex(parts, p => p.activeInHierarchy);
        return model.name + " : peau " + worn(c.skins) + ", cheveux " + worn(c.hairs) + ", haut " + worn(c.tops)
            + ", pantalon " + worn(c.pants) + ", chaussures " + worn(c.shoes);
    }

    // The rows a group list draws itself: {group}, {member} (the leader's [Exclure] on the others), {request} [Accepter] [Refuser].
    static string GroupRows(UIControl c)
    {
        BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
        IList<string> rows = null;
        TeltaLor.GroupInfo mine = c is ScrollGroupMembers ? ((ScrollGroupMembers)c).data.group : null;
        string after = c is ScrollGroupRequest ? " [Accepter] [Refuser]" : mine != null && ((ScrollGroupMembers)c).data.uData.player.IsChef ? " [Exclure]" : "";
        if (c is GroupsScrollList) rows = ((List<TeltaLor.GroupInfo>)typeof(GroupsScrollList).GetField("sortedList", f).GetValue(c))?.ConvertAll(g => g.name);
        if (c is ScrollOtherGroupMembers) rows = ((TeltaLor.GroupInfo)typeof(ScrollOtherGroupMembers).GetField("currGroup", f).GetValue(c))?.listMembres;
        if (c is ScrollGroupRequest) rows = ((ScrollGroupRequest)c).data.group?.listDemandes;
        if (mine != null) rows = mine.listMembres;
        string all = "";
        for (int i = 0; rows != null && i < rows.Count; i++)
            if (!string.IsNullOrEmpty(rows[i])) all += " {" + rows[i] + "}" + (mine != null && i == (int)mine.chef ? "" : after);
        return all;
    }

    // The message and the buttons a message box draws itself.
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
