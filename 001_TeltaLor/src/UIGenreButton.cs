/*
 * Shows two side-by-side toggles for choosing the player gender and keeps a User3DDisplay in step.
 * Enabling shows the display with the stored choice, disabling hides it, and each click records 0
 * or 1 and calls SetGender.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIGenreButton : UIControl {
	
	int selectedButton = 0;
	
	public string manStyleName;
	public string womanStyleName;

	public GUIStyle manStyle, womanStyle, manStyle_en, womanStyle_en;
	
	public User3DDisplay display;

    public int SelectedButton
    {
		get{
			return selectedButton;
		}
        set
        {
            selectedButton = value;
        }
    }
	
	public override void StartEx ()
	{
	}

	public override void OnEnableEx ()
	{
		// selectedButton is cast to PlayerGender here, while DrawUI pairs 0 with Homme and 1 with
		// Femme.
		display.SetGender((TeltaLor.PlayerGender)selectedButton);
		display.gameObject.SetActive(true);
	}

	public override void OnDisableEx ()
	{
		display.gameObject.SetActive(false);
	}

	public override void LoadKeycontentEx ()
	{
	}
	
	public void LanguageChange()
	{
		
	}
	
	public override void UpdateEx ()
	{
	}
	
	/// <summary>
	/// Styles are fetched after Draw, so each DrawUI uses the styles read in the previous OnGUI
	/// call, or the serialized ones the first time. This relies on overrideSkin.skin, which Draw
	/// fills with GUI.skin only when useSkinData is on.
	/// </summary>
	public override void OnGUI_Unique() {
		Draw();
		manStyle = overrideSkin.skin.GetStyle(manStyleName);
		womanStyle = overrideSkin.skin.GetStyle(womanStyleName);
		manStyle_en = overrideSkin.skin.GetStyle(manStyleName+"_en");
		womanStyle_en = overrideSkin.skin.GetStyle(womanStyleName+"_en");
	}

	protected override void DrawUI() {
		// Splits the width in two around a gap equal to manStyle's right margin. For example,
		// width 210 and margin 10 give two 100-wide buttons, the second at xMin + 110; language id
		// 1 selects the _en styles.
		float width = ((rect.width - manStyle.margin.right) / 2f);
		if (GUI.Toggle(new Rect(rect.xMin, rect.yMin, width, rect.height), selectedButton == 0,  " ", LanguageManager.currentID == 1 ? manStyle_en : manStyle)) {
			selectedButton = 0;
			display.SetGender(TeltaLor.PlayerGender.Homme);
		}
		if (GUI.Toggle(new Rect(rect.xMin + width + manStyle.margin.right, rect.yMin, width, rect.height), selectedButton == 1,  " ", LanguageManager.currentID == 1 ? womanStyle_en : womanStyle)) {
			selectedButton = 1;
			display.SetGender(TeltaLor.PlayerGender.Femme);
		}
	}
}
