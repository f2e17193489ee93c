/*
 * Draws a scrollable shop list in which each row has a details button and a buy button, one row
 * per shop entry that passes the filters. An entry is listed if the player does not own it, their
 * class may use it, its price is not negative, and its gender is None or matches the player.
 * UpdateEx sizes the scroll content from countObj, which DrawUI recounts on every GUI pass, so the
 * content height follows the row count of the previous pass. UpdateEx also turns a left-button
 * drag that starts over the control into vertical scrolling. The buy and currency labels are
 * reloaded on enable and on each language-change event, and the handler is removed on disable.
 */
using UnityEngine;

public class ScrollShopObjects : UIControl {
	
	public float panelHeight = 80;
	public float panelWidth = 45 * 10;
	public float panelWidthbutton = 5 * 10;
	public float spaced = 2;

	
	public ShopData data;
	public UserData uData;
	public ShopPanel panel;

	private Vector2 scrollValue = new Vector2();
	private Rect viewRect;
	/// <summary>
	/// Negative because mouse y grows upward while scroll y grows downward: dragging down 100
	/// pixels gives distance.y = 100 and lowers scrollValue.y by 50, so the list follows the
	/// pointer at half speed.
	/// </summary>
	private float scrollFactor = -0.5f;

	public GUIStyle scrollStyle;
	public GUIStyle scrollBGStyle;

	public string nameBuyStyle;
	public GUIStyle buyStyle;
    public string nameSelectedStyle;
    public GUIStyle selectedStyle;
	
	private int countObj;
	
	private string buy = "Acheter :";
	private string ecus = " écus";
	
	private bool scrollMouse;
	private Vector3 startMousePosition;
	private Vector2 originalScroll;

    public Texture vetement;
	public override void StartEx() {

		scrollStyle = overrideSkin.skin.GetStyle("verticalscrollbar");
		scrollBGStyle = overrideSkin.skin.GetStyle("verticalscrollbarthumb");
		
		buyStyle = overrideSkin.skin.GetStyle(nameBuyStyle);
        selectedStyle = overrideSkin.skin.GetStyle(nameSelectedStyle);

		UpdateLanguage();
	}

    public override void OnEnableEx(){
		UpdateLanguage();
		LanguageManager.OnLanguageChange += UpdateLanguage;
	}
    public override void OnDisableEx()
    {

		LanguageManager.OnLanguageChange -= UpdateLanguage;
	}
    public override void LoadKeycontentEx()
    {
	}
	
	public void UpdateLanguage() {
		buy = LanguageManager.CurrentLanguage.GetEntry("Shop_Acheter") + " ";
		ecus = LanguageManager.CurrentLanguage.GetEntry("Shop_Ecus");
	}
	
	public override void UpdateEx () {
		// Height is one row plus one gap per counted item, e.g. 3 items at defaults give 3*80 +
		// 3*2 = 246.
		viewRect = new Rect(0, 0, panelWidth + 5*10, countObj*panelHeight + countObj*spaced);
		
		// Scroll bar input
		if(Input.GetMouseButtonDown(0) && mouseStates.isMouseOver) {
			scrollMouse = true;
			startMousePosition = Input.mousePosition;
			originalScroll = scrollValue;
		}
		if(Input.GetMouseButtonUp(0)) {
			scrollMouse = false;
		}
		if(scrollMouse) {
			Vector3 distance = startMousePosition - Input.mousePosition;
			scrollValue = originalScroll;
			scrollValue.y += distance.y * scrollFactor;
		}
	}
	
	public override void OnGUI_Unique () {
		Draw();
	}
	
	protected override void DrawUI() {
		GUI.skin = overrideSkin.skin;
        // Assigning the returned position keeps scrollbar changes and drag scrolling in step;
        // countObj restarts so rows are placed from the top.
        scrollValue = GUI.BeginScrollView(rect, scrollValue, viewRect, scrollStyle, scrollStyle);
        countObj = 0;
		
		for(int i = 0; i < data.lBoutique.Count; ++i) {
			if(!uData.player.objects.Contains(data.lBoutique[i].id) && data.lBoutique[i].IsAvailableForClass(uData.player.Type) && data.lBoutique[i].shopPrice >= 0) {
				if(data.lBoutique[i].genre == TeltaLor.PlayerGender.None || data.lBoutique[i].genre == uData.player.Gender) {

                    GUIContent gc = new GUIContent();
					gc.text = "  "+data.lBoutique[i].nom[LanguageManager.currentID].ToUpper();
                    gc.image =vetement;
					
					// Rows are stacked by countObj rather than i, so filtered-out entries leave no
					// gaps: the third shown row sits at y = 2*(80+2) = 164.
					if(GUI.Button(new Rect(0, countObj*panelHeight+countObj*spaced, panelWidth, panelHeight), gc, selectedStyle)) {
						GUIManager.Instance.details.OpenObject(data.lBoutique[i], uData.player.Type);
					}
					
					// The buy button is greyed unless the player has enough ecus and enough
					// prestige; GUI.enabled is restored afterwards so later controls are not left
					// disabled.
					if(uData.player.Ecus >= data.lBoutique[i].shopPrice && uData.player.Prestige >= data.lBoutique[i].prestige) {
						GUI.enabled = true;
					} else {
						GUI.enabled = false;
					}
                    if (GUI.Button(new Rect(panelWidth + spaced, countObj * panelHeight + countObj * spaced, panelWidthbutton, panelHeight), buy + data.lBoutique[i].shopPrice.ToString() + ecus, buyStyle))
                    {
						uData.BuyObject(data.lBoutique[i]);
					}
					GUI.enabled = true;
					
					countObj += 1;
				}
			}
		} 
		
		GUI.EndScrollView();
	}
}
