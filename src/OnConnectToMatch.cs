/*
 * For the local player, shrinks the main camera's orthographic size by 0.05 and lowers
 * DeathScreen's alpha by 0.1 on each of ten frames. It then sets the size to exactly 1.2, whatever
 * the size was at the start.
 */
using UnityEngine.Networking;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class OnConnectToMatch : NetworkBehaviour
{
    void Start()
    {
        if (!isLocalPlayer)
            return;

        StartCoroutine(Begin());
    }

    IEnumerator Begin()
    {
        CanvasGroup deathScreen = GameObject.Find("DeathScreen").GetComponent<CanvasGroup>();

        for (int i = 0; i < 10; i++)
        {
            Camera.main.orthographicSize -= 0.05f;
            deathScreen.alpha -= 0.1f;
            yield return new WaitForEndOfFrame();
        }

        Camera.main.orthographicSize = 1.2f;
    }
}
