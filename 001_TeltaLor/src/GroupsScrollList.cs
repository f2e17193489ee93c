/*
 * Lists groups from GroupData in an immediate-mode scroll view, filtered by a search text and an
 * optional free-slot toggle, and sorted by the column chosen in the sort bar. RefreshSorting
 * rebuilds sortedList from data.groups and runs on enable and whenever the search text changes.
 * UpdateEx also handles scrolling by dragging with the mouse, while DrawUI draws one clickable row
 * per entry and opens the group info panel on a click. Column widths come from the x positions of
 * header controls, and ExecuteInEditMode lets the control run in the editor too.
 */
using System.Collections.Generic;
using TeltaLor;
using UnityEngine;

[ExecuteInEditMode]
public class GroupsScrollList : UIControl
{
    public UIControl nameXRef;
    public UIControl membersNumberXRef;
    public UIControl dateXRef;
    public UIControl prestigeXRef;
    public UIControl avancementXRef;

    /// <summary>
    /// Each row takes btnHeight plus spaced pixels vertically.
    /// </summary>
    public float btnHeight = 40;
    public float btnWidth = 500;
    public float spaced = 2;

    /// <summary>
    /// Defaults only; ComputeElementsUIPos replaces them whenever the matching header reference
    /// controls are set.
    /// </summary>
    public float nameWidth = 50;
    public float numberWidth = 50;
    public float dateWidth = 50;
    public float prestigeWidth = 50;
    public float avancementWidth = 50;

    public GroupData data;
    public UserData udata;

    public GUI_Panel GroupInfoWindow;
    public GroupInfoPanel panel;

    /// <summary>
    /// GUI.BeginScrollView returns the updated offset each frame, and it is kept here between
    /// frames.
    /// </summary>
    private Vector2 scrollValue = new Vector2();
    private Rect viewRect;

    private List<GroupInfo> filteredList;
    private List<GroupInfo> sortedList;

    /// <summary>
    /// Converts mouse drag distance into scroll offset; being negative, dragging up moves the view
    /// toward later rows.
    /// </summary>
    private float scrollFactor = -0.5f;

    /// <summary>
    /// The last search text applied; UpdateEx compares it every frame to notice edits.
    /// </summary>
    private string oldSearch;

    public UITextField searchfield;
    public UIToggle filter;
    public UIMultiStatesButton sName;
    public UIMultiStatesButton sMember;
    public UIMultiStatesButton sDate;
    public UIMultiStatesButton sPrestige;
    public UIMultiStatesButton sAvancement;
    public SearchSortBar sortBar;

    private CompareGMember compMember;
    private CompareGPrestige compPrestige;
    private CompareGName compName;

    private GUIStyle labelTextStyle;

    /// <summary>
    /// True while the left button is held after a press that started over this control.
    /// </summary>
    private bool scrollMouse = false;
    private Vector3 startMousePosition;

    private Vector2 originalScroll;

    public override void StartEx()
    {
        // Created lazily behind the compMember check, which OnEnableEx repeats, since either may
        // run first.
        if(compMember == null)
        {
            sortedList = new List<GroupInfo>();
            compMember = new CompareGMember();
            compPrestige = new CompareGPrestige();
            compName = new CompareGName();
        }
        ComputeElementsUIPos();
        labelTextStyle = overrideSkin.skin.GetStyle("blackText24");
        _acte = LanguageManager.CurrentLanguage.GetEntry("General_Acte");
        _chapter = LanguageManager.CurrentLanguage.GetEntry("General_SmallChapter");
    }
    private string _acte;
    private string _chapter;

    public override void OnEnableEx()
    {
        LanguageManager.OnLanguageChange += Languagechange;
        _acte = LanguageManager.CurrentLanguage.GetEntry("General_Acte");
        _chapter = LanguageManager.CurrentLanguage.GetEntry("General_SmallChapter");
        if(compMember == null)
        {
            sortedList = new List<GroupInfo>();
            compMember = new CompareGMember();
            compPrestige = new CompareGPrestige();
            compName = new CompareGName();
        }
        // Groups are re-requested every time the list is shown.
        data.RefreshGroups();// On refresh les groupes a chaque fois que l'on va dans la liste
        // Taking the current text as oldSearch here stops UpdateEx from running a second rebuild
        // on the next frame.
        oldSearch = searchfield.content.text;
        RefreshSorting();
    }

    public override void OnDisableEx()
    {
        LanguageManager.OnLanguageChange -= Languagechange;
    }

    public override void LoadKeycontentEx()
    {

    }

    public void Languagechange()
    {
        _acte = LanguageManager.CurrentLanguage.GetEntry("General_Acte");
        _chapter = LanguageManager.CurrentLanguage.GetEntry("General_SmallChapter");
    }

    public void RefreshSorting()
    {
        // Skipped while inactive; OnEnableEx calls it again once the object is active.
        if(gameObject.activeInHierarchy)
        {
            sortedList.Clear();
            for(int i = 0; i < data.groups.Count; i++)
            {
                // With the filter on, a group is kept only when the slot indexed by the player's
                // type is empty. Any text equal to the field's placeholder lets every group pass;
                // otherwise the match is a case-insensitive substring of the name, so "ab" keeps a
                // group named "Crab".
                if(!filter.state || (filter.state && (data.groups[i].listMembres[(int)udata.player.Type] == string.Empty)))
                {
                    if (oldSearch.Equals(searchfield.defaultText) || data.groups[i].name.ToLower().Contains(oldSearch.ToLower()))
                    {
                        sortedList.Add(data.groups[i]);
                    }
                }
            }
            // Only buttons 0, 1 and 3 sort; any other index, such as 2 or 4, keeps the order of
            // data.groups.
            switch (sortBar.currentActiveButton)
            {
                // Si on Tri le Nom
                case 0:
                    SortNom();
                    break;
                // Si on tri le nombre de membre
                case 1:
                    SortNbMembers();
                    break;
                    // Si on tri le prestige
                case 3:
                    SortPrestige();
                    break;
                default: break;
            }
						
        }
    }

