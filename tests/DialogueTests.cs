using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// PNJs and their dialogues (P44-P49): the PNJs a room shows by the player's events; a dialogue with Gaspard
// started alone or with the group mates in the room, its questions, answers, videos, votes and end.
public class DialogueTests
{
    // The PNJs the client shows in the room.
    static string Pnjs
    {
        get { return string.Join(" ", Object.FindObjectOfType<PlayerManagerOnClient>().pnjList.Where(p => p != null).Select(p => p.name.Replace("@Proxy(Clone)", ""))); }
    }

    // A detail's window opened by its button, then closed.
    static void Examine(string label)
    {
        Client.ClickNear(label);
        Client.StepUntil(() => GUIManager.Instance.details.show, label + "'s window");
        Program.Act("click Fermer");
        Client.StepUntil(() => !GUIManager.Instance.details.show, label + "'s window to close");
    }

    static ValideDialogueCallbacks Dialogue { get { return GUIManager.Instance.dialogueCallbacks; } }

    // The questions the dialogue offers, once it offers them (the list shown and "Valider" on).
    static string Offered
    {
        get { return Dialogue.scrollRadio.gameObject.activeInHierarchy && Dialogue.valider.enabled ? string.Concat(Dialogue.scrollRadio.contentList.Select(c => "(" + c.text + ")")) : null; }
    }

    internal static void Offers(string questions) { Client.StepUntil(() => Offered == questions, "the questions " + questions + ", not " + Offered); }

    // A question voted for, until Gaspard's answer shows ("Passer" ends its video at once).
    internal static void Ask(string question, string answer, bool skip = false)
    {
        Program.Act("click " + question);
        Program.Act("click Valider");
        Client.StepUntil(() => Dialogue.scrollDialogue.text == "GASPARD : \"" + answer + "\"", "the answer " + answer);
        if (skip) Program.Act("click Passer");
    }

    // The user's click on Gaspard, once near, until the dialogue offers its first questions.
    internal static void TalkToGaspard(string questions)
    {
        Client.ClickNear("PNJ_Pos_gaspard");
        Greeted(questions);
    }

    static void Greeted(string questions)
    {
        Offers(questions);
        Assert.Equal("GASPARD : \"Bienvenue sur la place, voyageur.\"", Dialogue.scrollDialogue.text);
    }

    // The info box, shown with this text.
    static void Informed(string text)
    {
        Client.StepUntil(() => Client.Shows("InfoDialogueBox") && Dialogue.videoPanelCallbacks.infoDialogueBoxCallbacks.messageBox.message == text, text);
    }

    static int Lines(HostProcess client, string line) { return client.Log.Split('\n').Count(l => l == line); }

    static long Events(string login, int idEvent)
    {
        return Db.Value("SELECT COUNT(*) FROM realise_evenement e JOIN utilisateur u ON u.id = e.id_utilisateur WHERE u.login = @p0 AND e.id_evenement = @p1", login, idEvent);
    }

    [Fact]
    public void APlayerAloneTalksWithGaspardAndLeavesTheDialogueOrTheGame()
    {
        using (var lobby = new HostProcess())
        {
            string login = Client.EnterWithNewAccount("pnjb");
            Program.Act("click OK");
            TalkToGaspard("(Que vends-tu ?)");
            Assert.True(GUIManager.Instance.IsDialogueDisplayed);
            Client.StepUntil(() => Events(login, 6) == 1, "the meeting's event");
            PNJOnProxy gaspard = Object.FindObjectOfType<PlayerManagerOnClient>().pnjList.Find(p => p != null && p.name.StartsWith("gaspard"));
            Client.StepUntil(() => gaspard.animController.GetBool("Parle"), "Gaspard talking");

            Program.Act("click Quitter");
            Client.StepUntil(() => !Client.Shows("Dialogue"), "the dialogue to close");
            Assert.False(GUIManager.Instance.IsDialogueDisplayed);
            Client.StepUntil(() => !gaspard.animController.GetBool("Parle"), "Gaspard idle");
            Client.StepUntil(() => lobby.Log.Contains("Conversation removed"), "the conversation's end");

            TalkToGaspard("(Que vends-tu ?)");
            Engine.Quit(); // the player leaves the game during the dialogue
            lobby.Wait(() => lobby.Log.Split('\n').Count(l => l.Contains("Conversation removed")) == 2, "the second conversation's end");
        }
    }

