using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

// Write and send a mail (P33) through the mail panel to an online player, who gets it at once (P31): the lobby
// refuses an unknown recipient, then writes the mail and its recipient's reference and passes it on.
public class MailTests
{
    [Fact]
    public void APlayerWritesToAnOnlinePlayerWhoGetsTheMailAtOnce()
    {
        using (new HostProcess())
        using (var other = new HostProcess("client", "[lobby] LogIn"))
        {
            string to = Client.NewLogin("mlto");
            other.Send("click Français");
            other.Send(Client.CreateLines(to, "secret1"));
            other.Wait(() => other.Log.Contains("[lobby] Game"), "the other player in the game");

            string login = Client.EnterWithNewAccount("mail");
            MessageriePanel panel = Object.FindObjectOfType<MessagerieData>().panel;
            foreach (string line in new[] { "click Joueur", "click Courrier" }) Program.Act(line);
            Client.StepUntil(() => Client.Shows("MessageriePanel"), "the mail panel");
            const string sent = "SELECT COUNT(*) FROM messagerie m JOIN utilisateur u ON u.id = m.id_utilisateur_source WHERE u.login = @p0";

            Assert.Equal("Destinataire inconnu : personne", Send(panel, "personne", "Perdu", "Pour personne"));
            Assert.Equal(0, Db.Value(sent, login));

            string subject = "Salut " + to;
            Assert.Equal("Message envoyé.", Send(panel, to, subject, "Bonjour toi"));
            long mail = Db.Value(sent.Replace("COUNT(*)", "m.id") + " AND m.objet = @p1 AND m.corps_de_texte = 'Bonjour toi'", login, subject);
            Assert.Equal(1, Db.Value(sent, login));
            Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM message_ref r JOIN utilisateur u ON u.id = r.id_destinataire WHERE r.id_message = @p0 AND u.login = @p1 AND r.lu = 0", mail, to));
            other.Wait(() => other.Log.Contains("[mail] " + login + " : " + subject), "the mail at the other player");
        }
    }

    // Receive at login (P31), read (P32), delete (P34): the mails sent while the player was away are listed unread
    // ("Courrier" blinks); one read and one deleted are so in the database, and at the next login.
    [Fact]
    public void TheMailsSentWhileAwayAreListedAtLoginAndStayReadOrDeletedAtTheNext()
    {
        using (var lobby = new HostProcess())
        using (var other = new HostProcess("client", "[lobby] LogIn"))
        {
            string from = Client.NewLogin("mlfr");
            other.Send("click Français");
            other.Send(Client.CreateLines(from, "secret1"));
            other.Wait(() => other.Log.Contains("[lobby] Game"), "the other player in the game");
            string login = Client.EnterWithNewAccount("mlaw");
            Client.Connect();
            other.Send("click Joueur", "click Courrier");
            foreach (string subject in new[] { "Un", "Deux", "Trois" }) Write(other, login, subject, "Texte " + subject);

            lobby.Wait(() => lobby.Log.Contains(login + " log out"), "the player away");
            Assert.Null(Client.LogIn(login, "secret1"));
            MessagerieData data = Object.FindObjectOfType<MessagerieData>();
            Assert.Equal(new[] { "Deux", "Trois", "Un" }, Subjects(data.mailsReceivedUnRead, 3));
            Assert.Empty(data.mailsReceivedRead);
            Assert.True(GUIManager.Instance.toBlinkOnMessage[0].Blink);
            const string state = "SELECT r.{0} FROM message_ref r JOIN messagerie m ON m.id = r.id_message JOIN utilisateur u ON u.id = r.id_destinataire WHERE u.login = @p0 AND m.objet = @p1";

            MessageriePanel panel = Open();
            Program.Act("click UN De : " + from);
            Client.StepUntil(() => data.mailsReceivedRead.Count == 1, "the mail read");
            Assert.Equal("UN", panel.titreMail.content.text);
            Assert.Equal("Texte Un", panel.corpsDeTexte.content.text);
            Assert.StartsWith("De " + from + ", le ", panel.enTete.content.text);
            Assert.Equal(new[] { "Deux", "Trois" }, Subjects(data.mailsReceivedUnRead, 2));
            Client.StepUntil(() => Db.Value(string.Format(state, "lu"), login, "Un") == 1, "the mail read in the database");

            Program.Act("click DEUX De : " + from);
            Client.StepUntil(() => panel.currentMail.mailObject == "Deux" && panel.affichageMessage.gameObject.activeInHierarchy, "the second mail");
            Program.Act("click Supprimer");
            Client.StepUntil(() => Db.Value(string.Format(state, "supprime"), login, "Deux") == 1, "the mail deleted in the database");
            Assert.Equal(new[] { "Un" }, Subjects(data.mailsReceivedRead, 1));
            Assert.False(panel.affichageMessage.gameObject.activeInHierarchy);
            Assert.Equal(0, Db.Value(string.Format(state, "lu"), login, "Trois"));

            Client.Connect();
            lobby.Wait(() => lobby.Log.Split(new[] { login + " log out" }, System.StringSplitOptions.None).Length == 3, "the player away again");
            Assert.Null(Client.LogIn(login, "secret1"));
            data = Object.FindObjectOfType<MessagerieData>();
            Assert.Equal(new[] { "Trois" }, Subjects(data.mailsReceivedUnRead, 1));
            Assert.Equal(new[] { "Un" }, Subjects(data.mailsReceivedRead, 1));
        }
    }

