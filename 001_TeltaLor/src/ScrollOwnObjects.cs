/*
 * Lists the shop items the player owns that are not quest items, as buttons that open the item's
 * details. Each owned id is looked up in the shop dictionary, and ids with no entry are skipped.
 * DrawUI counts the rows it draws into countObj, and the next UpdateEx uses that count for the
 * scroll content height. Mouse drag scrolling works as in the sibling scroll controls.
 */
using UnityEngine;

public class ScrollOwnObjects : UIControl
{
	public ShopData data;
	public UserData uData;
	public ShopPanel panel;
	private Rect viewRect;
	public GUIStyle scrollStyle;
	public GUIStyle scrollBGStyle;
	public string nameBuyStyle;
	public GUIStyle buyStyle;
	public string nameSelectedStyle;
	public GUIStyle selectedStyle;
	/// <summary>
	/// Number of rows drawn by the last DrawUI. UpdateEx reads it for the content height, so the
	/// height always reflects the previous draw.
	/// </summary>
	private int countObj;
	private bool scrollMouse;
	private Vector3 startMousePosition;
	private Vector2 originalScroll;
	
	public float panelHeight=80;
	public float panelWidth=450;
	public float panelWidthbutton=50;
	public float spaced=2;
	private Vector2 scrollValue=new Vector2();
	
	public Texture vetement;

	public override void StartEx()
	{
		scrollStyle = overrideSkin.skin.GetStyle("verticalscrollbar");
		scrollBGStyle = overrideSkin.skin.GetStyle("verticalscrollbarthumb");
		buyStyle = overrideSkin.skin.GetStyle(nameBuyStyle);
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
		// With the defaults, three drawn objects give 3*80 + 3*2 = 246 px of content.
		viewRect=new Rect(0,0,panelWidth,countObj*panelHeight+countObj*spaced);
		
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
			// Half-speed drag: moving the mouse up 100 px scrolls the content by 50 px.
			scrollValue.y+=diff.y*-0.5f;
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
		// The counter is reset before the loop because it doubles as the row index. Skipped items
		// then leave no gaps.
		countObj=0;
		for(int i=0; i<uData.player.objects.Count; i++)
		{
			TalnoNor.ShopObject sObj;
			if(data.dBoutique.TryGetValue(uData.player.objects[i], out sObj))
			{
				if(sObj.type!=TalnoNor.ShopObjectType.Quest)
				{
					GUIContent gcont =new GUIContent();
					// The name is read at the current language index, and leading spaces separate
					// it from the icon image.
					gcont.text="  " + sObj.nom[LanguageManager.currentID].ToUpper();
					gcont.image = vetement;
					
					if(GUI.Button(new Rect(0,countObj*panelHeight+countObj*spaced,panelWidth,panelHeight),gcont ,selectedStyle))
					{
						GUIManager.Instance.details.OpenObject(sObj, uData.player.Type);
					}
					countObj++;
				}
			}
		}
		GUI.EndScrollView();
	}
}
