/*
 * Tracks which UI panels are shown and which has focus, and survives scene loads. referencedPanels
 * is the pool looked up by name; currentlyDisplayed is a stack in display order whose last entry
 * is focused. DisplayPanel pushes and activates, ClosePanel removes and deactivates, and both
 * refresh focus. It also flags screen-size changes, blinks controls on new messages, swaps the
 * cursor by raycast layer and reloads text on registered controls after a language change.
 */
using System.Collections.Generic;
using UnityEngine;
using uLobby;

[ExecuteInEditMode]
public class GUIManager : MonoBehaviour
{
	//=============================================================
	//  Singleton
	//=============================================================
	private static GUIManager _instance = null; 
	/// <summary>
	/// Looked up once with FindObjectOfType and cached; it is null when no GUIManager exists in the
	/// loaded scenes.
	/// </summary>
	public static GUIManager Instance
	{
		get
		{
			if(_instance == null)
				_instance = FindObjectOfType<GUIManager>();
			return _instance;
		}
	}
	
	public GUI_Panel startingPanel;
	public GUI_Panel[] referencedPanels;
	/// <summary>
	/// DisplayPanel does not check for duplicates, so showing a listed panel again adds a second
	/// entry; ClosePanel removes one entry per call.
	/// </summary>
	public List<GUI_Panel> currentlyDisplayed;
	public ToggleMenu UserMenu;
	public ToggleMenu GroupMenu;
	public ChatClient chat;
	public bool isUserOrGroupMenuOpened;
	public bool isMouseOnGUI;
	public DetailOpener details;
	public UIBitmap logo;
	public UIBitmap leftCorner;
	public UIBitmap rightCorner;
	private bool isDialogueDisplayed = false;
    private bool invitAccepted = false;
    private Vector3 invitPos;

    private int convId = -1;

	#region Properties
	public bool IsDialogueDisplayed
	{
		get{return isDialogueDisplayed;}
    	set {isDialogueDisplayed = value;}
	}
	public bool InvitAccepted
	{
		get{return invitAccepted;}
    	set {invitAccepted = value;}
	}
	public Vector3 InvitPos
	{
		get{return invitPos;}
    	set {invitPos = value;}
	}
	public int ConvId
	{
		get{return convId;}
    	set {convId = value;}
	}
	#endregion
	
	/// <summary>
	/// Controls registered through AddUI for ReLoadKey; OnEnable empties it, so it holds only
	/// controls added since the last enable.
	/// </summary>
	public List<UIControl> managedGUI;

	public Texture2D texDoorCursor;
	public Vector2 offsetDoorCursor;
	public LayerMask survolDoorLayer;
    public Texture2D texEyeCursor;
	public Vector2 offsetEyeCursor;
	public LayerMask survolClickableLayer;
	public FaderScreen fader;

	void Awake ()
	{
		if (managedGUI == null)
			managedGUI = new List<UIControl>(100);
	}

	void OnEnable ()
	{
		if (managedGUI == null)
			managedGUI = new List<UIControl>(100);
		
		managedGUI.Clear(); 
	}

	// Use this for initialization
	void Start ()
	{
		DontDestroyOnLoad(this);

		isUserOrGroupMenuOpened = false;

		currentlyDisplayed.Clear();

		if (referencedPanels.Length == 0)
		{
			Debug.Log ("No referenced GUI_Panels");
			return;
		}

		foreach (GUI_Panel panel in referencedPanels)
		{
			// A blank name falls back to the GameObject name, which the string overloads of
			// DisplayPanel and ClosePanel match against.
			if (panel.PanelName == string.Empty)
				panel.PanelName = panel.gameObject.name;

			if (panel.linked_UIControl == null)
			{
				// Without a UIControl the panel's focused and depth properties do nothing.
				panel.linked_UIControl = panel.gameObject.GetComponent<UIControl>();
				if (panel.linked_UIControl == null)
					Debug.Log ("can't find UIControl on GUI_Panel");
			}
			
			// set inactive by default
			panel.gameObject.SetActive(false);
		}
		
		UserMenu.gameObject.SetActive( false );
		GroupMenu.gameObject.SetActive( false );
		chat.Close();

		if (startingPanel != null)
		{
			startingPanel.gameObject.SetActive(true);
			currentlyDisplayed.Add(startingPanel);
			UpdateFocus();
		}
	}

