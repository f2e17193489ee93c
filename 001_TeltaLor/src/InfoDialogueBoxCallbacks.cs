/*
 * Shows a message box panel with the given text through GUIManager and closes it again; the
 * message is set before the panel is displayed.
 */
using UnityEngine;

public class InfoDialogueBoxCallbacks : MonoBehaviour {

    public GUI_Panel panel;
    public UIMessageBox messageBox;

    public void ShowInfoDialogueBox(string message)
    {
        messageBox.message = message;
        GUIManager.Instance.DisplayPanel(panel, false);
    }

    public void HideInfoDialogueBox()
    {
        GUIManager.Instance.ClosePanel(panel);
    }
}
