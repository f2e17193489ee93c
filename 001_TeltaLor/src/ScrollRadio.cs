/*
 * Draws a scrollable single-choice grid from contentList and keeps the chosen index, which
 * SelectedButton exposes. UpdateEx measures every entry at panelWidth and gives each one the
 * height of the tallest. DrawUI draws the grid at that height inside a scroll view. Mouse drags
 * scroll it, and ResetScroll puts the view back at the top.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollRadio : UIControl
{
	public QuestData data;
	public QuestPanelManager panel;
	private Rect viewRect;
	public GUIStyle scrollStyle;
	public GUIStyle scrollBGStyle;
	public string nameMenuStyle;
	public GUIStyle menuStyle;
	public string nameSelectedStyle;
	public GUIStyle selectedStyle;
	
	public UIRadioButton questionRadio;

	/// <summary>
	/// Index returned by the selection grid. SelectionGrid starts from it and may change it on a
	/// click.
	/// </summary>
	private int selectedButton;
	
	private float radioHeight;
	
	private bool scrollMouse;
	private Vector3 startMousePosition;
	private Vector2 originalScroll;
	
	public float panelHeight=40;
	public float panelWidth=500;
	public float spaced=2;
	private Vector2 scrollValue=new Vector2(0,0);
	public List<GUIContent> contentList = new List<GUIContent>();
	public int btnHorizontal = 1;
	
	private float scrollFactor=-0.5f;

	public int SelectedButton
	{
		get { return selectedButton; }
		set { selectedButton = value; }
	}
	
	public override void StartEx()
	{
		scrollStyle = overrideSkin.skin.GetStyle("verticalscrollbar");
		menuStyle = overrideSkin.skin.GetStyle(nameMenuStyle);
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
		radioHeight = 0;
		float maxHeight=0;
		for(int i=0;i<contentList.Count;i++)
		{
			// Entries are measured with the menu style at full panel width, so long labels that
			// wrap count as taller.
			float newHeight=menuStyle.CalcHeight(contentList[i],panelWidth);
			if(newHeight>maxHeight)
			{
				maxHeight = newHeight;
			}
		}
		// All entries share the tallest height. Four entries with a 30 px maximum and 2 px spacing
		// give 4*(30+2) = 128 px.
		radioHeight = contentList.Count*(maxHeight+spaced);
		
		
		viewRect=new Rect(0,0,panelWidth,radioHeight);
		
		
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
		
		// Half-speed drag from the stored origin: a 100 px upward drag scrolls by 50 px.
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

		// btnHorizontal sets how many entries go on each row of the grid. The grid fills
		// radioHeight, which is shared among its rows.
		selectedButton = GUI.SelectionGrid(new Rect(0,w,panelWidth,radioHeight),selectedButton,contentList.ToArray(),btnHorizontal, menuStyle);

		GUI.EndScrollView();
	}

	/// <summary>
	/// Zeroes both axes so the list shows from its first entry. Call it when the contents are
	/// replaced.
	/// </summary>
	public void ResetScroll()
	{
		scrollValue.x=0;
		scrollValue.y=0;
	}
}
