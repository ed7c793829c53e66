/*
 * Moves the radar circle onto the local player each LateUpdate. Until the player is found, it
 * searches Player-tagged objects and skips following that frame.
 */
using UnityEngine;
using UnityEngine.Networking;

public class RadarCircleFollow : MonoBehaviour {
	GameObject player;

	void LateUpdate () {
		if (player == null) {
			GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
			foreach (GameObject p in players) {
				if (p.GetComponent<NetworkIdentity> ().isLocalPlayer) {
					player = p;
				}
			}
			return;
		}
		transform.position = player.transform.position;
	}
}
