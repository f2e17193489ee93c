using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Legend doors (P17, P18, P19): a keyword said in the room's chat in front of the door opens it; a click on the
// open door asks for the scenario's choice (the door's major event); its answer is written in embranchement_encours.
public class LegendTests
{
    static readonly FieldInfo allMsg = typeof(ChatClient).GetField("allMsg", BindingFlags.NonPublic | BindingFlags.Instance);

    static List<string> ChatLines()
    {
        var lines = new List<string>();
        foreach (ChatClient.MessageLine l in (LinkedList<ChatClient.MessageLine>)allMsg.GetValue(GUIManager.Instance.chat)) lines.Add(l.content.text);
        return lines;
    }

    static QuestData Quests { get { return Object.FindObjectOfType<QuestData>(); } }

    // A line said on the Room channel.
    static void Say(string text)
    {
        foreach (string line in new[] { "type chat " + text, "click Envoyer" }) Program.Act(line);
    }

    static long Choice(string what, string login)
    {
        return Db.Value("SELECT e." + what + " FROM embranchement_encours e JOIN utilisateur u ON u.id = e.id_utilisateur WHERE u.login = @p0", login);
    }

    // A new account, the first quest's box closed, opens room 1's door by its keyword and clicks it, until the
    // scenario's choice is asked; its login.
    static string AskTheChoiceAlone(string prefix)
    {
        string login = Client.EnterWithNewAccount(prefix);
        Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the new quest's box");
        Program.Act("click OK");
        Program.Act("click Chat");
        Say("sesame");
        Client.StepUntil(() => ChatLines().Contains("Vous avez ouvert une porte de légende."), "the door opened");
        Client.ClickNear("PorteLegende_Place");
        Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the choice box");
        return login;
    }

    [Fact]
    public void TheKeywordOpensTheDoorAndTheChoiceAcceptedAloneTakesThePlayerThrough()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("porte");
            Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the new quest's box");
            Program.Act("click OK");
            Program.Act("click Chat");
            Say("Bonjour");
            Client.StepUntil(() => ChatLines().Contains(login + "> Bonjour"), "the line said");
            Say("SESAME !");
            Client.StepUntil(() => ChatLines().Contains("Vous avez ouvert une porte de légende."), "the door opened");
            Assert.Single(ChatLines().FindAll(l => l == "Vous avez ouvert une porte de légende."));
            Assert.Equal("porte_de_legende(Clone)", GameObject.Find("PorteLegende_Place").transform.GetChild(1).name);

