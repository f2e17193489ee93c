/*
 * Each test starts a lobby and a second client process. Lead makes this process the leader of a
 * new group, and Join makes the other client register, find the group, ask to join and be accepted
 * by this leader, who drives GroupData in-process. The tests then change the group: leaving,
 * kicking, editing, prestige, journal, mail to all, or a mail invitation. Each step is checked
 * three ways: the leader's GroupData and panels, the other process's log lines, and the
 * utilisateur, groupe and demandeARejoindre tables. The prestige test then restarts the lobby to
 * read the stored value back.
 */
using MySql.Data.MySqlClient;
using UnityEngine;
using Xunit;

// A group's life with a leader (this client) and a member (another client, which joins by a request the leader accepts):
// an invitation by mail (P23, P24); leave, the leader passing on (P25); kick (P26); the description (P27); prestige (P28),
// journal (P29), a mail to the whole group (P30).
public class GroupMemberTests
{
    [Fact]
    public void TheLeaderLeavesAndTheMemberLeads()
    {
        using (new HostProcess())
        using (var member = new HostProcess("client", "[lobby] LogIn"))
        {
            GroupData data = Lead("grle", out string name);
            string other = Join(member, data, name);
            member.Send("click Mon groupe");
            // The member's own panel must list him with a Quitter button before the leader leaves.
            member.Wait(() => member.Log.Contains("{" + other + "} [Quitter]"), "the member's group panel");
            // The leader, not the member, leaves here.
            Program.Act("click Quitter");
            Client.StepUntil(() => data.group == null, "no group");
            Assert.False(data.uData.player.IsChef);
            Assert.True(data.panel.noGroup.gameObject.activeInHierarchy);
            // The member's panel now shows the group name, prestige "0" and only his own entry.
            member.Wait(() => member.Log.Contains("GroupPanel \"\"" + name + "\"\" \"0\" {" + other + "} [Quitter]"), "the member alone");
            // Leadership passed to the remaining member: he is chef in the same group.
            Assert.Equal(1, Db.Value("SELECT chef FROM utilisateur WHERE login = @p0 AND id_Groupe = (SELECT id FROM groupe WHERE nom = @p1)", other, name));
            // An id_Groupe of -1 is how these tests read "no group".
            Assert.Equal(-1, Db.Value("SELECT id_Groupe FROM utilisateur WHERE login = @p0", data.uData.player.Name));
        }
    }

    [Fact]
    public void TheMemberEditsTheDescriptionAndTheLeaderKicksHim()
    {
        using (new HostProcess())
        using (var member = new HostProcess("client", "[lobby] LogIn"))
        {
            GroupData data = Lead("grki", out string name);
            string other = Join(member, data, name);
            // The member, not the leader, edits the description, and the change must reach the
            // leader.
            member.Send("click Mon groupe", "click Modifier", "type groupdesc Une autre bande");
            member.Wait(() => member.Log.Contains("<groupdesc> [Valider]"), "the member's description field");
            // As in GroupJoinTests, the other process gets a fixed pause instead of a wait on its
            // field.
            System.Threading.Thread.Sleep(500);
            member.Send("click Valider");
            Client.StepUntil(() => data.group.description == "Une autre bande", "the new description");
            Assert.Equal("Une autre bande", data.panel.description.content.text);
            Client.StepUntil(() => Db.Value("SELECT COUNT(*) FROM groupe WHERE nom = @p0 AND description = 'Une autre bande'", name) == 1, "the description written");

            Program.Act("click Exclure");
            // The only member sat in slot 1, so an empty slot 1 means the kick went through.
            Client.StepUntil(() => data.group.listMembres[1] == "", "the member gone");
            member.Wait(() => member.Log.Contains("GroupPanel [Nouveau]"), "the member without a group");
            Assert.Equal(-1, Db.Value("SELECT id_Groupe FROM utilisateur WHERE login = @p0", other));
            // The leader keeps his group and stays chef after the kick.
            Assert.Equal(data.group.id, Db.Value("SELECT id_Groupe FROM utilisateur WHERE login = @p0 AND chef = 1", data.uData.player.Name));
        }
    }

