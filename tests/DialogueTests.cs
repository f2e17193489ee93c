using System.Linq;
using UnityEngine;
using Xunit;

// PNJs and their dialogues (P44-P49): the PNJs a room shows by the player's events; a dialogue with Gaspard
// started alone or with the group mates in the room, its questions, answers, videos, votes and end.
public class DialogueTests
{
    // The PNJs the client shows in the room.
    static string Pnjs
    {
        get { return string.Join(" ", Object.FindObjectOfType<PlayerManagerOnClient>().pnjList.Where(p => p != null).Select(p => p.name.Replace("@Proxy(Clone)", ""))); }
    }

    // A detail's window opened by its button, then closed.
    static void Examine(string label)
    {
        Client.ClickNear(label);
        Client.StepUntil(() => GUIManager.Instance.details.show, label + "'s window");
        Program.Act("click Fermer");
        Client.StepUntil(() => !GUIManager.Instance.details.show, label + "'s window to close");
    }

    [Fact]
    public void ColetteComesOnceTheFountainIsExaminedAndLeavesOnceThePosterIsRead()
    {
        using (var lobby = new HostProcess())
        {
            Client.EnterWithNewAccount("pnja");
            Client.StepUntil(() => Pnjs == "gaspard", "Gaspard alone");
            Program.Act("click OK");
            Examine("Fontaine");
            Client.StepUntil(() => Pnjs == "gaspard colette", "Colette");
            Examine("Affiche");
            Client.StepUntil(() => Pnjs == "gaspard", "Colette gone");
            Assert.DoesNotContain("NullReferenceException", lobby.Log); // Colette has no videos
        }
    }
}
