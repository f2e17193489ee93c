/*
 * On mouse release over this object, asks GUIManager to display panelToOpen, passing
 * closeOthersPanels along; that flag defaults to true unless unticked in the Inspector.
 */
using UnityEngine;

public class DisplayPanelOnClick : MonoBehaviour {

	//------------------------------------------------------------------------------------------
	// CHAMPS
	//------------------------------------------------------------------------------------------
	public GUI_Panel panelToOpen;
	public bool closeOthersPanels = true;

	//------------------------------------------------------------------------------------------
	// METHODES
	//------------------------------------------------------------------------------------------

	void Start () {
		
	}
	
	void Update () {
	
	}

	public void OnMouseUp()
	{
		GUIManager.Instance.DisplayPanel(panelToOpen, closeOthersPanels);
	}
}
