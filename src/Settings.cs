using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour {

	//Variables
	public GameObject checkBoxChecked;
	private AudioSource buttonAudio;
	public Slider musicSlider;
	public Slider sfxSlider;
	private AudioSource music;

	/// <summary>
	/// Awake caches both sources before Start uses them; it needs an object named ButtonSound and a
	/// main camera, each with an AudioSource.
	/// </summary>
	void Awake () {
		buttonAudio = GameObject.Find("ButtonSound").GetComponent<AudioSource>();
        music = Camera.main.gameObject.GetComponent<AudioSource>();
	}

	// Use this for initialization
	void Start () 
	{
		//Hide Checkmark image at the start
		checkBoxChecked.SetActive(false);

		//Get bool if user has accessed settings before
		//If the user has accessed settings before, apply that value to the Settings Menu
		//Else, apply default values
		if (PlayerPrefsX.GetBool("NotFirstTimeUsingSettings") == true) 
		{
			//Checks if Flip Controls is true
			if (PlayerPrefsX.GetBool("FlipControls") == true) {
				checkBoxChecked.SetActive (true);
			}

			//Sets all the values
			musicSlider.value = PlayerPrefs.GetFloat("MusicVolume");
			sfxSlider.value = PlayerPrefs.GetFloat("SFXVolume");
			music.volume = PlayerPrefs.GetFloat("MusicVolume");
			buttonAudio.volume = PlayerPrefs.GetFloat("SFXVolume");
		}
		else {
			PlayerPrefs.SetFloat("MusicVolume", 1);
			PlayerPrefs.SetFloat("SFXVolume", 1);

		}

		// Set after either branch, so later visits load the saved volumes instead of resetting
		// them to 1.
		PlayerPrefsX.SetBool("NotFirstTimeUsingSettings", true);
	}

	//Method to set music volume
	public void SetMusicVolume()
	{
		music.volume = musicSlider.value;
		PlayerPrefs.SetFloat("MusicVolume", musicSlider.value);
	}

	//Method to set SFX volume
	public void SetSFXVolume()
	{
		buttonAudio.volume = sfxSlider.value;
		PlayerPrefs.SetFloat("SFXVolume", sfxSlider.value);
	}

	//Method to flip player controls
	public void FlipControls()
	{
		// Checkmark and stored flag always change together so the screen shows the saved setting.
		if (PlayerPrefsX.GetBool("FlipControls") == false) {
			checkBoxChecked.SetActive (true);
			PlayerPrefsX.SetBool ("FlipControls", true);
		} 
		else
		{
			checkBoxChecked.SetActive (false);
			PlayerPrefsX.SetBool ("FlipControls", false);
		}
	}
}