            Client.ClickNear("PorteLegende_Place");
            Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the choice box");
            Assert.Equal("À vous de faire un choix.", Quests.endQuestBox.queteTitle.content.text);
            Client.StepUntil(() => Choice("etat", login) == 0, "the choice written");
            Program.Act("click Oui");
            Client.StepUntil(() => Application.loadedLevelName == "s2" && Client.Avatar != null, "the avatar in room 2");
            Client.StepUntil(() => Choice("etat", login) == 1, "the choice accepted");
            Assert.Equal(2, Choice("reponse_aventurier", login));
            Assert.Equal(2, Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", login));
        }
    }

    // The first quest, ended while the choice is asked (its two details examined), waits for the answer: the box
    // keeps the choice, then tells the quest's end.
    [Fact]
    public void AQuestEndedWhileTheChoiceIsAskedWaitsForTheAnswer()
    {
        using (new HostProcess())
        {
            AskTheChoiceAlone("attente");
            QuestTests.Examine("Fontaine", "Fontaine des Tisserands");
            QuestTests.Examine("Affiche", "Affiche du marché");
            Client.StepUntil(() => Quests.quetes[0].etat == GalvinorQuest.QuestState.Done, "the quest ended");
            Assert.Equal("À vous de faire un choix.", Quests.endQuestBox.queteTitle.content.text);
            Program.Act("click Non");
            Client.StepUntil(() => Quests.endQuestBox.queteTitle.content.text == "Quête terminée : Premiers pas", "the quest's end");
        }
    }

    // Two accounts of a group, as the database holds them at the lobby's start: the leader (an adventurer, this
    // client) and a scholar (the other client). The door opened by the leader opens for his mate, who is told; the
    // scenario's choice is asked of both and, both saying yes, takes both through and gives both the door's event
    // (the leader having one of its requirements). Through the next door the mate
    // is asked to follow: his no, then his silence for 30 seconds, are shown to the leader; his yes takes both back.
    [Fact]
    public void TheGroupVotesForTheChoiceAndTheDoor()
    {
        string a = Client.NewLogin("lega"), b = Client.NewLogin("legb");
        using (new HostProcess())
        using (var mate = new HostProcess("client", "[lobby] LogIn"))
        {
            mate.Send("click Français");
            mate.Send(Client.CreateLines(b, "secret1"));
            mate.Wait(() => mate.Log.Contains("[lobby] Game"), "the mate in the game");
            Client.Connect();
            Assert.Null(Client.CreateAccount(a, "secret1"));
        }
        Db.Value("INSERT INTO groupe (nom, description) VALUES (@p0, 'Légende')", a);
        long group = Db.Value("SELECT id FROM groupe WHERE nom = @p0", a);
        Db.Value("UPDATE utilisateur SET id_Groupe = @p0, chef = (login = @p1), classe = (login = @p2) WHERE login IN (@p1, @p2)", group, a, b);
        // The leader has met Gaspard (event 6), one of the two events the door's event (8) requires.
        Db.Value("INSERT INTO realise_evenement (id_utilisateur, id_evenement, id_utilisateurSource, temps) SELECT id, 6, id, NOW() FROM utilisateur WHERE login = @p0", a);

        using (new HostProcess())
        using (var mate = new HostProcess("client", "[lobby] LogIn"))
        {
            mate.Send("click Français", "type login " + b, "type password secret1", "click Se connecter");
            mate.Wait(() => mate.Log.Contains("Owner Set!!!"), "the mate's avatar in room 1");
            mate.Send("click OK", "click Chat");
            Client.Connect();
            Assert.Null(Client.LogIn(a, "secret1"));
            Client.StepUntil(() => Client.Avatar != null && Client.Shows("EndQuestBoxPanel"), "the avatar and the quest box");
            Program.Act("click OK");
            Program.Act("click Chat");
            Client.StepUntil(() => Object.FindObjectOfType<PlayerProxy>() != null, "the mate's avatar");
            Say("Sesame");
            Client.StepUntil(() => ChatLines().Contains("Vous avez ouvert une porte de légende."), "the door opened");
            mate.Wait(() => mate.Log.Contains("[chat] Info: " + a + " a ouvert une porte de légende."), "the mate told");

            Client.ClickNear("PorteLegende_Place");
            Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the choice box");
            Assert.Equal("À vous de faire un choix pour votre groupe.", Quests.endQuestBox.queteTitle.content.text);
            mate.Wait(() => mate.Log.Contains("\"Un choix vous attend dans la salle Place du Marché (Fontaine des Tisserands).\" [Oui] [Non]"), "the mate's choice box");
            Program.Act("click Oui");
            mate.Send("click Oui");
            Client.StepUntil(() => Application.loadedLevelName == "s2" && Client.Avatar != null, "the avatar in room 2");
            Client.StepUntil(() => Choice("etat", a) == 1, "the choice accepted");
            Assert.Equal(group, Choice("id_groupe", a));
            Assert.Equal(2, Choice("reponse_aventurier", a));
            Assert.Equal(2, Choice("reponse_erudit", a));
            Client.StepUntil(() => Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", b) == 2, "the mate in room 2");
            Client.StepUntil(() => Db.Value("SELECT COUNT(*) FROM realise_evenement e JOIN utilisateur u ON u.id = e.id_utilisateur WHERE u.login IN (@p0, @p1) AND e.id_evenement = 8", a, b) == 2, "the door's event for both");

            // The library gives both quest 3, its box acknowledged.
            Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "quest 3's box");
            Program.Act("click OK");
            mate.Wait(() => mate.Log.Contains("\"Nouvelle quête : Le savoir des cartes\" [OK]"), "the mate's quest 3");
            mate.Send("click OK");
            JoinLegendCallbacks legend = Object.FindObjectOfType<GroupData>().legendCallbacks;
            Client.StepUntil(() => Object.FindObjectOfType<PlayerProxy>() != null, "the mate's avatar");
            Say("Retour");
            Client.StepUntil(() => ChatLines().FindAll(l => l == "Vous avez ouvert une porte de légende.").Count == 2, "the second door opened");
            Client.ClickNear("PorteLegende_Bibliotheque");
            Client.StepUntil(() => legend.passLegend.gameObject.activeInHierarchy, "the request sent");
            mate.Wait(() => mate.Log.Contains("[legend] \"" + a + " voudrait traverser une porte de légende, voulez-vous traverser également?\" [Oui] [Non]"), "the mate asked");
            mate.Send("click Non");
            Client.StepUntil(() => legend.passLegend.message.Contains("refusé"), "the refusal");
            Assert.Equal("Le(s) joueur(s) " + b + "  a(ont) refusé de traverser la porte.", legend.passLegend.message);

            // Unanswered, the request ends after its 30 seconds as refused; the third is accepted.
            for (int ask = 2; ask <= 3; ask++)
            {
                Program.Act("click OK");
                Client.StepUntil(() => !legend.passLegend.gameObject.activeInHierarchy, "the box closed");
                Client.ClickNear("PorteLegende_Bibliotheque");
                Client.StepUntil(() => legend.passLegend.gameObject.activeInHierarchy, "the request sent again");
                mate.Wait(() => mate.Log.Split(new[] { "[legend] \"" + a + " voudrait" }, System.StringSplitOptions.None).Length == ask + 1, "the mate asked again");
                if (ask == 2)
                {
                    var asked = System.Diagnostics.Stopwatch.StartNew();
                    Client.StepUntil(() => legend.passLegend.message.Contains("refusé"), "the time-out");
                    Assert.InRange(asked.Elapsed.TotalSeconds, 25, 35);
                    Assert.Equal("Le(s) joueur(s) " + b + "  a(ont) refusé de traverser la porte.", legend.passLegend.message);
                    mate.Send("click Non"); // too late: it only closes his box
                    mate.Wait(() => mate.Log.Split(new[] { "[legend] \n" }, System.StringSplitOptions.None).Length == 3, "the mate's box closed");
                }
            }
            mate.Send("click Oui");
            Client.StepUntil(() => Application.loadedLevelName == "s1" && Client.Avatar != null, "the avatar in room 1");
            Client.StepUntil(() => Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", b) == 1, "the mate in room 1");
        }
    }

    // A choice still asked when the lobby stops stays running in embranchement_encours: the next start loads it
    // back and asks it again at its launcher's login; his yes takes him through.
    [Fact]
    public void AChoiceLeftRunningIsAskedAgainAfterARestart()
    {
        string login;
        using (new HostProcess())
        {
            login = AskTheChoiceAlone("reprise");
            Client.StepUntil(() => Choice("etat", login) == 0, "the choice written");
        }
        using (new HostProcess())
        {
            Client.Connect();
            Assert.Null(Client.LogIn(login, "secret1"));
            Client.StepUntil(() => Client.Shows("EndQuestBoxPanel") && Quests.endQuestBox.queteTitle.content.text == "À vous de faire un choix.", "the choice asked again");
            Program.Act("click Oui");
            Client.StepUntil(() => Application.loadedLevelName == "s2" && Client.Avatar != null, "the avatar in room 2");
            Assert.Equal(1, Choice("etat", login));
            Assert.Equal(2, Choice("reponse_aventurier", login));
        }
    }

    // The choice refused alone gives the door's contrary event (9), which closes the door to its keyword: back in
    // room 1 with a new avatar, the keyword no longer opens it (the detail clicked after it answers first).
    [Fact]
    public void TheChoiceRefusedAloneClosesTheDoorToItsKeyword()
    {
        using (new HostProcess())
        {
            string login = AskTheChoiceAlone("refus");
            Program.Act("click Non");
            Client.StepUntil(() => Quests.evenements.Exists(e => e.evenement.id == 9), "the legend refused");
            Assert.Equal(2, Choice("etat", login));
            Assert.Equal(3, Choice("reponse_aventurier", login));
            Assert.Equal("s1", Application.loadedLevelName);

            Client.ExitToRoom2(login);
            Client.StepUntil(() => Quests.teleportPanel.menuButton.localEnableState, "the travel button");
            foreach (string line in new[] { "click Joueur", "click Voyager", "click Fontaine des Tisserands : Place du Marché", "click Partir" }) Program.Act(line);
            Client.StepUntil(() => Application.loadedLevelName == "s1" && Client.Avatar != null, "the avatar in room 1");
            Say("sesame");
            Client.ClickNear("Fontaine");
            Client.StepUntil(() => GUIManager.Instance.details.show, "the fountain's window");
            Assert.Single(ChatLines().FindAll(l => l == "Vous avez ouvert une porte de légende."));
        }
    }
}
