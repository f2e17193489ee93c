/*
 * Lists players in a scrolling table of name, class and group. RefreshSorting builds sortedList by
 * filtering and sorting, and UpdateEx (content height) and DrawUI (rows) both read that list.
 * RefreshSorting runs on enable after the player list is reloaded, and again whenever the search
 * text changes. The sort bar's active button picks the comparer, and that button's state picks
 * ascending or reversed order. Clicking a row fills the info panel and opens its window.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UsersScrollList : UIControl
{
	public float btnHeight = 40;
	public float btnWidth = 50*10;
	public float spaced = 2;
	
	public float nameWidth = 50;
	public float classWidth = 50;
	public float groupeWidth = 50;
	
	public UIControl nameXRef;
	public UIControl classeXRef;
	public UIControl groupeXRef;
	
	Vector2 scrollValue = new Vector2();
	Rect viewRect;
	float scrollFactor = -0.5f;
	
	public UserData data;
	public GroupData gData;
	public UserInfoPanel panel;
	
	// Filtre et recherche
	public UITextField searchfield;
	public UIToggle filter;
	
	// Tri
	public UIMultiStatesButton sName;
	public UIMultiStatesButton sClass;
	public UIMultiStatesButton sGroup;
    public SearchSortBar sortBar;

	private bool[] filterTable = null;
	
	private List<TeltaLor.PlayerInfo> filteredList = null;
	private List<TeltaLor.PlayerInfo> sortedList = null;
	
	private TeltaLor.CompareClasse compClass = null;
	private TeltaLor.CompareGroupName compGroup = null;
	private TeltaLor.CompareName compName = null;
	
	private string oldSearch;

	private GUIStyle labelTextStyle;

    public GUI_Panel UserInfoWindow;
	
	private bool scrollMouse;
	private Vector3 startMousePosition;
	private Vector2 originalScroll;
	// Use this for initialization
	public override void StartEx() {
		// Initialisation is repeated in OnEnableEx because either hook may run first; filterTable
		// doubles as the already-initialised flag, and its four slots are indexed by the player
		// class value.
		if(filterTable == null) {
			sortedList = new List<TeltaLor.PlayerInfo>();
			filterTable = new bool[4];
			
			compClass = new TeltaLor.CompareClasse();
			compGroup = new TeltaLor.CompareGroupName();
			compName = new TeltaLor.CompareName();
		}
		ComputeElementsUIPos();
		labelTextStyle = overrideSkin.skin.GetStyle("blackText24");
	}
	
    public override void OnEnableEx(){
		if(filterTable == null) {
			sortedList = new List<TeltaLor.PlayerInfo>();
			filterTable = new bool[4];
			
			compClass = new TeltaLor.CompareClasse();
			compGroup = new TeltaLor.CompareGroupName();
			compName = new TeltaLor.CompareName();
		}
		data.RefreshPlayers();
		
		// The search text is recorded here so that UpdateEx re-sorts only when it changes.
		oldSearch = searchfield.content.text;
		RefreshSorting();
	}
	
    public override void OnDisableEx(){
		
	}
	
    public override void LoadKeycontentEx() {
	}
	
	public void RefreshSorting() {
		// While inactive nothing is rebuilt and the previous list stays as it was.
		if(this.gameObject.activeInHierarchy) {
			for(int i=0; i<4; ++i) {
				// With the filter on and a real group, only classes whose member slot is empty
				// pass: a group with slot 2 filled sets filterTable[2] false and hides class-2
				// players. Otherwise every class passes.
				if(filter.state && gData.group != null && gData.group.id != -1) {
					filterTable[i] = gData.group.listMembres[i] == string.Empty;
				}
				else {
					filterTable[i] = true;
				}
			}
			
			sortedList.Clear();
			for(int i=0; i<data.players.Count; ++i) {
				if(filterTable[(int)data.players[i].Type]) {
					// The filter also keeps only players with GroupId -1, meaning players in no
					// group.
					if(!filter.state || (filter.state && data.players[i].GroupId == -1)) {
						// Text equal to the field's default text counts as no search; otherwise
						// the match is a case-insensitive substring of the display name, so "ann"
						// matches "Joanna".
						if(oldSearch.Equals(searchfield.defaultText) || data.players[i].LoginDisplay.ToLower().Contains(oldSearch.ToLower())) {
							sortedList.Add(data.players[i]);
						}
					}
				}
			}

            // Button 0 sorts by name, 1 by class, and any other index by group name.
            switch (sortBar.currentActiveButton)
            {
                case 0:
                    SortByName();
                    break;
                case 1:
                    SortByClass();
                    break;
                default:
                    SortByGroupName();
                    break;
            }
		}
	}
	
	/// <summary>
	/// Column widths come from the x positions of the reference controls: with nameXRef at 100 and
	/// classeXRef at 250, nameWidth is 150. The group column runs to the row's right edge at rect.x
	/// + btnWidth.
	/// </summary>
	private void ComputeElementsUIPos() {
		if(nameXRef && classeXRef ) {
			nameWidth = classeXRef.position.x - nameXRef.position.x;
		}
		if(groupeXRef && classeXRef) {
			classWidth = groupeXRef.position.x - classeXRef.position.x;
		}
		if(groupeXRef ) {
			groupeWidth = this.rect.x + btnWidth - groupeXRef.position.x;
		}
	}
	
	// Update is called once per frame
	public override void UpdateEx ()
	{
		// At defaults, 10 players give (40+2)*10 = 420 of content height.
		viewRect = new Rect(0, 0, btnWidth, (btnHeight+spaced)*sortedList.Count);
		
		if(oldSearch != searchfield.content.text) {
			oldSearch = searchfield.content.text;
			RefreshSorting();
		}
		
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
	
	private void UserSelected(int userIndex) {
		TeltaLor.PlayerInfo user = sortedList[userIndex];
		
		panel.SetPlayerInfo(user);
        GUIManager.Instance.DisplayPanel(UserInfoWindow, false);
	}

	public override void OnGUI_Unique ()
	{
		Draw();
	}
	
    protected override void DrawUI()
    {
		scrollValue = GUI.BeginScrollView(rect, scrollValue, viewRect);
		float height = 0;
		
		float xOffset = 6 * 10;
		for(int i=0; i<sortedList.Count; ++i) {
			bool isTouch = false;
			// isTouch starts false on every row and pass, so the toggle returns true only on the
			// pass in which the row was clicked; it acts as a button with toggle styling.
			isTouch = GUI.Toggle(new Rect(0, height, btnWidth, btnHeight), isTouch, content, currentStyle);
			
			// Labels start 60 pixels in and 20 pixels down inside the row, and each later column
			// is shifted by the widths before it.
			GUI.Label(new Rect(xOffset, height+20, nameWidth, btnHeight), sortedList[i].LoginDisplay, labelTextStyle);
			GUI.Label(new Rect(xOffset + nameWidth, height+20, classWidth, btnHeight), LanguageManager.CurrentLanguage.GetEntry(sortedList[i].Type.ToString()), labelTextStyle);
			GUI.Label(new Rect(xOffset + nameWidth + classWidth, height+20, groupeWidth, btnHeight), sortedList[i].GroupeName, labelTextStyle);
			
			
			if(isTouch) {
				UserSelected(i);
			}
			
			height+=btnHeight+spaced;
		}
		
		GUI.EndScrollView();
	}
	
	// Sorting
	public void SortByName() {
		// State 0 sorts ascending with the comparer and state 1 reverses that order; any other
		// state leaves the filtered order unchanged. The two other sort methods follow the same
		// rule.
		if(sName.currentStateID == 0) {
			sortedList.Sort(compName);
		}
		else if(sName.currentStateID == 1) {
			sortedList.Sort(compName);
			sortedList.Reverse();
		}
	}
	public void SortByClass() {
		if(sClass.currentStateID == 0) {
			sortedList.Sort(compClass);
		}
		else if(sClass.currentStateID == 1) {
			sortedList.Sort(compClass);
			sortedList.Reverse();
		}
	}
	public void SortByGroupName() {
		if(sGroup.currentStateID == 0) {

			sortedList.Sort(compGroup);
		}
		else if(sGroup.currentStateID == 1) {
			
			sortedList.Sort(compGroup);
			sortedList.Reverse();
		}
	}
}