    [Fact]
    public void ThePrestigeTheJournalAndAMailToAllReachTheMembers()
    {
        // Declared outside the first using so the second lobby start can log in as the leader and
        // compare the stored prestige.
        string leader;
        long sum;
        using (new HostProcess())
        using (var member = new HostProcess("client", "[lobby] LogIn"))
        {
            GroupData data = Lead("grpr", out string name);
            leader = data.uData.player.Name;
            Assert.Equal(0, data.group.prestige);
            // The leader is passed as parrain, so the new member registers sponsored by him.
            string other = Join(member, data, name, leader);
            Assert.Equal(5, Db.Value("SELECT prestige FROM utilisateur WHERE login = @p0", leader));
            // The expected group prestige is the sum of its members' stored prestige; the client
            // value and the panel text must both equal it.
            sum = Db.Value("SELECT SUM(prestige) FROM utilisateur WHERE id_Groupe = @p0", data.group.id);
            Assert.Equal(sum, data.group.prestige);
            Assert.Equal(sum.ToString(), data.panel.prestige.content.text);
            member.Send("click Mon groupe");
            // The member sees the same sum, with the leader listed before himself.
            member.Wait(() => member.Log.Contains("GroupPanel \"\"" + name + "\"\" \"" + sum + "\" {" + leader + "} {" + other + "}"), "the group's prestige at the member");

            member.Wait(() => member.Log.Contains("(Un membre a rejoint le groupe. : " + other + ")"), "the journal at the member");
            QuestData quests = Object.FindObjectOfType<QuestData>();
            // The leader's journal must hold event 1001 from the member, and the assertion below
            // requires event 1000 from the leader himself.
            Client.StepUntil(() => quests.evenements.Exists(e => e.evenement.id == 1001 && e.joueurOrigine == other), "the journal at the leader");
            Assert.Contains(quests.evenements, e => e.evenement.id == 1000 && e.joueurOrigine == leader);

            Program.Act("click Écrire au groupe");
            Client.StepUntil(() => Client.Shows("MessageriePanel"), "the mail form");
            // The recipients field is prefilled with every member, semicolon-separated, in slot
            // order.
            Assert.Equal(leader + ";" + other, data.panel.mPanel.destinataires.text);
        }
        // The lobby's next start reads the group's prestige from the database.
        using (new HostProcess())
        {
            Client.Connect();
            Assert.Null(Client.LogIn(leader, "secret1"));
            GroupData data = Object.FindObjectOfType<GroupData>();
            foreach (string line in new[] { "click Groupe", "click Mon groupe" }) Program.Act(line);
            Client.StepUntil(() => data.group != null && Client.Shows("GroupPanel"), "the group after a restart");
            // After a restart the panel shows the same sum, so the prestige came back from the
            // database.
            Assert.Equal(sum.ToString(), data.panel.prestige.content.text);
        }
    }

