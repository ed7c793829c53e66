using UnityEngine;
using UnityEngine.Networking;

public class ExitToLobbyButton : MonoBehaviour {
    GameObject player;

    public void OnClickButton()
    {
        GameObject[] cubes = GameObject.FindGameObjectsWithTag("Player");

        for (int i = 0; i < cubes.Length; i++)
        {
            if(cubes[i].GetComponent<NetworkIdentity>().isLocalPlayer)
            {
                player = cubes[i];
                break;
            }

        }

        PlayerPrefsX.SetBool("TimeoutError", false);
        Cmd_Hide(player);
        player.GetComponent<ExitToLobby>().ExitToLobbyMethod();
    }

    void Cmd_Hide(GameObject player)
    {
        player.transform.localScale = new Vector3(0f, 0f, 0f);
    }
}
