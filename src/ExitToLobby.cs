/*
 * Runs for the local player only: zooms the camera out, adds the match score to the stored
 * credits, and stops the network client when useNetworkManager is set.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class ExitToLobby : NetworkBehaviour {

    public void ExitToLobbyMethod() {
        if (!isLocalPlayer)
			return;

		StartCoroutine ("ExitNumerator");
	}

	IEnumerator ExitNumerator() { //camera animation
		// 25 frames at 0.008 each widen the view by 0.2.
		for (int i = 0; i < 25; i++) {
			Camera.main.orthographicSize += 0.008f;
			yield return new WaitForEndOfFrame ();
		}

        int creditsGathered = PlayerPrefs.GetInt("Credits") + GetComponent<PlayerController>().score;
        PlayerPrefs.SetInt("Credits", creditsGathered);

        if(MasterServerKit.ClientAPI.useNetworkManager)
            NetworkManager.singleton.StopClient();
    }
}
