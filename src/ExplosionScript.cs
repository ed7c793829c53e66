/*
 * Grows the object by a quarter of its scale each frame for five frames, whitening its sprite on
 * the fourth, then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionScript : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        StartCoroutine(RotateAndResize());
    }
    IEnumerator RotateAndResize()
    {
        int i = 0;
        while (i < 5)
        {
            // Growth compounds, so after five steps the scale is about 3.05 times the original
            // (1.25^5).
            transform.localScale += transform.localScale / 4;
            if (i == 3)
            {
                GetComponent<SpriteRenderer>().color = Color.white;
            }
            yield return new WaitForEndOfFrame();
            i++;
        }
        Destroy(gameObject);
    }
}
