/*
 * Drives the main menu. On start it frees memory, animates the title, reports any saved error
 * flags, shows the credits from the last game and pings the master server every three seconds for
 * a player count that it sends to analytics. Button handlers start coroutines that do one of three
 * things: resize two UI masks to swap between the main menu and the skin menu, pulse a pressed
 * button, or ask the master server for a game and then join it. The changingMenu flag is shared by
 * both menu switches and the Escape handler, so only one switch runs at a time. activeScreen, set
 * from outside through SetActiveScreen, decides what Escape closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MasterServerKit;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class PlayScreen : MonoBehaviour {
	public GameObject skinSelector, lastGameCredits;
	public Text lastEarnedCreditsText;
	public Text title;

	public GameObject menuMask, skinMenuMask;
	public GameObject[] menuMaskObjects, skinMenuMaskObjects;
	/// <summary>
	/// Start overwrites any inspector value with 10; the mask coroutines divide a height by it and
	/// run that many frames per half.
	/// </summary>
	public int maskSteps;

	private bool changingMenu, buttonAnimPlaying, playButtonPressed;
	private GameObject lastPressedButton;
	/// <summary>
	/// Name of the open overlay that Escape should close. It is reset to null after each handled
	/// Escape, so the next Escape with no overlay falls to the default case and quits.
	/// </summary>
	private string activeScreen;


	void Start () {

		// Releases unreferenced assets and runs a blocking garbage collection, so memory no longer
		// in use is reclaimed before the menu runs.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		System.GC.WaitForPendingFinalizers();

		maskSteps = 10;
		StartCoroutine (TitleAnimation ());
		Application.targetFrameRate = 100;
		// Runs before ShowLastGameCredits. In the timeout case it calls LoadScene for
		// Client_Start, which replaces this scene once the load completes.
		CheckIfCrashed ();

		ShowLastGameCredits ();
        StartCoroutine(Ping());
    }

	void Update () {
		// Escape is ignored during a menu switch. Otherwise activeScreen would be cleared even
		// though StartSwitchToMainMenu would refuse to start.
		if (Input.GetKeyDown (KeyCode.Escape) && activeScreen != string.Empty && !changingMenu) {
			switch (activeScreen) {
			case "Customize":
				StartSwitchToMainMenu ();
				break;
			case "Settings":
				// GameObject.Find only returns active objects, so an overlay is closed only if it
				// is active and carries exactly this name.
				GameObject.Find ("SettingsScreen").gameObject.SetActive (false);
				break;
				case "Tutorial":
				GameObject.Find("Tutorial").gameObject.SetActive(false);
				break;
			default:
				Application.Quit ();
				break;
			}
			activeScreen = null;
		}
	}

	IEnumerator TitleAnimation () {
		// 22 frames of +8 add 176 points; the final line snaps the size to 177, so the end size
		// doesn't depend on the starting size.
		for (int i = 0; i < 22; i++) {
			title.fontSize += 8;
			yield return new WaitForEndOfFrame ();
		}
		title.fontSize = 177;
	}

	public void SetActiveScreen (string screen) {
		activeScreen = screen;
	}

	/// <summary>
	/// Only one flag is handled per start, and the version flag is checked first. Each flag is
	/// cleared after its dialog, so the message appears once.
	/// </summary>
	void CheckIfCrashed () {
		//Check if error related to client version
		if (PlayerPrefsX.GetBool ("IncorrectVersion")) {
			WindowUtils.OpenAlertDialog ("ERROR", "Please update the game in order to play. If there is no update available, try again later.");
			PlayerPrefsX.SetBool ("IncorrectVersion", false);


			//Check if error related to network connection
		} else if (PlayerPrefsX.GetBool ("TimeoutError")) {
			WindowUtils.OpenAlertDialog ("ERROR", "You lost connection the previous game. If you can't reconnect, please restart the game.");
			PlayerPrefsX.SetBool ("TimeoutError", false);
			SceneManager.LoadScene ("Client_Start");
		}
	}

    private IEnumerator Ping()
    {
        // Loops for the component's lifetime; Unity stops the coroutine when the object is
        // destroyed or deactivated. Each ping reply logs the count and sends it as a custom
        // analytics event.
        while (true)
        {
            MasterServerKit.ClientAPI.Ping((numPlayers) => {
                print("Num players " + numPlayers);
                Analytics.CustomEvent("Csutom CCU", new Dictionary<string, object>
                {
                    { "Players", numPlayers }
                });
            });

            yield return new WaitForSeconds(3.0f);
        }        
    }

	void ShowLastGameCredits () {
		// Set game credits text
		lastEarnedCreditsText.text = "Last earned credits: " + PlayerPrefs.GetInt ("LastGameCredits");
		// The popup shows only when the last game earned credits and FinishedAd is 1. FinishedAd
		// is then reset to 0, so the popup appears once per finished ad. Child 1 of
		// lastGameCredits must carry a Text.
		if (PlayerPrefs.GetInt ("LastGameCredits") > 0 && PlayerPrefs.GetInt ("FinishedAd") == 1) {
			lastGameCredits.transform.GetChild(1).GetComponent<Text>().text = "You have been awarded: " 
				+ "\n" + PlayerPrefs.GetInt("LastGameCredits") + " credits!" 
					+ "\n(You received " + PlayerPrefs.GetInt("Percentage") + "% more credits for watching an Ad)";
			
			PlayerPrefs.SetInt("FinishedAd", 0);
			lastGameCredits.SetActive(true);
		}
	}


	/// <summary>
	/// The flag ignores repeated presses so only one join request goes out; a failed request
	/// clears it for the next try.
	/// </summary>
	public void OnPlayNowButtonPressed()
    {
        if (playButtonPressed)
        {
            return;
        }
        playButtonPressed = true;
        WindowUtils.OpenLoadingDialog("Joining game...");
        //function for connecting user to server after he has been connected to master server

        ClientAPI.PlayNow(
            (ip, port) =>
            {
                // Both success callbacks join the returned address the same way; after a success,
                // playButtonPressed stays set.
                JoinGameServer (ip, port);
            }, (ip, port) =>
            {
                JoinGameServer (ip, port);
            }, (error) => 
            {
                // Only the failure path re-arms the button; it closes the loading dialog by its
                // window name.
                playButtonPressed = false;
                WindowManager.Instance.CloseWindow("Client_LoadingDialog");
                WindowUtils.OpenAlertDialog("ERROR", "No available games.");
            });
    }

    private void JoinGameServer (string ip, int port)
    {
        // In NetworkManager mode the join call is made without a callback; otherwise the switch to
        // Client_Game happens only inside the join callback.
        if (ClientAPI.useNetworkManager)
        {
            ClientAPI.JoinGameServer(ip, port);
        }
        else
        {
            ClientAPI.JoinGameServer(ip, port, () =>
            {
                SceneManager.LoadScene("Client_Game");
            });
        }
    }

	
	public void StartSwitchToSkinSelector () {
		// Shares its guard with StartSwitchToMainMenu, so a press during either animation is
		// dropped; the coroutine clears the flag on its last frame.
		if (changingMenu) {
			return;
		}
		changingMenu = true;
		StartCoroutine (SwitchToSkinSelector());
	}

	IEnumerator SwitchToSkinSelector () {
		Transform canvas = GameObject.Find ("Canvas").transform;

		RectTransform maskRect = menuMask.GetComponent<RectTransform> ();
		RectTransform skinMaskRect = skinMenuMask.GetComponent<RectTransform> ();

		// One step per frame. For example, height 400 and 10 steps give 40 per frame, shrinking
		// the main mask to 0; the skin mask then grows by the same 40 per frame, gaining the main
		// mask's original height.
		float decreaseValue = maskRect.sizeDelta.y / maskSteps;
		for (int i = 0; i < maskSteps; i++) {
			// The mask objects move to the canvas while the mask is resized and return afterwards
			// with their local values kept (false), so the size change isn't passed to them
			// through their anchors.
			foreach (GameObject obj in menuMaskObjects) {
				obj.transform.SetParent (canvas, false);
			}
			maskRect.sizeDelta -= new Vector2 (0f, decreaseValue);
			foreach (GameObject obj in menuMaskObjects) {
				obj.transform.SetParent (menuMask.transform, false);
			}
			yield return new WaitForEndOfFrame ();
		}


		for (int i = 0; i < maskSteps; i++) {
			foreach (GameObject obj in skinMenuMaskObjects) {
				obj.transform.SetParent (canvas, false);
			}
			skinMaskRect.sizeDelta += new Vector2 (0f, decreaseValue);
			foreach (GameObject obj in skinMenuMaskObjects) {
				obj.transform.SetParent (skinMenuMask.transform, false);
			}
			yield return new WaitForEndOfFrame ();
		}
		changingMenu = false;
	}



	public void StartSwitchToMainMenu () {
		if (changingMenu) {
			return;
		}
		changingMenu = true;
		StartCoroutine (SwitchToMainMenu ());
	}

	IEnumerator SwitchToMainMenu () {
		Transform canvas = GameObject.Find ("Canvas").transform;
		RectTransform maskRect = menuMask.GetComponent<RectTransform> ();
		RectTransform skinMaskRect = skinMenuMask.GetComponent<RectTransform> ();

		// The step now comes from the skin mask, so the main mask regains exactly the height the
		// skin mask had.
		float decreaseValue = skinMaskRect.sizeDelta.y / maskSteps;
		for (int i = 0; i < maskSteps; i++) {
			foreach (GameObject obj in skinMenuMaskObjects) {
				obj.transform.SetParent (canvas, false);
			}
			skinMaskRect.sizeDelta -= new Vector2 (0f, decreaseValue);
			foreach (GameObject obj in skinMenuMaskObjects) {
				obj.transform.SetParent (skinMenuMask.transform, false);
			}
			yield return new WaitForEndOfFrame ();
		}

		for (int i = 0; i < maskSteps; i++) {
			foreach (GameObject obj in menuMaskObjects) {
				obj.transform.SetParent (canvas, false);
			}
			maskRect.sizeDelta += new Vector2 (0f, decreaseValue);
			foreach (GameObject obj in menuMaskObjects) {
				obj.transform.SetParent (menuMask.transform, false);
			}
			yield return new WaitForEndOfFrame ();
		}
		changingMenu = false;
	}



	public void StartButtonPressAnim (GameObject button) {
		// Only a repeat press of the same button during its pulse is dropped. A different button
		// starts its own pulse and takes over lastPressedButton and the flag.
		if (buttonAnimPlaying && lastPressedButton == button) {
			return;
		}
		buttonAnimPlaying = true;
		lastPressedButton = button;
		StartCoroutine (ButtonPressAnimation(button));
	}

	IEnumerator ButtonPressAnimation (GameObject button) {
		// Each step is 1/50 of the starting scale. Five frames up then five down peak at +10% and
		// return, e.g. 1.0 → 1.1 → 1.0.
		float amountX = button.transform.localScale.x / 50f;
		float amountY = button.transform.localScale.y / 50f;
		for (int i = 0; i < 5; i++) {
			button.transform.localScale += new Vector3 (amountX, amountY, 0f);
			yield return new WaitForEndOfFrame ();
		}
		for (int i = 0; i < 5; i++) {
			button.transform.localScale -= new Vector3 (amountX, amountY, 0f);
			yield return new WaitForEndOfFrame ();
		}
		buttonAnimPlaying = false;
	}
}
