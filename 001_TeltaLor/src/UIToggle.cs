/*
 * Toggle control with optional per-state textures that sends OnToggleChange when state changes;
 * with onlyByGUI set, only changes made by clicking are reported.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UIToggle : UIControl {
	
	public bool state;
	public bool onlyByGUI;
	public bool switched = false;
	private bool lastState;
	
	
	public TextureOverride textureOverride = new TextureOverride();
	
	public Message OnToggleChange = new Message();
	
	public override void StartEx() {
		lastState = state;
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

	public override void UpdateEx()
	{
		if (lastState != state) {
			// switched is set by DrawUI when a click flips state, so with onlyByGUI a change made
			// from code is recorded without sending a message.
			if (!onlyByGUI || (onlyByGUI && switched)) {
				SendMessage(OnToggleChange);	
			}
			lastState = state;
			switched = false;
		}
	}

	/// <summary>
	/// Syncs lastState every frame, so a change made after this Update and before LateUpdate is
	/// never seen by UpdateEx.
	/// </summary>
	void LateUpdate()
	{
		lastState = state;
	}
	
	public override void OnGUI_Unique() {
		Draw();
	}

	protected override void DrawUI() {
		
		// On textures go to the checked states and off textures to the unchecked ones, each with
		// its own hover variant.
		if (textureOverride.overrideTextures) {
			currentStyle.onNormal.background = textureOverride.ONTexture;
			currentStyle.onActive.background = textureOverride.ONTexture;
			currentStyle.onHover.background = textureOverride.ONHoverTexture;
			currentStyle.normal.background = textureOverride.OFFTexture;
			currentStyle.active.background = textureOverride.OFFTexture;
			currentStyle.hover.background = textureOverride.OFFHoverTexture;
		}
		
		bool previousState = state;
		
		state = GUI.Toggle(rect, state, content, currentStyle);
		if (state != previousState) {
			// Every click that flips the state plays the click sound through SoundManager.Instance
			// and marks the change as made by the GUI.
			SoundManager.Instance.LaunchClick();
			switched = true;
		}
	}
	
	[Serializable]
	public class TextureOverride {
		public bool overrideTextures = false;
		public Texture2D ONTexture;
		public Texture2D ONHoverTexture;
		public Texture2D OFFTexture;
		public Texture2D OFFHoverTexture;
	}
}
