/*
 * Bootstraps a server process: it keeps itself across scene loads, initialises uZone, and loads
 * the room scene whose build index comes from the fourth command-line argument.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class LoadServer : uLink.MonoBehaviour
{
	public void Awake()
	{
		Application.targetFrameRate = 300;
		UnityEngine.Object.DontDestroyOnLoad(this);
		uZone.InstanceManager.Server.Initialise();
	}

	private void Start()
	{
		Debug.LogError("FillLobbyIpAndPort!");
		Debug.LogError("Instance de " + uZone.InstanceManager.Server.cmdArgs[3] + " cree");
		// "s3_server" becomes "3", so LoadLevel loads build index 3.
		string s = uZone.InstanceManager.Server.cmdArgs[3].Replace("_server", string.Empty).Replace("s", string.Empty);
		Debug.Log(s);
		int level = int.Parse(s);
		Debug.Log(level);
		UnityEngine.Application.LoadLevel(level);
	}

	public void uZone_OnInstanceStarted(uZone.GameInstance instance)
	{
	}

	public void uZone_OnConnected(string id)
	{
		Debug.LogError("uzone connected : listening port set at " + uZone.InstanceManager.Server.gameServerPort);
	}
}
