using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Chat (P13-P16): a line sent on the World channel goes through the lobby to every client, one on the
// Group channel to the sender's group mates, one on the Room channel through the sender's avatar and the
// room's game instance to the players of that room (with a bubble over the sender); the channel toggles
// show one channel's lines at a time.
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
            other.Wait(() => other.Log.Contains("Owner Set!!!"), "the other player's avatar in room 1"); // else a second instance starts
            string login = Client.EnterWithNewAccount("chat");
            Client.StepUntil(() => Object.FindObjectOfType<PlayerProxy>() != null, "the other player's avatar");

            // Room is the channel at first; "Canal" goes to Group, then World, then Room again.
            foreach (string line in new[] { "click Chat", "click Canal", "click Canal", "type chat Bonjour le monde", "click Envoyer" }) Program.Act(line);
            Client.StepUntil(() => other.Log.Contains("[chat] World: " + login + "> Bonjour le monde"), "the world line");
            foreach (string line in new[] { "click Canal", "type chat Bonjour la salle", "click Envoyer" }) Program.Act(line);
            Client.StepUntil(() => other.Log.Contains("[chat] Room: " + login + "> Bonjour la salle"), "the room line");
        }
    }

    // A legend door whose zone is not in the room is left out of the keyword lookup, so a room line said away from
    // the other door (where players appear) still goes out.
    [Fact]
    public void ARoomLineGoesOutBesideADoorWithoutItsZone()
    {
        Db.Value("INSERT INTO porte_de_legende (id, id_depart, id_arrivee, ref_unity_depart, ref_unity_arrivee, motcle, ref_unity_zone_depart) "
                 + "VALUES (90, 1, 2, 'PorteLegende_Place', 'Arrivee_Legende', 'ailleurs', 'ZoneAbsente')");
        try
        {
            using (new HostProcess())
            {
                string login = Client.EnterWithNewAccount("zone");
                Vector3 away = new Vector3(-4, 0, 6), screen = Camera.main.WorldToViewportPoint(away);
                Program.Act(string.Format(CultureInfo.InvariantCulture, "point {0} {1}", screen.x * Screen.width, screen.y * Screen.height));
                Client.StepUntil(() => Vector3.Scale(Client.Avatar.transform.position - away, new Vector3(1, 0, 1)).magnitude < 0.1f, "the avatar away from the door");
                foreach (string line in new[] { "click Chat", "type chat Bonjour la porte", "click Envoyer" }) Program.Act(line);
                Client.StepUntil(() => Lines().Contains("Room: " + login + "> Bonjour la porte"), "the room line");
            }
        }
        finally { Db.Value("DELETE FROM porte_de_legende WHERE id = 90"); }
    }

    // A and C in room 1, B in room 2 and in a group A joins once in the game; C in no group.
    [Fact]
    public void ALineReachesTheRoomTheGroupOrEveryoneAsItsChannelSays()
    {
        string a = Client.NewLogin("cha"), b = Client.NewLogin("chb"), c = Client.NewLogin("chc");
        long group = Db.Value("INSERT INTO groupe (nom, description) VALUES (@p0, 'Une bande'); SELECT LAST_INSERT_ID()", "Bavards " + b);
        Account(a, 0, -1, 1);
        Account(b, 1, group, 2);
        Account(c, 2, -1, 1);
        using (new HostProcess())
        using (HostProcess inRoom2 = Player(b), inRoom1 = Player(c))
        {
            Client.Connect();
            Assert.Null(Client.LogIn(a, "secret1"));
            Client.StepUntil(() => Client.Avatar != null && Object.FindObjectOfType<PlayerProxy>() != null, "A's avatar and C's");
            GroupData data = Object.FindObjectOfType<GroupData>();
            uLobby.Lobby.RPC("AcceptJoinGroup", uLobby.LobbyPeer.lobby, (int)group, -1, true); // as the answer to an invitation mail
            Client.StepUntil(() => data.group != null, "A in B's group");

            // C's room line, filtered, reaches A with a bubble over C's avatar; C's group line (no group) goes nowhere.
            inRoom1.Send("click Chat", "type chat Salut salami", "click Envoyer");
            Client.StepUntil(() => Lines().Contains("Room: " + c + "> Salut ****"), "C's room line");
            Assert.True(Object.FindObjectOfType<PlayerProxy>().GetComponent<LocalChat>().iconeToDisplay.gameObject.activeInHierarchy);
            inRoom1.Send("click Canal");
            inRoom1.Send("type chat Seul salami", "click Envoyer");
            inRoom1.Send("click Canal");
            inRoom1.Send("type chat Fin", "click Envoyer");
            Client.StepUntil(() => Lines().Contains("World: " + c + "> Fin"), "C's world line");

            foreach (string line in new[] { "click Chat", "type chat Bonjour la salle", "click Envoyer" }) Program.Act(line);
            Client.StepUntil(() => Lines().Contains("Room: " + a + "> Bonjour la salle"), "A's own room line");
            Assert.True(Client.Avatar.GetComponent<LocalChat>().iconeToDisplay.gameObject.activeInHierarchy);
            foreach (string line in new[] { "click Canal", "type chat Bonjour le groupe salami", "click Envoyer" }) Program.Act(line);
            Client.StepUntil(() => Lines().Contains("Group: " + a + "> Bonjour le groupe ****"), "A's own group line");
            foreach (string line in new[] { "click Canal", "type chat Bonjour le monde", "click Envoyer" }) Program.Act(line);
            Client.StepUntil(() => Lines().Contains("World: " + a + "> Bonjour le monde"), "A's own world line");
            inRoom1.Wait(() => inRoom1.Log.Contains("[chat] World: " + a + "> Bonjour le monde"), "A's world line in room 1");
            inRoom2.Wait(() => inRoom2.Log.Contains("[chat] World: " + a + "> Bonjour le monde"), "A's world line in room 2");

            Assert.Contains("[chat] Room: " + a + "> Bonjour la salle", inRoom1.Log);
            Assert.DoesNotContain("Bonjour le groupe", inRoom1.Log);
            Assert.Contains("[chat] Group: " + a + "> Bonjour le groupe ****", inRoom2.Log);
            Assert.DoesNotContain("Bonjour la salle", inRoom2.Log);
            Assert.DoesNotContain("Salut", inRoom2.Log);
            Assert.DoesNotContain("Seul", Lines() + inRoom2.Log + inRoom1.Log);
        }
    }

    // An account in the database before the lobby loads them: its class, group (-1: none) and room.
    static void Account(string login, int classe, long group, int room)
    {
        Db.Value("INSERT INTO utilisateur (login, loginDisplay, mail, classe, mdp, description, chef, id_Groupe, id_lieu) "
            + "VALUES (@p0, @p0, CONCAT(@p0, '@example.org'), @p1, MD5('secret1SALT_KEY_PLACEHOLDER'), 'Bavard', @p2 <> -1, @p2, @p3)", login, classe, group, room);
    }

    // Another player's client, logged in once its avatar is in its room.
    static HostProcess Player(string login)
    {
        var p = new HostProcess("client", "[lobby] LogIn");
        p.Send("click Français", "type login " + login, "type password secret1", "click Se connecter");
        p.Wait(() => p.Log.Contains("Owner Set!!!"), login + "'s avatar");
        return p;
    }

    // The lines the client's chat holds, one a line as "<channel>: <text>".
    static string Lines() { return string.Join("\n", All().Select(l => l.canal + ": " + l.content.text)); }

    static LinkedList<ChatClient.MessageLine> All()
    {
        return (LinkedList<ChatClient.MessageLine>)typeof(ChatClient).GetField("allMsg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GUIManager.Instance.chat);
    }

    // The height of the chat's lines of these channels, each with the spacing after it.
    static float Height(params CanalID[] canals)
    {
        return All().Where(l => canals.Contains(l.canal)).Sum(l => l.height + GUIManager.Instance.chat.spacing);
    }

    // The toggles show the lines of one channel (and the info lines) and choose it as the one written to.
    [Fact]
    public void TheChannelTogglesShowOneChannelAtATime()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("chtg");
            ChatClient chat = GUIManager.Instance.chat;
            Program.Act("click Chat");
            Client.StepUntil(() => chat.displayed && chat.txtField.enabled, "the chat open");
            foreach (string line in new[] { "type chat Ici", "click Envoyer" }) Program.Act(line);
            Client.StepUntil(() => Lines().Contains("Room: " + login + "> Ici"), "the room line");
            // Local at first: the info and room lines; "Chat monde": the info and world lines, and the line goes to World.
            Assert.Equal(new[] { true, false, false }, new[] { chat.room_msg_enabled, chat.grp_msg_enabled, chat.world_msg_enabled });
            Assert.Equal(Height(CanalID.Info, CanalID.Room), chat.scrollbox.height);
            Toggle("Chat monde");
            Assert.Equal(new[] { false, false, true }, new[] { chat.room_msg_enabled, chat.grp_msg_enabled, chat.world_msg_enabled });
            Assert.Equal(CanalID.World, chat.currentCanal);
            foreach (string text in new[] { "Partout", "Encore" })
            {
                foreach (string line in new[] { "type chat " + text, "click Envoyer" }) Program.Act(line);
                Client.StepUntil(() => Lines().Contains("World: " + login + "> " + text), "the world line " + text);
            }
            Assert.Equal(Height(CanalID.Info, CanalID.World), chat.scrollbox.height);
            Toggle("Chat monde"); // the one on stays on
            Toggle("Chat groupe");
            Assert.Equal(new[] { false, true, false }, new[] { chat.room_msg_enabled, chat.grp_msg_enabled, chat.world_msg_enabled });
            Assert.Equal(CanalID.Group, chat.currentCanal);
            Assert.Equal(Height(CanalID.Info), chat.scrollbox.height);
            Toggle("Chat local");
            Assert.Equal(new[] { true, false, false }, new[] { chat.room_msg_enabled, chat.grp_msg_enabled, chat.world_msg_enabled });
            Assert.Equal(CanalID.Room, chat.currentCanal);
            Assert.Equal(Height(CanalID.Info, CanalID.Room), chat.scrollbox.height);

            Program.Act("click Fermer le chat");
            Client.StepUntil(() => !chat.displayed, "the chat closed");
            Assert.False(chat.txtField.enabled || chat.ok.enabled || chat.ferme.gameObject.activeInHierarchy);
            Assert.True(chat.ouvre.gameObject.activeInHierarchy);
        }
    }

    // A toggle's click: drawn at the next frame, its change sent at the one after.
    static void Toggle(string label)
    {
        Program.Act("click " + label);
        for (int i = 0; i < 3; i++) Engine.Step();
    }
}