    // Send to several players, reply to all, reply (P33), with the other player online and a third away: one mail
    // written for its recipients, each of whom has it (the online one at once); the replies go to the right ones.
    [Fact]
    public void AMailToTwoPlayersIsRepliedToAllThenReplied()
    {
        using (new HostProcess())
        using (var other = new HostProcess("client", "[lobby] LogIn"))
        {
            string to = Client.NewLogin("mlre");
            other.Send("click Français");
            other.Send(Client.CreateLines(to, "secret1"));
            other.Wait(() => other.Log.Contains("[lobby] Game"), "the other player in the game");
            other.Send("click Joueur", "click Courrier");
            string third = Client.EnterWithNewAccount("mltr"), login = Client.EnterWithNewAccount("mlsd");
            MessageriePanel panel = Open();
            // The recipients of a mail, by login (their prefixes order them).
            const string refs = "SELECT GROUP_CONCAT(u.login ORDER BY u.login) FROM message_ref r JOIN messagerie m ON m.id = r.id_message JOIN utilisateur s ON s.id = m.id_utilisateur_source JOIN utilisateur u ON u.id = r.id_destinataire WHERE s.login = @p0 AND m.objet = @p1";

            Assert.Equal("Message envoyé.", Send(panel, to + "; " + third, "Nouvelles", "Pour vous deux"));
            Assert.Equal(to + "," + third, Db.Text(refs, login, "Nouvelles"));
            Assert.Equal(1, Db.Value("SELECT COUNT(*) FROM messagerie m JOIN utilisateur u ON u.id = m.id_utilisateur_source WHERE u.login = @p0", login));
            other.Wait(() => other.Log.Contains("[mail] " + login + " : Nouvelles"), "the mail at the other player");

            other.Send("click NOUVELLES De : " + login, "click Répondre à tous", "type mailtexte Bien reçu");
            Thread.Sleep(500);
            other.Send("click Expédier");
            MessagerieData data = Object.FindObjectOfType<MessagerieData>();
            Assert.Equal(new[] { "Re:Nouvelles" }, Subjects(data.mailsReceivedUnRead, 1));
            Assert.Equal(login + "," + third, Db.Text(refs, to, "Re:Nouvelles"));

            Program.Act("click RE:NOUVELLES De : " + to);
            Client.StepUntil(() => panel.currentMail != null && panel.affichageMessage.gameObject.activeInHierarchy, "the reply");
            Assert.Equal("Bien reçu", panel.corpsDeTexte.content.text);
            // A mail come in live is read under the reference the lobby gave it: the player's, not the third's.
            Client.StepUntil(() => Db.Text(refs.Replace("u.login ORDER", "r.lu ORDER"), to, "Re:Nouvelles") == "1,0", "the reply read in the database");
            Program.Act("click Répondre");
            Client.StepUntil(() => panel.destinataires.content.text == to && panel.objet.content.text == "Re:Re:Nouvelles", "the reply form");
            Program.Act("type mailtexte Parfait");
            Client.StepUntil(() => panel.contenu.content.text == "Parfait", "the text in its field");
            panel.error.content.text = "";
            Program.Act("click Expédier");
            Client.StepUntil(() => panel.error.content.text == "Message envoyé.", "the reply sent");
            Assert.Equal(to, Db.Text(refs, login, "Re:Re:Nouvelles"));
            other.Wait(() => other.Log.Contains("[mail] " + login + " : Re:Re:Nouvelles"), "the reply at the other player");
        }
    }

