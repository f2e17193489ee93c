using UnityEngine;
using Xunit;

// Join a group mate's instance (P10). Room 3 holds one player an instance: each mate who comes after the
// player gets a new one, and the player is invited to it: "Non" keeps him where he is, "Oui" takes him there.
public class JoinInstanceTests
{
    [Fact]
    public void AnInvitationToAMatesNewInstanceIsRefusedThenAccepted()
    {
        string[] logins = Db.Group("join", 3, 3, 3);
        using (new HostProcess())
        {
            Client.Connect();
            Assert.Null(Client.LogIn(logins[0], "secret1"));
            Client.StepUntil(() => Client.Avatar != null, "the player's avatar");
            PlayerOwner first = Client.Avatar;
            using (Client.Other(logins[1]))
            {
                Client.StepUntil(() => Client.Shows("JoinInstanceBox"), "the invitation");
                Assert.Equal(logins[1] + ", de votre groupe, vous invite à le rejoindre.", Client.Login.joinInstanceBoxCallbacks.messageBox.message);
                Program.Act("click Non");
                Client.StepUntil(() => !Client.Shows("JoinInstanceBox"), "the box to close");
                using (Client.Other(logins[2]))
                {
                    Client.StepUntil(() => Client.Shows("JoinInstanceBox"), "the second invitation");
                    Assert.Equal(logins[2] + ", de votre groupe, vous invite à le rejoindre.", Client.Login.joinInstanceBoxCallbacks.messageBox.message);
                    Assert.Equal(first, Client.Avatar);
                    Assert.Null(Object.FindObjectOfType<PlayerProxy>());
                    Program.Act("click Oui");
                    Client.StepUntil(() => Client.Avatar != null && Client.Avatar != first, "the avatar in the mate's instance");
                    Client.StepUntil(() => Object.FindObjectOfType<PlayerProxy>() != null, "the mate's avatar");
                    Assert.Equal(logins[2], Object.FindObjectOfType<PlayerProxy>().info.Name);
                    Assert.Equal("s3", Application.loadedLevelName);
                }
            }
        }
    }
}
