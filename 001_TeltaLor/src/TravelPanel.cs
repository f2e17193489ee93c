/*
 * Fills the radio list with one "monument : name" entry in the current language for each reachable
 * location, every time the panel is enabled. Teleportation travels to the location at the selected
 * index and then closes the panel. EnableTravel switches the menu button on or off and closes the
 * panel when travel is disabled.
 */
using UnityEngine;

public class TravelPanel : MonoBehaviour
{

    public GUI_Panel panel;
    public ScrollRadio choice;
    public UIButton menuButton;
    public QuestData qData;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        choice.contentList.Clear();
        for (int i = 0; i < qData.ReachableLocations.Count; i++)
        {
            choice.contentList.Add(new GUIContent(qData.ReachableLocations[i].monument[LanguageManager.currentID] + " : " + qData.ReachableLocations[i].name[LanguageManager.currentID]));
        }
    }

    public void EnableTravel(bool enable)
    {
        menuButton.localEnableState = enable;
        if (!enable)
        {
            GUIManager.Instance.ClosePanel(panel);
        }
    }

    public void Teleportation()
    {

        // The selected index matches ReachableLocations because Refresh adds the entries in the
        // same order.
        qData.TeleportVers(choice.SelectedButton);
        GUIManager.Instance.ClosePanel(panel);
    }
}
