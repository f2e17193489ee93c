/*
 * Shows the player's inventory as a scrollable list of shop objects. Each row is a button that
 * opens its object for examination, and each non-quest object also gets a toggle that equips it
 * through UserData. Each uData.player.objects entry is looked up in data.dBoutique to get the
 * name, type and id. objectsFitted is read at the same index as the equipped flag. UpdateEx sizes
 * the view from the object count and handles drag scrolling; DrawUI draws the rows.
 */
using UnityEngine;
using TalnoNor;

public class ScrollInventaire : UIControl {

    public float panelHeight = 80;

    public float panelWidth = 450;
    /// <summary>
    /// Width of the column to the right of panelWidth that holds the equip toggle.
    /// </summary>
    public float panelWidthbutton = 50;

    public float spaced = 2;

    public ShopData data;

    public UserData uData;

    public UserPanel panel;

    private Rect viewRect;
    private Vector2 scrollValue = new Vector2();

    public GUIStyle scrollStyle;
    public GUIStyle scrollBGStyle;

    public string nameBuyStyle;
    public GUIStyle buyStyle;

    public string nameSelectedStyle;
    public GUIStyle selectedStyle;

    private bool scrollMouse;
    private Vector3 startMousePosition;
    private Vector2 originalScroll;

    public Texture vetement;
    public Texture papier;

    private float scrollFactor = -.5f;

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
        // Rows have a fixed height: 5 objects with height 80 and spacing 2 give 5 * 82 = 410.
        viewRect = new Rect(0, 0, panelWidth, (uData.player.objects.Count * panelHeight) + (uData.player.objects.Count * spaced));
        if (Input.GetMouseButtonDown(0) && mouseStates.isMouseOver == true)
        {
            scrollMouse = true;
            startMousePosition = Input.mousePosition;
            originalScroll = scrollValue;
        }
        if (Input.GetMouseButtonUp(0))
            scrollMouse = false;

        if (scrollMouse == true)
        {

            Vector3 offset = startMousePosition - Input.mousePosition;

            scrollValue = originalScroll;
            scrollValue.y += offset.y * scrollFactor;
        }
    }
    public override void OnGUI_Unique()
    {
        Draw();
    }
    protected override void DrawUI()
    {
        GUI.skin = overrideSkin.skin;
        scrollValue = GUI.BeginScrollView(rect, scrollValue, viewRect, scrollStyle, scrollStyle);

        for (int i = 0; i < uData.player.objects.Count; i++)
        {
            // The value at objects[i] is the key into dBoutique.
            ShopObject m = data.dBoutique[uData.player.objects[i]];
            GUIContent cont = new GUIContent();
            cont.text = "  " + m.nom[LanguageManager.currentID].ToUpper();

            // Quest objects get the papier icon; every other type gets the vetement icon.
            switch(m.type)
            {
                case ShopObjectType.Quest:
                    cont.image = papier;
                    break;
                default:
                    cont.image = vetement;
                    break;
            }
            // Row y is i * (panelHeight + spaced), matching the view height from UpdateEx.
            if (GUI.Button(new Rect(0, i * panelHeight + (i * spaced), panelWidth, panelHeight), cont, selectedStyle))
            {
                Debug.Log("Examine Object : " + m.id);
                data.ExamineObject(m);
            }
            // Quest objects have no toggle and cannot be equipped here.
            if (m.type != ShopObjectType.Quest)
            {
                // A 36 x 30 toggle centred in the button column and on the row. With the defaults,
                // x = 450 + 25 - 18 = 457, and for row 0, y = 40 - 15 = 25.
                bool result = GUI.Toggle(new Rect(panelWidth + 0.5f * panelWidthbutton - 18, i * panelHeight + (i * spaced) + (0.5f * panelHeight) - 15, 36, 30), uData.player.objectsFitted[i], string.Empty, buyStyle);
                // Accessories can be put on and taken off. Equipe is called only when the toggle
                // differs from objectsFitted.
                if (m.type == ShopObjectType.Accessoire)
                {
                    if (result == true && uData.player.objectsFitted[i] == false)
                    {
                        uData.Equipe(m, true, i);
                    }
                    if (result == false && uData.player.objectsFitted[i] == true)
                    {
                        uData.Equipe(m, false, i);
                    }
                }
                else
                {
                    // Other types can only be equipped. Turning their toggle off calls nothing, so
                    // it shows as on again when redrawn from objectsFitted.
                    if (uData.player.objectsFitted[i] == false && result == true)
                    {
                        uData.Equipe(m, true, i);
                    }
                }
            }
        }
        GUI.EndScrollView();
    }
}