    // The recipients (P33): up to ten logins, apart by "," or ";", spaces and case aside (a login may repeat);
    // eleven, or an unknown one among them, and nothing is written.
    [Fact]
    public void AMailGoesToUpToTenKnownLoginsApartByCommasOrSemicolons()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("mlrc");
            MessageriePanel panel = Open();
            const string refs = "SELECT COUNT(*) FROM message_ref r JOIN messagerie m ON m.id = r.id_message JOIN utilisateur u ON u.id = m.id_utilisateur_source WHERE u.login = @p0";

            Assert.Equal("Trop de destinataires.", Send(panel, string.Join(",", Repeat(login, 11)), "Onze", "Trop"));
            Assert.Equal("Destinataire inconnu : personne", Send(panel, login + ";personne", "Deux", "Un de trop"));
            Assert.Equal(0, Db.Value(refs, login));

            Assert.Equal("Message envoyé.", Send(panel, login.ToUpper() + " , " + login + ";" + login, "Trois", "A moi"));
            Assert.Equal(3, Db.Value(refs, login));
            Assert.Equal("Message envoyé.", Send(panel, string.Join(", ", Repeat(login, 10)), "Dix", "A moi"));
            Assert.Equal(13, Db.Value(refs, login));
            Assert.Equal(2, Db.Value(refs.Replace("COUNT(*)", "COUNT(DISTINCT m.id)"), login));
            Assert.Equal(13, Subjects(Object.FindObjectOfType<MessagerieData>().mailsReceivedUnRead, 13).Length);
        }
    }

    static string[] Repeat(string login, int n)
    {
        var l = new string[n];
        for (int i = 0; i < n; i++) l[i] = login;
        return l;
    }

    // The subjects of a list in alphabetical order (the lobby sends a login's mails in the database's order), once it
    // holds n mails (and a moment after, for any more).
    static string[] Subjects(List<SelleDex.InternMail> mails, int n)
    {
        Client.StepUntil(() => mails.Count >= n, n + " mails");
        for (int i = 0; i < 20; i++) Engine.Step();
        List<string> l = mails.ConvertAll(m => m.mailObject);
        l.Sort(System.StringComparer.Ordinal);
        return l.ToArray();
    }

    // The mail panel, from the user menu.
    static MessageriePanel Open()
    {
        foreach (string line in new[] { "click Joueur", "click Courrier" }) Program.Act(line);
        Client.StepUntil(() => Client.Shows("MessageriePanel"), "the mail panel");
        return Object.FindObjectOfType<MessagerieData>().panel;
    }

    // From another client's open mail panel: "Écrire", the recipients, subject and text, "Expédier", until it says sent.
    static void Write(HostProcess client, string dest, string subject, string text)
    {
        int sent = client.Log.Split(new[] { "[log] Message envoyé." }, System.StringSplitOptions.None).Length;
        client.Send("click Écrire", "type maildest " + dest, "type mailobjet " + subject, "type mailtexte " + text);
        Thread.Sleep(500);
        client.Send("click Expédier");
        client.Wait(() => client.Log.Split(new[] { "[log] Message envoyé." }, System.StringSplitOptions.None).Length > sent, "the mail sent");
    }

    // "Écrire", the recipient, subject and text, then "Expédier" once the fields hold them; the panel's message.
    static string Send(MessageriePanel panel, string dest, string subject, string text)
    {
        Program.Act("click Écrire");
        Program.Act("type maildest " + dest);
        Program.Act("type mailobjet " + subject);
        Program.Act("type mailtexte " + text);
        Client.StepUntil(() => panel.destinataires.content.text == dest && panel.contenu.content.text == text, "the mail in its fields");
        panel.error.content.text = "";
        Program.Act("click Expédier");
        Client.StepUntil(() => panel.error.content.text != "", "the lobby's answer");
        return panel.error.content.text;
    }
}
