/*
 * Keeps the radar camera on the local player. LateUpdate searches Player-tagged objects until it
 * finds the local one, and following starts the frame after.
 */
using UnityEngine;
using UnityEngine.Networking;

public class RadarCameraFollow : MonoBehaviour {
    
	GameObject localPlayer;

	void LateUpdate () {
		if (localPlayer == null) {
			GameObject[] playerObjects = GameObject.FindGameObjectsWithTag ("Player");
			foreach (GameObject player in playerObjects) {
                print("inside foreach");
				if (player.GetComponent<NetworkIdentity> ().isLocalPlayer) {
                    print("found local player");
					localPlayer = player;
					break;
				}
			}
			// Set on every frame the player is still being searched for.
			GetComponent<Camera> ().nearClipPlane = -1f;
			return;
		}

		transform.position = localPlayer.transform.position;
	}
}
