/*
 * For the local player only, shows the client's round-trip time in milliseconds. The coroutine
 * refreshes the text every three seconds by restarting itself after each wait.
 */
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine;

public class Ping : NetworkBehaviour
{
    public Text ping;
    public override void OnStartLocalPlayer()
    {
        if (!isLocalPlayer)
            return;

        StartCoroutine("CheckPing");
    }

    IEnumerator CheckPing()
    {
        ping.text = "Ping:  " + NetworkManager.singleton.client.GetRTT().ToString() + " ms";

        yield return new WaitForSeconds(3);

        StartCoroutine("CheckPing");
    }
}