	// Update is called once per frame
	void Update()
	{
		int screenWidth  = Screen.width;
		int screenHeight = Screen.height;
		
		// width and height start at 0, so the first frame always counts as a change. Example:
		// going from 1280x720 to 1920x1080 sets screenChanged for that frame only; the next
		// unchanged frame clears it.
		if (height != screenHeight || width != screenWidth)
		{
			height = screenHeight;
			width  = screenWidth;
			UIResponsive.CleanMatrices = true;
			screenChanged = true;
		}
		else screenChanged = false;
	}
	
	void LateUpdate ()
	{
		// Cleared every frame, so it stays true only for the frame in which something sets it.
		isMouseOnGUI = false;

        for (int i = 0; i < offsetEyeCursor.x; i++)
        {
            GameObject player = GameObject.Find("Femme@Owner(Clone)");
            if (player)
            {
                Debug.Log(player.transform.position.ToString());
            }
        }
    }
	
	public void AddUI(UIControl ui)
	{
		managedGUI.Add (ui);
	}

	public void RemoveUI(UIControl ui)
	{
		managedGUI.Remove (ui);
	}

	/// <summary>
	/// Called by LanguageManager.SetLanguage so each registered control reloads its text for the
	/// new language.
	/// </summary>
	public void ReLoadKey()
	{
		for (int i = 0 ; i < managedGUI.Count ; i++)
		{
			managedGUI[i].LoadKeycontent();
		}
	}

	void CloseUserAndGroupMenus()
	{
		if (UserMenu.toggleButton != null)
			UserMenu.toggleButton.state = false;
		if (GroupMenu.toggleButton != null)
			GroupMenu.toggleButton.state = false;
	}

	public void ShowUserAndGroupMenus()
	{
		UserMenu.gameObject.SetActive( true );
		GroupMenu.gameObject.SetActive( true );
		logo.gameObject.SetActive( true );
		leftCorner.gameObject.SetActive( true );
		rightCorner.gameObject.SetActive( true );
		chat.Open();
	}

	public void HideUserAndGroupMenus()
	{
		UserMenu.gameObject.SetActive( false );
		GroupMenu.gameObject.SetActive( false );
		logo.gameObject.SetActive( false );
		leftCorner.gameObject.SetActive( false );
		rightCorner.gameObject.SetActive( false );		
		chat.Close();
	}

	public void DisplayPanel(string panelName, bool closeOthers=false)
	{
		// The first panel with a matching name is shown; an unknown name only refreshes focus.
		foreach (GUI_Panel panel in referencedPanels)
		{
			if (panel.PanelName == panelName)
			{
				DisplayPanel(panel, closeOthers);
				break;
			}
		}
		UpdateFocus();
	}

	public void DisplayPanel(GUI_Panel panelToDisplay, bool closeOthers=false)
	{
		if (panelToDisplay == null)
		{
			Debug.Log ("Panel is null");
			return;
		}

		// Closing first and adding after leaves the new panel on top, hence focused.
		if (closeOthers)
			CloseAllPanels();
		
		currentlyDisplayed.Add(panelToDisplay);
		panelToDisplay.gameObject.SetActive( true );
		UpdateFocus();
	}

	public void NewMessage()
	{
		SoundManager.Instance.LaunchEvent();
		for (int i = 0; i < toBlinkOnMessage.Length; i++)
			toBlinkOnMessage[i].Blink = true;
	}
	
	public void AllMessagesRead()
	{
		for (int i = 0; i < toBlinkOnMessage.Length; i++)
			toBlinkOnMessage[i].Blink = false;
	}
	
	/// <summary>
	/// Example: with [A, B, C] listed, only C is focused; closing C makes B focused. An empty list
	/// changes nothing.
	/// </summary>
	public void UpdateFocus()
	{
		if (currentlyDisplayed.Count > 0)
		{
			for (int i = 0; i < currentlyDisplayed.Count; i++)
			{
				currentlyDisplayed[i].focused = false;
			}
            currentlyDisplayed[currentlyDisplayed.Count - 1].focused = true;
        }
	}

