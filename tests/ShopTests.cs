using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The shop (P50) and the inventory (P51): the catalogue shown by the player's class, gender, écus and prestige,
// a purchase written and its écus taken, the lobby's refusals; an object examined (its event), clothes and an
// accessory worn and taken off, the avatar dressed, and what is worn found again at the next login.
public class ShopTests
{
    static UserData User { get { return Object.FindObjectOfType<UserData>(); } }

    static List<string> Rows<T>() where T : MonoBehaviour { return Engine.Controls(Object.FindObjectOfType<T>()); }

    // "Joueur", then the menu's button, until the panel shows.
    static void Open(string button, string panel)
    {
        Program.Act("click Joueur");
        Program.Act("click " + button);
        Client.StepUntil(() => Client.Shows(panel), panel);
    }

    static void Buy(string row, int id)
    {
        Program.Act("click   " + row + " + Acheter 0écus");
        Client.StepUntil(() => User.player.objects.Contains(id), row + " bought");
    }

    static long Owned(string login, int id, string what = "COUNT(*)")
    {
        return Db.Value("SELECT " + what + " FROM possede_objet o JOIN utilisateur u ON u.id = o.id WHERE u.login = @p0 AND o.id_Objet_d_inventaire = @p1", login, id);
    }

    // A detail clicked (in the room or a list), its window's title; then closed.
    static string Detail(string click)
    {
        Program.Act("click " + click);
        Client.StepUntil(() => GUIManager.Instance.details.show, click + "'s window");
        string title = GUIManager.Instance.details.cTitle.text;
        Program.Act("click Fermer");
        Client.StepUntil(() => !GUIManager.Instance.details.show, "the window to close");
        return title;
    }

    static void Ok()
    {
        Client.StepUntil(() => Client.Shows("EndQuestBoxPanel"), "the quest box");
        Program.Act("click OK");
        Client.StepUntil(() => !Client.Shows("EndQuestBoxPanel"), "the box to close");
    }

    [Fact]
    public void APlayerSeesTheCatalogueAndBuysAShirtWithTheEcusOfHisFirstQuest()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("shop");
            Ok();
            Open("Boutique", "ShopPanel");
            Client.StepUntil(() => Rows<ScrollShopObjects>().Count > 0, "the catalogue");
            // A man adventurer: neither the women's scarf, another class's clothes, his own, nor a quest object;
            // the shirt wants écus, the cape prestige.
            Assert.Equal("[  CHAPEAU] [Acheter 0écus] [  CHEMISE BRODÉE] {Acheter 10écus} [  BOUSSOLE] [Acheter 0écus] [  CAPE DU HÉROS] {Acheter 0écus} [  GILET] [Acheter 0écus]",
                         string.Join(" ", Rows<ScrollShopObjects>()));
            foreach (string detail in new[] { "Fontaine", "Affiche" })
            {
                Client.StepUntil(() => GameObject.Find(detail).transform.GetComponentInChildren<UIButtonInteraction>().enabled, detail + "'s button");
                Detail(detail);
            }
            Ok();
            Client.StepUntil(() => User.player.Ecus == 10 && User.player.Prestige == 5, "the quest's écus and prestige");
            Client.StepUntil(() => Rows<ScrollShopObjects>().Contains("[Acheter 10écus]") && !Rows<ScrollShopObjects>().Contains("{Acheter 0écus}"), "the shirt and cape on sale");
            Assert.Equal("CHEMISE BRODÉE", Detail("  CHEMISE BRODÉE"));

