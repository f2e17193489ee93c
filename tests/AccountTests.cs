using UnityEngine;
using Xunit;

// Create an account (P3) and log in (P4), each entering room 1 (P6), through the client's panels.
public class AccountTests
{
    [Fact]
    public void CreatingAnAccountPutsThePlayerInRoom1()
    {
        using (new HostProcess())
        {
            string login = Client.NewLogin("crea");
            Client.Connect();
            Assert.Null(Client.CreateAccount(login, "secret1"));
            Client.StepUntil(() => Client.Avatar != null, "the player's avatar");
            Assert.Equal(LobbyState.Game, Client.Login.currentState);
            Assert.Equal("s1", Application.loadedLevelName);
            Assert.NotNull(GameObject.Find("Homme@Owner(Clone)"));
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
                first.Wait(() => first.Log.Contains("[lobby] Game"), "the first client in the game");
                Client.Connect();
                Assert.Equal("Ce compte est déjà connecté.", Client.LogIn(login, "secret1"));
            }
            lobby.Wait(() => lobby.Log.Contains(login + " log out"), "the first client to leave");
            Assert.Equal("Le mot de passe est incorrect.", Client.LogIn(login, "mauvais"));
            Assert.Equal(LobbyState.LogIn, Client.Login.currentState);
            Assert.True(Client.Shows("Connexion"));
            Assert.Null(Client.LogIn(login, "secret1"));
            Client.StepUntil(() => Application.loadedLevelName == "s1", "room 1");
        }
    }
}
