/*
 * Text field with placeholder text, optional password masking and a read-only mode, reporting text
 * changes and Return/Enter presses through Messages. DrawUI edits text during OnGUI; on the next
 * frame UpdateEx detects the change, strips line breaks if required and sends OnTextChangeMessage.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UITextField : UIControl {

	public bool passwordField = false;
 	public string text = string.Empty;
	public int maxLength = -1;
	public string defaultText = string.Empty;
    public string passwordChar = "°";
	public bool nonEditable = false;
	public bool allowNewLine = true;
	
	private string lastText = string.Empty;
	
	public Message OnTextChangeMessage = new Message();
	public Message OnReturnKeyMessage = new Message();

	public string controlName = string.Empty;

	public void Awake()
	{
		// A GUID gives each unnamed field a distinct focus name.
		if (controlName == string.Empty) {
			controlName = System.Guid.NewGuid().ToString();
		}
	}

	public override void StartEx ()
	{
	}

	public override void OnEnableEx()
	{
	}
	
	public override void OnDisableEx()
	{
	}

	public override void LoadKeycontentEx ()
	{
	}
	
	public override void UpdateEx()
	{
		content.text = text;
		// LateUpdate syncs lastText every frame, so a change is seen here only if made between
		// LateUpdate and this Update, as typing in OnGUI is. Showing or clearing the placeholder
		// also counts as a change.
		if (lastText != text) {
			if (!allowNewLine) {
				text = text.Replace("\n", string.Empty).Replace("\r", string.Empty);
			}
			SendMessage(OnTextChangeMessage);
			lastText = text;
		}
	}

	void LateUpdate()
	{
		lastText = text;
	}
	
	public override void OnGUI_Unique() {
		Draw();
	}

	protected override void DrawUI() {
		// The name applies to the next control drawn, which is the field below, and focus is
		// checked against it.
		GUI.SetNextControlName(controlName);
		if (GUI.GetNameOfFocusedControl() == controlName) {
			// key event
			// return or enter
			if (Event.current.type == EventType.KeyUp) {
				switch (Event.current.keyCode) {
				case KeyCode.Return:
				case KeyCode.KeypadEnter:
					// The key event is consumed only when a receiver is set; otherwise it stays
					// available to other GUI code.
					if (OnReturnKeyMessage.MessageDestination != null) {
						Event.current.Use();
						SendMessage(OnReturnKeyMessage);
					}
					break;
				}
			}
			
			// The placeholder swap happens only on Repaint: a focused field holding defaultText is
			// cleared, and an unfocused empty field shows defaultText.
			if (Event.current.type==EventType.Repaint) {
				if (text.Equals(defaultText)) {
					text = string.Empty;
				}
			}
		} else {
			if (Event.current.type == EventType.Repaint) {
                if (string.IsNullOrEmpty(text))
                {
					text = defaultText;
				}
			}
		}
		
		// Read-only mode discards the returned string, so text keeps its value. Password mode
		// masks with the first character of passwordChar.
		if (nonEditable) {
			if (passwordField) {
				GUI.PasswordField(rect, text, passwordChar[0], maxLength, currentStyle);
			} else {
				GUI.TextField(rect, text, maxLength, currentStyle);
			}
		} else {
			if (passwordField) {
				text = GUI.PasswordField(rect, text, passwordChar[0], maxLength, currentStyle);
			} else {		
				text = GUI.TextField(rect, text, maxLength, currentStyle);
			}
		}
	}
}
