/*
 * Offers to join another player's instance. On yes it asks the lobby server by RPC to join the
 * instance id stored when the box was shown; on no it only closes the panel.
 */
using UnityEngine;
using uLobby;
using TeltaLor;

public class JoinInstanceBoxCallbacks : MonoBehaviour {
    public GUI_Panel panel;    
    public UIMessageBox messageBox;

    private string instanceId = string.Empty;

    public void ChangeInstanceInvit(string id, string playerName, TeltaLor.PlayerGender gender)
    {
        // The text depends on the gender; for any other value the previous message text is left in
        // place.
        switch (gender)
        {
            case PlayerGender.Femme:
                messageBox.message = playerName + LanguageManager.CurrentLanguage.GetEntry("Join_Her");
                break;
            case PlayerGender.Homme:
                messageBox.message = playerName + LanguageManager.CurrentLanguage.GetEntry("Join_Him");
                break;
        }
        GUIManager.Instance.DisplayPanel(panel, false);
        instanceId = id;
    }

    public void OnClickYes()
    {
        GUIManager.Instance.ClosePanel(panel);
        Lobby.RPC("JoinInstance", Lobby.lobby, instanceId);
    }

    public void OnClickNo()
    {
        GUIManager.Instance.ClosePanel(panel);       
    }
}
