/*
 * Server-side behaviour of a spawned PNJ. It registers with the PathFindManager on the
 * "GameServer" object, hides its skinned meshes, reads its character data from the instantiation
 * message, and streams its position, velocity, rotation and talk flag to clients.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class PNJOnServer : MonoBehaviour
{
	private TeltaLor.GameCharacter charac;

	private CharacterController character;

	private bool animState_Parle;

	private Vector3 lookAt = new Vector3(0f, 0f, 0f);

	public Vector3 LookAt
	{
		get
		{
			return this.lookAt;
		}
		set
		{
			this.lookAt = value;
		}
	}

	public TeltaLor.GameCharacter Charac
	{
		get
		{
			return this.charac;
		}
		set
		{
			this.charac = value;
		}
	}

	public bool AnimState_Parle
	{
		get
		{
			return this.animState_Parle;
		}
		set
		{
			this.animState_Parle = value;
		}
	}

    public void Start()
	{
		PathFindManager pathFindManager = GameObject.Find("GameServer").GetComponent<PathFindManager>();
		pathFindManager.AddPlayer(base.gameObject);
		// Setting the destination to its own position keeps it standing still.
		pathFindManager.SetPlayerDestination(base.gameObject, base.transform.position);
		this.character = base.GetComponent<CharacterController>();
		Component[] renderers = base.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
		// Skinned meshes are hidden on the server.
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].gameObject.SetActive(false);
		}
		uLobby.Lobby.AddListener(this);
	}

	private void OnDestroy()
	{
		uLobby.Lobby.RemoveListener(this);
	}

	private void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo msg)
	{
		// Reads the GameCharacter passed as initial data to Network.Instantiate in
		// GameServer.InstantiatePNJ.
		this.charac = msg.networkView.initialData.Read<TeltaLor.GameCharacter>();
	}

	public void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info)
	{
		// Only writes; clients must read the four values in this same order.
		if (stream.isWriting)
		{
			stream.Write<Vector3>(base.transform.position);
			stream.Write<Vector3>(this.character.velocity);
			stream.Write<Quaternion>(base.transform.rotation);
			stream.Write<bool>(this.animState_Parle);
		}
	}

	[RPC]
	public void StartPNJTalkAnimOnServer()
	{
		this.animState_Parle = true;
	}

	[RPC]
	public void StartPNJIdleAnimOnServer(string pnjName)
	{
		// The talk flag is cleared only when the name matches this PNJ.
		if (this.charac.Name.Equals(pnjName))
			this.animState_Parle = false;
	}
}
