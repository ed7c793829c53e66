using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

/// <summary>
/// Spawns client-side pickups within radius 3 of the local player, taken from a pool. Pickups left
/// outside the radius are recycled.
/// </summary>
public class ClientPickupSpawner : NetworkBehaviour {

	Vector2 lastPos;
	ObjectPoolClient pool;

	int numOfObjects = 200;
	float radius = 3f;
	int onScreenTries;

	List<GameObject> spawnedPickups = new List<GameObject>();

	void Start () {
		if (!isLocalPlayer)
			return;

		//when the player spawns, grab the pool and spawn the pickups
		pool = GetComponent<ObjectPoolClient> ();
		StartCoroutine (LateStart ());
	}

	IEnumerator LateStart() {
		yield return new WaitForSeconds(0.1f);
		lastPos = transform.position;
		for (int i = 0; i < numOfObjects; i++) {
			// The first 200 are allowed on screen. Later ones prefer off-screen spots.
			SpawnPickup (true);
		}
		StartCoroutine (ComparePosition ());
		StopCoroutine (LateStart());
	}

	public void SpawnPickup (bool spawnOnScreen) {
		if (!isLocalPlayer)
			return;
		
		//get the pos and show if the pos is on screen
		Vector2 pos = (Vector2)transform.position + Random.insideUnitCircle * radius;
		Vector3 screenPoint = Camera.main.WorldToViewportPoint (pos);
		// Inside the viewport means 0..1 on both axes and in front of the camera (z > 0).
		bool onScreen = screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.x < 1 && screenPoint.y > 0 && screenPoint.y < 1;
		
		//when the whole circle is on screen, no point is off it, so after 100 tries it spawns anyway
		if (onScreen && !spawnOnScreen && onScreenTries++ < 100) {
			// Each retry recurses, so the stack depth is bounded by the 100-try limit.
			SpawnPickup (spawnOnScreen);
			return;
		}
		// Reset so that the next spawn gets its own 100 tries.
		onScreenTries = 0;

		//get object from the pickup pool
		GameObject pickup = pool.GetObjectForType("Pickup", true);
		// When the pool gives nothing back, no pickup is placed.
		if (pickup != null) {
			pickup.transform.position = pos;
			float size = UnityEngine.Random.Range (0.003f, 0.006f);
			pickup.transform.localScale = new Vector3 (size, size, 1f);
			// The pool can hand back an object already tracked, and Contains keeps the list free
			// of duplicates.
			if (!spawnedPickups.Contains(pickup)) 
				spawnedPickups.Add(pickup);
		}
	}

	IEnumerator ComparePosition() {
		while(true) {
			//every second, search for objects in raduis.
			//nedd to do this to check which pickups are in the range
			yield return new WaitForSeconds (1f);

			//if object position has changed
			if (Vector2.Distance(transform.position, lastPos) > 0.2f) {
				List<GameObject> nearbyObjs = new List<GameObject> ();

				//creata a sphere of radius r, save all objects inside into an array
				Collider2D[] objs = Physics2D.OverlapCircleAll (transform.position, radius);
				foreach (Collider2D col in objs)
					nearbyObjs.Add (col.gameObject);

				//backwards, so removing one skips none and the respawned ones added at the end are not checked again
				for (int i = spawnedPickups.Count - 1; i >= 0; i--) {

					//if spawnedPickups item is not in the objs collider array, deactive and respawn;
					if (!nearbyObjs.Contains (spawnedPickups [i])) {
						pool.PoolObject (spawnedPickups [i]);
						spawnedPickups.RemoveAt (i);
						// Each pickup that fell out of range is replaced once, so the count holds
						// unless the pool returns null.
						SpawnPickup (false);
					}
				}
				// Updated only after a rescan, so slow movement builds up until it passes 0.2.
				lastPos = transform.position;
			}
		}
	}
}
