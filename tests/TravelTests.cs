using UnityEngine;
using Xunit;

// Travel (P9): a player who has been in room 2 (through room 1's exit zone) knows both places; the user menu's
// "Voyager" opens the travel panel, where he chooses room 1 and leaves ("Partir"): the lobby hands him over to room 1.
public class TravelTests
{
    [Fact]
    public void TheTravelPanelTakesThePlayerBackToRoom1()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("travel");
            Client.ExitToRoom2(login);
            TravelPanel travel = Object.FindObjectOfType<QuestData>().teleportPanel;
            Client.StepUntil(() => travel.menuButton.localEnableState && travel.choice.contentList.Count == 2, "the travel button and both places");
            PlayerOwner inRoom2 = Client.Avatar;
            foreach (string line in new[] { "click Joueur", "click Voyager" }) Program.Act(line);
            Client.StepUntil(() => Client.Shows("TravelPanel"), "the travel panel");
            // The first place is chosen at first: a click on the other, then back on room 1's.
            Program.Act("click Salle des Cartes : Bibliothèque");
            Client.StepUntil(() => travel.choice.SelectedButton == 1, "room 2 chosen");
            Program.Act("click Fontaine des Tisserands : Place du Marché");
            Program.Act("click Partir");
            Client.StepUntil(() => Application.loadedLevelName == "s1" && Client.Avatar != null && Client.Avatar != inRoom2, "the avatar in room 1");
            Client.StepUntil(() => Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", login) == 1, "room 1 written");
        }
    }
}