    private void ComputeElementsUIPos()
    {
        // Each column's width is the gap between its header's x and the next header's x; the last
        // column runs to the row's right end at rect.x + btnWidth. Example: name at x 100 and
        // member count at x 260 give a nameWidth of 160.
        if(nameXRef && membersNumberXRef)
            nameWidth = membersNumberXRef.position.x - nameXRef.position.x;

        if(dateXRef && membersNumberXRef)
            numberWidth = dateXRef.position.x - membersNumberXRef.position.x;
		
        if(prestigeXRef && dateXRef)
            dateWidth = prestigeXRef.position.x - dateXRef.position.x;

        if(prestigeXRef && avancementXRef)
            prestigeWidth = avancementXRef.position.x - prestigeXRef.position.x;

        if(avancementXRef)
            avancementWidth = (rect.x + btnWidth) - avancementXRef.position.x;
    }

    public override void UpdateEx()
    {
        // The content height grows with the row count, e.g. 10 rows at 40 + 2 give 420 pixels,
        // which sets how far the view can scroll.
        viewRect = new Rect(0, 0, btnWidth, ((btnHeight + spaced) * sortedList.Count));

        if(oldSearch != searchfield.content.text)
        {
            oldSearch = searchfield.content.text;
            RefreshSorting();
        }

        // Dragging starts only on a press over the control, and it records both the mouse position
        // and the scroll offset at that moment.
        if(Input.GetMouseButtonDown(0) && mouseStates.isMouseOver)
        {

            scrollMouse = true;
            startMousePosition = Input.mousePosition;
            originalScroll = scrollValue;
        }

        // Releasing the button anywhere ends the drag.
        if(Input.GetMouseButtonUp(0))
        {
            scrollMouse = false;
        }


        if(scrollMouse)
        {
            // The offset is recomputed from the starting values each frame instead of being
            // accumulated. Example: dragging up 100 pixels gives displaceVector.y of -100 and adds
            // 50 to the scroll.
            Vector3 displaceVector = startMousePosition - Input.mousePosition;
            scrollValue = originalScroll;
            scrollValue.y += displaceVector.y * scrollFactor;
        }
    }

    private void GroupSelected(int groupIndex)
    {
        // groupIndex indexes sortedList, the on-screen order, not data.groups.
        GroupInfo selected = sortedList[groupIndex];
        panel.SetGroupInfo(selected);

        GUIManager.Instance.DisplayPanel(GroupInfoWindow, false);
    }

    public override void OnGUI_Unique()
    {
        Draw();
    }

    protected override void DrawUI()
    {
        scrollValue = GUI.BeginScrollView(rect, scrollValue, viewRect);
        float posY = 0;
        // Labels start 60 pixels in from the row's left edge and 20 pixels below its top.
        float posX = 60;

        for(int i = 0; i < sortedList.Count; i++)
        {
            // value is reset to false on every pass, so the toggle behaves as a button and returns
            // true only on the frame it is clicked.
            bool value = false;
            value = GUI.Toggle(new Rect(0, posY, btnWidth, btnHeight), value, content, currentStyle);
            GUI.Label(new Rect(posX, posY + 20, nameWidth, btnHeight), sortedList[i].name, labelTextStyle);
            GUI.Label(new Rect(posX + nameWidth, posY + 20, numberWidth, btnHeight), sortedList[i].GetCount().ToString(), labelTextStyle);
            // The date column shows fixed text.
            GUI.Label(new Rect(posX + nameWidth + numberWidth, posY + 20, dateWidth, btnHeight), "xxx", labelTextStyle);
            GUI.Label(new Rect(posX + nameWidth + numberWidth + dateWidth, posY + 20, prestigeWidth, btnHeight), sortedList[i].prestige.ToString(), labelTextStyle);
            // The last column shows the act and chapter, using the localized words cached in _acte
            // and _chapter.
            GUI.Label(new Rect(posX + nameWidth + numberWidth + dateWidth + prestigeWidth, posY + 20, avancementWidth, btnHeight), _acte+" " + sortedList[i].acte + ", "+_chapter+" " + sortedList[i].chapitre, labelTextStyle);

            if(value)
            {
                GroupSelected(i);
            }

            posY += btnHeight + spaced;
        }
        GUI.EndScrollView();
    }

    /// <summary>
    /// State 0 sorts ascending with the comparer and state 1 sorts and then reverses; any other
    /// state leaves the filtered order as it is. SortNbMembers and SortPrestige follow the same
    /// rule.
    /// </summary>
    public void SortNom()
    {
        if (sName.currentStateID == 0)
        {
            sortedList.Sort(compName);
        }
        else if (sName.currentStateID == 1)
        {
            sortedList.Sort(compName);
            sortedList.Reverse();
        }
    }

    public void SortNbMembers()
    {
        if (sMember.currentStateID == 0)
        {
            sortedList.Sort(compMember);
        }
        else if (sMember.currentStateID == 1)
        {
            sortedList.Sort(compMember);
            sortedList.Reverse();
        }
    }  

    public void SortPrestige()
    {
        if (sPrestige.currentStateID == 0)
        {
            sortedList.Sort(compPrestige);
        }
        else if (sPrestige.currentStateID == 1)
        {
            sortedList.Sort(compPrestige);
            sortedList.Reverse();
        }
    }  
}
