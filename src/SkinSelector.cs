/*
 * Runs the skin carousel: the skin at currentSkinId is shown, and Next or Previous slide it off
 * screen, move the index with wraparound and slide the new skin in. Owned IDs and credits live in
 * PlayerPrefs. Buying or selecting writes the owned list, the selected ID and the color back to
 * PlayerPrefs. The colored sprite comes from one of five color arrays at the same index as the
 * skin. A changing flag keeps presses from overlapping, and FixedUpdate spins the shown skin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MasterServerKit;

public class SkinSelector : MonoBehaviour  {


	[Tooltip("Rect of custom window im MainMenu for moving it down and up")]
	public RectTransform customizeWindow;
	[Tooltip("Array of skins")]
	public GameObject[] skins;

    public Sprite[] skinsBlue;
    public Sprite[] skinsGreen;
    public Sprite[] skinsMix;
    public Sprite[] skinsOrange;
    public Sprite[] skinsRed;

	[Tooltip("Image where parent is skin indicators and child is selected skin image indicator")]
	public GameObject selectedSkinImage;
	[Tooltip("Array of custome prices for all skins")]
	public int[] skinPrices;
	[Tooltip("Text where there are custom skin prices")]
	public Text skinPriceText;

	[HideInInspector]
	public Sprite selectedSkin;
	List<int> ownedSkinIDs = new List<int>();

	[Tooltip("Button for select or buy new skin")]
	public Text selectButtonText;
	[Tooltip("Text with errors, messages, ...")]
	public Text selectMessage;


	/// <summary>
	/// The price of skin n is n² × 35, e.g. skin 3 costs 315 and skin 0 is free.
	/// </summary>
	int currentSkinId, creditsMultiplyValue = 35;
	public int credits;



	[Tooltip("Credits text in custom window")]
	public Text creditsText;
	[Tooltip("Array of images for indicators of all skins")]
	public Image[] currentSkinIndicator;

	Quaternion currentSkinRotation;
	/// <summary>
	/// Last color picked; it is saved along with the selection and stays null until a color is
	/// chosen.
	/// </summary>
	string currentColor;

	bool changing;

	public PlayScreen buttonAnimationScript;


	void Start () {
        // Skin 0 is always owned. Once a purchase has been saved, the saved array also holds 0, so
        // 0 can appear twice; Contains is unaffected.
        ownedSkinIDs.Add(0);

		creditsText.text = "Credits: " + PlayerPrefs.GetInt ("Credits");
		ownedSkinIDs.AddRange (PlayerPrefsX.GetIntArray ("OwnedSkinsIDs"));
	}

	void FixedUpdate () {
		// An inactive skin is reset to -45°. The active one turns 0.5° per physics step, and its
		// angle is kept so SwitchSkin starts the next skin at the same angle.
		if (!skins [currentSkinId].activeInHierarchy) {
			skins [currentSkinId].transform.rotation = Quaternion.Euler(0f, 0f, -45f);
			return;
		}
		skins [currentSkinId].transform.Rotate (0.0f, 0.0f, 0.5f);
		currentSkinRotation = skins [currentSkinId].transform.localRotation;
	}

	public void OnNextPressed () {
		if (changing) {
			return;
		}
		changing = true;
		StartCoroutine (OnNextPressedNumerator());
	}

	public IEnumerator OnNextPressedNumerator () {
		// Slides the current skin 20 units left over 10 frames before the index moves;
		// SwitchSkin(1) then brings the new skin in from the right.
		for (int i = 0; i < 10; i++) {
			skins [currentSkinId].transform.position -= new Vector3 (2.0f, 0.0f, 0.0f);
			yield return new WaitForEndOfFrame ();
		}

		currentSkinId++;
		// Wraps past the last skin to 0; the previous-direction path wraps 0 to the last skin.
		if (currentSkinId > skins.Length - 1) {
			currentSkinId = 0;
		}

		StartCoroutine (SwitchSkin(1));
	}


	public void OnPreviousPressed () {
		if (changing) {
			return;
		}
		changing = true;
		StartCoroutine (OnPreviousPressedNumerator());
	}

	public IEnumerator OnPreviousPressedNumerator () {
		for (int i = 0; i < 10; i++) {
			skins [currentSkinId].transform.position += new Vector3 (2.0f, 0.0f, 0.0f);
			yield return new WaitForEndOfFrame ();
		}

		currentSkinId--;
		if (currentSkinId < 0) {
			currentSkinId = skins.Length - 1;
		}

		StartCoroutine (SwitchSkin(0));
	}

	IEnumerator SwitchSkin (int direction) {
		// This runs in the same frame as the index change, up to the first yield, so the new skin
		// is active before FixedUpdate can reset its rotation.
		skins [currentSkinId].SetActive (true);
		skins [currentSkinId].transform.position = new Vector3 (0f, 0f, 0f);
		skins [currentSkinId].transform.localRotation = currentSkinRotation;



		// Select current skin image indicator as parent of sekected skin indicator image
		selectedSkinImage.transform.SetParent (currentSkinIndicator [currentSkinId].transform);
		selectedSkinImage.transform.localPosition = new Vector3 (-0.007f, 0f, 0f);
		// Only the saved selected skin gets its saved color back; other skins keep whatever sprite
		// they last had.
		if (currentSkinId == PlayerPrefs.GetInt ("SelectedSkinID")) {
			SelectColor (PlayerPrefs.GetString ("SelectedColor"));
		}

		// Cleared before the slide-in, so a new press can begin while this skin is still entering.
		changing = false;
		switch (direction) {
		case 0:
			// SWITCH RIGHT
			skins [currentSkinId].transform.position = new Vector3 (-10f, 0f, 0f);
			for (int i = 0; i < 5; i++) {
				skins [currentSkinId].transform.position += new Vector3 (2.0f, 0.0f, 0.0f);
				yield return new WaitForEndOfFrame ();
			}
			break;
		case 1:
			// SWITCH LEFT
			skins [currentSkinId].transform.position = new Vector3 (10f, 0f, 0f);
			for (int i = 0; i < 5; i++) {
				skins [currentSkinId].transform.position -= new Vector3 (2.0f, 0.0f, 0.0f);
				yield return new WaitForEndOfFrame ();
			}
			break;
		}
		// Every other skin is hidden and returned to the origin once the slide ends.
		foreach (GameObject s in skins) {
			if (s != skins [currentSkinId]) {
				s.SetActive (false);
				s.transform.position = new Vector3 (0f, 0f, 0f);
			}
		}


		// Change text in Select/Buy button and skin price and also color 
		if (ownedSkinIDs.Contains (currentSkinId)) {
			selectButtonText.text = "SELECT";
			skinPriceText.text = "Owned";
		} else {
			selectButtonText.text = "BUY";
			// For example, skin 4 shows "Price: 560 credits".
			skinPriceText.text = "Price: " + currentSkinId * currentSkinId * creditsMultiplyValue + " credits";
		}
	}



	public void OnSkinSelected () {
		// Credits are reread from PlayerPrefs, so a purchase spends the stored balance rather than
		// the field's old value.
		credits = PlayerPrefs.GetInt ("Credits");

		// check if skin already bought (only for not #0)
		if (!ownedSkinIDs.Contains (currentSkinId)) {
			// IF SKIN NOT BOUGHT
			if (credits >= currentSkinId * currentSkinId * creditsMultiplyValue) {
				// CREDITS MANAGEMENT
				selectedSkin = skins [currentSkinId].GetComponent<Image> ().sprite;
				ownedSkinIDs.Add (currentSkinId);
				credits -= currentSkinId * currentSkinId * creditsMultiplyValue;
				PlayerPrefs.SetInt ("Credits", credits);
				creditsText.text = "Credits: " + credits;

				// UI PART
				selectButtonText.text = "SELECT";
				skinPriceText.text = "Owned";
				selectMessage.text = "Skin bought and selected.";

				// Actually buying, 
				PlayerPrefsX.SetIntArray ("OwnedSkinsIDs", ownedSkinIDs.ToArray ());
				PlayerPrefs.SetInt ("SelectedSkinID", currentSkinId);
				PlayerPrefs.SetString ("SelectedColor", currentColor);
			} else {
				// IF NO ENOUGH CREDITS
				selectMessage.text = "Not enough credits.";
			}
		} else {
			// IF SKIN ALREADY BOUGHT
			selectedSkin = skins [currentSkinId].GetComponent<Image> ().sprite;
			PlayerPrefs.SetInt ("SelectedSkinID", currentSkinId);
			PlayerPrefs.SetString ("SelectedColor", currentColor);
			selectMessage.text = "Skin selected.";
			// PlayScreen is looked up by object name, so that object must be active and named
			// PlayScreen.
			GameObject.Find ("PlayScreen").GetComponent<PlayScreen> ().StartSwitchToMainMenu ();
		}
		StartCoroutine (SelectMessageFade ());
	}



	/// <summary>
	/// Does the same swap as SelectColor and also pulses the skin. An unknown name leaves the
	/// sprite unchanged but is still stored. Each color array needs an entry for every skin index.
	/// </summary>
	public void OnSelectColor (string color) {
		switch (color) {
		case "Blue":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsBlue[currentSkinId];
			break;
		case "Green":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsGreen[currentSkinId];
			break;
		case "Mix":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsMix[currentSkinId];
			break;
		case "Orange":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsOrange[currentSkinId];
			break;
		case "Red":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsRed[currentSkinId];
			break;
		}

		buttonAnimationScript.StartButtonPressAnim (skins [currentSkinId]);
		currentColor = color;
	}

	/// <summary>
	/// Used when restoring the saved color, without the pulse.
	/// </summary>
	public void SelectColor (string color) {
		switch (color) {
		case "Blue":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsBlue[currentSkinId];
			break;
		case "Green":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsGreen[currentSkinId];
			break;
		case "Mix":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsMix[currentSkinId];
			break;
		case "Orange":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsOrange[currentSkinId];
			break;
		case "Red":
			skins [currentSkinId].GetComponent<Image> ().sprite = skinsRed[currentSkinId];
			break;
		}
		currentColor = color;
	}


	/// <summary>
	/// Shows the message, then hides it after one second by setting its alpha to 0.
	/// </summary>
	IEnumerator SelectMessageFade () {
		Color color = selectMessage.color;
		color.a = 255f;
		selectMessage.color = color;

		yield return new WaitForSeconds (1.0f);

		color.a = 0f;
		selectMessage.color = color;

	}
}
