/*
 * Shows the player's received mails as a drag-scrollable list of toggles, drawing either the read
 * list or the unread list depending on readMails. UpdateEx sizes the scroll content from the
 * chosen list and turns a mouse drag into a vertical scroll offset. DrawUI draws one row per mail
 * and tells the panel when a new mail is picked. The panel's currentMail is shared state: it
 * decides which toggle appears on, and it blocks a repeat selection.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScrollMessages : UIControl
{
	public MessagerieData data;
	public MessageriePanel panel;
	private Rect viewRect;
	public GUIStyle scrollStyle;
	public GUIStyle scrollBGStyle;
	public string nameMenuStyle;
	public GUIStyle menuStyle;
	public string nameSelectedStyle;
	public GUIStyle selectedStyle;
	private bool scrollMouse;
	private Vector3 startMousePosition;
	private Vector2 originalScroll;
	
	public float panelHeight=40;
	public float panelWidth=500;
	public float spaced=2;
	private Vector2 scrollValue=new Vector2();
	public bool readMails=true;
	
	/// <summary>
	/// Multiplies the mouse drag distance. Dragging up 100 px gives diff.y = -100 and adds +50 to
	/// the scroll, so the content follows the pointer at half speed.
	/// </summary>
	private float scrollFactor=-0.5f;
	
	
	public override void StartEx()
	{
		scrollStyle = overrideSkin.skin.GetStyle("verticalscrollbar");
		scrollBGStyle = overrideSkin.skin.GetStyle("verticalscrollbarthumb");
		menuStyle = overrideSkin.skin.GetStyle(nameMenuStyle);
		selectedStyle = overrideSkin.skin.GetStyle(nameSelectedStyle);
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
		if(readMails)
		{
			// Each row takes panelHeight plus spaced, so with the defaults three mails need
			// (40+2)*3 = 126 px of content height.
			viewRect=new Rect(0,0,panelWidth,(panelHeight+spaced)*data.mailsReceivedRead.Count);
		}
		else
		{
			viewRect=new Rect(0,0,panelWidth,(panelHeight+spaced)*data.mailsReceivedUnRead.Count);
		}
		
		// A drag starts only when the press lands over this control. The start position and scroll
		// are stored so each later frame recomputes the offset from that fixed origin, and small
		// errors do not add up.
		if(Input.GetMouseButtonDown(0) && mouseStates.isMouseOver)
		{
			scrollMouse=true;
			startMousePosition=Input.mousePosition;
			originalScroll=scrollValue;
		}
		
		// Any release ends the drag, even one made outside the control.
		if(Input.GetMouseButtonUp(0))
		{
			scrollMouse=false;
		}
		
		if(scrollMouse)
		{
			Vector3 diff=startMousePosition-Input.mousePosition;
			scrollValue=originalScroll;
			scrollValue.y+=diff.y*scrollFactor;
		}
	}

	public override void OnGUI_Unique()
	{
		Draw();
	}
	
	protected override void DrawUI()
	{
		GUI.skin = overrideSkin.skin;
		scrollValue=GUI.BeginScrollView(rect,scrollValue,viewRect,scrollStyle,scrollStyle);
		float w=0;
		if(readMails)
		{
			for(int i=0;i<data.mailsReceivedRead.Count;i++)
			{
				// The toggle returns true while it is on, so the extra inequality makes the
				// selection fire only when an unselected mail is clicked, not on every frame for
				// the current mail.
				if(GUI.Toggle(new Rect(0,w,panelWidth,panelHeight),data.mailsReceivedRead[i]==panel.currentMail,data.mailsReceivedRead[i].mailObject.ToUpper()+"\nDe : "+data.mailsReceivedRead[i].source, menuStyle)&&data.mailsReceivedRead[i]!=panel.currentMail)
				{
					panel.OnMailReadSelected(i);
				}
				w+=panelHeight+spaced;
			}
		}
		else
		{
			for(int i=0;i<data.mailsReceivedUnRead.Count;i++)
			{
				if(GUI.Toggle(new Rect(0,w,panelWidth,panelHeight),data.mailsReceivedUnRead[i]==panel.currentMail,data.mailsReceivedUnRead[i].mailObject.ToUpper()+"\nDe : "+data.mailsReceivedUnRead[i].source, menuStyle)&&data.mailsReceivedUnRead[i]!=panel.currentMail)
				{
					panel.OnMailUnReadSelected(i);
				}
				w+=panelHeight+spaced;
			}
		}
		GUI.EndScrollView();
	}
}
