/*
 * On click, finds the local player among the tagged players, shrinks it to zero scale on this
 * machine only, and starts its exit routine.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ExitToLobbyButton : MonoBehaviour {
    GameObject player;

    public void OnClickButton()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        for (int i = 0; i < players.Length; i++)
        {
            if(players[i].GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                player = players[i];
                break;
            }

        }

        // Resets the TimeoutError flag, which ConnectToMasterServer also clears.
        PlayerPrefsX.SetBool("TimeoutError", false);
        Cmd_Hide(player);
        player.GetComponent<ExitToLobby>().ExitToLobbyMethod();
    }

    void Cmd_Hide(GameObject player)
    {
        player.transform.localScale = new Vector3(0f, 0f, 0f);
    }
}
