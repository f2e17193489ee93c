using System.Linq;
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

    static void Offers(string questions) { Client.StepUntil(() => Offered == questions, "the questions " + questions + ", not " + Offered); }

    // A question voted for, until Gaspard's answer shows ("Passer" ends its video at once).
    static void Ask(string question, string answer, bool skip = false)
    {
        Program.Act("click " + question);
        Program.Act("click Valider");
        Client.StepUntil(() => Dialogue.scrollDialogue.text == "GASPARD : \"" + answer + "\"", "the answer " + answer);
        if (skip) Program.Act("click Passer");
    }

    // The user's click on Gaspard, once near, until the dialogue offers its first questions.
    static void TalkToGaspard(string questions)
    {
        Client.ClickNear("PNJ_Pos_gaspard");
        Offers(questions);
        Assert.Equal("GASPARD : \"Bienvenue sur la place, voyageur.\"", Dialogue.scrollDialogue.text);
    }

    static long Events(string login, int idEvent)
    {
        return Db.Value("SELECT COUNT(*) FROM realise_evenement e JOIN utilisateur u ON u.id = e.id_utilisateur WHERE u.login = @p0 AND e.id_evenement = @p1", login, idEvent);
    }

    [Fact]
    public void APlayerAloneTalksWithGaspardAndLeaves()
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
            lobby.Wait(() => lobby.Log.Contains("Conversation removed"), "the conversation's end");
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
            Client.ClickNear("Fontaine");
            Client.StepUntil(() => GUIManager.Instance.details.show, "the fountain");
            Program.Act("click Fermer");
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
