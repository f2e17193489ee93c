/*
 * Asks the player whether to join a conversation and sends the answer to the lobby server by RPC,
 * tagged with the invitation id stored when the box was shown. UpdatePosition records on
 * GUIManager where and which conversation to go to, and flags the invitation as accepted.
 */
using UnityEngine;
using uLobby;

public class JoinDialogueBoxCallbacks : MonoBehaviour {
    public GUI_Panel panel;    
    public UIMessageBox messageBox;

    private int invitId;

    public void ShowDialogueInvit(string playerName, string pnjName, int id)
    {
        messageBox.message = LanguageManager.CurrentLanguage.GetEntry("Dialog_Ask").Replace("%playerName%", playerName).Replace("%pnjName%", pnjName);
        GUIManager.Instance.DisplayPanel(panel, false);
        invitId = id;
    }

    public void OnClickYes()
    {
        GUIManager.Instance.ClosePanel(panel);
        Lobby.RPC("GoToConversation", Lobby.lobby, invitId);       
    }

    public void OnClickNo()
    {
        GUIManager.Instance.ClosePanel(panel);
        Lobby.RPC("DeclineConversation", Lobby.lobby, invitId);
    }

    public void HideDialogueInvit()
    {
        GUIManager.Instance.ClosePanel(panel);
    }

    public void UpdatePosition(Vector3 pos, int convId)
    {
        GUIManager.Instance.InvitPos = pos;
        GUIManager.Instance.ConvId = convId;
        GUIManager.Instance.InvitAccepted = true;
    }
}