	public void ClosePanel(GUI_Panel panelToClose)
	{
		if (panelToClose == null)
			return;

		// Remove returns false for a panel not listed, and then the panel is neither deactivated
		// nor is focus changed.
		if (currentlyDisplayed.Remove(panelToClose))
		{
			// The closed panel keeps focused true while inactive; UpdateFocus touches only panels
			// still listed.
			panelToClose.focused = true;
			panelToClose.gameObject.SetActive(false);
			UpdateFocus();
		}
	}

	public void ClosePanel(string panelName)
	{
		bool foundAndDeleted = false;
		foreach (GUI_Panel panel in referencedPanels)
		{
			if (panel.PanelName == panelName)
			{
				ClosePanel(panel);
				break;
			}
		}
		if (foundAndDeleted)
			UpdateFocus();
	}

	public void CloseAllPanels()
	{
		foreach (GUI_Panel panel in referencedPanels)
		{
			// These two panels survive CloseAllPanels and so also any DisplayPanel call with
			// closeOthers.
			if(panel.PanelName != "EndQuestBoxPanel" &&   panel.PanelName != "JoinLegendBoxPanel")
			{
				ClosePanel(panel);
			}
		}
		UpdateFocus();
	}

	public void CloseFocusedPanel()
	{
		CloseUserAndGroupMenus();
		if (currentlyDisplayed.Count > 0)
		{
			ClosePanel(currentlyDisplayed[currentlyDisplayed.Count - 1]);
		}
	}

	public enum CursorState
	{
		Normal,
		Examine,
		Porte
	}

	/// <summary>
	/// Holds the cursor last set, so Cursor.SetCursor runs only when the state changes.
	/// </summary>
	public CursorState curseur;
    
	public void UpdateCursor(Ray ray)
	{
		if(Instance.isMouseOnGUI)
		{
			if(curseur != CursorState.Normal)
			{
				curseur = CursorState.Normal;
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
			}
		}
		else
		{
			RaycastHit hit;
			// Casts against both masks at once. The hit layer becomes a single-bit mask tested
			// against each mask, so a mask may hold several layers: a hit on layer 9 gives 512 and
			// matches survolDoorLayer whenever that mask holds layer 9. A hit matching neither mask
			// leaves the cursor unchanged.
			if(Physics.Raycast(ray, out hit, float.PositiveInfinity, survolDoorLayer.value|survolClickableLayer.value))
			{
				int layer = 1 << hit.collider.gameObject.layer;

				if((layer & survolDoorLayer.value) != 0 && curseur != CursorState.Porte)
				{
					curseur = CursorState.Porte;
					Cursor.SetCursor(texDoorCursor, offsetDoorCursor, CursorMode.Auto);
				}
				else if((layer & survolClickableLayer.value) != 0 && curseur != CursorState.Examine)
				{
					curseur = CursorState.Examine;
					Cursor.SetCursor(texEyeCursor, offsetEyeCursor, CursorMode.Auto);
				}
			}
			else
			{
				if(curseur != CursorState.Normal)
				{
					curseur = CursorState.Normal;
					Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
				}
			}
		}
	}

	public UIControl[] toBlinkOnMessage;
	public static int width  = 0;
	public static int height = 0;
	public static bool screenChanged = false;
	public ValideDialogueCallbacks dialogueCallbacks;
	public int maxWomanSkin;
	public int maxManSkin;
	public int maxWomanHair;
	public int maxManHair;

    public User3DDisplay display3D;

	public void QuitterDialogue()
	{
		dialogueCallbacks.OnClicQuitter();
	}

	public UILabel labConn;
	public void DisplayLabelConn(string txt)
	{
		labConn.content.text = txt;
	}

    #region GenericOtherFunc
    public void OpenForum()
    {
        // GetEntry returns the key itself when no translation exists, so a missing Link_Forum
        // entry opens the string "Link_Forum".
        Application.OpenURL(LanguageManager.CurrentLanguage.GetEntry("Link_Forum"));
    }
    public void OpenAide()
    {
        Application.OpenURL(LanguageManager.CurrentLanguage.GetEntry("Link_Aide"));
    }
    #endregion
}
