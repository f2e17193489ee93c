using UnityEngine;
using Xunit;

// Quests (P40, P41, P43): the first quest given at login, its goals reached by clicks on room 1's details
// (the fountain, then the poster), its end shown and acknowledged, its rewards written.
public class QuestTests
{
    static QuestData Quests { get { return Object.FindObjectOfType<QuestData>(); } }

    // The end-of-quest box, once shown with this title; OK closes it.
    static void Acknowledge(string title)
    {
        Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the end-of-quest box");
        Assert.Equal(title, Quests.endQuestBox.queteTitle.content.text);
        Program.Act("click OK");
        Client.StepUntil(() => !Client.Shows("EndQuestBoxPanel"), "the box to close");
    }

    // A click on a detail, once its window shows it; then closed.
    internal static void Examine(string label, string title)
    {
        Client.ClickNear(label);
        Client.StepUntil(() => GUIManager.Instance.details.show, label + "'s window");
        Assert.Equal(title, GUIManager.Instance.details.cTitle.text);
        Program.Act("click Fermer");
        Client.StepUntil(() => !GUIManager.Instance.details.show, label + "'s window to close");
    }

    static int Count(int idEvent) { return Quests.evenements.FindAll(e => e.evenement.id == idEvent).Count; }

    static long Quest(string what, string login)
    {
        return Db.Value("SELECT q." + what + " FROM realise_quete q JOIN utilisateur u ON u.id = q.id_utilisateur WHERE u.login = @p0 AND q.id_quete = 1", login);
    }

    [Fact]
    public void TheFirstQuestEndsWithTheFountainAndThePosterAndGivesItsRewards()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("qute");
            Acknowledge("Nouvelle quête : Premiers pas");
            Assert.Single(Quests.quetes);
            Assert.Equal(GalvinorQuest.QuestState.Ongoing, Quests.quetes[0].etat);
            Client.StepUntil(() => Quest("active", login) == 0, "the quest seen");

            Examine("Fontaine", "Fontaine des Tisserands");
            Client.StepUntil(() => Count(3) == 1, "the fountain's event");
            Assert.Equal(GalvinorQuest.QuestState.Ongoing, Quests.quetes[0].etat);
            Examine("Affiche", "Affiche du marché");
            Acknowledge("Quête terminée : Premiers pas");
            Assert.Equal(GalvinorQuest.QuestState.Done, Quests.quetes[0].etat);
            UserData user = Object.FindObjectOfType<UserData>();
            Client.StepUntil(() => user.player.objects.Contains(6), "the quest's object");
            Assert.Equal(5, user.player.Prestige);
            Assert.Equal(10, user.player.Ecus);

