/*
 * Sends the text field's content to the lobby as an AddPartageMessage RPC when clicked.
 */
using UnityEngine;
using uLobby;

public class PartageCallbacks : MonoBehaviour {

    public UITextField textField;
    public UIBox moderationBox;

    // Use this for initialization
    public void Awake () {
	}
	
    public void OnClicPartage()
    {
        Lobby.RPC("AddPartageMessage", Lobby.lobby, textField.text);
    }
}
