/*
 * On start, releases unreferenced assets and caps the target frame rate at 30.
 */
using UnityEngine;

public class ServerPickupSpawner : MonoBehaviour {

	Vector2 spawnPosition;
	[SerializeField] GameObject pickupObject;

	void Start () {
		Resources.UnloadUnusedAssets ();
		Application.targetFrameRate = 30;
	}
}
