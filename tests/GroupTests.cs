/*
 * A lobby and a second client run together. The second client creates a group under one name, then
 * this client, on a new account, tries that name and gets the lobby's error, and a free name gives
 * a group. Create fills the form, clicks Créer and returns the panel's message. The test checks
 * the message, the client's group and title, and the groupe and utilisateur rows.
 */
using UnityEngine;
using Xunit;

// Create a group (P20) through the group panel: the lobby refuses a name another player's group holds,
// then creates the group in the database and loads it on the client.
public class GroupTests
{
    [Fact]
    public void APlayerCreatesAGroupUnderAFreeNameOnly()
    {
        using (new HostProcess())
        using (var other = new HostProcess("client", "[lobby] LogIn"))
        {
            string taken = Client.NewLogin("Pris "), name = Client.NewLogin("Braves ");
            other.Send("click Français");
            other.Send(Client.CreateLines(Client.NewLogin("grto"), "secret1"));
            other.Wait(() => other.Log.Contains("[lobby] Game"), "the other player in the game");
            other.Send("click Groupe", "click Mon groupe", "click Nouveau", "type groupname " + taken);
            other.Wait(() => other.Log.Contains("<groupname> <groupdescription> [Créer]"), "the other player's creation form");
            System.Threading.Thread.Sleep(500);
            other.Send("click Créer");
            other.Wait(() => other.Log.Contains("[log] Groupe créé."), "the other player's group");

            string login = Client.EnterWithNewAccount("grou");
            GroupData data = Object.FindObjectOfType<GroupData>();
            foreach (string line in new[] { "click Groupe", "click Mon groupe", "click Nouveau" }) Program.Act(line);
            Client.StepUntil(() => data.panel.createGroupe.gameObject.activeInHierarchy, "the creation form");

            // The taken name is refused with an error naming it.
            Assert.Equal("Erreur GroupAlreadyExists : " + taken, Create(data.panel, taken));
            Assert.Null(data.group);
            // A refused creation leaves the player without a group.
            Assert.Equal(-1, Db.Value("SELECT id_Groupe FROM utilisateur WHERE login = @p0", login));

            Assert.Equal("Groupe créé.", Create(data.panel, name));
            Client.StepUntil(() => data.group != null, "the group");
            // Looked up by name and by the description Create always types, so a row with another
            // description would not match.
            long id = Db.Value("SELECT id FROM groupe WHERE nom = @p0 AND description = 'Une bande'", name);
            Assert.Equal(id, data.group.id);
            Assert.Equal(name, data.group.name);
            // The title shows the name wrapped in double quotes.
            Assert.Equal("\"" + name + "\"", data.panel.titre.content.text);
            Assert.True(data.panel.titre.gameObject.activeInHierarchy);
            Assert.Equal(id, Db.Value("SELECT id_Groupe FROM utilisateur WHERE login = @p0 AND chef = 1", login));
        }
    }

    // The form's name and description, then "Créer" once the field holds the name; the panel's message.
    static string Create(GroupPanel panel, string name)
    {
        // Cleared so the wait below ends only on a new message, not on an earlier one such as the
        // first attempt's error.
        panel.logLBL.content.text = "";
        Program.Act("type groupname " + name);
        Program.Act("type groupdescription Une bande");
        // Créer is clicked only once the field holds the whole name.
        Client.StepUntil(() => panel.createNameTF.content.text == name, "the name in its field");
        Program.Act("click Créer");
        Client.StepUntil(() => panel.logLBL.content.text != "", "the lobby's answer");
        return panel.logLBL.content.text;
    }
}
