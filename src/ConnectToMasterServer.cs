/*
 * Connects to the master server on scene start, logs in as a guest and opens the lobby scene,
 * showing an error object if either step fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectToMasterServer : MonoBehaviour {
    public GameObject errorText;
    void Start () {
        PlayerPrefsX.SetBool("TimeoutError", false);
        StartCoroutine("LateStart");
    }

    IEnumerator LateStart()
    {
        // The connection begins a tenth of a second after Start.
        yield return new WaitForSeconds(0.1f);
        StartGame();
    }

    public void StartGame()
    {
        MasterServerKit.WindowUtils.OpenLoadingDialog("Connecting to       server...");
        MasterServerKit.ClientAPI.ConnectToMasterServer(() =>
        {
            MasterServerKit.ClientAPI.LoginAsGuest(() =>
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Client_Lobby");
            }, (MasterServerKit.LoginError error) =>
            {
                // Both failure callbacks close the loading dialog before showing the error, so the
                // user is not left on it.
                MasterServerKit.WindowManager.Instance.CloseWindow("Client_LoadingDialog");
                errorText.SetActive(true);
            });
        },
          () =>
          {
              MasterServerKit.WindowManager.Instance.CloseWindow("Client_LoadingDialog");
              errorText.SetActive(true);
          }
        );
         
    }
}
