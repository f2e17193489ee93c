using UnityEngine;
using Xunit;

// Choose the start location (P5): a player whose group mates are in other rooms chooses at login between his
// own room and theirs, one place a room (two mates in room 2 share one); he enters the room of the place chosen.
public class LocationTests
{
    [Fact]
    public void APlayerEntersTheRoomOfTheMateHeChoosesAtLogin()
    {
        // He was last in room 3; two mates are in room 2, the last one in room 1.
        string[] logins = Db.Group("loca", 3, 2, 2, 1);
        using (new HostProcess())
        using (Client.Other(logins[1]))
        using (Client.Other(logins[2]))
        using (Client.Other(logins[3]))
        {
            Client.Connect();
            foreach (string line in new[] { "type login " + logins[0], "type password secret1", "click Se connecter" }) Program.Act(line);
            Client.StepUntil(() => Client.Shows("ChooseLocation"), "the location choice");
            UIRadioButton places = Client.Login.chooseLocationCallbacks.location;
            Assert.Equal(new[] { "Départ :Tour de Guet, Beffroi, 0", "Rejoindre " + logins[1] + ", " + logins[2] + " : Bibliothèque, Salle des Cartes, 0",
                                 "Rejoindre " + logins[3] + " : Place du Marché, Fontaine des Tisserands, 0" }, places.contentList.ConvertAll(c => c.text));
            Program.Act("click " + places.contentList[2].text);
            Client.StepUntil(() => places.SelectedButton == 2, "the place chosen");
            Program.Act("click Valider");
            Client.StepUntil(() => Client.Avatar != null, "the player's avatar");
            Assert.Equal("s1", Application.loadedLevelName);
            Assert.False(Client.Shows("ChooseLocation"));
            Assert.Equal(LobbyState.Game, Client.Login.currentState);
            Client.StepUntil(() => Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", logins[0]) == 1, "room 1 written");
        }
    }
}
