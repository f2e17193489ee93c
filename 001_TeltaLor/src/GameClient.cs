/*
 * Prepares the client view and follows the connection to a game server. At start it sets the
 * camera and light culling masks and registers with the lobby, which can then order a direct
 * connect through an RPC. On connect, an Int32 level index read from the approval data is loaded
 * asynchronously while the message queue is paused, and OnLevelWasLoaded resumes the queue and
 * fades in. A disconnection in any mode other than IsClosing hands off to QuitFunction.
 */
using System;
using System.Net;
using UnityEngine;
using uLink;


using uLobby;

public class GameClient : uLink.MonoBehaviour 
{		
	public bool isRedirected = false;
	public LayerMask mainCameraCulling;
	public LayerMask lightCulling;
	
	// Use this for initialization
	void Start () 
	{
		uLobby.Lobby.AddListener(this);
		
		Camera.main.cullingMask = mainCameraCulling.value;
		Camera.main.backgroundColor = Color.black;
        GameObject backgroundCamera = GameObject.Find("BackgroundCamera");
        if (backgroundCamera)
        {
            Camera cam = backgroundCamera.GetComponent<Camera>();
            if (cam)
            {
                cam.backgroundColor = Color.black;
            }
        }
		Light[] l = FindObjectsOfType(typeof(Light)) as Light[];
		for (int i = 0; i < l.Length; i++)
		{
			// Lights tagged ExternLight keep their own culling mask; every other light found gets
			// lightCulling.
			if (l[i].tag != "ExternLight")
				l[i].cullingMask = lightCulling.value;
		}
	}
	
	void OnDestroy()
	{
		uLobby.Lobby.RemoveListener(this);
	}

	void Awake()
    {
        uLink.Network.isAuthoritativeServer = true;
    }
	
	// Update is called once per frame
	void Update () 
	{

	}

    void OnLevelWasLoaded()
    {
        // Resumes the queue paused at connect, so network messages are processed only once the new
        // level exists.
        uLink.Network.isMessageQueueRunning = true;
        GUIManager.Instance.fader.FadeIn();
    }

    [RPC]
    void DirectConnectAtStart(string player, string ip, int port)
    {
        // The player string goes as the connection's login data; the result is only logged.
        uLink.NetworkConnectionError errored = uLink.Network.Connect(ip, port, string.Empty, player);
        if (errored != uLink.NetworkConnectionError.NoError)
        {
            Debug.LogError("Connection error: " + errored);
        }
        else
        {
            Debug.LogError("Connection request sent");
        }
    }

	void uLink_OnConnectedToServer(System.Net.IPEndPoint server)
	{
        Debug.Log("Connection au serveur");
        Int32 level;
        // Without an Int32 in the approval data no level is loaded and the queue keeps running.
        if (uLink.Network.approvalData.TryRead<Int32>(out level))
		{
			Debug.Log ("loading level " + level);
			Application.LoadLevelAsync(level);
			uLink.Network.isMessageQueueRunning = false;
		}
		else
			Debug.LogError ("Pas d'approval data");		
        // isRedirected is set by the redirect callback and cleared by each completed connection.
        isRedirected = false;
	}

    void uLink_OnRedirectingToServer(System.Net.IPEndPoint newServer)
    {
         isRedirected = true;
		 Debug.Log ("Redirection du joueur");
    }

    void uLink_OnDisconnectedFromServer(uLink.NetworkDisconnection mode)
    {
        if (mode != uLink.NetworkDisconnection.IsClosing)
        {
            Debug.Log("Disconnection du server");
            // An object named "Quit" carrying QuitFunction must exist in the scene.
            QuitFunction quit = GameObject.Find("Quit").GetComponent<QuitFunction>();
            quit.DisconnectFromServer();
            uLink.Network.isMessageQueueRunning = false;
        }
    }
}
