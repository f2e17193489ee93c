/*
 * Avatar du joueur sur son client. Il reçoit de son objet sur l'instance de jeu (PlayerOnServer) les
 * boutons d'interaction, les objets à montrer, les détails, les portes et le changement de salle, et
 * lui envoie les clics (sol, boutons) et le départ vers un PNJ. Les animations que le lobby lui
 * demande sont passées à son objet sur l'instance.
 */
using UnityEngine;

public class PlayerOwner : uLink.MonoBehaviour {
	public TeltaLor.PlayerInfo info;
	public Animator animController;

	void Start () {
		uLobby.Lobby.AddListener(this);
		GameObject.Find("ClientManager").GetComponent<PlayerManagerOnClient>().AddOwner(this);
	}

	void OnDestroy() {
		uLobby.Lobby.RemoveListener(this);
	}

	void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo msg) {
		info = msg.networkView.initialData.Read<TeltaLor.PlayerInfo>();
		networkView.RPC("OwnerInit", uLink.NetworkPlayer.server, true);
	}

	void Update () {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		GUIManager.Instance.UpdateCursor(ray);
		// clic sur le sol : le serveur cherche le point visé
		if (Input.GetMouseButtonUp(0) && !GUIManager.Instance.isMouseOnGUI)
			networkView.RPC("MovePlayer", uLink.NetworkPlayer.server, ray.direction, ray.origin);
		// invitation à une conversation acceptée (JoinDialogueBoxCallbacks.UpdatePosition)
		if (GUIManager.Instance.InvitAccepted) {
			GUIManager.Instance.InvitAccepted = false;
			networkView.RPC("GoToPnj", uLink.NetworkPlayer.server, GUIManager.Instance.InvitPos, GUIManager.Instance.ConvId);
		}
	}

	void uLink_OnSerializeNetworkViewOwner(uLink.BitStream stream, uLink.NetworkMessageInfo msg) {
		if (stream.isReading)
			PlayerProxy.ReadState(this, animController, stream);
	}

	public void ClickBtn(InteractionType type, int id) {
		networkView.RPC("ClickAction", uLink.NetworkPlayer.server, id, type);
	}

	// Le bouton d'interaction est dans les enfants de l'objet de scène nommé par le serveur ;
	// proche/loin l'active ou non, montré/caché règle son show.
	UIButtonInteraction Btn(InteractionType type, int id, string refUnity) {
		UIButtonInteraction btn = GameObject.Find(refUnity).transform.GetComponentInChildren<UIButtonInteraction>();
		btn.type = type;
		btn.idInteraction = id;
		btn.player = this;
		return btn;
	}

	[RPC]
	void NearBtn(InteractionType type, int id, string refUnity) {
		Btn(type, id, refUnity).enabled = true;
	}

	[RPC]
	void FarBtn(InteractionType type, int id, string refUnity) {
		Btn(type, id, refUnity).enabled = false;
	}

	[RPC]
	void ShowBtn(InteractionType type, int id, string refUnity) {
		Btn(type, id, refUnity).show = true;
	}

	[RPC]
	void HideBtn(InteractionType type, int id, string refUnity) {
		Btn(type, id, refUnity).show = false;
	}

	[RPC]
	void ShowObject(string name) {
		ShowChildren(name, true);
	}

	[RPC]
	void HideObject(string name) {
		ShowChildren(name, false);
	}

	// L'objet nommé reste actif pour que Find le trouve encore : ce sont ses enfants qui se montrent
	void ShowChildren(string name, bool show) {
		Transform t = GameObject.Find(name).transform;
		for (int i = 0; i < t.childCount; i++)
			t.GetChild(i).gameObject.SetActive(show);
	}

	[RPC]
	void DisplayDetail(string[] nom, string[] description, string nom_picture, InteractiveObjectType type) {
		GUIManager.Instance.details.Open(nom[LanguageManager.currentID], description[LanguageManager.currentID], nom_picture, type);
	}

	[RPC]
	void OpenPorteLegende(string porte, int index) {
		PorteData.instance.OpenPorteLegende(porte);
	}

	[RPC]
	void ClosePorteLegende(string porte) {
		PorteData.instance.ClosePorteLegende(porte);
	}

	[RPC]
	void GoingToChangeRoom() {
		GUIManager.Instance.fader.FadeOut();
	}

	// Envoyées par le lobby (Conversation) au client : passées à PlayerOnServer
	[RPC]
	public void StartTalkAnim(string characName) {
		networkView.RPC("StartTalkAnim", uLink.NetworkPlayer.server, characName);
	}

	[RPC]
	public void StartIdleAnimAndPNJ(string characName) {
		networkView.RPC("StartIdleAnimAndPNJ", uLink.NetworkPlayer.server, characName);
	}

	[RPC]
	public void StartIdleAnim() {
		networkView.RPC("StartIdleAnim", uLink.NetworkPlayer.server);
	}
}
