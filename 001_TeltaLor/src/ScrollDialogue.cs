/*
 * Scrollable, auto-laid-out label that shows the text field. It scrolls by press-and-drag like the
 * other scroll controls. It can also reset its scroll and switch the control height between 58 and
 * 210.
 */
using UnityEngine;

public class ScrollDialogue : UIControl {

    public float panelHeight = 40;
    public float panelWidth = 500;
    public float spaced = 2;

    public QuestData data;
    public QuestPanelManager panel;
    private Rect viewRect;
    private Vector2 scrollValue = new Vector2(0, 0);
    /// <summary>
    /// Heights written to size.y by MinimizeDialogue and MaximizeDialogue.
    /// </summary>
    private float minHeight = 58;
    private float maxHeight = 210;

    public GUIStyle scrollStyle;
    public GUIStyle scrollBGStyle;

    public string nameMenuStyle;
    public GUIStyle menuStyle;

    public string nameSelectedStyle;
    public GUIStyle selectedStyle;

    public string text;

    private bool scrollMouse;
    private Vector3 startMousePosition;
    private Vector2 originalScroll;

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
        // A drag starts only over the control. The offset from the press point, times -0.5, is
        // added to the scroll saved at the press.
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


        // GUILayout sizes the scroll content from the label text, so no view rectangle is computed
        // here.
        GUILayout.BeginArea(rect);
        scrollValue = GUILayout.BeginScrollView(scrollValue, scrollStyle, scrollStyle); 
        GUILayout.Label(text, menuStyle);
        GUILayout.EndScrollView();

        GUILayout.EndArea();
    }

    public void ResetScroll()
    {
        // Returns the view to the top-left of the text.
        scrollValue.x = 0;
        scrollValue.y = 0;
    }

    public void MaximizeDialogue()
    {
        // Only the height changes; the width stays as it is.
        size.y = maxHeight;
    }

    public void MinimizeDialogue()
    {
        size.y = minHeight;
    }

}
