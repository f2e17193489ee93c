using UnityEngine;
using Xunit;

// Chat (P13, P15): a line sent on the World channel goes through the lobby to every client, one on the
// Room channel through the sender's avatar and the room's game instance to the other players' avatars.
public class ChatTests
{
    [Fact]
    public void LinesOnTheWorldAndRoomChannelsReachAnotherPlayerInTheRoom()
    {
        using (new HostProcess())
        using (var other = new HostProcess("client", "[lobby] LogIn"))
        {
            other.Send("click Français");
            other.Send(Client.CreateLines(Client.NewLogin("chto"), "secret1"));
            other.Wait(() => other.Log.Contains("[lobby] Game"), "the other player in the game");
            string login = Client.EnterWithNewAccount("chat");
            Client.StepUntil(() => Object.FindObjectOfType<PlayerProxy>() != null, "the other player's avatar");

            // Room is the channel at first; "Canal" goes to Group, then World, then Room again.
            foreach (string line in new[] { "click Chat", "click Canal", "click Canal", "type chat Bonjour le monde", "click Envoyer" }) Program.Act(line);
            Client.StepUntil(() => other.Log.Contains("[chat] World: " + login + "> Bonjour le monde"), "the world line");
            foreach (string line in new[] { "click Canal", "type chat Bonjour la salle", "click Envoyer" }) Program.Act(line);
            Client.StepUntil(() => other.Log.Contains("[chat] Room: " + login + "> Bonjour la salle"), "the room line");
        }
    }
}
