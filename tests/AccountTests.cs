/*
 * Drives account creation and login against a lobby started as a HostProcess and checks the scene,
 * lobby state and database rows that result. The in-process client is driven through Client
 * helpers; CreateAccount and LogIn return the message the panel reports, null when there is none.
 * Some tests start a second client process, fed UI lines with Send and watched through its log, to
 * keep an account or a mail in the game. Each lobby lives in a using block, so it is disposed when
 * its test ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Create an account (P3) and log in (P4), each entering room 1 (P6), through the client's panels; quit and
// disconnect (P12).
public class AccountTests
{
    [Fact]
    public void CreatingAnAccountPutsThePlayerInRoom1()
    {
        using (new HostProcess())
        {
            string login = Client.NewLogin("crea");
            Client.Connect();
            // Null means the creation panel reported no error.
            Assert.Null(Client.CreateAccount(login, "secret1"));
            Client.StepUntil(() => Client.Avatar != null, "the player's avatar");
            Assert.Equal(LobbyState.Game, Client.Login.currentState);
            Assert.Equal("s1", Application.loadedLevelName);
            Assert.NotNull(GameObject.Find("Homme@Owner(Clone)"));
            // The new account's room is 1, and it owns three object rows with equipe = 1.
            Assert.Equal(1, Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", login));
            Assert.Equal(3, Db.Value("SELECT COUNT(*) FROM possede_objet o JOIN utilisateur u ON u.id = o.id WHERE u.login = @p0 AND o.equipe = 1", login));
        }
    }

    // The account is made by a first client, in the game until it quits: meanwhile the account is taken.
    [Fact]
    public void LoggingInIsRefusedWhileTheAccountIsInTheGameOrWithAWrongPassword()
    {
        using (var lobby = new HostProcess())
        {
            string login = Client.NewLogin("habi");
            using (var first = new HostProcess("client", "[lobby] LogIn"))
            {
                first.Send("click Français");
                first.Send(Client.CreateLines(login, "secret1"));
                // Waiting for "[lobby] Game" ensures the account is held in the game before this
                // client tries it.
                first.Wait(() => first.Log.Contains("[lobby] Game"), "the first client in the game");
                Client.Connect();
                Assert.Equal("Ce compte est déjà connecté.", Client.LogIn(login, "secret1"));
            }
            // Leaving the using block disposes the first client; the lobby logs "<login> log out"
            // once it frees the account, and the later logins rely on that.
            lobby.Wait(() => lobby.Log.Contains(login + " log out"), "the first client to leave");
            Assert.Equal("Le mot de passe est incorrect.", Client.LogIn(login, "mauvais"));
            // A wrong password leaves the client in the LogIn state with the "Connexion" panel
            // still shown.
            Assert.Equal(LobbyState.LogIn, Client.Login.currentState);
            Assert.True(Client.Shows("Connexion"));
            Assert.Null(Client.LogIn(login, "secret1"));
            Client.StepUntil(() => Application.loadedLevelName == "s1", "room 1");
        }
    }

    // The creation panel's choices (gender, class, hair and skin arrows) show on the preview and go to the account;
    // the sponsor gets his event, and both the sponsor and the new player 5 prestige and 5 écus.
    [Fact]
    public void CreatingAnAccountWithItsChoicesAndASponsor()
    {
        using (new HostProcess())
        {
            // The sponsor is made and entered by this same client before the new login is
            // prepared.
            string sponsor = Client.EnterWithNewAccount("parr"), login = Client.NewLogin("fill");
            Client.Connect();
            foreach (string line in new[] { "click Créer un compte", "click Femme", "click Érudit", "click Cheveux >", "click Cheveux >", "click Peau <", "type parrain " + sponsor })
                Program.Act(line);
            Customizer femme = GUIManager.Instance.display3D.femme.GetComponent<Customizer>();
            Client.StepUntil(() => femme.hairs[2].activeInHierarchy && femme.skins[1].activeInHierarchy, "the preview");
            Assert.True(femme.tops[1].activeInHierarchy && femme.pants[1].activeInHierarchy && femme.shoes[1].activeInHierarchy);
            Assert.False(GUIManager.Instance.display3D.homme.activeInHierarchy);
            // Again drops the first line of the creation lines, since "click Créer un compte"
            // already opened the panel.
            Assert.Null(Client.Answer(Client.Login.newAccountCallbacks.log, Again(login, "secret1", null)));
            Client.StepUntil(() => Client.Avatar != null, "the player's avatar");
            Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM utilisateur WHERE login = @p0 AND feminin = 1 AND classe = 1 AND hair = 2 AND skin = 1 AND top = 1"
                + " AND prestige = 5 AND ecus = 5 AND parrain = (SELECT id FROM utilisateur WHERE login = @p1)", login, sponsor));
            // Polled rather than checked once, since the sponsor's bonus and event may land after
            // the new player's avatar.
            Client.StepUntil(() => Db.Value("SELECT COUNT(*) FROM utilisateur u JOIN realise_evenement e ON e.id_utilisateur = u.id"
                + " WHERE u.login = @p0 AND u.prestige = 5 AND u.ecus = 5 AND e.id_evenement = 13", sponsor) == 1, "the sponsor's bonus and event");
        }
    }

    // Each mistake the creation and the login report, as the user sees it; none creates an account.
    [Fact]
    public void CreatingAndLoggingInReportTheirErrors()
    {
        using (var lobby = new HostProcess())
        {
            string idle = Client.EnterWithNewAccount("idle"), mail = idle + "@example.org", taken = Client.NewLogin("pris");
            Client.Connect();
            // After this, idle's account exists but is out of the game, so its mail is free to be
            // reused by another account.
            lobby.Wait(() => lobby.Log.Contains(idle + " log out"), "the first account to leave");
            using (var other = new HostProcess("client", "[lobby] LogIn"))
            {
                other.Send("click Français");
                // The other client creates taken with idle's mail, so an account with that mail is
                // in the game.
                other.Send(Client.CreateLines(taken, "secret1", mail));
                other.Wait(() => other.Log.Contains("[lobby] Game"), "the account with the same mail in the game");
                Assert.Equal("Mauvais identifiants", Client.LogIn(Client.NewLogin("nul"), "secret1"));
                Assert.Equal("Un compte associé à la même adresse mail est déjà connecté.", Client.LogIn(idle, "secret1"));

                UILabel log = Client.Login.newAccountCallbacks.log;
                string differs = Client.NewLogin("diff"), sameMail = Client.NewLogin("mail");
                string[] differ = Client.CreateLines(differs, "secret1");
                // Index 4 of the creation lines is the confirmation line; replacing it makes the
                // two passwords differ.
                differ[4] = "type confirmation secret2";
                Assert.Equal("Les deux mots de passe ne sont pas identiques.", Client.Answer(log, differ));
                Assert.Equal("Le champ identifiant ne peut pas être vide.", Client.Answer(log, Again("", "secret1", null)));
                Assert.StartsWith("L'identifiant doit faire moins de 20 caractères", Client.Answer(log, Again("court", "secret1", null)));
                // The upper-cased login is still reported as used, so the check ignores case as
                // far as this test shows.
                Assert.Equal("L'identifiant est déjà utilisé.", Client.Answer(log, Again(taken.ToUpper(), "secret1", null)));
                Assert.Equal("Un compte associé à cette adresse mail est déjà connecté.", Client.Answer(log, Again(sameMail, "secret1", mail)));
                // The refusals leave the creation panel open.
                Assert.True(Client.Shows("NewAccount"));
                // Only idle and taken hold the mail, so a count of 2 shows that none of the
                // refused logins got a row.
                Assert.Equal(2, Db.Value("SELECT COUNT(*) FROM utilisateur WHERE mail = @p0 OR login IN (@p1, @p2, '', 'court')", mail, differs, sameMail));
            }
        }
    }

    // The creation's lines, the panel open already.
    static string[] Again(string login, string password, string mail) { return Client.CreateLines(login, password, mail).Skip(1).ToArray(); }

    // Quitting from the user menu: the lobby frees the account, which logs in again, and the others in the room see
    // the avatar go; closing the window does the same. When the lobby goes away, the client comes back to its start.
    [Fact]
    public void QuittingFreesTheAccountAndLosingTheLobbyBringsTheClientBackToItsStart()
    {
        using (var lobby = new HostProcess())
        {
            string other = Client.NewLogin("part");
            using (var first = new HostProcess("client", "[lobby] LogIn"))
            {
                first.Send("click Français");
                first.Send(Client.CreateLines(other, "secret1"));
                first.Wait(() => first.Log.Contains("[lobby] Game"), "the other player in the game");
                lobby.Wait(() => lobby.Log.Contains("Une instance vient de s'enregistrer"), "room 1's instance"); // else a second one starts
                string login = Client.EnterWithNewAccount("rest");
                Client.StepUntil(() => Object.FindObjectOfType<PlayerProxy>() != null, "the other player's avatar");
                // Opens the user menu on the other client and quits from it.
                first.Send("click Joueur", "click Quitter");
                // This client sees the other player's proxy removed.
                Client.StepUntil(() => Object.FindObjectOfType<PlayerProxy>() == null, "the other player's avatar to go");
                lobby.Wait(() => lobby.Log.Contains(other + " log out"), "the other player to leave");
                // Quits this client the way closing the window does.
                Program.Act("quit");
                lobby.Wait(() => lobby.Log.Contains(login + " log out"), "the player to leave");
            }
            Client.Connect();
            // The other account, freed by its quit, logs in again from this client.
            Assert.Null(Client.LogIn(other, "secret1"));
            Client.StepUntil(() => Client.Avatar != null, "the avatar back in room 1");
            // The current LoginClient is kept so that the start scene can be recognised by a
            // different instance.
            LoginClient inGame = Client.Login;
            lobby.Dispose();
            // Disposing the lobby brings the client back to the "client" scene with a new
            // LoginClient and the "Connexion" panel.
            Client.StepUntil(() => Client.Login != inGame && Application.loadedLevelName == "client" && Client.Shows("Connexion"), "the start scene");
        }
    }
}
