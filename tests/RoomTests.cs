using UnityEngine;
using Xunit;

// Change room through an exit zone (P8): the player, standing in room 1's exit to the library, clicks its
// button; the lobby hands him over to room 2's instance, where the client reconnects and gets its avatar back.
public class RoomTests
{
    [Fact]
    public void TheExitZoneTakesThePlayerToRoom2()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("room");
            Client.ExitToRoom2(login);
            Assert.True(Vector3.Distance(GameObject.Find("Entree_Place").transform.position, Client.Avatar.transform.position) < 0.5f);
        }
    }
}
