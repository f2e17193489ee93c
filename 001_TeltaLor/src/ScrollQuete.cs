/*
 * Builds the quest list in three titled sections: current (not done and shown), hidden (not done
 * and not shown), then done. Row heights come from the styles' CalcHeight, so long names wrap and
 * grow their buttons. The total height from one draw is kept in prevHeight and used by the next
 * UpdateEx as the scroll content height. Clicking a quest passes it to the panel, and the panel's
 * questItem marks the row drawn with the selected style. Section titles are localised on start, on
 * enable and on each language change.
 */
using UnityEngine;

public class ScrollQuete : UIControl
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
	public string nametitleStyle;
	public GUIStyle titleStyle;

	private string _enCours;
	private string _cachees;
	private string _terminees;
	
	private bool scrollMouse;
	private Vector3 startMousePosition;
	private Vector2 originalScroll;
	
	public float panelHeight=40;
	public float panelWidth=500;
	public float spaced=2;
	private Vector2 scrollValue=new Vector2();
	/// <summary>
	/// Content height measured by the last DrawUI. It starts at 1, a non-zero height, until the
	/// first draw has measured the list.
	/// </summary>
	private float prevHeight=1;
	
	/// <summary>
	/// Half-speed drag: a 100 px upward drag scrolls by 50 px.
	/// </summary>
	private float scrollFactor=-0.5f;
	
	public override void StartEx()
	{
		scrollStyle = overrideSkin.skin.GetStyle("verticalscrollbar");
		scrollBGStyle = overrideSkin.skin.GetStyle("verticalscrollbarthumb");
		menuStyle = overrideSkin.skin.GetStyle(nameMenuStyle);
		selectedStyle = overrideSkin.skin.GetStyle(nameSelectedStyle);
		titleStyle = overrideSkin.skin.GetStyle(nametitleStyle);
		LanguageChange();
	}
	
	public override void OnEnableEx()
	{
		LanguageChange();
		LanguageManager.OnLanguageChange += new LanguageManager.LanguageChangeEvent(LanguageChange);
	}
	
	public override void OnDisableEx()
	{
		LanguageManager.OnLanguageChange -= new LanguageManager.LanguageChangeEvent(LanguageChange);
	}
	
	public override void LoadKeycontentEx()
	{
	}

	public void LanguageChange()
	{
		_enCours = LanguageManager.CurrentLanguage.GetEntry("Quest_Current");
		_cachees = LanguageManager.CurrentLanguage.GetEntry("Quest_Hided");
		_terminees = LanguageManager.CurrentLanguage.GetEntry("Quest_Completed");
	}

	public override void UpdateEx()
	{
		// Uses the height from the previous draw, because the real height is known only after
		// DrawUI has measured every row.
		viewRect=new Rect(0,0,panelWidth,prevHeight);
		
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

	public override void OnGUI_Unique()
	{
		Draw();
	}
	
	protected override void DrawUI()
	{
		float wText=0;
		
		GUI.skin = overrideSkin.skin;
		scrollValue=GUI.BeginScrollView(rect,scrollValue,viewRect,scrollStyle,scrollStyle);
		float w=0;
		GUIContent txtToDraw=new GUIContent(_enCours);

		// The title is measured at panelWidth, so a caption that wraps gets enough height and
		// pushes the rows below it down.
		wText = titleStyle.CalcHeight(txtToDraw, panelWidth);
		GUI.Label(new Rect(0,w,panelWidth,wText),txtToDraw,titleStyle);
		w+=wText;
		for(int i=0;i<data.quetes.Count;i++)
		{
			// A quest is in the first section only if it is not Done and has show set. The second
			// section takes not-Done quests with show off, so every quest lands in exactly one
			// section.
			if(data.quetes[i].etat!=GalvinorQuest.QuestState.Done && data.quetes[i].show)
			{
				// Spacing comes before each row and before each later title. Two 30 px rows under
				// a 40 px title give 40+2+30+2+30 = 104 px.
				w+=spaced;
				GUIStyle tmpStyle=menuStyle;
				if(data.quetes[i]==panel.questItem)
				{
					tmpStyle = selectedStyle;
				}
				txtToDraw=new GUIContent(data.quetes[i].quete.name[LanguageManager.currentID].ToUpper());
				wText=tmpStyle.CalcHeight(txtToDraw,panelWidth);
				if(GUI.Button(new Rect(0,w,panelWidth,wText),txtToDraw, tmpStyle))
				{
					panel.SetCurrentQuest(data.quetes[i]);
				}
				w+=wText;
			}
		}
		w+=spaced;
		txtToDraw=new GUIContent(_cachees);
		wText=titleStyle.CalcHeight(txtToDraw,panelWidth);
		GUI.Label(new Rect(0,w,panelWidth,wText),txtToDraw,titleStyle);
		w+=wText;
		for(int i=0;i<data.quetes.Count;i++)
		{
			if(data.quetes[i].etat!=GalvinorQuest.QuestState.Done && !data.quetes[i].show)
			{
				w+=spaced;
				GUIStyle tmpStyle=menuStyle;
				if(data.quetes[i]==panel.questItem)
				{
					tmpStyle = selectedStyle;
				}
				txtToDraw=new GUIContent(data.quetes[i].quete.name[LanguageManager.currentID].ToUpper());
				wText=tmpStyle.CalcHeight(txtToDraw,panelWidth);
				if(GUI.Button(new Rect(0,w,panelWidth,wText),txtToDraw, tmpStyle))
				{
					panel.SetCurrentQuest(data.quetes[i]);
				}
				w+=wText;
			}
		}
		w+=spaced;
		txtToDraw=new GUIContent(_terminees);
		wText = titleStyle.CalcHeight(txtToDraw, panelWidth);
		GUI.Label(new Rect(0,w,panelWidth,wText),txtToDraw,titleStyle);
		w+=wText;
		for(int i=0;i<data.quetes.Count;i++)
		{
			// The done section ignores the show flag.
			if(data.quetes[i].etat==GalvinorQuest.QuestState.Done)
			{
				w+=spaced;
				GUIStyle tmpStyle=menuStyle;
				if(data.quetes[i]==panel.questItem)
				{
					tmpStyle = selectedStyle;
				}
				txtToDraw=new GUIContent(data.quetes[i].quete.name[LanguageManager.currentID].ToUpper());
				wText=tmpStyle.CalcHeight(txtToDraw,panelWidth);
				if(GUI.Button(new Rect(0,w,panelWidth,wText),txtToDraw, tmpStyle))
				{
					panel.SetCurrentQuest(data.quetes[i]);
				}
				w+=wText;
			}
		}

		// Saved for the next UpdateEx, which sizes the scroll view from it.
		prevHeight=w;
		GUI.EndScrollView();
	}
}
