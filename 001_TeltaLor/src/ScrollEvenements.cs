/*
 * Lists the QuestData events in reverse list order inside a drag-scrollable view, each row wrapped
 * and sized to its text. Row heights are only known while drawing. So DrawUI stores the total in
 * prevHeight, and the next UpdateEx uses it for the view rectangle. As a result, the scrollable
 * size lags the text by one frame.
 */
using UnityEngine;

public class ScrollEvenements : UIControl {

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

    private bool scrollMouse;
    private Vector3 startMousePosition;
    private Vector2 originalScroll;

    /// <summary>
    /// Total content height from the last draw; 1 before anything has been drawn.
    /// </summary>
    private float prevHeight = 1;

    private float scrollFactor = -.5f;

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
    public override void UpdateEx()
    {
        // Uses the height measured during the previous DrawUI.
        viewRect = new Rect(0, 0, panelWidth, prevHeight);
        if (Input.GetMouseButtonDown(0) && mouseStates.isMouseOver == true)
        {
            scrollMouse = true;
            startMousePosition = Input.mousePosition;
            originalScroll = scrollValue;
        }
        if (Input.GetMouseButtonUp(0))
            scrollMouse = false;

        if (scrollMouse == true)
        {
            Vector3 offset = startMousePosition - Input.mousePosition;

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
        float currentHeight = 0;
        GUI.skin = overrideSkin.skin;
        scrollValue = GUI.BeginScrollView(rect, scrollValue, viewRect, scrollStyle, scrollStyle);

        float curHeight = 0;
        // Walks the list from the end, so the last element is drawn at the top.
        for (int i = data.evenements.Count - 1; i >= 0; i--)
        {
            GUIContent cont = new GUIContent("Le " + data.evenements[i].date.ToShortDateString() + " à " + data.evenements[i].date.ToShortTimeString() + " : " + data.evenements[i].evenement.description[LanguageManager.currentID] + " (" + data.evenements[i].joueurOrigine + ")");
            // CalcHeight wraps the text at panelWidth, so long descriptions get taller rows;
            // panelHeight is not used here.
            currentHeight = menuStyle.CalcHeight(cont, panelWidth);
            GUI.Label(new Rect(0, curHeight, panelWidth, currentHeight), cont, menuStyle);
            // Each row advances by its height plus the spacing: rows of 40 and 60 with spacing 2
            // give a total of 104.
            curHeight += currentHeight;
            curHeight += spaced;
        }
        prevHeight = curHeight;
        GUI.EndScrollView();
    }
}
