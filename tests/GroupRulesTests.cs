/*
 * Two tests cover group rules. One drives two clients of the same class to show that a group keeps
 * one place per class, so the list's free-places filter hides the group and its info offers no
 * join button. The other calls the stored procedures directly on rows inserted by User and asserts
 * each result code that Call reads back.
 */
using System;
using MySql.Data.MySqlClient;
using UnityEngine;
using Xunit;

// The rules groups rest on: one place a class (the list's filter, the info's join button), and the stored procedures'
// result codes (one group a player, a free name, the leader change, one exclusion a week, the last member's group deleted).
public class GroupRulesTests
{
    [Fact]
    public void AClassHasOnePlaceInAGroup()
    {
        using (new HostProcess())
        using (var same = new HostProcess("client", "[lobby] LogIn"))
        {
            string name = Client.NewLogin("Seuls "), other = Client.NewLogin("grsa");
            // Both players are Aventurier: this one by EnterWithNewAccount, the other registered
            // with no class click.
            string leader = Client.EnterWithNewAccount("grsc");
            GroupData data = UnityEngine.Object.FindObjectOfType<GroupData>();
            foreach (string line in new[] { "click Groupe", "click Mon groupe", "click Nouveau", "type groupname " + name }) Program.Act(line);
            Client.StepUntil(() => data.panel.createNameTF.content.text == name, "the name in its field");
            Program.Act("click Créer");
            Client.StepUntil(() => data.group != null, "the group");

            same.Send("click Français");
            same.Send(Client.CreateLines(other, "secret1"));
            same.Wait(() => same.Log.Contains("[lobby] Game"), "the other Aventurier in the game");
            same.Send("click Groupe", "click Groupes", "type groupsearch " + name);
            same.Wait(() => same.Log.Contains("{" + name + "} <groupsearch>"), "the group in the list");
            // Toggles the free-places filter and re-sorts; the group has no place left for this
            // class, so it drops out.
            same.Send("click Places libres", "click Nom");
            // The latest panel line without the group must come after the latest line that listed
            // it.
            same.Wait(() => same.Log.LastIndexOf("GroupsPanel <groupsearch>") > same.Log.LastIndexOf("{" + name + "} <groupsearch>"), "the group filtered out");
            same.Send("click Places libres", "click Nom");
            same.Wait(() => same.Log.LastIndexOf("{" + name + "} <groupsearch>") > same.Log.LastIndexOf("GroupsPanel <groupsearch>"), "the group back");
            same.Send("click " + name);
            // The info line ends with "[Écrire au chef]" and has no join button.
            same.Wait(() => same.Log.Contains("GroupInfoPanel \"" + name.ToUpper() + "\" \"Prestige : 0\" {" + leader + "} [Écrire au chef]"), "the info with no join button");
        }
    }

    [Fact]
    public void TheStoredProceduresAnswerWithTheirCodes()
    {
        int a = User("spa"), b = User("spb"), c = User("spc");
        string name = Client.NewLogin("Proc ");
        // A positive result is the new group's id.
        int g = (int)Call("create_group(@p0, @p1, 'd', @res)", a, name);
        Assert.True(g > 0);
        // -2: this user already leads a group.
        Assert.Equal(-2, Call("create_group(@p0, @p1, 'd', @res)", a, name + "x"));
        // -3: the name is taken.
        Assert.Equal(-3, Call("create_group(@p0, @p1, 'd', @res)", b, name));
        Assert.Equal(1, Call("JoinGroup(-1, @p0, @p1, 1, @res)", g, b));
        // Joining the same group twice answers -1.
        Assert.Equal(-1, Call("JoinGroup(-1, @p0, @p1, 1, @res)", g, b));
        Assert.Equal(1, Call("JoinGroup(-1, @p0, @p1, 1, @res)", g, c));

        // Assumes no group has id g + 1000, so the code here is -1.
        Assert.Equal(-1, Call("quit_group(@p0, @p1, @res, @chef)", g + 1000, a));
        // 2: the leader left and leadership passed to b.
        Assert.Equal(2, Call("quit_group(@p0, @p1, @res, @chef)", g, a));
        Assert.Equal(1, Db.Value("SELECT chef FROM utilisateur WHERE id = @p0", b));
        Assert.Equal(1, Call("exclude_from_group(@p0, @p1, 7, @res)", g, c));
        // A second exclusion of the same player answers 0.
        Assert.Equal(0, Call("exclude_from_group(@p0, @p1, 7, @res)", g, c));
        Assert.Equal(-1, Db.Value("SELECT id_Groupe FROM utilisateur WHERE id = @p0", c));
        // 3: the last member left, and the check below requires the group row to be gone.
        Assert.Equal(3, Call("quit_group(@p0, @p1, @res, @chef)", g, b));
        Assert.Equal(0, Db.Value("SELECT COUNT(*) FROM groupe WHERE id = @p0", g));
    }

    static int User(string prefix)
    {
        // Four hex digits of a Guid ("N" format has no hyphens) make the login distinct between
        // runs.
        string login = Client.NewLogin(prefix) + Guid.NewGuid().ToString("N").Substring(0, 4);
        using (var connection = new MySqlConnection(Environment.GetEnvironmentVariable("DB_CONNECTION")))
        using (var command = new MySqlCommand("INSERT INTO utilisateur (login, loginDisplay, mail, mdp, description, ip, id_lieu) VALUES (@p0, @p0, CONCAT(@p0, '@example.org'), '', '', '', 1)", connection))
        {
            connection.Open();
            command.Parameters.AddWithValue("@p0", login);
            command.ExecuteNonQuery();
            // LastInsertedId is a long and is narrowed to int.
            return (int)command.LastInsertedId;
        }
    }

    // The procedure's OUT parameter @res.
    static long Call(string call, params object[] values)
    {
        // Without Allow User Variables the connector treats @res as a missing parameter and fails;
        // with it, @res reaches the server as a session variable.
        using (var connection = new MySqlConnection(Environment.GetEnvironmentVariable("DB_CONNECTION") + "Allow User Variables=true;"))
        using (var command = new MySqlCommand("SET @res = -1; CALL " + call + "; SELECT @res", connection))
        {
            connection.Open();
            // Values bind to @p0, @p1, … in argument order.
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            return Convert.ToInt64(command.ExecuteScalar());
        }
    }
}
