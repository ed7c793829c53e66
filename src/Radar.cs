/*
 * Runs for the local player only. It keeps the radar camera and circle sized to the main camera
 * and, for every other player and bot, shows either its real marker or an edge marker depending on
 * distance. UpdateTrackedPlayers builds two lists from each object's PlayerPos and BorderPos
 * children, and Update pairs those lists by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Radar : NetworkBehaviour {
	float switchDistance;

	public Transform helpTransform;

	Camera radarCamera;
	GameObject radarCircle;

	List<GameObject> trackedPlayers = new List<GameObject> ();
	List<GameObject> borderObjects = new List<GameObject>();

	void Start () {
		if (!isLocalPlayer) {
			return;
		}
		switchDistance = 1.8f;

		radarCamera = GameObject.Find ("RadarCamera").GetComponent<Camera> ();
		radarCircle = GameObject.Find ("RadarCircle");

		UpdateTrackedPlayers ();
	}

	/// <summary>
	/// Only direct children are scanned. Because Update pairs the lists by index, each tracked
	/// object needs both children, in matching order.
	/// </summary>
	public void UpdateTrackedPlayers () {
		List<GameObject> playersWithTag = new List<GameObject> ();

		foreach (GameObject player in GameObject.FindGameObjectsWithTag ("Player")) {
			playersWithTag.Add (player);
		}
		foreach (GameObject bot in GameObject.FindGameObjectsWithTag ("Bot")) {
			playersWithTag.Add (bot);
		}

		trackedPlayers.Clear ();
		borderObjects.Clear ();
		foreach (GameObject player in playersWithTag) {
			if (!player.GetComponent<NetworkIdentity>().isLocalPlayer) {
				foreach (Transform trans in player.transform) {
					if (trans.gameObject.name == "PlayerPos") {
						if (!trackedPlayers.Contains (trans.gameObject)) {
							trackedPlayers.Add (trans.gameObject);
						}
					} else if (trans.gameObject.name == "BorderPos") {
						if (!borderObjects.Contains (trans.gameObject)) {
							borderObjects.Add (trans.gameObject);
						}
					}
				}
			}
		}
	}

	void Update () {
		if (!isLocalPlayer) {
			return;
		}

		// The ring radius follows the player's scale: a y-scale of 1.0 gives 1.8.
		switchDistance = transform.localScale.y + 0.8f;
		radarCamera.orthographicSize = Camera.main.orthographicSize + 1f;
		// For example, a main camera size of 5 gives a radar size of 6 and a circle scale of 6/2.2
		// ≈ 2.73.
		radarCircle.transform.localScale = new Vector3 (radarCamera.orthographicSize / 2.2f, radarCamera.orthographicSize / 2.2f, 0f);

		for (int i = 0; i < trackedPlayers.Count; i++) {
			// A destroyed entry triggers a full rebuild and ends this frame's pass. New players
			// appear only when the lists are rebuilt.
			if (trackedPlayers [i] == null) {
				UpdateTrackedPlayers ();
				return;
			}
			if (Vector3.Distance (trackedPlayers [i].transform.position, transform.position) > switchDistance) {
				// Beyond the ring, the edge marker sits on the ring in the target's direction and
				// takes the Radar layer while the real marker is hidden; inside the ring, the
				// layers swap back.
				helpTransform.LookAt (trackedPlayers [i].transform);
				borderObjects [i].transform.position = transform.position + switchDistance * helpTransform.forward;
				borderObjects [i].layer = LayerMask.NameToLayer ("Radar");
				trackedPlayers [i].layer = LayerMask.NameToLayer ("Invisible");
			} else {
				borderObjects [i].layer = LayerMask.NameToLayer ("Invisible");
				trackedPlayers [i].layer = LayerMask.NameToLayer ("Radar");
			}
		}
	}
}
