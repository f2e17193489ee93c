/*
 * Draws a plain GUI box with the control's content and current style over its rect; every
 * lifecycle hook is empty.
 */
using UnityEngine;


[ExecuteInEditMode]
public class UIBox : UIControl
{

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

    }

    public override void OnGUI_Unique()
    {
        Draw();
    }
    protected override void DrawUI()
    {
        GUI.Box(rect, content, currentStyle);
    }
}
