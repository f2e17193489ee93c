using UnityEngine;

public class ExistingAccountCallbacks : MonoBehaviour {
    public UITextField id;//identifiant
    public UITextField mdp;//mot de passe
    public UILabel log;
    // Use this for initialization
    void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    public void OnMouseUpAsButton()
    {
        uLobby.Lobby.RPC("LogInRequest", uLobby.Lobby.lobby, id.text, mdp.text);
    }

    public void LoginFailed(string textError)
    {
        log.content.text = textError;
        Debug.Log(textError);
    }

    public void LoginOK()
    {
        GUIManager.Instance.CloseAllPanels();
        GUIManager.Instance.ShowUserAndGroupMenus();
    }
}
