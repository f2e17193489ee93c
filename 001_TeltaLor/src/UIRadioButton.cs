/*
 * Grid of mutually exclusive buttons built from contentList, which can be rebuilt from language
 * keys. It sends OnClickMessage whenever the selected index changes.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIRadioButton : UIControl {
	
	public List<GUIContent> contentList = new List<GUIContent>();
	public List<GUIContent> contentKeyList = new List<GUIContent>();
	
	public bool hasKeyList = false;
	
	public int btnHorizontal = 1;
	
	private int selectedButton = 0;
	private int lastSelected = 0;
	
	public Message OnClickMessage = new Message();

	public int SelectedButton
	{
		get{
			return selectedButton;
		}
		set{
			selectedButton = value;
		}
	}
	
	public override void StartEx ()
	{
		UpdateKeyList();
	}

	public override void OnEnableEx ()
	{
		UpdateKeyList();
		LanguageManager.OnLanguageChange += UpdateKeyList;
	}

	public override void OnDisableEx ()
	{
		LanguageManager.OnLanguageChange -= UpdateKeyList;
	}

	public override void LoadKeycontentEx ()
	{
	}

	/// <summary>
	/// With hasKeyList set, contentList is replaced by one translated entry per key; otherwise it
	/// is left untouched. Runs on start, on enable and on every language change while enabled.
	/// </summary>
	public void UpdateKeyList()
	{
		if (hasKeyList) {
			contentList.Clear();
			for (int keyIndex = 0; keyIndex < contentKeyList.Count; ++keyIndex) {
				contentList.Add(new GUIContent(LanguageManager.CurrentLanguage.GetEntry(contentKeyList[keyIndex].text)));
			}
		}
	}
	
	public override void UpdateEx(){
	}
	
	public override void OnGUI_Unique() {
		Draw();
	}

	protected override void DrawUI() {
		// Lays out btnHorizontal buttons per row. The message fires when the selection differs
		// from the last one reported, which includes a value set through SelectedButton, reported
		// on the next draw.
		selectedButton = GUI.SelectionGrid(rect, selectedButton, contentList.ToArray(), btnHorizontal, currentStyle);
		if (lastSelected != selectedButton) {
				SendMessage(OnClickMessage);
				lastSelected = selectedButton;
		}
	}
}
