/*
 * Shows the shared messages feed, newest entries at the end of the list drawn first, with the
 * author's class icon, name, time, text, vote count and vote and report buttons. Localised button
 * captions are reloaded on start, on enable and on every language change event; the handler is
 * removed on disable. Voting goes to the data object by list index. Reporting opens the moderation
 * popup and gives it the message id. OnFiltreChange re-sorts the list from the selected filter
 * radio button.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScrollPartage : UIControl
{
	public PartageData data;
	public UIBox moderationBox;
	public UIRadioButton filtreRadio;

	private Rect viewRect;

	private GUIStyle scrollStyle;
	private GUIStyle dateStyle;
	private GUIStyle sepStyle;

	private GUIStyle aventurierIconStyle;
	private GUIStyle eruditIconStyle;
	private GUIStyle reporterIconStyle;
	private GUIStyle technophileIconStyle;

	private GUIStyle authorStyle;
	private GUIStyle textStyle;

	private GUIStyle greenArrowStyle;
	private GUIStyle arrowButtonStyle;
	private GUIStyle exclamationButtonStyle;

	private bool scrollMouse;
	private Vector3 startMousePosition;
	private Vector2 originalScroll;

	private string _voter;
	private string _signaler;

	public float spaced=2;
	private Vector2 scrollValue=new Vector2();

	/// <summary>
	/// Drag multiplier: a 100 px upward drag moves the scroll by +50 px.
	/// </summary>
	private float scrollFactor=-0.5f;

	public override void StartEx()
	{
		dateStyle = overrideSkin.skin.GetStyle("greyText18");
		sepStyle = overrideSkin.skin.GetStyle("sepGrey");
		aventurierIconStyle = overrideSkin.skin.GetStyle("aventurierIcon");
		eruditIconStyle = overrideSkin.skin.GetStyle("eruditIcon");
		reporterIconStyle = overrideSkin.skin.GetStyle("reporterIcon");
		technophileIconStyle= overrideSkin.skin.GetStyle("technophileIcon");
		authorStyle = overrideSkin.skin.GetStyle("blueText18");
		textStyle = overrideSkin.skin.GetStyle("blackText14");
		greenArrowStyle = overrideSkin.skin.GetStyle("greenArrow");
		arrowButtonStyle = overrideSkin.skin.GetStyle("arrowButton");
		exclamationButtonStyle = overrideSkin.skin.GetStyle("exclamationButton");
		ChangeLanguage();
	}
	
	/// <summary>
	/// Captions are refreshed here as well, since a language change while disabled reaches no
	/// handler.
	/// </summary>
	public override void OnEnableEx()
	{
		ChangeLanguage();
		LanguageManager.OnLanguageChange += new LanguageManager.LanguageChangeEvent(ChangeLanguage);
	}
	
	public override void OnDisableEx()
	{
		// A new delegate built on the same instance method compares equal, so this removes the
		// handler added in OnEnableEx.
		LanguageManager.OnLanguageChange-= new LanguageManager.LanguageChangeEvent(ChangeLanguage);
	}
	
	public override void LoadKeycontentEx()
	{
	}

	public void ChangeLanguage()
	{
		_voter = LanguageManager.CurrentLanguage.GetEntry("Share_Vote");
		_signaler = LanguageManager.CurrentLanguage.GetEntry("Share_Signal");
	}

	public override void UpdateEx()
	{
		// Each message takes a fixed 180 px block, so five messages need 900 px. The 20 px width
		// cut leaves room for the scrollbar.
		viewRect=new Rect(0,0,size.x-20,180*data.PartageList.Count);
		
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
		GUIStyle iconStyle=null;

		// No custom scrollbar styles are passed here, so the current GUI skin supplies them.
		scrollValue=GUI.BeginScrollView(rect,scrollValue,viewRect);

		float w=0;
		// Walks the list backwards, so the last entry is drawn at the top. The loop index is still
		// the list index, and that is what VotePartage receives.
		for(int i=data.PartageList.Count-1;i>=0;i--)
		{
			GarmeRix.PartageMessage tmpshare = data.PartageList[i];
			if(!tmpshare.Hide)
			{
				switch(tmpshare.AuthorClass)
				{
				case TeltaLor.PlayerClassType.Aventurier:
					iconStyle=aventurierIconStyle;
					break;
				case TeltaLor.PlayerClassType.Erudit:
					iconStyle=eruditIconStyle;
					break;
				case TeltaLor.PlayerClassType.Reporter:
					iconStyle=reporterIconStyle;
					break;
				case TeltaLor.PlayerClassType.Technophile:
					iconStyle=technophileIconStyle;
					break;
				} 

				// Block layout relative to w: icon at +20, author line at +20, text at +54, action
				// bar at +140, separator at +178, then the next block at +180.
				GUI.Box(new Rect(20,w+20,64,64),content,iconStyle);

				// The header uses a layout area so the time label flows right after the author
				// name, whatever that name's width.
				GUILayout.BeginArea(new Rect(114,w+20,size.x-134,30));
				GUILayout.BeginHorizontal();
				GUILayout.Label(tmpshare.AuthorName.ToUpper(),authorStyle);
				GUILayout.Label(" - "+tmpshare.Time.ToString("g"),dateStyle);
				GUILayout.EndHorizontal();
				GUILayout.EndArea();

				GUI.Label(new Rect(114,w+54,size.x-134,30),tmpshare.Text,textStyle);
				GUILayout.BeginArea(new Rect(114,w+140,size.x-134,30));
				GUILayout.BeginHorizontal();
				GUILayout.Box(content, greenArrowStyle);
				GUILayout.Space(4);
				GUILayout.Label(tmpshare.NbVote.ToString(),authorStyle);
				GUILayout.Space(10);
				GUILayout.Box(content, sepStyle,GUILayout.Width(2), GUILayout.Height(26));
				GUILayout.Space(10);
				// GUI.enabled greys out and blocks the vote button when voting is not allowed. It
				// is turned back on straight after, so the following controls are not disabled
				// too.
				if(!tmpshare.CanVote)
				{
					GUI.enabled=false;
				}
				if(GUILayout.Button(_voter, arrowButtonStyle))
				{
					SoundManager.Instance.LaunchClick();
					data.VotePartage(i);
				}	
				GUI.enabled=true;
				GUILayout.Space(10);
				GUILayout.Box(content, sepStyle,GUILayout.Width(2), GUILayout.Height(26));
				GUILayout.Space(10);
				// Same pattern for reporting, which depends on CanModere.
				if(!tmpshare.CanModere)
				{
					GUI.enabled=false;
				}
				if(GUILayout.Button(_signaler, exclamationButtonStyle))
				{
					SoundManager.Instance.LaunchClick();
					moderationBox.gameObject.SetActive(true);
					moderationBox.transform.GetComponent<ModerationPopupCallbacks>().idMessage=tmpshare.Id;
				}	
				GUI.enabled=true;
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
				GUI.Box(new Rect(0,w+178,size.x-20,2),content,sepStyle);

				w+=180;
			}
		}
		
		GUI.EndScrollView();
	}

	/// <summary>
	/// Sorts the data by the filter index. The next draw then shows the new order.
	/// </summary>
	public void OnFiltreChange()
	{
		data.SortPartageList(filtreRadio.SelectedButton);
	}
}
