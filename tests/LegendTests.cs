using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Legend doors (P17, P18, P19): a keyword said in the room's chat in front of the door opens it; a click on the
// open door asks for the scenario's choice (the door's major event); its answer is written in embranchement_encours.
public class LegendTests
{
    static readonly FieldInfo allMsg = typeof(ChatClient).GetField("allMsg", BindingFlags.NonPublic | BindingFlags.Instance);

    static List<string> ChatLines()
    {
        var lines = new List<string>();
        foreach (ChatClient.MessageLine l in (LinkedList<ChatClient.MessageLine>)allMsg.GetValue(GUIManager.Instance.chat)) lines.Add(l.content.text);
        return lines;
    }

    static QuestData Quests { get { return Object.FindObjectOfType<QuestData>(); } }

    // A line said on the Room channel.
    static void Say(string text)
    {
        foreach (string line in new[] { "type chat " + text, "click Envoyer" }) Program.Act(line);
    }

    static long Choice(string what, string login)
    {
        return Db.Value("SELECT e." + what + " FROM embranchement_encours e JOIN utilisateur u ON u.id = e.id_utilisateur WHERE u.login = @p0", login);
    }

    [Fact]
    public void TheKeywordOpensTheDoorAndTheChoiceAcceptedAloneTakesThePlayerThrough()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("porte");
            Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the new quest's box");
            Program.Act("click OK");
            Program.Act("click Chat");
            Say("Bonjour");
            Client.StepUntil(() => ChatLines().Contains(login + "> Bonjour"), "the line said");
            Say("SESAME !");
            Client.StepUntil(() => ChatLines().Contains("Vous avez ouvert une porte de légende."), "the door opened");
            Assert.Single(ChatLines().FindAll(l => l == "Vous avez ouvert une porte de légende."));
            Assert.Equal("porte_de_legende(Clone)", GameObject.Find("PorteLegende_Place").transform.GetChild(1).name);

            Client.ClickNear("PorteLegende_Place");
            Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the choice box");
            Assert.Equal("À vous de faire un choix.", Quests.endQuestBox.queteTitle.content.text);
            Client.StepUntil(() => Choice("etat", login) == 0, "the choice written");
            Program.Act("click Oui");
            Client.StepUntil(() => Application.loadedLevelName == "s2" && Client.Avatar != null, "the avatar in room 2");
            Client.StepUntil(() => Choice("etat", login) == 1, "the choice accepted");
            Assert.Equal(2, Choice("reponse_aventurier", login));
            Assert.Equal(2, Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", login));
        }
    }
}