    // Questions by the player's events (the fountain's, for the fountain; the map's, none for the map), the tree
    // below a question, the rewinds (one step back, to the start) and a node's rewards (the map: event and object).
    [Fact]
    public void TheChosenQuestionsLeadThroughTheTreeWithItsEventsRewardsAndRewinds()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("pnjc");
            Program.Act("click OK");
            Examine("Fontaine");
            Client.StepUntil(() => Events(login, 3) == 1, "the fountain's event");
            TalkToGaspard("(Que vends-tu ?)(Parle-moi de la fontaine.)");

            Ask("Que vends-tu ?", "Des cartes de la ville.", true);
            Offers("(Puis-je avoir une carte ?)(Où est la bibliothèque ?)(Revenir au début)");
            Ask("Où est la bibliothèque ?", "Passe la sortie, derrière toi.");
            Offers("(Revenir en arrière)(Revenir au début)");
            Ask("Revenir en arrière", "Bien sûr.");
            Offers("(Puis-je avoir une carte ?)(Où est la bibliothèque ?)(Revenir au début)");
            Ask("Puis-je avoir une carte ?", "Tiens, prends celle-ci.");
            Offers("(Revenir en arrière)(Revenir au début)");
            Assert.Equal(1, Events(login, 7));
            Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM possede_objet o JOIN utilisateur u ON u.id = o.id WHERE u.login = @p0 AND o.id_Objet_d_inventaire = 1", login));
            Ask("Revenir en arrière", "Bien sûr.");
            Offers("(Où est la bibliothèque ?)(Revenir au début)");
            Ask("Revenir au début", "Que veux-tu savoir ?");
            Offers("(Que vends-tu ?)(Parle-moi de la fontaine.)");
        }
    }

    // Two players made in one lobby, then put in one group (the mate an érudite woman) and logged in again in a
    // new lobby: the dialogue the player starts invites the mate, who walks to Gaspard and joins (and, once out, joins
    // again by talking to him), or declines. The questions offered count every speaker's class and each player's
    // gender; the question asked is one of those voted; the conversation ends with its last speaker.
    [Fact]
    public void AGroupMateInvitedJoinsVotesAndLeavesOrDeclines()
    {
        string login = Client.NewLogin("pnjd"), mate = Client.NewLogin("pnje");
        using (new HostProcess())
        using (var other = new HostProcess("client", "[lobby] LogIn"))
        {
            other.Send("click Français");
            other.Send(Client.CreateLines(mate, "secret1"));
            other.Wait(() => other.Log.Contains("[lobby] Game"), "the mate in the game");
            Client.Connect();
            Assert.Null(Client.CreateAccount(login, "secret1"));
        }
        Db.Value("INSERT INTO groupe (nom) VALUES (@p0)", login);
        Db.Value("UPDATE utilisateur SET id_Groupe = @p2, chef = login = @p0 WHERE login IN (@p0, @p1)", login, mate, Db.Value("SELECT id FROM groupe WHERE nom = @p0", login));
        Db.Value("UPDATE utilisateur SET classe = 1, feminin = 1 WHERE login = @p0", mate);
        using (var lobby = new HostProcess())
        using (var other = new HostProcess("client", "[lobby] LogIn"))
        {
            other.Send("click Français", "type login " + mate, "type password secret1", "click Se connecter");
            other.Wait(() => other.Log.Contains("[pnj] gaspard"), "the mate in room 1");
            other.Send("click OK");
            Client.Connect();
            Assert.Null(Client.LogIn(login, "secret1"));
            Client.StepUntil(() => Client.Avatar != null, "the player's avatar");
            Client.ClickNear("PNJ_Pos_gaspard");
            Informed("En attente des autres joueurs…");
            Client.StepUntil(() => other.Log.Contains(login + " vous invite à parler avec gaspard.\" [Oui] [Non]"), "the invitation");
            other.Send("click Oui");
            Greeted("(Que vends-tu ?)(Connais-tu les savants de la ville ?)");
            Client.StepUntil(() => other.Log.Contains("\"Nouvelle quête : La carte de Gaspard\" [OK]"), "the group's new quest");
            other.Send("click OK");
            Client.StepUntil(() => other.Log.Contains("(Que vends-tu ?) (Connais-tu les savants de la ville ?) (Que portent les dames cette saison ?) [Valider]"), "the mate's questions");

            Program.Act("click Connais-tu les savants de la ville ?");
            Program.Act("click Valider");
            Informed("En attente du vote des autres joueurs…");
            other.Send("click Que portent les dames cette saison ?", "click Valider");
            // A tie: one of the two questions, asked by its voter, answered to both.
            string[] savants = { login, "Connais-tu les savants de la ville ?", "Ils se retrouvent à la bibliothèque." };
            string[] dames = { mate, "Que portent les dames cette saison ?", "Des foulards de soie." };
            Client.StepUntil(() => new[] { savants, dames }.Any(v => Dialogue.scrollDialogue.text == "GASPARD : \"" + v[2] + "\""), "the answer");
            string[] voted = Dialogue.scrollDialogue.text.Contains(savants[2]) ? savants : dames;
            Client.StepUntil(() => other.Log.Contains("GASPARD : \"" + voted[2] + "\""), "the mate's answer");
            Assert.Contains(voted[0].ToUpper() + " : \"" + voted[1] + "\"", other.Log);

            other.Send("click Quitter");
            Client.StepUntil(() => other.Log.Contains("[screen] \n"), "the mate out of the dialogue");
            other.Send("click PNJ_Pos_gaspard");
            Client.StepUntil(() => other.Log.Contains("[screen] InfoDialogueBox + Dialogue (Revenir au début) [Valider] [Quitter]"), "the mate joining again");
            int outs = Lines(other, "[screen] ");
            other.Send("click Quitter");
            Client.StepUntil(() => Lines(other, "[screen] ") > outs, "the mate out again");
            Offers("(Revenir au début)");
            Assert.DoesNotContain("Conversation removed", lobby.Log);
            Program.Act("click Quitter");
            Client.StepUntil(() => lobby.Log.Contains("Conversation removed"), "the conversation's end");

            Client.StepUntil(() => !Client.Shows("Dialogue"), "the dialogue closed");
            Client.ClickNear("PNJ_Pos_gaspard");
            Client.StepUntil(() => Lines(other, "[screen] JoinDialogueBox \"" + login + " vous invite à parler avec gaspard.\" [Oui] [Non]") == 2, "the second invitation");
            other.Send("click Non");
            Greeted("(Que vends-tu ?)");
        }
    }

    // The clip the video panel plays and its state.
    static string Playing
    {
        get { MediaPlayerCtrl p = Object.FindObjectOfType<MediaPlayerCtrl>(); return p == null ? "" : Path.GetFileName(p.m_strFileName) + " " + p.CurrentState; }
    }

    // Seconds until the video panel plays the clip, then until the idle clip follows it.
    static double Plays(string clip)
    {
        Client.StepUntil(() => Playing == clip + " PLAYING", clip);
        var clock = Stopwatch.StartNew();
        Client.StepUntil(() => Playing == "gaspard_attente.mp4 PLAYING", "the idle clip after " + clip);
        return clock.Elapsed.TotalSeconds;
    }

    // Gaspard's clips, downloaded into the cache on entering the room; an answer's clip played to its end (1.5 s for
    // the greeting) or ended by "Passer" (20 s for the maps); the idle clip looping in between. A skip does not
    // shorten the next dialogue's greeting.
    [Fact]
    public void GaspardsVideosAreDownloadedPlayedSkippedAndLoopedInBetween()
    {
        string cache = Path.Combine(Application.persistentDataPath, "VideosDownload");
        if (Directory.Exists(cache)) Directory.Delete(cache, true);
        using (new HostProcess())
        {
            Client.EnterWithNewAccount("pnjf");
            Client.StepUntil(() => Directory.Exists(cache) && Directory.GetFiles(cache).Length == 10, "the clips downloaded");
            Assert.Equal(File.ReadAllBytes(Path.Combine(HostProcess.Root, "stubs/www/203.0.113.10/videos_pnj/gaspard_cartes.mp4")), File.ReadAllBytes(Path.Combine(cache, "gaspard_cartes.mp4")));
            Program.Act("click OK");
            Client.ClickNear("PNJ_Pos_gaspard");
            Assert.InRange(Plays("gaspard_entree.mp4"), 1.2, 5);
            var idle = Stopwatch.StartNew();
            Client.StepUntil(() => idle.Elapsed.TotalSeconds > 2.5, "the idle clip's end");
            Assert.Equal("gaspard_attente.mp4 PLAYING", Playing);

            Offers("(Que vends-tu ?)");
            Ask("Que vends-tu ?", "Des cartes de la ville.");
            Client.StepUntil(() => Playing == "gaspard_cartes.mp4 PLAYING", "the maps' clip");
            Program.Act("click Passer");
            Assert.InRange(Plays("gaspard_cartes.mp4"), 0, 5);
            Program.Act("click Quitter");
            Client.StepUntil(() => Playing == "", "the video stopped");

            Client.ClickNear("PNJ_Pos_gaspard");
            Assert.InRange(Plays("gaspard_entree.mp4"), 1.2, 5);
        }
    }

    // A clip missing on the server is asked for again three seconds after each failure, not at every frame.
    [Fact]
    public void AClipMissingOnTheServerIsAskedForAgainAfterAPause()
    {
        string cache = Path.Combine(Application.persistentDataPath, "VideosDownload");
        if (Directory.Exists(cache)) Directory.Delete(cache, true);
        string www = Path.Combine(Path.GetTempPath(), "www-sans-carte"), source = Path.Combine(HostProcess.Root, "stubs", "www");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(www, file.Substring(source.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy, true);
        }
        File.Delete(Path.Combine(www, "203.0.113.10/videos_pnj/gaspard_carte.mp4"));
        var errors = new StringWriter();
        TextWriter console = System.Console.Error;
        System.Console.SetError(TextWriter.Synchronized(errors));
        try
        {
            using (new HostProcess())
            {
                Client.EnterWithNewAccount("pnjr", www);
                System.Func<int> failures = () => Regex.Matches(errors.ToString(), "gaspard_carte.mp4 : 404").Count;
                Client.StepUntil(() => failures() == 1, "the first failure");
                var clock = Stopwatch.StartNew();
                Client.StepUntil(() => clock.Elapsed.TotalSeconds > 2, "two seconds");
                Assert.Equal(1, failures());
            }
        }
        finally { System.Console.SetError(console); }
    }

    [Fact]
    public void ColetteComesOnceTheFountainIsExaminedAndLeavesOnceThePosterIsRead()
    {
        using (var lobby = new HostProcess())
        {
            Client.EnterWithNewAccount("pnja");
            Client.StepUntil(() => Pnjs == "gaspard", "Gaspard alone");
            Program.Act("click OK");
            Examine("Fontaine");
            Client.StepUntil(() => Pnjs == "gaspard colette", "Colette");
            Examine("Affiche");
            Client.StepUntil(() => Pnjs == "gaspard", "Colette gone");
            Assert.DoesNotContain("NullReferenceException", lobby.Log); // Colette has no videos
        }
    }
}