            Client.StepUntil(() => Quest("active", login) == 0, "the end seen");
            Assert.Equal(1, Quest("etat", login));
            Assert.Equal(1, Quest("show_q", login));
            Assert.Equal(4, Db.Value("SELECT COUNT(*) FROM realise_evenement e JOIN utilisateur u ON u.id = e.id_utilisateur WHERE u.login = @p0 AND e.id_evenement IN (1, 3, 4, 10)", login));
            Assert.Equal(5, Db.Value("SELECT prestige FROM utilisateur WHERE login = @p0", login));
            Assert.Equal(10, Db.Value("SELECT ecus FROM utilisateur WHERE login = @p0", login));
            Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM possede_objet o JOIN utilisateur u ON u.id = o.id WHERE u.login = @p0 AND o.id_Objet_d_inventaire = 6", login));
        }
    }

    // The poster counts only once the fountain has been examined; a detail examined twice counts once.
    // Each event reaches the client in the order of the clicks, so a wrong one has arrived by the next.
    [Fact]
    public void AnEventWithoutItsRequirementIsRefusedAndAnEventCountsOnce()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("qreq");
            Acknowledge("Nouvelle quête : Premiers pas");
            Examine("Affiche", "Affiche du marché");
            Examine("Fontaine", "Fontaine des Tisserands");
            Client.StepUntil(() => Count(3) == 1, "the fountain's event");
            Assert.Equal(0, Count(4));
            Assert.Equal(GalvinorQuest.QuestState.Ongoing, Quests.quetes[0].etat);

            Examine("Fontaine", "Fontaine des Tisserands");
            Examine("Affiche", "Affiche du marché");
            Acknowledge("Quête terminée : Premiers pas");
            Client.StepUntil(() => Count(10) == 1, "the quest's end event");
            Assert.Equal(1, Count(3));
            Assert.Equal(1, Count(4));
            Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM realise_quete q JOIN utilisateur u ON u.id = q.id_utilisateur WHERE u.login = @p0 AND q.etat = 1", login));
        }
    }

    // The quest panel (user menu, "Quêtes"): a quest chosen by its name is hidden ("Cacher"), then shown again
    // ("Afficher"); the lobby writes each.
    [Fact]
    public void AQuestIsHiddenThenShownFromTheQuestPanel()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("qhid");
            Acknowledge("Nouvelle quête : Premiers pas");
            foreach (string line in new[] { "click Joueur", "click Quêtes", "click PREMIERS PAS" }) Program.Act(line);
            Client.StepUntil(() => Quests.panel.questItem != null, "the quest chosen");
            Assert.Equal("PREMIERS PAS", Quests.panel.titleQuest.content.text);
            Program.Act("click Cacher");
            Client.StepUntil(() => Quest("show_q", login) == 0, "the quest hidden");
            Assert.False(Quests.quetes[0].show);
            Assert.Equal("Afficher", Quests.panel.cacheQuest.content.text);
            Program.Act("click Afficher");
            Client.StepUntil(() => Quest("show_q", login) == 1, "the quest shown");
            Assert.True(Quests.quetes[0].show);
        }
    }

    // Progress by a room's entry and an exit zone: through room 1's exit (its event 5) into the library (event 2),
    // which gives quest 3, waiting for 5 prestige. Back in room 1 by travel, quest 1's end gives them: quest 3
    // starts, on screen at once and in the database.
    [Fact]
    public void AWaitingQuestStartsWhenQuest1GivesItsPrestige()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("qatt");
            Acknowledge("Nouvelle quête : Premiers pas");
            Client.ExitToRoom2(login);
            Acknowledge("Nouvelle quête : Le savoir des cartes");
            Assert.Equal(1, Count(5));
            Assert.Equal(1, Count(2));
            Assert.Equal(GalvinorQuest.QuestState.Pending, Quests.quetes.Find(q => q.quete.id == 3).etat);
            Assert.Equal(1, Quests.quetes.Find(q => q.quete.id == 3).quete.requiredGroupSize);
            Assert.Equal(2, Db.Value("SELECT q.etat FROM realise_quete q JOIN utilisateur u ON u.id = q.id_utilisateur WHERE u.login = @p0 AND q.id_quete = 3", login));

            TravelPanel travel = Quests.teleportPanel;
            Client.StepUntil(() => travel.menuButton.localEnableState, "the travel button");
            foreach (string line in new[] { "click Joueur", "click Voyager", "click Fontaine des Tisserands : Place du Marché", "click Partir" }) Program.Act(line);
            Client.StepUntil(() => Application.loadedLevelName == "s1" && Client.Avatar != null, "the avatar in room 1");
            Examine("Fontaine", "Fontaine des Tisserands");
            Examine("Affiche", "Affiche du marché");
            Acknowledge("Quête terminée : Premiers pas");
            Acknowledge("Nouvelle quête : Le savoir des cartes");
            Assert.Equal(GalvinorQuest.QuestState.Ongoing, Quests.quetes.Find(q => q.quete.id == 3).etat);
            Assert.Equal(0, Db.Value("SELECT q.etat FROM realise_quete q JOIN utilisateur u ON u.id = q.id_utilisateur WHERE u.login = @p0 AND q.id_quete = 3", login));
        }
    }

    // Progress by a PNJ's dialogue and an object: meeting Gaspard gives quest 2; the map he gives (his answer's event)
    // and the library's entry end it, its 5 prestige starting quest 3, which the map examined in the inventory ends.
    [Fact]
    public void QuestsEndByADialogueAndAnObjectExamined()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("qpnj");
            Acknowledge("Nouvelle quête : Premiers pas");
            DialogueTests.TalkToGaspard("(Que vends-tu ?)");
            DialogueTests.Ask("Que vends-tu ?", "Des cartes de la ville.", true);
            DialogueTests.Offers("(Puis-je avoir une carte ?)(Où est la bibliothèque ?)(Revenir au début)");
            DialogueTests.Ask("Puis-je avoir une carte ?", "Tiens, prends celle-ci.");
            Program.Act("click Quitter");
            Acknowledge("Nouvelle quête : La carte de Gaspard");
            Client.ExitToRoom2(login);
            foreach (string title in new[] { "Nouvelle quête : Le savoir des cartes", "Quête terminée : La carte de Gaspard", "Nouvelle quête : Le savoir des cartes" })
            {
                Client.StepUntil(() => Client.Shows("EndQuestBoxPanel") && Quests.endQuestBox.queteTitle.content.text == title, title);
                Program.Act("click OK");
            }
            Client.StepUntil(() => !Client.Shows("EndQuestBoxPanel"), "the boxes to close");
            foreach (string line in new[] { "click Joueur", "click Inventaire", "click   CARTE DE LA VILLE", "click Fermer" }) Program.Act(line);
            Acknowledge("Quête terminée : Le savoir des cartes");
            Assert.Equal(2, Db.Value("SELECT COUNT(*) FROM realise_quete q JOIN utilisateur u ON u.id = q.id_utilisateur WHERE u.login = @p0 AND q.id_quete IN (2, 3) AND q.etat = 1", login));
        }
    }

    // The PNJ animation an event names (P42): the library's desk gives event 15, whose animation walks Laurence along
    // her path, where she picks something up.
    [Fact]
    public void TheDesksEventWalksLaurenceToPickSomethingUp()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("qanim");
            Acknowledge("Nouvelle quête : Premiers pas");
            Client.ExitToRoom2(login);
            Acknowledge("Nouvelle quête : Le savoir des cartes");
            PNJOnProxy laurence = null;
            Client.StepUntil(() => (laurence = Object.FindObjectOfType<PlayerManagerOnClient>().pnjList.Find(p => p != null && p.name.StartsWith("laurence"))) != null, "Laurence");
            Client.ClickNear("Pupitre");
            Client.StepUntil(() => Count(15) == 1 && laurence.animController.GetBool("Walk"), "Laurence walking");
            Client.StepUntil(() => laurence.animController.GetBool("RamasseSol"), "Laurence picking up");
        }
    }

    // Rewards (P43): the sponsor named at a new account's creation gets his share (5 prestige, 5 écus and the
    // sponsor's event), the new player 5 prestige and 5 écus.
    [Fact]
    public void TheSponsorNamedAtCreationGetsHisShare()
    {
        using (new HostProcess())
        using (var sponsor = new HostProcess("client", "[lobby] LogIn"))
        {
            string parrain = Client.NewLogin("parr"), login = Client.NewLogin("fill");
            sponsor.Send("click Français");
            sponsor.Send(Client.CreateLines(parrain, "secret1"));
            sponsor.Wait(() => sponsor.Log.Contains("[lobby] Game"), "the sponsor in the game");
            Client.Connect();
            foreach (string line in Client.CreateLines(login, "secret1")) Program.Act(line == "click Créer" ? "type parrain " + parrain : line);
            Program.Act("click Créer");
            UserData user = Object.FindObjectOfType<UserData>();
            Client.StepUntil(() => Client.Login.currentState == LobbyState.Game && user.player != null, "the new player in the game");
            Assert.Equal(5, user.player.Prestige);
            Assert.Equal(5, user.player.Ecus);
            Assert.Equal(5, Db.Value("SELECT prestige FROM utilisateur WHERE login = @p0", login));
            Client.StepUntil(() => Db.Value("SELECT ecus FROM utilisateur WHERE login = @p0", parrain) == 5, "the sponsor's écus");
            Assert.Equal(5, Db.Value("SELECT prestige FROM utilisateur WHERE login = @p0", parrain));
            Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM realise_evenement e JOIN utilisateur u ON u.id = e.id_utilisateur WHERE u.login = @p0 AND e.id_evenement = 13", parrain));
        }
    }
}
