/*
 * Handles chat text a client sends by RPC to this server-side player. If the player stands at a
 * legend door and the text contains one of its keywords, ignoring case, the door opens when its
 * event conditions hold, and nothing else happens. Otherwise the text is masked, "/vaaulieu N"
 * teleports the player to N, and other plain text is relayed.
 */
using UnityEngine;
using uLink;

public class LocalChatServer : uLink.MonoBehaviour
{

	private PlayerOnServer player;
	string[] split;
	/// <summary>
	/// Splits on spaces, so "/vaaulieu 3" becomes ["/vaaulieu", "3"].
	/// </summary>
	private char[] sep = new char[1]{ ' ' };

	// Use this for initialization
	void Start ()
	{
		player = GetComponent<PlayerOnServer> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	[RPC]
	public void LocalChatMsgsent (string txt, CanalID canal, uLink.NetworkMessageInfo info)
	{
		bool motCleTrouve = false;
	
		if (player.server.porteManager == null) {
			Debug.LogError ("PAS DE PORTE MANAGER");
		}
		PorteDeLegende porte;
		if (player.server.porteManager.TryAndGetPorte (gameObject.transform.position, out porte)) {
			Debug.LogError ("Joueur devant une porte");
			string txlow = txt.ToLower ();
			for (int i = 0; i < porte.motcle.Length; i++) {
				if (txlow.Contains (porte.motcle [i].ToLower ())) {
					motCleTrouve = true;
					Debug.LogError ("motclef trouvé!");
					break;
				}
			}

			if (motCleTrouve) {
				// A value of -1 means no event is required; otherwise the player's events must
				// include it.
				if (porte.event_active == -1 || player.player.events.Contains (porte.event_active)) {
                    // A value of -1 means no event blocks the door; otherwise the player must not
                    // have it.
                    if (porte.event_inactive == -1 || !player.player.events.Contains(porte.event_inactive))
                    {
                        player.OpenPorteLegende(porte);
                        return;
                    }
				}
			}
		}

		if (txt.Contains ("salami")) {
			txt = txt.Replace ("salami", "****");
				
		}

		if (txt.StartsWith ("/")) {
			if (txt.StartsWith ("/vaaulieu")) {
				Debug.LogError("tel");
				split = txt.Split (sep);
				if (split.Length > 1) {
					int p;
					if (int.TryParse (split [1], out p)) {
						Debug.LogError ("tel to : " + p);
						player.server.ForceTeleport (player, p);
					} else {
						Debug.LogError("too short");
					}
				}
			}
		} else {
			Debug.LogError (txt);
			if (canal == CanalID.Room) {
				Debug.LogError ("send");
				// The sender's name is prefixed, for example "Bob> hi". Text on any channel other
				// than Room is not sent on.
				networkView.RPC ("ChatMsgReceivedFromServer", uLink.RPCMode.Others, player.player.Name + "> " + txt, canal);
			}
		}
	}

}
