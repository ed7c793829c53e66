/*
 * Plays the object's AudioSource once on start, at a random pitch.
 */
using UnityEngine;

public class MuzzleSound : MonoBehaviour {

	private AudioSource sound;

	// Use this for initialization
	void Start () {
		sound = GetComponent<AudioSource>();
		sound.pitch = Random.Range(1.4f, 2f);
		sound.Play();
	}
}
