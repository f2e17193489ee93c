/*
 * Lists the pending join requests from data.group.listDemandes. Each row shows the upper-cased
 * player name with Accepter and Refuser buttons that pass the list index to GroupData. UpdateEx
 * sizes the view from the count of non-empty names and handles drag scrolling. DrawUI draws every
 * entry of the list. ExecuteInEditMode makes it run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScrollGroupRequest : UIControl {

    public float panelHeight = 40;
    public float panelWidth = 500;
    public float spaced = 2;

    public GroupData data;
    public MessageriePanel panel;
    private Rect viewRect;
    private Vector2 scrollValue = new Vector2();

    public GUIStyle scrollStyle;
    public GUIStyle scrollBGStyle;

    public string nameMenuStyle;
    public GUIStyle menuStyle;

    public string nameSelectedStyle;
    public GUIStyle selectedStyle;

    public bool readMails = true;

    private bool scrollMouse;
    private Vector3 startMousePosition;
    private Vector2 originalScroll;

    private GUIStyle arrowListStyle;
    private GUIStyle labelTextStyle;

    /// <summary>
    /// Reference to the request list taken in UpdateEx; DrawUI indexes it directly.
    /// </summary>
    private System.Collections.Generic.List<string> requestNames;

    private float scrollFactor = -.5f;

    public override void StartEx()
    {
        scrollStyle = overrideSkin.skin.GetStyle("verticalscrollbar");
        scrollBGStyle = overrideSkin.skin.GetStyle("verticalscrollbarthumb");
        menuStyle = overrideSkin.skin.GetStyle(nameMenuStyle);
        arrowListStyle = overrideSkin.skin.GetStyle("arrowList");
        labelTextStyle = overrideSkin.skin.GetStyle("blackText24");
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
        int count = 0;

        requestNames = data.group.listDemandes;

        // Only non-empty names count toward the view height: 4 entries with one empty give 3 * 42
        // = 126.
        for (int i = 0; i < requestNames.Count; i++)
        {
            if (!string.IsNullOrEmpty(requestNames[i]))
            {
                count++;
            }
        }

        viewRect = new Rect(0, 0, panelWidth, (panelHeight + spaced) * (count));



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
        GUI.skin = overrideSkin.skin;
        scrollValue = GUI.BeginScrollView(rect, scrollValue, viewRect, scrollStyle, scrollStyle);

        // une ligne par demande d'adhésion : le joueur, accepter ou refuser
        float currentY = 0;
        // Draws one row per list entry, including empty ones.
        for (int i = 0; i < requestNames.Count; i++)
        {
            GUI.Box(new Rect(6, currentY + 6, 20, 20), content, arrowListStyle);
            GUI.Label(new Rect(30, currentY + 6, panelWidth - 20, 20), requestNames[i].ToUpper(), labelTextStyle);
            // The buttons sit 220 and 110 px in from panelWidth and are 100 wide. With 500 they
            // span 280 to 380 and 390 to 490.
            if (GUI.Button(new Rect(panelWidth - 220, currentY + 6, 100, 30), "Accepter", menuStyle))
            {
                // Accept and refuse identify the request by its index i in the list.
                data.AcceptGroupRequest(i);
            }
            if (GUI.Button(new Rect(panelWidth - 110, currentY + 6, 100, 30), "Refuser", menuStyle))
            {
                data.RefuseGroupRequest(i);
            }
            // Fixed row pitch of panelHeight plus spaced.
            currentY = currentY + (panelHeight + spaced);
        }
        GUI.EndScrollView();
    }
}
