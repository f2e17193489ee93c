/*
 * Closes the moderation popup, or sends the lobby server, by RPC, a vote on message idMessage
 * using the category picked in the radio group, and then closes it.
 */
using UnityEngine;
using uLobby;
using GarmeRix;

public class ModerationPopupCallbacks : MonoBehaviour
{
    public UIRadioButton categorieButton;
    public int idMessage;

    public void OnClicRetourModeration()
    {
		gameObject.SetActive (false);
    }

    public void OnClicVoteModeration()
    {
        Lobby.RPC("ModerationPartage", Lobby.lobby,idMessage,((ModerationType)categorieButton.SelectedButton));
        gameObject.SetActive(false);
    }
}
