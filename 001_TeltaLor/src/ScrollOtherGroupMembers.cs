/*
 * Lists the filled member slots of one group, each with its class name and a leader marker.
 * SearchAvailablePlace must run before drawing: it stores the group, counts the filled slots for
 * UpdateEx's content height and reports whether the caller's class slot is still empty. A slot's
 * index in listMembres stands for the player class, so the same index is cast to PlayerClassType
 * for the label. Dragging with the mouse scrolls the list the same way as the other scroll
 * controls.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScrollOtherGroupMembers : UIControl
{
	private Rect viewRect;
	public GUIStyle scrollStyle;
	public GUIStyle scrollBGStyle;
	public string nameMenuStyle;
	public GUIStyle menuStyle;
	private bool scrollMouse;
	private Vector3 startMousePosition;
	private Vector2 originalScroll;

	private GUIStyle arrowListStyle;
	private GUIStyle labelTextStyle;
	
	public float panelHeight=40;
	public float panelWidth=500;
	public float spaced=2;
	private Vector2 scrollValue=new Vector2();

	private float scrollFactor=-0.5f;
	
	/// <summary>
	/// Filled-slot count set by SearchAvailablePlace. The content height depends on it, so it stays
	/// 0 until that call.
	/// </summary>
	private int groupSize;
	private TeltaLor.GroupInfo currGroup;
	
	public override void StartEx()
	{
		scrollStyle = overrideSkin.skin.GetStyle("verticalscrollbar");
		scrollBGStyle = overrideSkin.skin.GetStyle("verticalscrollbarthumb");
		menuStyle = overrideSkin.skin.GetStyle(nameMenuStyle);
		arrowListStyle = overrideSkin.skin.GetStyle("arrowList");
		labelTextStyle = overrideSkin.skin.GetStyle("whiteText32");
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
		// Only filled slots take a row. Two members with the defaults give (40+2)*2 = 84 px.
		viewRect=new Rect(0,0,panelWidth,(panelHeight+spaced)*groupSize);
		
		if(Input.GetMouseButtonDown(0) && mouseStates.isMouseOver)
		{
			scrollMouse=true;
			startMousePosition=Input.mousePosition;
			originalScroll=scrollValue;
		}
		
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

	/// <summary>
	/// Takes the slot index as the class. For listMembres {"a","","b",""} and a myType of index 2,
	/// groupSize becomes 2 and the result is false, because slot 2 is taken. Empty or null names
	/// count as free slots.
	/// </summary>
	public bool SearchAvailablePlace(TeltaLor.GroupInfo group, TeltaLor.PlayerClassType myType)
	{
		currGroup=group;
		groupSize=0;
		bool isFree=true;
		
		for(int i=0; i<group.listMembres.Length; i++)
		{
			if(!string.IsNullOrEmpty(group.listMembres[i]))
			{
				groupSize++;
				if(i==(int)myType)
				{
					isFree=false;
				}
			}
		}
		
		return isFree;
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
		// Empty slots are skipped without moving w, so the drawn rows stay packed and match the
		// height computed from groupSize.
		for(int i=0; i<currGroup.listMembres.Length; i++)
		{
			if(!string.IsNullOrEmpty(currGroup.listMembres[i]))
			{
				GUI.Box(new Rect(6,w+6,20,20),content, arrowListStyle);
				// The chef field is compared by its integer value against the slot index, so the
				// leader row is the one whose class slot matches it.
				if(i==(int)currGroup.chef)
				{
					GUI.Label(new Rect(30,w+10,panelWidth-20,20),currGroup.listMembres[i].ToUpper()+" - " + LanguageManager.CurrentLanguage.GetEntry(((TeltaLor.PlayerClassType)i).ToString())+ ", " + LanguageManager.CurrentLanguage.GetEntry("General_Leader"),labelTextStyle);
				}else{
					GUI.Label(new Rect(30,w+10,panelWidth-20,20),currGroup.listMembres[i].ToUpper()+" - " + LanguageManager.CurrentLanguage.GetEntry(((TeltaLor.PlayerClassType)i).ToString()),labelTextStyle);
				}
				
				w+=panelHeight+spaced;
			}
		}
		GUI.EndScrollView();
	}
}