            Program.Act("click Acheter 10écus");
            Client.StepUntil(() => User.player.objects.Contains(5) && User.player.Ecus == 0, "the shirt bought");
            Client.StepUntil(() => !Rows<ScrollShopObjects>().Contains("[  CHEMISE BRODÉE]"), "the shirt out of the catalogue");
            Client.StepUntil(() => Owned(login, 5) == 1, "the shirt written");
            Assert.Equal(0, Owned(login, 5, "equipe"));
            Assert.Equal(0, Db.Value("SELECT ecus FROM utilisateur WHERE login = @p0", login));
        }
    }

    // The lobby sells nothing the shop would not offer: too dear, too little prestige, another class's, a quest
    // object, one owned. Its replies come in order, so a refused purchase has been refused by the next one's.
    [Fact]
    public void TheLobbyRefusesWhatThePlayerCannotBuy()
    {
        using (new HostProcess())
        {
            string login = Client.EnterWithNewAccount("shno");
            ShopData shop = Object.FindObjectOfType<ShopData>();
            Client.StepUntil(() => shop.dBoutique.Count > 0, "the catalogue");
            foreach (int id in new[] { 5, 8, 17, 6, 31 }) User.BuyObject(shop.dBoutique[id]);
            User.BuyObject(shop.dBoutique[7]);
            Client.StepUntil(() => User.player.objects.Contains(7), "the compass bought");
            Assert.Equal(new List<int> { 31, 38, 42, 7 }, User.player.objects);
            Client.StepUntil(() => Owned(login, 7) == 1, "the compass written");
            Assert.Equal(4, Db.Value("SELECT COUNT(*) FROM possede_objet o JOIN utilisateur u ON u.id = o.id WHERE u.login = @p0", login));
            Assert.Equal(0, Db.Value("SELECT ecus FROM utilisateur WHERE login = @p0", login));
        }
    }

    // Wearing the waistcoat takes the jacket off (one top at a time); an accessory goes on and off; examining the
    // compass is its event. After a restart of the lobby, the next login finds the same clothes on.
    [Fact]
    public void APlayerExaminesAndWearsWhatHeBoughtAndWearsItAtTheNextLogin()
    {
        string login;
        using (new HostProcess())
        {
            login = Client.EnterWithNewAccount("inve");
            Open("Boutique", "ShopPanel");
            Buy("GILET", 9);
            Buy("BOUSSOLE", 7);
            Program.Act("click Inventaire");
            Client.StepUntil(() => Client.Shows("InventairePanel"), "the inventory");
            Assert.Equal("BOUSSOLE", Detail("  BOUSSOLE"));
            Client.StepUntil(() => Db.Value("SELECT COUNT(*) FROM realise_evenement e JOIN utilisateur u ON u.id = e.id_utilisateur WHERE u.login = @p0 AND e.id_evenement = 14", login) == 1, "the compass's event");

            Program.Act("click   GILET +");
            Program.Act("click   BOUSSOLE +");
            Client.StepUntil(() => Owned(login, 9, "equipe") == 1 && Owned(login, 7, "equipe") == 1, "the waistcoat and compass worn");
            Client.StepUntil(() => Client.Avatar.GetComponent<Customizer>().tops[2].activeInHierarchy, "the avatar in the waistcoat");
            Assert.Equal(0, Owned(login, 31, "equipe"));
            Assert.Equal(2, Db.Value("SELECT top FROM utilisateur WHERE login = @p0", login));
            Program.Act("click   BOUSSOLE +");
            Client.StepUntil(() => Owned(login, 7, "equipe") == 0, "the compass taken off");
            Assert.Equal("[  VESTE DE L'AVENTURIER] [+]_ [  PANTALON DE L'AVENTURIER] [+]x [  BOTTES DE L'AVENTURIER] [+]x [  GILET] [+]x [  BOUSSOLE] [+]_",
                         string.Join(" ", Rows<ScrollInventaire>()));
        }
        using (new HostProcess())
        {
            Client.Connect();
            Assert.Null(Client.LogIn(login, "secret1"));
            Client.StepUntil(() => Client.Avatar != null && Client.Avatar.GetComponent<Customizer>().tops[2].activeInHierarchy, "the avatar in the waistcoat");
            Open("Inventaire", "InventairePanel");
            Client.StepUntil(() => Rows<ScrollInventaire>().Count > 0, "the inventory's rows");
            Assert.Equal("[  BOUSSOLE] [+]_ [  GILET] [+]x [  VESTE DE L'AVENTURIER] [+]_ [  PANTALON DE L'AVENTURIER] [+]x [  BOTTES DE L'AVENTURIER] [+]x",
                         string.Join(" ", Rows<ScrollInventaire>()));
        }
    }
}
