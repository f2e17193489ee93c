/*
 * Smooths the displayed movement of a server-driven character on the client.
 * uLink_OnSerializeNetworkView stores each received state, newest first, in a 20-slot buffer.
 * Update draws the character 0.2 s in the past, interpolating between the two states around that
 * time. When no state is that recent, Update extrapolates from the newest one for up to 0.5 s.
 * PlayerManagerOnClient's IsSync turns this smoothing off while a scripted walk along a spline
 * moves the character, and the end of that walk turns it back on.
 */
using UnityEngine;
using System.Collections;
using TeltaLor;

/**
 * PNJ Proxy
 * Permet de synchroniser les deplacements des PNJs sur le client
 */
public class PNJOnProxy : uLink.MonoBehaviour {
	
	/// <summary>
	/// One received snapshot: the send time plus position, velocity and rotation.
	/// </summary>
	private struct State{
		public double timestamp;
		public Vector3 pos;
		public Vector3 vel;
		public Quaternion rot;
	}
	
	/// <summary>
	/// Index 0 holds the newest state; proxyStateCount counts the filled slots, up to the array
	/// length.
	/// </summary>
	private State[] proxyStates = new State[20];
	private int proxyStateCount = 0;
	private double interpolationBackTime = .2;
	private double extrapolationLimit = .5;
	public Animator animController;
	private GameCharacter charac;
	private CharacterController character;
	private SplineController sc;
	private PlayerManagerOnClient playMan;
	
	// Use this for initialization
	public void Start(){
		uLobby.Lobby.AddListener(this);
		character = GetComponent<CharacterController>();
	}
	private void OnDestroy()
	{
		uLobby.Lobby.RemoveListener(this);
	}
	
