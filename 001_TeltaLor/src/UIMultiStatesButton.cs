/*
 * Button that shows the content and texture of the statesList entry chosen by currentStateID, and
 * sends OnClickMessage on each click. UpdateEx detects a change of currentStateID and StateUpdate
 * applies it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIMultiStatesButton : UIControl
{
	public int currentStateID = 0;
	private int lastStateID = 0;
	private GUIContent _currentContent;
	
	public List<State> statesList = new List<State>();
	
	public Message OnClickMessage = new Message();
	
	public override void StartEx() {
		StateUpdate();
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
		if (lastStateID != currentStateID) {
			StateUpdate();
		}
	}

	/// <summary>
	/// Syncs lastStateID every frame, so UpdateEx only sees changes made after LateUpdate, such as
	/// a click handled in OnGUI.
	/// </summary>
	void LateUpdate()
	{
		lastStateID = currentStateID;
	}
	
	public void StateUpdate()
	{
		if (statesList.Count == 0) {
			_currentContent = content;
		} else {
            // Out-of-range ids wrap: with 3 states, id 5 becomes 0 and -1 becomes 2.
            if (currentStateID >= statesList.Count)
            {
                currentStateID = 0;
            }
            else if (currentStateID < 0)
            {
                currentStateID = statesList.Count - 1;
            }
			
			_currentContent = statesList[currentStateID].content;
			// Normal, active and hover all show the state texture, so the button looks the same
			// when hovered or pressed.
			currentStyle.normal.background = statesList[currentStateID].stateTexture;
			currentStyle.active.background = statesList[currentStateID].stateTexture;
			currentStyle.hover.background = statesList[currentStateID].stateTexture;
		}
		lastStateID = currentStateID;
	}
	
	public override void OnGUI_Unique() {
		Draw();
	}

	protected override void DrawUI() {
		if (GUI.Button(rect, _currentContent, currentStyle)) {
			// A click sets the id to (id + 1) % 2, alternating between 0 and 1.
			currentStateID = (currentStateID + 1) % 2;
				SendMessage(OnClickMessage);
		}
	}
	
	[Serializable]
	public class State {
		public GUIContent content;
		public Texture2D stateTexture;
	}
}
