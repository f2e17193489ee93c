/*
 * Déplacements sur l'instance de jeu : chaque frame, chaque personnage enregistré (joueurs et PNJs)
 * marche en ligne droite vers sa destination (les scènes n'ont pas de navigation mesh).
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFindManager : MonoBehaviour {
	public float speed = 2f;
	private Dictionary<GameObject, Vector3> destinations = new Dictionary<GameObject, Vector3>();

	public void AddPlayer(GameObject player) {
		destinations[player] = player.transform.position;
	}

	public void RemovePlayer(GameObject player) {
		destinations.Remove(player);
	}

	public void SetPlayerDestination(GameObject player, Vector3 destination) {
		destinations[player] = destination;
	}

	public bool IsCloseToDestination(GameObject player, float distance) {
		return Flat(destinations[player] - player.transform.position).magnitude < distance;
	}

	// Tourne le joueur vers le PNJ de ce nom
	public void SetPlayerLookAt(GameObject player, string pnjName) {
		foreach (PNJOnServer pnj in GetComponent<GameServer>().PNJList)
			if (pnj.Charac.Name == pnjName)
				Face(player.transform, pnj.transform.position - player.transform.position);
	}

	void Update () {
		foreach (GameObject player in new List<GameObject>(destinations.Keys)) {
			// un PNJ détruit n'est jamais retiré
			if (player == null) {
				destinations.Remove(player);
				continue;
			}
			// la hauteur reste celle du personnage
			Vector3 way = Flat(destinations[player] - player.transform.position);
			bool walk = way.magnitude > 0.01f;
			if (walk) {
				Face(player.transform, way);
				float step = speed * Time.deltaTime;
				player.transform.position += way.magnitude > step ? way.normalized * step : way;
			}
			PlayerOnServer p = player.GetComponent<PlayerOnServer>();
			if (p != null)
				p.animController.SetBool("Walk", walk);
		}
	}

	static Vector3 Flat(Vector3 v) {
		return new Vector3(v.x, 0f, v.z);
	}

	static void Face(Transform t, Vector3 dir) {
		t.rotation = Quaternion.AngleAxis((float)(System.Math.Atan2(dir.x, dir.z) * 180.0 / System.Math.PI), Vector3.up);
	}
}