    [Fact]
    public void TheLeaderInvitesAPlayerWhoAcceptsByMail()
    {
        using (new HostProcess())
        using (var member = new HostProcess("client", "[lobby] LogIn"))
        {
            GroupData data = Lead("grin", out string name);
            string other = Client.NewLogin("grim"), subject = "Invitation dans le groupe " + name;
            member.Send("click Français", "click Érudit");
            member.Send(Client.CreateLines(other, "secret1"));
            member.Wait(() => member.Log.Contains("[lobby] Game"), "the player in the game");
            foreach (string line in new[] { "click Joueur", "click Joueurs", "type search " + other }) Program.Act(line);
            // Waits until the users panel shows and Engine.Drawn reports 3 for allUserPanel.
            Client.StepUntil(() => Client.Shows("UsersPanel") && Engine.Drawn(data.uData.allUserPanel).Count == 3, "the player alone in the list");
            Program.Act("click " + other);
            Client.StepUntil(() => Client.Shows("UserInfoPanel"), "the player's profile");
            // The searched player is still in no group, so his profile offers the invitation.
            Assert.True(Object.FindObjectOfType<UserInfoPanel>().invite.gameObject.activeInHierarchy);
            Program.Act("click Inviter");
            MessageriePanel mails = data.panel.mPanel;
            Client.StepUntil(() => Client.Shows("MessageriePanel"), "the invitation mail");
            Assert.Equal(other, mails.destinataires.text);
            Assert.Equal(subject, mails.objet.text);
            Program.Act("type mailtexte Viens donc");
            // Waits for the text to land before sending, so the mail does not go out with an empty
            // body.
            Client.StepUntil(() => mails.contenu.content.text == "Viens donc", "the text in its field");
            Program.Act("click Expédier");
            // Any non-empty error label means the lobby answered; the row check below tells
            // whether the invitation was stored.
            Client.StepUntil(() => mails.error.content.text != "", "the lobby's answer");
            // An invitation is stored as a demandeARejoindre row tying the invited player to this
            // group.
            Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM demandeARejoindre d JOIN utilisateur u ON u.id = d.id_utilisateur WHERE u.login = @p0 AND d.id_groupe = @p1", other, data.group.id));

            member.Wait(() => member.Log.Contains("[mail] " + data.uData.player.Name + " : " + subject), "the invitation at the player");
            // The mail is opened by its upper-cased subject and its sender.
            member.Send("click Joueur", "click Courrier", "click " + subject.ToUpper() + " De : " + data.uData.player.Name);
            member.Wait(() => member.Log.Contains("[Accepter] [Refuser]"), "the invitation opened");
            member.Send("click Accepter");
            Client.StepUntil(() => data.group.listMembres[1] == other, "the player in the group");
            member.Wait(() => member.Log.Contains("[chat] Info: Vous avez rejoint le groupe " + name), "the player in the group");
            Assert.Equal(data.group.id, Db.Value("SELECT id_Groupe FROM utilisateur WHERE login = @p0", other));
            // Accepting consumes the invitation row.
            Assert.Equal(0, Db.Value("SELECT COUNT(*) FROM demandeARejoindre d JOIN utilisateur u ON u.id = d.id_utilisateur WHERE u.login = @p0", other));
        }
    }

    // This client's new account (Aventurier) and its new group, its panel open; the group's name.
    static GroupData Lead(string prefix, out string name)
    {
        Client.EnterWithNewAccount(prefix);
        GroupData data = Object.FindObjectOfType<GroupData>();
        name = Client.NewLogin("Bande ");
        foreach (string line in new[] { "click Groupe", "click Mon groupe", "click Nouveau", "type groupname " + name }) Program.Act(line);
        // A lambda cannot capture an out parameter, so the name is copied into a local first.
        string n = name;
        // Créer is clicked only once the field holds the whole name.
        Client.StepUntil(() => data.panel.createNameTF.content.text == n, "the name in its field");
        Program.Act("click Créer");
        Client.StepUntil(() => data.group != null, "the group");
        return data;
    }

    // The other client's new account (Érudit, sponsored by parrain) asks to join from the groups' list; this leader accepts. Its login.
    static string Join(HostProcess member, GroupData data, string name, string parrain = "")
    {
        string login = Client.NewLogin("grme");
        // The parrain field is typed even when empty, so both kinds of registration take the same
        // path.
        member.Send("click Français", "click Érudit", "type parrain " + parrain);
        member.Send(Client.CreateLines(login, "secret1"));
        member.Wait(() => member.Log.Contains("[lobby] Game"), "the member in the game");
        member.Send("click Groupe", "click Groupes", "type groupsearch " + name);
        member.Wait(() => member.Log.Contains("{" + name + "} <groupsearch>"), "the group in the member's list");
        member.Send("click " + name);
        member.Wait(() => member.Log.Contains("[Rejoindre]"), "the group's info");
        member.Send("click Rejoindre");
        // The request must reach the leader's in-process group before he accepts it.
        Client.StepUntil(() => data.group.listDemandes.Contains(login), "the request");
        Program.Act("click Accepter");
        // A new group has only the leader in slot 0, so the joiner lands in slot 1.
        Client.StepUntil(() => data.group.listMembres[1] == login, "the member in the group");
        member.Wait(() => member.Log.Contains("[chat] Info: Vous avez rejoint le groupe " + name), "the member in the group");
        return login;
    }
}
