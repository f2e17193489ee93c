using System.Linq;
using UnityEngine;
using Xunit;

// The lobby's choice of a room's instance. In the group room (room 4), an instance holds one group: a player
// of another group gets an instance of his own, a member of the same group joins it. (Free rooms: players
// without a group share an instance, ChatTests, WalkTests; a full one and a mate's instance, JoinInstanceTests.)
public class RoomChoiceTests
{
    [Fact]
    public void InTheGroupRoomAPlayerMeetsOnlyHisGroup()
    {
        string[] group = Db.Group("grpa", 4, 4), other = Db.Group("grpb", 4);
        using (new HostProcess())
        using (Client.Other(other[0]))
        {
            Client.Connect();
            Assert.Null(Client.LogIn(group[0], "secret1"));
            Client.StepUntil(() => Client.Avatar != null, "the player's avatar");
            Assert.Equal("s4", Application.loadedLevelName);
            using (Client.Other(group[1]))
            {
                Client.StepUntil(() => Object.FindObjectOfType<PlayerProxy>() != null, "the mate's avatar");
                Assert.Equal(new[] { group[1] }, Object.FindObjectsOfType(typeof(PlayerProxy)).Select(p => ((PlayerProxy)p).info.Name));
            }
        }
    }
}
