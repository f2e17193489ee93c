/*
 * Two clients share one lobby: a leader in a second HostProcess, driven by sent command lines and
 * read through its Log, and this process's client, driven by Program.Act and read through
 * GroupData and the database. The leader creates a group, and this client finds it by search and
 * asks to join. The leader refuses that request and accepts a second one, and the join is checked
 * on the client, in the leader's chat and in the tables.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The groups' list (P21), searched and opened, and a request to join (P22): stored, shown to the leader, who refuses it,
// then, asked again, accepts it.
public class GroupJoinTests
{
    [Fact]
    public void APlayerFindsAGroupAsksToJoinAndTheLeaderAccepts()
    {
        using (new HostProcess())
        using (var leader = new HostProcess("client", "[lobby] LogIn"))
        {
            string name = Client.NewLogin("Veilleurs "), chef = Client.NewLogin("grch");
            leader.Send("click Français");
            leader.Send(Client.CreateLines(chef, "secret1"));
            leader.Wait(() => leader.Log.Contains("[lobby] Game"), "the leader in the game");
            leader.Send("click Groupe", "click Mon groupe", "click Nouveau", "type groupname " + name, "type groupdescription Une bande");
            leader.Wait(() => leader.Log.Contains("<groupname> <groupdescription> [Créer]"), "the leader's creation form");
            // Lead waits until createNameTF holds the name before clicking, but the other process
            // is only given a fixed half-second before Créer.
            System.Threading.Thread.Sleep(500);
            leader.Send("click Créer");
            leader.Wait(() => leader.Log.Contains("[log] Groupe créé."), "the leader's group");

            string login = EnterAs("grjo", "Érudit");
            GroupData data = Object.FindObjectOfType<GroupData>();
            foreach (string line in new[] { "click Groupe", "click Groupes", "type groupsearch " + name }) Program.Act(line);
            // Rows yields null until the list is filled, and null?.Count == 1 is false, so
            // stepping goes on; exactly one row means the search matched this group alone.
            Client.StepUntil(() => Rows(data.allGroupPanel)?.Count == 1, "the group found");
            Assert.Equal(name, Rows(data.allGroupPanel)[0].name);
            Assert.Equal(1, Rows(data.allGroupPanel)[0].GetCount());

            Program.Act("click " + name);
            Client.StepUntil(() => Client.Shows("GroupInfoPanel"), "the group's info");
            Assert.Equal(name.ToUpper(), data.allGroupPanel.panel.nom.content.text);
            // The joiner is an Érudit, while the leader registered without a class click, so their
            // classes differ and the join button shows.
            Assert.True(data.allGroupPanel.panel.rejoindre.gameObject.activeInHierarchy);
            Program.Act("click Rejoindre");
            Client.StepUntil(() => leader.Log.Contains("{" + login + "} [Accepter] [Refuser]"), "the request at the leader");
            const string requests = "SELECT COUNT(*) FROM demandeARejoindre d JOIN utilisateur u ON u.id = d.id_utilisateur WHERE u.login = @p0";
            leader.Send("click Refuser");
            // The leader's latest "[Accepter]" must come before its latest "[screen]" mark, so its
            // screen was logged again after the request row; no request row may remain in the
            // database either.
            Client.StepUntil(() => leader.Log.LastIndexOf("[Accepter]") < leader.Log.LastIndexOf("[screen]") && Db.Value(requests, login) == 0, "the request refused");
            Assert.Null(data.group);

            // Later searches start at this offset, because the first request's line is still in
            // the leader's log and would match at once.
            int refused = leader.Log.Length;
            Program.Act("click Rejoindre");
            Client.StepUntil(() => leader.Log.IndexOf("{" + login + "} [Accepter] [Refuser]", refused) >= 0, "the request again at the leader");
            Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM demandeARejoindre d JOIN utilisateur u ON u.id = d.id_utilisateur JOIN groupe g ON g.id = d.id_groupe WHERE u.login = @p0 AND g.nom = @p1", login, name));

            leader.Send("click Accepter");
            Client.StepUntil(() => data.group != null, "the group joined");
            Assert.Equal(name, data.group.name);
            // Four member slots: the leader first, the joiner in the next, and empty strings for
            // the free places.
            Assert.Equal(new[] { chef, login, "", "" }, data.group.listMembres);
            Client.StepUntil(() => leader.Log.Contains("[chat] Info: " + login + " a rejoint votre groupe"), "the news at the leader");
            Assert.Equal(0, Db.Value(requests, login));
            Assert.Equal(Db.Value("SELECT id FROM groupe WHERE nom = @p0", name), Db.Value("SELECT id_Groupe FROM utilisateur WHERE login = @p0 AND chef = 0", login));
        }
    }

    // A new account of that class, once its avatar is in room 1; its login.
    public static string EnterAs(string prefix, string classe)
    {
        string login = Client.NewLogin(prefix);
        Client.Connect();
        Program.Act("click " + classe);
        Assert.Null(Client.CreateAccount(login, "secret1"));
        Client.StepUntil(() => Client.Avatar != null, "the player's avatar");
        return login;
    }

    // The rows the groups' list shows.
    public static List<TeltaLor.GroupInfo> Rows(GroupsScrollList list)
    {
        // Reads the private sortedList by reflection; if the field were renamed, GetField would
        // return null and GetValue would throw.
        return (List<TeltaLor.GroupInfo>)typeof(GroupsScrollList).GetField("sortedList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
    }
}
