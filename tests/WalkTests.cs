using System.Globalization;
using UnityEngine;
using Xunit;

// Walk (P7): another player's click on the ground (a point of his screen, under the room's camera) sends his
// avatar there through the room's game instance; this player sees it walk there.
public class WalkTests
{
    [Fact]
    public void AClickOnTheGroundTakesTheAvatarThereAsAnotherPlayerSeesIt()
    {
        using (new HostProcess())
        using (var other = new HostProcess("client", "[lobby] LogIn"))
        {
            Client.EnterWithNewAccount("walk");
            other.Send("click Français");
            other.Send(Client.CreateLines(Client.NewLogin("wato"), "secret1"));
            other.Wait(() => other.Log.Contains("Owner Set!!!"), "the other player's avatar on his screen");
            Client.StepUntil(() => Object.FindObjectOfType<PlayerProxy>() != null, "the other player's avatar");
            Transform walker = Object.FindObjectOfType<PlayerProxy>().transform;
            Vector3 to = new Vector3(-4, 0, 6), screen = Camera.main.WorldToViewportPoint(to);
            Assert.True(Flat(walker.position - to) > 5);
            other.Send(string.Format(CultureInfo.InvariantCulture, "point {0} {1}", screen.x * Screen.width, screen.y * Screen.height));
            Client.StepUntil(() => Flat(walker.position - to) < 1, "the other player's avatar on its way");
            Client.StepUntil(() => Flat(walker.position - to) < 0.05f, "the other player's avatar at the point");
        }
    }

    static float Flat(Vector3 v) { return new Vector3(v.x, 0, v.z).magnitude; }
}
