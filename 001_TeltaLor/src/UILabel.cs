/*
 * Label control that draws content with currentStyle over rect.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UILabel : UIControl {

	public bool estimateHeight;
	public float estimatedHeight;

	public override void StartEx() {

	}

	public override void OnEnableEx ()
	{
	}

	public override void OnDisableEx ()
	{
	}

	public override void LoadKeycontentEx ()
	{
	}

	public override void UpdateEx(){
	}

	public override void OnGUI_Unique() {
		Draw();
	}

	protected override void DrawUI() {
		GUI.Label(rect, content, currentStyle);
	}
	
	/// <summary>
	/// Sets size.y to the style's height for the content at the current rect width. That size
	/// change makes rect rebuild on its next read.
	/// </summary>
	public void Estimate()
	{
		// just tweak it..., in some cases value is different - ex: hud chat
		if (estimateHeight) {
			estimatedHeight = currentStyle.CalcHeight(content, rect.width);
			size.y = estimatedHeight;
		}
	}
}
