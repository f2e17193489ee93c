/*
 * Message box drawn as a GUI.Window, with an optional background texture, a text and either Yes/No
 * buttons or a single Ok button whose clicks are sent as Messages. The button captions are
 * localized and refreshed through LanguageManager.OnLanguageChange while the box is enabled.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UIMessageBox : UIControl {
	
	private int idWindow;
	
	public Texture Texture;
	public bool useAlpha;
	public Rect  TextureCoordinates = new Rect(0,0,1,1);
	public string message = string.Empty;
	
	public Message OnClickYes = new Message();
	public Message OnClickNo = new Message();
	
	public GUISkin messageBoxSkin;
	public string buttonStyleName;
	public string textStyleName;
	public string windowStyleName;
	
	public GUIStyle currentButtonStyle;
	public GUIStyle currentTextStyle;
	public GUIStyle currentWindowStyle;
	
	public MessageBoxType type = MessageBoxType.YesNoButton;
	
	private GUIContent yes;
	private GUIContent no;
	private GUIContent ok;

	/// <summary>
	/// Static counter that gives each box a distinct window id when it starts.
	/// </summary>
	public static int windowsCount = 0;
	
	public void Awake()
	{
		windowed = true;
	}
	
	public override void StartEx() {
		yes = new GUIContent();
		no = new GUIContent();
		ok = new GUIContent();
		idWindow = windowsCount;
		windowsCount++;

		ChangeLanguage();
		// Without a texture assigned, a 2x2 texture is created in its place.
		if (Texture == null) {
			Texture = new Texture2D(2, 2);
		}
		
		// Unset targets default to this GameObject, with methods OnClickYes and OnClickNo.
		if (OnClickYes.MessageDestination == null) {
			OnClickYes.MessageDestination = this.gameObject;
		}
		
		if (OnClickNo.MessageDestination == null) {
			OnClickNo.MessageDestination = this.gameObject;
		}
		
		if (OnClickYes.functionToCall.Equals(string.Empty)) {
			OnClickYes.functionToCall = "OnClickYes";
		}
		
		if (OnClickNo.functionToCall.Equals(string.Empty)) {
			OnClickNo.functionToCall = "OnClickNo";
		}
	}
	
	/// <summary>
	/// On first enable this runs before StartEx, so the captions are created and translated here as
	/// well; the subscription keeps them current.
	/// </summary>
	public override void OnEnableEx() {
		yes = new GUIContent();
		no = new GUIContent();
		ok = new GUIContent();
		ChangeLanguage();
		LanguageManager.OnLanguageChange += new LanguageManager.LanguageChangeEvent(ChangeLanguage);
	}
	
	public override void OnDisableEx() {
		// Removing a new delegate for the same method and target detaches the one added in
		// OnEnableEx.
		LanguageManager.OnLanguageChange -= new LanguageManager.LanguageChangeEvent(ChangeLanguage);
	}
	
	public override void LoadKeycontentEx() {
		// do nothing, we use notify event from language manager
	}
	
	public void ChangeLanguage()
	{
		yes.text = LanguageManager.CurrentLanguage.GetEntry("General_Yes");	
		no.text = LanguageManager.CurrentLanguage.GetEntry("General_No");
		ok.text = LanguageManager.CurrentLanguage.GetEntry("General_Ok");
	}
	
	public override void UpdateEx() {
	}
	
	public override void OnGUI_Unique() {
		Draw();
	}

	/// <summary>
	/// Styles are resolved every frame from messageBoxSkin; without that skin, all three use
	/// currentStyle.
	/// </summary>
	protected override void DrawUI() {
		if(messageBoxSkin)
		{
			currentButtonStyle = messageBoxSkin.GetStyle(buttonStyleName);
			currentTextStyle = messageBoxSkin.GetStyle(textStyleName);
			currentWindowStyle = messageBoxSkin.GetStyle(windowStyleName);
		}
		else
		{
			currentButtonStyle = currentStyle;
			currentTextStyle = currentStyle;
			currentWindowStyle = currentStyle;
		}
		GUI.Window(idWindow, rect, MessageBox, string.Empty, currentWindowStyle);
	}

	/// <summary>
	/// Window callback, so coordinates are local to the window. The previous GUI.enabled value is
	/// saved and restored around the drawing.
	/// </summary>
	void MessageBox(int windowID)
	{
		bool enable = GUI.enabled;
		GUI.enabled = absoluteEnableState;

		if (Texture) {
			GUI.DrawTextureWithTexCoords(new Rect(0, 0, size.x, size.y), Texture, TextureCoordinates, useAlpha);
		}
		
		// The text is inset 60 px left and right and 70 px top and bottom; size 400x300 gives a
		// 280x160 label at (60, 70).
		GUI.Label(new Rect(60, 70, size.x-120, size.y-140), new GUIContent(message), currentTextStyle);

		// get content with style
		float btnW = 136;
		// Default button size is 136x51, replaced by the style's fixed width or height when set.
		float btnH = 51;
		if (currentButtonStyle.fixedHeight>0)
			btnH = currentButtonStyle.fixedHeight;
		if (currentButtonStyle.fixedWidth>0)
			btnW = currentButtonStyle.fixedWidth;
		if (type == MessageBoxType.YesNoButton) {
			// Yes and No sit 10 px either side of the centre and 20 px above the bottom. With size
			// 400x300 and default buttons, Yes is at x 54 and No at x 210, both at y 229.
			if (GUI.Button(new Rect(size.x/2 - btnW - 10, size.y - btnH - 20, btnW, btnH), yes, currentButtonStyle)) {
					SendMessage(OnClickYes);
			}
			if (GUI.Button(new Rect(size.x/2 + 10, size.y - btnH - 20, btnW, btnH), no, currentButtonStyle)) {
					SendMessage(OnClickNo);
			}
		} else if (type == MessageBoxType.OkButton) {
			// ok
			if (GUI.Button(new Rect((size.x - btnW)/2, size.y - btnH - 20, btnW, btnH), ok, currentButtonStyle)) {
					// Ok is centred (x 132 for width 400) and reuses OnClickYes.
					SendMessage(OnClickYes);
			}
		}
		GUI.enabled = enable;
	}
}
