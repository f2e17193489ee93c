/*
 * Runs client startup. Start downloads a version page, and only when its text equals version does
 * InitLobby register this object as a lobby listener and connect. Lobby events and server RPCs
 * then set currentState and pass each result to the callback objects assigned in the inspector,
 * which must be set before the matching RPC arrives. Awake registers the codecs for quest, group,
 * object and location RPC arguments and keeps this object across scene loads; OnDestroy removes
 * the listener.
 */
using uLink;
using System.Collections;
using System.Collections.Generic;
using uLobby;
using UnityEngine;
using TeltaLor;

public class LoginClient : uLink.MonoBehaviour {
	
	public string version;
	/// <summary>
	/// Raw text of the version page; it stays empty until the download ends.
	/// </summary>
	public string getVersion = string.Empty;
	
	public bool localServer;
	
	public string lobbyServerIP = "127.0.0.1";
	public int lobbyServerPort = 45000;
	
	public Rect r_login_area;
	
	// les champs de création de compte
	
	public string startLog;
	public string startPwd;
	
	string loginErrorText;
	
	// cet id sert à décider dynamiquement quel GUI afficher
	public int loginIdGUI = 1;
	
	public LobbyState currentState;

	public List<string> loggedInAccounts;
	
	public ExistingAccountCallbacks existingAccountCallbacks;
	public NewAccountCallbacks newAccountCallbacks;
	public ChooseLocationCallbacks chooseLocationCallbacks;
	public JoinInstanceBoxCallbacks joinInstanceBoxCallbacks;
	
	void Awake(){
		// on conserve le LoginClient entre les scènes..MONO OBLIGATOIRE
		DontDestroyOnLoad(this);
		// enregistrement des serialisers spécifiques aux messages RPC 
		//réseaux de uLink (ex: Quest et ActiveQuest)
		GalvinorQuest.Quest.RegisterQuestCodec();
		GalvinorQuest.ActiveQuest.RegisterActiveQuestCodec();
		GalvinorQuest.Event.RegisterEventCodec();
		GalvinorQuest.EventOccured.RegisterEventOccuredCodec();
		TeltaLor.GroupInfo.RegisterGroupInfoCodec();
		TalnoNor.ShopObject.RegisterObjectCodec();
		GalvinorLocation.RegisterGalvinorLocCodec();
	}
	
	void OnDestroy() {
		// Pairs with the AddListener call in InitLobby.
		Lobby.RemoveListener(this);
	}
	
	void Start(){
		Application.targetFrameRate=100;
		StartCoroutine(CheckServerVersion());
	}
	
	void Update() {
	}

	public IEnumerator CheckServerVersion(){
		WWW www = new WWW("http://www.game-studio.example/version.html");
		yield return www;
		getVersion = www.text;
		// An empty response is treated as no connection.
		if(getVersion == string.Empty){
			GUIManager.Instance.DisplayLabelConn(LanguageManager.CurrentLanguage.GetEntry("Log_NoConnection"));
			yield break;
		}
		// Checked before the version comparison, so maintenance never shows as an update request.
		if(getVersion == "maintenance"){
			GUIManager.Instance.DisplayLabelConn(LanguageManager.CurrentLanguage.GetEntry("Log_Maintenance"));
			yield break;
		}
		// Exact string match, so any extra character in the page text also blocks the connection.
		if(getVersion != version){
			GUIManager.Instance.DisplayLabelConn(LanguageManager.CurrentLanguage.GetEntry("Log_UpdateNeeded"));
			yield break;
		}
		// Clears the status label, then connects.
		GUIManager.Instance.DisplayLabelConn(string.Empty);
		InitLobby();
	}
	
	public void InitLobby(){
		Lobby.AddListener(this);
		// localServer replaces lobbyServerIP with loopback but keeps lobbyServerPort.
		if(localServer)
			Lobby.ConnectAsClient("127.0.0.1", lobbyServerPort);
		else
			Lobby.ConnectAsClient(lobbyServerIP, lobbyServerPort);
	}

	void uLobby_OnConnected() {
		// OnEncryptionSet sets this same LogIn state again when it arrives.
		ChangeState(LobbyState.LogIn);
		Debug.Log("Connected to lobby");
	}
	
	void uLobby_OnDisconnected() {
		ChangeState(LobbyState.Disconnected);
		Debug.Log("Disconnected from lobby");
		// Needs an object named Quit with a QuitFunction in the loaded scene.
		QuitFunction quit = GameObject.Find("Quit").GetComponent<QuitFunction>();
		quit.DisconnectFromLobby();
	}
	
	void uLobby_OnFailedToConnect() {
		ChangeState(LobbyState.Disconnected);
		Debug.Log("Unable to access the lobby");
	}
	
	[RPC]
	public void OnEncryptionSet() {
		Debug.Log("Encryption Mode for Login activated");
		ChangeState(LobbyState.LogIn);
	}
	
	public void ChangeState(LobbyState newState){
		currentState = newState;
	}
	
	[RPC]
	public void LogInError(string textError){
		existingAccountCallbacks.LoginFailed(textError);
	}
	
	[RPC]
	public void LogInOK(){
		// A successful login moves to Game; LogOut returns to LogIn.
		ChangeState(LobbyState.Game);
		existingAccountCallbacks.LoginOK();
		// gestion du cas où il reviendrait en arrière
		newAccountCallbacks.CreateAccountOK();
	}
	
	[RPC]
	public void LogOut(){
		ChangeState(LobbyState.LogIn);
	}
	
	[RPC]
	public void CreateAccountOK(){
		newAccountCallbacks.CreateAccountOK();
	}
	
	[RPC]
	public void CreateAccountError(NewAccountErrorCode errorCode){
		newAccountCallbacks.CreateFailed(errorCode);
	}
	
	/// <summary>
	/// When LanguageManager.currentID is 1 the English names are used, otherwise the French ones;
	/// the panel is shown only after its radio buttons are filled.
	/// </summary>
	[RPC]
	public void UpdateGUI(string locNameFR, string locNameEN, string locMonumentFR, string locMonumentEN, 
		int mdl, string[] groupLocations, int[] locationIds){
		// radio
		if(LanguageManager.currentID == 1)
			chooseLocationCallbacks.UpdateRadio(locNameEN, locMonumentEN, mdl, groupLocations, locationIds);
		else
			chooseLocationCallbacks.UpdateRadio(locNameFR, locMonumentFR, mdl, groupLocations, locationIds);
		// on dessine le panel à l'appel de cette RPC
		chooseLocationCallbacks.DisplayChooseLocationPanel();
	}

	[RPC]
	public void ChooseLocationOK(){
		chooseLocationCallbacks.ChooseLocationOK();
	}
	
	[RPC]
	public void ChangeInstanceInvit(string id, string playerName, PlayerGender gender){
		joinInstanceBoxCallbacks.ChangeInstanceInvit(id, playerName, gender);
	}

	[RPC]
	public void GoingToChangeRoomFromLobby(){
		// Only starts the fade-out.
		GUIManager.Instance.fader.FadeOut() ;
	}
}
