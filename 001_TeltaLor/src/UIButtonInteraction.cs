/*
 * Draws one GUI button. A click plays the click sound and passes the button's interaction type and
 * id to the player's ClickBtn. Detail and PNJ buttons are not drawn while show is false; buttons
 * of other types are drawn whatever show holds.
 */
using UnityEngine;

public class UIButtonInteraction : UIControl
{
       
      public int idInteraction;
      public PlayerOwner player;
      public UIControl.Message OnClickMessage = new UIControl.Message();
	public InteractionType type = InteractionType.Detail;
	public bool show = true;
	// Use this for initialization
	public override void StartEx() {
	}

    public override void OnEnableEx(){
	}
    public override void OnDisableEx()
    {

	}
    public override void LoadKeycontentEx()
    {
	}
	
	// Update is called once per frame
	public override void UpdateEx () {
	
	}
	
	public override void OnGUI_Unique () {
		Draw();
	}

    protected override void DrawUI()
    {
		if(type == InteractionType.Detail || type == InteractionType.PNJ) {
			if(!show) {
				return;
			}
		}
        if(GUI.Button(rect, content, currentStyle)) {
			SoundManager.Instance.LaunchClick();
			player.ClickBtn(type, idInteraction);
        }
    }
}
