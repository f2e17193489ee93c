/*
 * A UIControl, also run in edit mode, whose lifecycle hooks do nothing; OnGUI_Unique hands off to
 * Draw, and DrawUI adds no content.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UserGroupPanel : UIControl
{
	private GroupData data;
		
	public override void UpdateEx ()
	{
		
	}
	
	public override void StartEx() {
		
	}
	
    public override void OnEnableEx(){
		
	}
	
    public override void OnDisableEx(){
		
	}
	
    public override void LoadKeycontentEx() {
	}
		
	public override void OnGUI_Unique () {
		Draw();
	}

    protected override void DrawUI()
    {
    }
}
