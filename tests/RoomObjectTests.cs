using UnityEngine;
using Xunit;

// Interactive objects of room 1 (P52): their buttons shown by the player's class and events, their details with
// and without image, an object shown once an event is held.
public class RoomObjectTests
{
    static bool Near(string name)
    {
        UIButtonInteraction b = GameObject.Find(name).transform.GetComponentInChildren<UIButtonInteraction>();
        return b.show && b.enabled;
    }

    static bool LidShown { get { return GameObject.Find("Coffre_Ouvert").transform.GetChild(0).gameObject.activeInHierarchy; } }

    // A click on an object's button, its detail's title and image name ("" without); then closed.
    static string Detail(string label)
    {
        Client.ClickNear(label);
        DetailOpener d = GUIManager.Instance.details;
        Client.StepUntil(() => d.show, label + "'s window");
        string shown = d.cTitle.text + (d.content.image != null ? " (image " + d.content.image.name + ")" : "");
        Program.Act("click Fermer");
        Client.StepUntil(() => !d.show, "the window to close");
        return shown;
    }

    [Fact]
    public void AScholarSeesTheChestOnceTheFountainIsExaminedAndNeverTheStatue()
    {
        using (new HostProcess())
        {
            Client.Connect();
            Program.Act("click Érudit");
            Assert.Null(Client.CreateAccount(Client.NewLogin("erud"), "secret1"));
            Client.StepUntil(() => Client.Avatar != null && Near("Lanterne"), "the lantern's button");
            Assert.False(Near("Statue"));
            Assert.False(Near("Coffre"));
            Assert.False(LidShown);
            Assert.Equal("Lanterne", Detail("Lanterne"));
            Assert.Equal("Affiche du marché", Detail("Affiche"));
            Assert.Equal("Fontaine des Tisserands (image Fontaine)", Detail("Fontaine"));

            Client.StepUntil(() => Near("Coffre") && LidShown && !Near("Lanterne"), "the chest instead of the lantern");
            Assert.Equal("Coffre des marchands", Detail("Coffre"));

            Client.EnterWithNewAccount("aven");
            Assert.Equal("Statue du fondateur (image Statue)", Detail("Statue"));
        }
    }
}
