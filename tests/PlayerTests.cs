/*
 * Tests of the player list, the own profile, the kept language and the small options. Each test
 * except the language one writes its players with Db, starts a lobby with HostProcess, then drives
 * the in-process client with Program.Act lines and Client.StepUntil waits, which step frames until
 * a condition holds. The checks read panels found in the scene, the database, and output captured
 * from the console.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The player list (P53), the own profile (P54), the language kept (P2), the small options with the links and
// the click sound (P55, P56). Players made here are written to the database before the lobby loads them.
public class PlayerTests
{
    // A player of the given class (Aventurier 0 … Technophile 3) and group (-1: none), saved before the lobby starts.
    static void AddPlayer(string login, int classe, int group, string description)
    {
        // The login also serves as loginDisplay and, with "@example.org", as the mail; id_lieu 1
        // puts the player last in room 1.
        Db.Value("INSERT INTO utilisateur (login, loginDisplay, mail, classe, description, id_Groupe, id_lieu) VALUES (@p0, @p0, @p1, @p2, @p3, @p4, 1)",
                 login, login + "@example.org", classe, description, group);
    }

    static UsersScrollList OpenPlayerList()
    {
        // The first click opens the user menu, the second its player list.
        foreach (string line in new[] { "click Joueur", "click Joueurs" }) Program.Act(line);
        Client.StepUntil(() => Client.Shows("UsersPanel"), "the player list");
        return UnityEngine.Object.FindObjectOfType<UsersScrollList>();
    }

    // The names of the rows drawn at the next frame that start with prefix.
    static string Rows(UsersScrollList list, string prefix)
    {
        // One frame is stepped first, so the rows reflect the last search, sort or filter; with p
        // "t12345678" the result reads "t12345678amy t12345678bob t12345678zed", in the order
        // Engine.Drawn gives.
        Engine.Step();
        return string.Join(" ", Engine.Drawn(list).FindAll(t => t.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToArray());
    }

    [Fact]
    public void ThePlayerListFindsAPlayerAndOpensHisProfile()
    {
        // NewLogin adds the current time in milliseconds, modulo 100000000, so each run gets a
        // login that no earlier run has used.
        string other = Client.NewLogin("vus");
        AddPlayer(other, 1, -1, "Un autre joueur");
        using (new HostProcess())
        {
            Client.EnterWithNewAccount("liste");
            GroupPanel group = UnityEngine.Object.FindObjectOfType<GroupData>().panel;
            // The new group takes the other player's login as its name, so the player made here
            // leads it, and the invitation subject below contains that login.
            foreach (string line in new[] { "click Groupe", "click Mon groupe", "click Nouveau", "type groupname " + other }) Program.Act(line);
            // The create click must wait until the typed name has reached the field.
            Client.StepUntil(() => group.createNameTF.content.text == other, "the group's name in its field");
            Program.Act("click Créer");
            // A group must reach the client before the profile can offer Inviter.
            Client.StepUntil(() => group.data.group != null, "the player's group");
            UsersScrollList list = OpenPlayerList();
            Program.Act("type search " + other);
            // The wait ends only when exactly three texts are drawn and one of them is the login,
            // which the test reads as that player's single row.
            Client.StepUntil(() => Engine.Drawn(list).Count == 3 && Engine.Drawn(list).Contains(other), other + "'s row alone");
            Program.Act("click " + other);
            Client.StepUntil(() => Client.Shows("UserInfoPanel"), "the player's profile");
            UserInfoPanel profile = UnityEngine.Object.FindObjectOfType<UserInfoPanel>();
            Assert.Equal(other, profile.nom.content.text);
            Assert.Equal("Un autre joueur", profile.description.content.text);
            // Class 1 is shown as "Érudit".
            Assert.Equal("Érudit", profile.classe.content.text);
            // The leader invites him (his class's place in the group is free): the invitation mail, ready to write.
            Program.Act("click Inviter");
            MessageriePanel mails = UnityEngine.Object.FindObjectOfType<MessagerieData>().panel;
            Client.StepUntil(() => Client.Shows("MessageriePanel") && mails.destinataires.content.text == other, "the invitation mail");
            Assert.Equal("Invitation dans le groupe " + other, mails.objet.content.text);
        }
    }

    // The search (any part of the name, any case), the filter (players with no group) and the three sorts,
    // each reversed by a second click.
    [Fact]
    public void SearchFilterAndSortRules()
    {
        string p = Client.NewLogin("t");
        long group = Db.Value("INSERT INTO groupe (nom, description) VALUES (@p0, '') RETURNING id", "G" + p);
        AddPlayer(p + "zed", 1, -1, "");
        AddPlayer(p + "amy", 3, (int)group, "");
        AddPlayer(p + "bob", 2, -1, "");
        using (new HostProcess())
        {
            Client.EnterWithNewAccount("tri");
            UsersScrollList list = OpenPlayerList();
            // The search in upper case checks the case rule; nine drawn texts means three rows of
            // three, as in the single row above, sorted by name at first.
            Program.Act("type search " + p.ToUpper());
            Client.StepUntil(() => Rows(list, p) == p + "amy " + p + "bob " + p + "zed" && Engine.Drawn(list).Count == 9, "the search's rows by name");
            // The list is already sorted by name, so this first click reverses it.
            Program.Act("click Trier par nom");
            Client.StepUntil(() => Rows(list, p).StartsWith(p + "zed"), "the names reversed");
            Assert.Equal(p + "zed " + p + "bob " + p + "amy", Rows(list, p));
            Program.Act("click Trier par classe");
            Client.StepUntil(() => !Rows(list, p).StartsWith(p + "zed"), "the classes' order");
            // With classes 3, 2 and 1, the order amy, bob, zed follows the class number from high
            // to low.
            Assert.Equal(p + "amy " + p + "bob " + p + "zed", Rows(list, p));
            Program.Act("click Trier par classe");
            Client.StepUntil(() => Rows(list, p).StartsWith(p + "zed"), "the classes reversed");
            Program.Act("click Trier par groupe");
            Client.StepUntil(() => Rows(list, p).StartsWith(p + "amy"), "the group names reversed");
            Program.Act("click Sans groupe");
            Client.StepUntil(() => !Rows(list, p).Contains(p + "amy"), "the players with no group");
            Assert.Equal(2, Rows(list, p).Split(' ').Length);
            // Only bob's name contains p followed by "b", so his row stays alone.
            Program.Act("type search " + p + "b");
            Client.StepUntil(() => Rows(list, p) == p + "bob", "bob alone");
        }
    }

    [Fact]
    public void TheEditedDescriptionIsSavedAndShownAtTheNextLogin()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("profil");
            foreach (string line in new[] { "click Joueur", "click Profil", "click Modifier" }) Program.Act(line);
            Client.StepUntil(() => Client.Shows("UserPanel"), "the profile");
            Program.Act("type profildescription Amateur de cartes");
            UserPanel profile = UnityEngine.Object.FindObjectOfType<UserPanel>();
            Client.StepUntil(() => profile.descriptionTF.content.text == "Amateur de cartes", "the text in the field");
            Program.Act("click Valider");
            // The lobby writes the description on its own schedule, so the test polls the
            // database.
            Client.StepUntil(() => Db.Value("SELECT COUNT(*) FROM utilisateur WHERE login = @p0 AND description = 'Amateur de cartes'", login) == 1, "the description saved");
            // Connect quits the first client before starting the new one, which closes its
            // connection to the lobby.
            Client.Connect();
            Client.StepUntil(() => Client.Login.currentState == LobbyState.LogIn, "the first client gone");
            // Null means the login reached the game.
            Assert.Null(Client.LogIn(login, "secret1"));
            foreach (string line in new[] { "click Joueur", "click Profil" }) Program.Act(line);
            Client.StepUntil(() => Client.Shows("UserPanel"), "the profile");
            // The value is read from the panel's description label, not from the edit field filled
            // before.
            Assert.Equal("Amateur de cartes", UnityEngine.Object.FindObjectOfType<UserPanel>().description.content.text);
        }
    }

    [Fact]
    public void TheLanguageChosenIsKeptAtTheNextStart()
    {
        // Without restart the saved preferences are deleted, so the language is asked.
        Client.Start();
        Client.StepUntil(() => Client.Shows("Options"), "the language choice");
        Engine.Click("English");
        Client.StepUntil(() => Client.Shows("Video"), "the intro");
        // A restart keeps the prefs file, so the client goes straight to the intro, as the next
        // assert checks.
        Client.Start(restart: true);
        Client.StepUntil(() => Client.Shows("Video"), "the intro");
        Assert.False(Client.Shows("Options"));
        Assert.Equal(1, LanguageManager.currentID);
        // The skip button's text confirms that language 1 is English.
        Assert.Equal("Skip", GameObject.Find("passer_button").GetComponent<UIButton>().content.text);
    }

    // The small options: a link prints the address it opens (no browser here), a click its sound; a language
    // chosen there reloads the texts.
    [Fact]
    public void TheSmallOptionsOpenTheLinksAndChangeTheLanguage()
    {
        using (new HostProcess())
        {
            Client.EnterWithNewAccount("options");
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            // Links and sounds are only printed to the console, so the console is captured until
            // the address appears; finally restores it even when the wait times out.
            Console.SetOut(printed);
            try
            {
                foreach (string line in new[] { "click Joueur", "click Options", "click Forum" }) Program.Act(line);
                Client.StepUntil(() => printed.ToString().Contains("OpenURL"), "the forum's address");
            }
            finally { Console.SetOut(console); }
            Assert.Contains("OpenURL http://www.game-studio.example/forum", printed.ToString());
            // The clicks also printed their sound.
            Assert.Contains("[sound] click", printed.ToString());
            Program.Act("click English");
            Client.StepUntil(() => LanguageManager.currentID == 1, "English");
            // Choosing a language in the small options closes that panel.
            Assert.False(Client.Shows("SmallOptions"));
            Assert.Equal("en-US", System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            // The choice is saved in PlayerPrefs as "Lang".
            Assert.Equal(1, PlayerPrefs.GetInt("Lang"));
        }
    }
}
