/*
 * Control whose hooks do nothing and which never calls Draw, so it serves only as a parent that
 * passes depth and enable state to its child controls.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIEmptyNode : UIControl {

	public override void UpdateEx () {
	
	}

	public override void StartEx () {
	
	}

	public override void OnEnableEx () {
	
	}

	public override void OnDisableEx () {
	
	}

	public override void LoadKeycontentEx () {
	
	}
	
	public override void OnGUI_Unique() {
		
	}

	protected override void DrawUI ()
	{
        Debug.Log("blibliblibli");
	}
}
