/*
 * Drives the news panel end to end. NewsLobby starts a lobby and a second client, which makes an
 * account, enters the game, dismisses the new quest's box, opens the news panel and posts a first
 * message. xUnit builds one NewsLobby for the whole PartageTests class and disposes it after the
 * last test, so the messages of every test pile up in one list. Each test enters with a new
 * account, clicks through Program.Act, steps until the UI changes, then checks the database and
 * the other player's last logged news line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarmeRix;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The lobby and another player in the game, the news panel open, a first message posted; shared by the news tests.
public sealed class NewsLobby : IDisposable
{
    /// <summary>
    /// Field initializers run in order before the constructor body, so the lobby process exists
    /// before the other client is started.
    /// </summary>
    public readonly HostProcess Lobby = new HostProcess();
    public readonly HostProcess Other = new HostProcess("client", "[lobby] LogIn");
    public readonly string OtherLogin = Client.NewLogin("autre");

    public NewsLobby()
    {
        Other.Send("click Français");
        Other.Send(Client.CreateLines(OtherLogin, "secret1"));
        // The wait includes "Nouvelle quête" because the next line clicks OK on that box before
        // reaching the user menu.
        Other.Wait(() => Other.Log.Contains("[lobby] Game") && Other.Log.Contains("Nouvelle quête"), "the other player in the game");
        Other.Send("click OK", "click Joueur", "click Partage");
        Other.Wait(() => Other.Log.Contains("PartagePanel <partage> [Partager]"), "the other player's news panel");
        // After this post, any test's list already holds at least one message.
        Post(Client.NewLogin("Bienvenue "));
    }

    // The other player types a message, then "Partager"; once its list shows it.
    public void Post(string text)
    {
        Other.Send("type partage " + text);
        // The other process can't be stepped from here, so a fixed pause lets the typed text
        // settle before the click, where the local Post waits on the field instead.
        System.Threading.Thread.Sleep(500);
        Other.Send("click Partager");
        // The trailing " (" anchors the match to the whole text, so "Tard x" is not taken as
        // posted when only "Tard xy" is shown.
        Other.Wait(() => News.Contains(OtherLogin + " : " + text + " ("), "the other player's message");
    }

    // The news list the other player was shown last.
    public string News { get { return Other.Log.Split('\n').LastOrDefault(l => l.StartsWith("[partage] ")) ?? ""; } }

    public void Dispose()
    {
        Other.Dispose();
        Lobby.Dispose();
    }
}

// The news (P35–P39), between this client and the other player: the list at login and new messages live,
// posting, the filters, the vote (once a day, not for one's own) and the reports by category (5 hide a message).
public class PartageTests : IClassFixture<NewsLobby>
{
    /// <summary>
    /// Shared through IClassFixture, so the tests find messages by their text rather than by counts
    /// or positions.
    /// </summary>
    readonly NewsLobby news;

    public PartageTests(NewsLobby news) { this.news = news; }

    [Fact]
    public void APostedMessageReachesOnlinePlayersAtOnceAndNewcomersAtLogin()
    {
        string before = Client.NewLogin("Avant ");
        news.Post(before);
        string login = Client.EnterWithNewAccount("news");
        PartageData data = Object.FindObjectOfType<PartageData>();
        Client.StepUntil(() => Find(data, before) != null, "the list at login");
        // The list at login holds as many messages as the table has rows.
        Assert.Equal(Db.Value("SELECT COUNT(*) FROM partage_message"), data.PartageList.Count);
        Assert.Equal(news.OtherLogin, Find(data, before).AuthorName);

        string mine = Client.NewLogin("Après ");
        Open();
        Post(mine);
        Client.StepUntil(() => Find(data, mine) != null, "my message in my list");
        Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM partage_message p JOIN utilisateur u ON u.id = p.id_auteur WHERE u.login = @p0 AND p.texte = @p1", login, mine));
        // The message must be first, with 0 votes and both buttons, for the player who did not
        // write it.
        news.Other.Wait(() => news.News.StartsWith("[partage] " + login + " : " + mine + " (0) [Voter] [Signaler] | "), "my message on top at the other player");
    }

    [Fact]
    public void TheFiltersOrderTheListAndKeepItsOrderAsMessagesArrive()
    {
        Client.EnterWithNewAccount("filtre");
        PartageData data = Object.FindObjectOfType<PartageData>();
        Open();
        // The second argument is the index of the filter's radio button: Récents 0, Votes 1,
        // Auteurs 2.
        Filter("Auteurs", 2);
        string late = Client.NewLogin("Tard ");
        news.Post(late);
        Client.StepUntil(() => Find(data, late) != null, "the new message");
        // Authors ascending here, then votes and times descending below, each checked on the list
        // as drawn.
        Ordered(data, (a, b) => a.AuthorName.CompareTo(b.AuthorName) <= 0);
        Filter("Votes", 1);
        Ordered(data, (a, b) => a.NbVote >= b.NbVote);
        Filter("Récents", 0);
        Ordered(data, (a, b) => a.Time >= b.Time);
        Assert.Equal(late, Shown(data)[0].Text);
    }

    [Fact]
    public void APlayerVotesOnceADayForTheMessageHeClicksButNotForHisOwn()
    {
        news.Post(Client.NewLogin("Encore "));
        string login = Client.EnterWithNewAccount("vote");
        PartageData data = Object.FindObjectOfType<PartageData>();
        Open();
        string mine = Client.NewLogin("Le mien ");
        Post(mine);
        Client.StepUntil(() => Find(data, mine) != null, "my message in my list");
        Assert.False(Find(data, mine).CanVote);

        Filter("Auteurs", 2);
        // Taken as the message "click Voter" will hit: the first drawn one this player may vote
        // for.
        PartageMessage top = Shown(data).First(m => m.CanVote);
        int votes = top.NbVote;
        Program.Act("click Voter");
        Client.StepUntil(() => data.PartageList.Find(m => m.Id == top.Id).NbVote == votes + 1, "the vote");
        Assert.Equal(top.Id, Db.Value("SELECT v.id_message FROM partage_vote v JOIN utilisateur u ON u.id = v.id_votant WHERE u.login = @p0", login));
        Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM partage_vote v JOIN utilisateur u ON u.id = v.id_votant WHERE u.login = @p0", login));
        // MySQL returns 1 for a true comparison, so this checks the vote date is today.
        Assert.Equal(1, Db.Value("SELECT DATE(dernierVotePartage) = CURDATE() FROM utilisateur WHERE login = @p0", login));
        // After one vote, no message can be voted for again that day.
        Assert.DoesNotContain(data.PartageList, m => m.CanVote);
        news.Other.Wait(() => news.News.Contains(top.AuthorName + " : " + top.Text + " (" + (votes + 1) + ")"), "the vote at the other player");
    }

    [Fact]
    public void FivePlayersReportAMessageByCategoryOnceEachAndItIsHiddenFromEveryList()
    {
        string text = Client.NewLogin("Douteux ");
        news.Post(text);
        // The author's own message is drawn without [Voter] or [Signaler].
        Assert.StartsWith("[partage] " + news.OtherLogin + " : " + text + " (0) | ", news.News);
        // Each reporter's category and the column it sets (spoiler 1, hors_sujet 2, spam 4, hors_charte 8).
        var reports = new[] { Tuple.Create("Hors charte", 8), Tuple.Create("Hors sujet", 2), Tuple.Create("Spam", 4), Tuple.Create("Spoiler", 1), Tuple.Create("Spam", 4) };
        for (int i = 0; i < reports.Length; i++)
        {
            string login = Client.EnterWithNewAccount("sign");
            PartageData data = Object.FindObjectOfType<PartageData>();
            Open();
            Client.StepUntil(() => Find(data, text) != null, "the message");
            PartageMessage target = Find(data, text);
            // The message must be drawn first so that "click Signaler" reports it.
            Assert.Same(target, Shown(data)[0]);
            Assert.True(target.CanModere);
            Program.Act("click Signaler");
            Program.Act("click " + reports[i].Item1);
            Program.Act("click Signaler ce message");
            Client.StepUntil(() => !Find(data, text).CanModere, "the report");
            // One report sets one column, so the weighted sum equals its weight; Spam gives 4.
            Assert.Equal(reports[i].Item2, Db.Value("SELECT spoiler + 2 * hors_sujet + 4 * spam + 8 * hors_charte FROM partage_moderation m JOIN utilisateur u ON u.id = m.id_votant WHERE u.login = @p0 AND m.id_message = @p1", login, target.Id));
            // Hidden only at the fifth report (i == 4), not before.
            Assert.Equal(i == 4, Find(data, text).Hide);
        }
        news.Other.Wait(() => !news.News.Contains(text), "the message gone at the other player");
    }

    // OK on the new quest's box (shown on top otherwise), then the user menu's "Partage", until the news panel shows.
    static void Open()
    {
        // Each new account is shown this box on top, which would cover the user menu.
        Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the new quest's box");
        Program.Act("click OK");
        Client.StepUntil(() => !Client.Shows("EndQuestBoxPanel"), "the box to close");
        foreach (string line in new[] { "click Joueur", "click Partage" }) Program.Act(line);
        Client.StepUntil(() => Client.Shows("PartagePanel"), "the news panel");
    }

    // The text in the panel's field, then "Partager".
    static void Post(string text)
    {
        PartageCallbacks panel = Object.FindObjectOfType<PartageCallbacks>();
        Program.Act("type partage " + text);
        // Waits until the field holds the text, or "Partager" could send an empty or partial
        // message.
        Client.StepUntil(() => panel.textField.text == text, "the text in its field");
        Program.Act("click Partager");
    }

    // A filter's choice, until the list is sorted by it.
    static void Filter(string label, int choice)
    {
        ScrollPartage list = Object.FindObjectOfType<ScrollPartage>();
        Program.Act("click " + label);
        Client.StepUntil(() => list.filtreRadio.SelectedButton == choice, "the filter " + label);
    }

    /// <summary>
    /// Returns null when no message has that text.
    /// </summary>
    static PartageMessage Find(PartageData data, string text) { return data.PartageList.Find(m => m.Text == text); }

    // The messages as the list draws them: from its end, hidden ones left out.
    static List<PartageMessage> Shown(PartageData data)
    {
        // Enumerable.Reverse returns a reversed copy; List.Reverse would reverse PartageList in
        // place.
        return Enumerable.Reverse(data.PartageList).Where(m => !m.Hide).ToList();
    }

    static void Ordered(PartageData data, Func<PartageMessage, PartageMessage, bool> inOrder)
    {
        List<PartageMessage> shown = Shown(data);
        // Checks each adjacent pair; the index in the message names the first pair out of order.
        for (int i = 0; i + 1 < shown.Count; i++) Assert.True(inOrder(shown[i], shown[i + 1]), "order at " + i);
    }
}
