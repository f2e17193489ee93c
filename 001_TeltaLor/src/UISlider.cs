/*
 * Horizontal slider that stores its position in value, between leftValue and rightValue.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UISlider : UIControl {
	
	public float value = 0.5f;
	public float leftValue = 0.0f;
	public float rightValue = 1.0f;
	
	public Message OnClickMessage = new Message();
	
	public override void StartEx() {
		if (OnClickMessage.MessageDestination == null) {
			OnClickMessage.MessageDestination = this.gameObject;
		}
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
		// The slider returns the value clamped to the range, and value is written back only when
		// it changes.
		float tempValue = GUI.HorizontalSlider(rect, value, leftValue, rightValue);
		if (tempValue != value) {
				value = tempValue;
		}
	}
}
