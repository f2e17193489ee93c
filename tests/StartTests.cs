/*
 * Two start-up runs: with a lobby running, clicking English on the language choice brings the
 * client to LogIn with an empty status. Without one, a version page written in a temp folder and
 * handed to Client.Start makes the client show the update message and stay out of LogIn.
 */
using System.IO;
using Xunit;

// The start: lobby up, then a client that picks a language, checks its version and connects.
public class StartTests
{
    [Fact]
    public void ClientTakesALanguagePassesTheVersionCheckAndConnects()
    {
        using (new HostProcess())
        {
            Client.Start();
            Client.StepUntil(() => Client.Shows("Options"), "the language choice");
            UnityEngine.Engine.Click("English");
            Client.StepUntil(() => Client.Login.currentState == LobbyState.LogIn, "the lobby connection");
            Assert.Equal(1, LanguageManager.currentID);
            Assert.False(Client.Shows("Options"));
            Assert.Equal("", Client.Status);
        }
    }

    [Fact]
    public void AnotherVersionPageAsksForAnUpdateAndDoesNotConnect()
    {
        string www = Path.Combine(Path.GetTempPath(), "teltalor-www");
        Directory.CreateDirectory(Path.Combine(www, "www.game-studio.example"));
        File.WriteAllText(Path.Combine(www, "www.game-studio.example", "version.html"), "0.9");
        Client.Start(www);
        // No lobby runs here, so any non-empty status comes from the version check.
        Client.StepUntil(() => Client.Status != "", "the status label");
        Assert.Equal(LanguageManager.CurrentLanguage.GetEntry("Log_UpdateNeeded"), Client.Status);
        // The status must be the translated text, not the entry's key.
        Assert.NotEqual("Log_UpdateNeeded", Client.Status);
        Assert.NotEqual(LobbyState.LogIn, Client.Login.currentState);
    }
}
