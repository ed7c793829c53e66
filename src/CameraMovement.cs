/*
 * Makes the camera glide after a player passed to CameraStart, keeping its own depth.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class CameraMovement : NetworkBehaviour {

	public bool followPlayer = true;	
	Vector3 offset;
	Vector3 velocity = Vector3.zero;

	GameObject player;

	public void CameraStart(GameObject p) {
		// Snapping x and y to the player first leaves an offset that differs only in z.
		transform.position = new Vector3 (p.transform.position.x, p.transform.position.y, transform.position.z);
		player = p;
		offset = transform.position - player.transform.position;
	}

	void FixedUpdate () {
		if (player != null && followPlayer) {
			transform.position = Vector3.SmoothDamp (transform.position, player.transform.position + offset, ref velocity, 0.3f);
		}
	}

	IEnumerator Delay() {
		yield return new WaitForSeconds (2f);
	}
}
