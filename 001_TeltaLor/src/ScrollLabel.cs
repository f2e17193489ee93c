/*
 * Scrollable text label that sizes its content to the text. DrawUI measures content with
 * currentStyle at the control width minus 20, draws it, and stores the height in prevHeight. The
 * next UpdateEx builds the view rectangle from that height and handles press-and-drag scrolling.
 * ExecuteInEditMode makes it run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScrollLabel : UIControl
{
    public GUIStyle labelStyle;
    public string nameLabelStyle;

    public float estimatedHeight = 0;

    private Rect viewRect;

    private bool scrollMouse;
    private Vector3 startMousePosition;
    private Vector2 originalScroll;

    private Vector2 scrollValue = new Vector2();

    /// <summary>
    /// Text height from the last draw; 1 before the first draw.
    /// </summary>
    private float prevHeight = 1;

    private float scrollFactor = -.5f;

    public override void StartEx()
    {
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
        // The view is 20 narrower than the control, matching the width used to measure and draw
        // the text.
        viewRect = new Rect(0, 0, size.x - 20, prevHeight);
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
        // Measured before drawing, so the label fits the current text, while the view rectangle
        // from UpdateEx still uses the previous value.
        prevHeight = currentStyle.CalcHeight(content, size.x - 20);
        scrollValue = GUI.BeginScrollView(rect, scrollValue, viewRect);
        GUI.Label(new Rect(0, 0, size.x - 20, prevHeight), content, currentStyle);
        GUI.EndScrollView();
    }
}
