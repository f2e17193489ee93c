using UnityEngine;
using Xunit;

// Change room through an exit zone (P8): the player, standing in room 1's exit to the library, clicks its
// button; the lobby hands him over to room 2's instance, where the client reconnects and gets its avatar back.
public class RoomTests
{
    static PlayerOwner Avatar { get { return Object.FindObjectOfType<PlayerManagerOnClient>()?.ownPlayer; } }

    [Fact]
    public void TheExitZoneTakesThePlayerToRoom2()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("room");
            PlayerOwner first = Avatar;
            // The instance refuses a change of room in the first second of the avatar (ValideTraverse).
            var created = System.Diagnostics.Stopwatch.StartNew();
            Client.StepUntil(() => created.ElapsedMilliseconds > 1100, "the second after the avatar");
            Client.ClickNear("Sortie_Bibliotheque");
            Client.StepUntil(() => Application.loadedLevelName == "s2" && Avatar != null && Avatar != first, "the avatar in room 2");
            Assert.True(Vector3.Distance(GameObject.Find("Entree_Place").transform.position, Avatar.transform.position) < 0.5f);
            Client.StepUntil(() => Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", login) == 2, "room 2 written");
        }
    }
}
