/*
 * Immediate-mode GUI list of the QuestData events under a fixed "Dernières actions :" header,
 * inside a scroll view that can also be dragged with the mouse. UpdateEx sizes the scrollable area
 * from the event count and turns a left-button drag begun over the control into a vertical scroll
 * offset. DrawUI, reached from OnGUI_Unique through Draw, lays out one fixed-height row per event.
 * SetContent only stores a title, description and texture.
 */
using UnityEngine;

public class ScrollDetail : UIControl {

    public float panelHeight = 40;
    public float panelWidth = 500;
    public float spaced = 2;

    public QuestData data;
    public GroupPanel panel;
    private Rect viewRect;
    private Vector2 scrollValue = new Vector2();

    public GUIStyle scrollStyle;
    public GUIStyle scrollBGStyle;

    public string nameMenuStyle;
    public GUIStyle menuStyle;

    public Texture2D tex;
    public string description;
    public string title;

    private bool scrollMouse;
    private Vector3 startMousePosition;
    private Vector2 originalScroll;

    /// <summary>
    /// Half a scroll unit per pixel, negated. Input.mousePosition grows upward, so dragging up 100
    /// px adds 50 to scrollValue.y.
    /// </summary>
    private float scrollFactor = -.5f;

    /// <summary>
    /// Styles are looked up by name in the override skin; nameMenuStyle must name a style there.
    /// </summary>
    public override void StartEx()
    {
        scrollStyle = overrideSkin.skin.GetStyle("verticalscrollbar");
        scrollBGStyle = overrideSkin.skin.GetStyle("verticalscrollbarthumb");
        menuStyle = overrideSkin.skin.GetStyle(nameMenuStyle);
    }
    public override void OnEnableEx()
    {
    }
    public override void OnDisableEx()
    {
    }
    public override void LoadKeycontentEx()
    {

    }
    public void SetContent(string titre, string descr, Texture2D text2d)
    {
        tex = text2d;
        title = titre;
        description = descr;
    }
    public override void UpdateEx()
    {
        // One row per event plus one for the header: 3 events with height 40 and spacing 2 give 4
        // * 42 = 168.
        viewRect = new Rect(0, 0, panelWidth, (panelHeight + spaced) * (data.evenements.Count + 1));
        // Only a press over the control starts a drag, but a release anywhere ends it.
        if (Input.GetMouseButtonDown(0) && mouseStates.isMouseOver == true)
        {
            scrollMouse = true;
            startMousePosition = Input.mousePosition;
            originalScroll = scrollValue;
        }
        if(Input.GetMouseButtonUp(0))
            scrollMouse = false;

        if (scrollMouse == true)
        {

            Vector3 offset = startMousePosition - Input.mousePosition;

            // The offset is applied to the scroll saved at press time, not added up frame by
            // frame, so the content follows the pointer.
            scrollValue = originalScroll;
            scrollValue.y += offset.y * scrollFactor;
        }
    }
    public override void OnGUI_Unique()
    {
        Draw();
    }
    protected override void DrawUI()
    {
        GUI.skin = overrideSkin.skin;
        // BeginScrollView returns the position after scroll-bar input, so the bars and the drag
        // share scrollValue.
        scrollValue = GUI.BeginScrollView(rect, scrollValue, viewRect, scrollStyle, scrollStyle);

        float currentY = 0;

        GUI.Label(new Rect(0, currentY, panelWidth, panelHeight), "Dernières actions :", menuStyle);
        for (int i = 0; i < data.evenements.Count; i++)
        {
            // Rows start one step below the header: y = 42, 84, 126 with the defaults.
            currentY = currentY + panelHeight + spaced;
            GUI.Label(new Rect(0, currentY, panelWidth, panelHeight), "Le " + data.evenements[i].date.ToShortDateString() + " à " + data.evenements[i].date.ToShortTimeString() + " : " + data.evenements[i].evenement.description[LanguageManager.currentID] + " (" + data.evenements[i].joueurOrigine + ")", currentStyle);
        }
        GUI.EndScrollView();
    }
}
