using UnityEngine;
using Xunit;

// The teleport command (P11): "/vaaulieu 2" said on the Room channel goes through the avatar to the room's
// game instance, which asks the lobby to move the player: he enters room 2.
public class TeleportTests
{
    [Fact]
    public void TheVaaulieuCommandTakesThePlayerToTheRoomNamed()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("vaau");
            PlayerOwner inRoom1 = Client.Avatar;
            foreach (string line in new[] { "click Chat", "type chat /vaaulieu 2", "click Envoyer" }) Program.Act(line);
            Client.StepUntil(() => Application.loadedLevelName == "s2" && Client.Avatar != null && Client.Avatar != inRoom1, "the avatar in room 2");
            Client.StepUntil(() => Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", login) == 2, "room 2 written");
        }
    }
}
