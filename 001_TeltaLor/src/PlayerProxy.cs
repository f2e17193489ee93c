/*
 * Avatar d'un autre joueur sur le client : il prend la place, l'habit et l'animation que le serveur
 * envoie (PlayerOnServer.uLink_OnSerializeNetworkView).
 */
using UnityEngine;

public class PlayerProxy : uLink.MonoBehaviour {
	public TeltaLor.PlayerInfo info;
	public Animator animController;

	void Start () {
		GameObject.Find("ClientManager").GetComponent<PlayerManagerOnClient>().AddNewPlayer(this);
	}

	void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo msg) {
		info = msg.networkView.initialData.Read<TeltaLor.PlayerInfo>();
	}

	void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo msg) {
		if (stream.isReading)
			ReadState(this, animController, stream);
	}

	// Lit l'état dans l'ordre où PlayerOnServer l'écrit (aussi pour PlayerOwner)
	public static void ReadState(Component avatar, Animator anim, uLink.BitStream stream) {
		avatar.transform.position = stream.Read<Vector3>();
		stream.Read<Vector3>(); // vitesse : inutile ici
		avatar.transform.rotation = stream.Read<Quaternion>();
		avatar.GetComponentInChildren<Customizer>().UpdateClothes(stream.ReadInt32(), stream.ReadInt32(), stream.ReadInt32(), stream.ReadInt32(), stream.ReadInt32());
		anim.SetBool("Walk", stream.Read<bool>());
		anim.SetBool("Parle", stream.Read<bool>());
	}
}
