/*
 * Keeps itself alive across scene loads and counts two disconnect notifications. Once both
 * DisconnectFromServer and DisconnectFromLobby have been called while no application quit is under
 * way, QuitBrut destroys the named session objects, loads scene index 9 and removes this
 * component.
 */
using uLobby;


using UnityEngine;

public class QuitFunction : MonoBehaviour
{

	public enum QuitState
	{
		None,
		Application,
		Compte
	};
	
	/// <summary>
	/// After a quit sets this to Application, later disconnect calls change nothing, so QuitBrut
	/// cannot run during application shutdown.
	/// </summary>
	QuitState state = QuitState.None;
	bool server;
	bool lobby;

	void Awake()
	{
		// Keeps the GameObject through scene loads, so disconnects that arrive after a scene
		// change are still counted.
		DontDestroyOnLoad(this);
	}

	void Start()
	{
	}

	void Update()
	{
	}

	public void DisconnectFromServer()
	{
		// Either disconnect call can come first; calling one twice only sets its flag again.
		if (state == QuitState.None)
			state = QuitState.Compte;

		if (state == QuitState.Compte)
		{
			server = true;
			Check();
		}
	}

	public void DisconnectFromLobby()
	{
		if (state == QuitState.None)
			state = QuitState.Compte;

		if (state == QuitState.Compte)
		{
			lobby = true;
			Check();
		}
	}

	public void Check()
	{
		// Both flags are needed; for example, the server disconnect alone waits until the lobby
		// disconnect arrives.
		if (server && lobby)
		{
			QuitBrut();
		}
	}

	public void QuitButton()
	{

	}

	public void QuitApplication()
	{
		
	}

	void OnApplicationQuit()
	{
		// The state is set before the connections close, so any disconnect calls that follow skip
		// the teardown.
		state = QuitState.Application;
		Lobby.CloseConnection(Lobby.lobby, true, 200);
		uLink.Network.Disconnect();
	}

	//On quit button
	void OnQuitGame()
	{
		state = QuitState.Application;
		Lobby.CloseConnection(Lobby.lobby, true, 200);
		uLink.Network.Disconnect(); // Telling that you want to quit the game, so we have time to tell the other players you're out

		Application.Quit();
	}

	public void QuitBrut()
	{
		Debug.Log("QuitBrut");

		GameObject tempObject;

		tempObject = GameObject.Find("ClientData");
		if (tempObject)
		{
			Debug.Log("Destroy : clientdata");
			Destroy(tempObject);
		}
		else
			Debug.Log("Can't find clientdata");

		tempObject = GameObject.Find("LobbyClient");
		if (tempObject)
		{
			Debug.Log("Destroy : lobbyclient");
			Destroy(tempObject);
		}
		else
			Debug.Log("Can't find lobbyclient");

		tempObject = GameObject.Find("Sound");
		if (tempObject)
		{
			Debug.Log("Destroy : sound");
			Destroy(tempObject);
		}
		else
			Debug.Log("Can't find sound");

		tempObject = GameObject.Find("GUI");
		if (tempObject)
		{
			Debug.Log("Destroy gui");
			Destroy(tempObject);
		}
		else
			Debug.Log("Can't find gui");

		Application.LoadLevel(9);

		// Only this component is removed, and its flags are never reset.
		Destroy(this);
	}
}