	void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo msg) {
		playMan = GameObject.Find("ClientManager").GetComponent<PlayerManagerOnClient>();
		playMan.AddPNJ(this);
		// The character data comes from the instantiation's initial data and is matched by name in
		// the RPCs below.
		charac = msg.networkView.initialData.Read<GameCharacter>();
	}

	// Update is called once per frame
	public void Update () {
		// playMan is set in uLink_OnNetworkInstantiate, which must have run before this Update.
		if(playMan.IsSync){
			double interpolationTime = uLink.Network.time - interpolationBackTime;
			// If the newest state is later than the render time, interpolation applies; otherwise
			// extrapolation does.
			if (proxyStates[0].timestamp > interpolationTime){
				for (int i = 0; i < proxyStateCount ; i++){
					// Walking from newest to oldest, the first state at or before the render time
					// becomes the older end of the pair. If no state qualifies, the oldest
					// buffered state is used.
					if (proxyStates[i].timestamp <= interpolationTime || i == proxyStateCount-1){
						State lhs = proxyStates[Mathf.Max(i-1,0)];
						State rhs = proxyStates[i];
						double length = lhs.timestamp - rhs.timestamp;
						float t = 0.0f;
	                   	if(length > 0.0001){
	                     	// Example: rhs at 10.0 s, lhs at 10.1 s and a render time of 10.05 s
	                     	// give t = 0.5, halfway between the two positions.
	                     	t = (float)((interpolationTime - rhs.timestamp) / length);
	                   	}
						transform.localPosition = Vector3.Lerp(rhs.pos, lhs.pos, t);
	               		transform.localRotation = Quaternion.Slerp(rhs.rot, lhs.rot, t);
						return;
					}
				}
			}else{
				State latest = proxyStates[0];
	            // After 0.5 s without a fresh state, the transform is left where it was.
	            float extrapolationLength = (float)(interpolationTime - latest.timestamp);
	            if(extrapolationLength < extrapolationLimit){
					transform.position = latest.pos + latest.vel* extrapolationLength;
					transform.rotation = latest.rot;
				}
			}
		}
		
	}
	
	void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info){
		if (stream.isReading){
			State newproxyState = new State();
			newproxyState.timestamp = info.timestamp;
			// Fields are read in a fixed order (position, velocity, rotation, then the talk flag),
			// which must match the order in which the sender writes them.
			newproxyState.pos = stream.Read<Vector3>();
			newproxyState.vel = stream.Read<Vector3>();
			newproxyState.rot = stream.Read<Quaternion>();
			animController.SetBool("Parle", stream.Read<bool>());
        
			// Shifts every state one slot older, dropping the oldest, to make room at index 0.
			for (int i = proxyStates.Length-1;i >= 1; i--){
				proxyStates[i] = proxyStates[i-1];
			}
			proxyStates[0] = newproxyState;
			proxyStateCount = Mathf.Min(proxyStateCount+1, proxyStates.Length);
			// On the first state, slot 1 still holds the default value with timestamp 0.
			if(proxyStates[0].timestamp < proxyStates[1].timestamp)
				Debug.LogError("Timestamp inconsistent: " +proxyStates[0].timestamp + " should be greater than "+ proxyStates[1].timestamp);
		}
	}

	[RPC]
	public void StartPNJTalkAnim(string pnjName) {
		if (charac.Name.Equals(pnjName)) {
			// Only the proxy whose character name matches forwards the request, sent unreliably to
			// the server.
			networkView.UnreliableRPC("StartPNJTalkAnimOnServer", uLink.NetworkPlayer.server);
		}
	}

	[RPC]
	public void StartPNJIdleAnim(string pnjName) {
		if (charac.Name.Equals(pnjName)) {
			networkView.UnreliableRPC("StartPNJIdleAnimOnServer", uLink.NetworkPlayer.server, pnjName);
		}
	}

	public void StartAnimRamasseLaurence() {
		Debug.Log("Laurence ramasse!!!");
		if (charac.Name.Equals("laurence")) {
			PorteData.instance.OpenPorteLegende("porte_20_depart");
			StartCoroutine(WaitForOpenedPorte());
			
			
			Debug.Log("Laurence name!!!");
			GUIManager.Instance.QuitterDialogue();
			GUIManager.Instance.details.Close();
			// Turning sync off stops Update from overriding the spline's movement.
			playMan.IsSync = false;
			//Follow a spline
			sc = gameObject.GetComponent<SplineController>();
			if(sc == null){
				sc = gameObject.AddComponent<SplineController>();
				GameObject myRouteGO = GameObject.Find("Spline Root");
				if(myRouteGO != null){
					sc.SplineRoot = myRouteGO;
					sc.AutoClose = false;
					sc.OrientationMode = eOrientationMode.TANGENT;
					sc.Duration = 8;
					animController.SetBool("Walk", true);
					// On first use, the spline controller is added and set to walk the "Spline
					// Root" path in 8 seconds without closing the loop. Later calls reuse it and
					// re-sort its points before following it again.
					sc.CustomStart(OnLaurenceDestination);
					
				}else{
					Debug.LogError("Could not find spline");
					playMan.IsSync = true;
				}
			}else{
				animController.SetBool("Walk", true);
				sc.SortTransforms();
				sc.FollowSpline(OnLaurenceDestination);
			}
		}
	}
	
	public IEnumerator WaitForOpenedPorte(){
		yield return new WaitForSeconds(2);
		// The door opened above is closed again two seconds later.
		PorteData.instance.ClosePorteLegende("porte_20_depart");
		audio.PlayOneShot(SoundManager.Instance.battle);
	}
	
	public void OnLaurenceDestination(){
		animController.SetBool("RamasseSol", true);
		StartCoroutine(WaitForEndRamasse());
	}
	
	public IEnumerator WaitForEndRamasse(){
		bool finish = false;
		while(!finish){
			// Polls every frame until the animator's next state is the walk state.
			if (animController.GetNextAnimatorStateInfo(0).IsName("Base Layer.Walk")){
				animController.SetBool("RamasseSol", false);
				finish = true;
				yield return 0;
			}else{
				yield return 0;
			}
		}
		sc.OrientationMode = eOrientationMode.TANGENT;
		// Walks the same spline backwards; OnLaurenceStart then stops the walk animation and
		// restores network sync.
		sc.FollowSplineBack(OnLaurenceStart);
	}
	
	public void OnLaurenceStart(){
		animController.SetBool("Walk", false);
		playMan.IsSync = true;
	}
}
