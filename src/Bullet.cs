/*
 * Handles a bullet touching another collider: it damages players or bots, flashes the target red,
 * may spawn a hit effect, and destroys itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

	public bool isServer;

	public GameObject spawnedBy;
	public float damage;

	public bool flashing;

    public GameObject explosionSquare;

	public AudioSource hitSound;

	void OnTriggerEnter2D (Collider2D otherCol) {

		// A bullet whose shooter is gone is removed without dealing damage.
		if (spawnedBy == null){
			Destroy(this.gameObject);
			return;
		}
			
		if (otherCol.gameObject.CompareTag ("Pickup") || otherCol.gameObject == spawnedBy)
			return;
		
		// The effect appears only where isServer is false, and never when a bullet touches a
		// bullet.
		if (!otherCol.gameObject.CompareTag ("Bullet") && !isServer)
			SpawnExplosion ();
		
		if (otherCol.gameObject.CompareTag ("Player")) {			
			if (isServer)
				otherCol.gameObject.GetComponent<Health> ().CallCmd_TakeDamage (damage, spawnedBy);
			otherCol.gameObject.GetComponent<PlayerController> ().StartCoroutine (otherCol.gameObject.GetComponent<PlayerController> ().FlashRed ());
			Destroy (gameObject);

		} else if (otherCol.gameObject.CompareTag ("Bot")) {			
			// Bot-fired bullets call Server_TakeDamage, which does nothing unless it runs on the
			// server, and other bullets go through the damage command.
			if (spawnedBy.gameObject.CompareTag ("Bot"))
				otherCol.gameObject.GetComponent<BotHealth> ().Server_TakeDamage (damage, spawnedBy);
			else
				otherCol.gameObject.GetComponent<BotHealth> ().CallCmd_TakeDamage (damage, spawnedBy);
			otherCol.gameObject.GetComponent<BotController> ().StartCoroutine (otherCol.gameObject.GetComponent<BotController> ().FlashRed ());
			Destroy (gameObject);

		} else {
			if (otherCol.gameObject.CompareTag("Bullet"))
				return;

			Destroy (gameObject);
		}	
	}

    void SpawnExplosion() {
        Instantiate(explosionSquare, transform.position, Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360)));
    }
}
