/*
 * Closes GUI panels through GUIManager when the mouse is released over this object:
 * closePanelType, set in the Inspector, picks one named panel, the focused panel, or every panel.
 */
using UnityEngine;

public class ClosePanelOnClick : MonoBehaviour {

	//------------------------------------------------------------------------------------------
	// CHAMPS
	//------------------------------------------------------------------------------------------
	public ClosePanelChoice closePanelType;
	public GUI_Panel panelToClose;

	public enum ClosePanelChoice { closeSpecified, closeLastDisplayed, closeAll };
	
	//------------------------------------------------------------------------------------------
	// METHODES
	//------------------------------------------------------------------------------------------

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void OnMouseUp()
	{
		// panelToClose is read only in the closeSpecified case; the other two cases ignore it, so
		// it may stay empty for them.
		switch(closePanelType)
		{
			case ClosePanelChoice.closeSpecified :
				GUIManager.Instance.ClosePanel(panelToClose);
				break;
			case ClosePanelChoice.closeLastDisplayed :
				GUIManager.Instance.CloseFocusedPanel();
				break;
			case ClosePanelChoice.closeAll :
				GUIManager.Instance.CloseAllPanels();
				break;
		}
	}
}
