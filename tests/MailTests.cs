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
