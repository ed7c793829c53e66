/*
 * Hides an explosion's sprite shortly after it spawns, then destroys the object, with the timing
 * chosen by its tag.
 */
using UnityEngine;

public class ExplosionScript2 : MonoBehaviour {

    private float volume;
    
    // Use this for initialization
    void Start() {
        StartCoroutine(DestroyExplosion());
    }

    System.Collections.IEnumerator DestroyExplosion() {
        if (gameObject.CompareTag("BulletExplo")) {
            yield return new WaitForSeconds(0.1f);
            GetComponent<SpriteRenderer>().enabled = false;
            // The destroy delay counts from when the sprite is hidden, so a bullet explosion is
            // gone 1.1 seconds after Start.
            Destroy(gameObject, 1);
        } else {
            yield return new WaitForSeconds(0.3f);
            GetComponent<SpriteRenderer>().enabled = false;
            Destroy(gameObject, 4);
        }
    }

    // Update is called once per frame
    void Update() {

    }
}
