/*
 * Control that opens a GUI.Window with id WindowID over rect, titled with content. Its
 * OnGUI_Unique is empty, so Draw is not called from here, and DrawWindow draws no contents.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIWindow : UIControl {

	public int WindowID = 1;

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

	public override void UpdateEx() {
	}
	
	public override void OnGUI_Unique() {
	}
	
	protected override void DrawUI() {
		GUI.Window(WindowID, rect, DrawWindow, content);
	}
	
	private void DrawWindow(int id) {
		
	}
}
