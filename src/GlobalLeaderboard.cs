using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GlobalLeaderboard : NetworkBehaviour
{
    public Text[] text;


    [Command]
    public void Cmd_UpdateLeaderboard(int take, string _name)
    {
        if (text == null || take < 0 || take >= text.Length)
        {
            return;
        }
        if (_name == string.Empty)
        {
            _name = "Unnamed";
        }
        text[take].text = (take + 1) + " - " + _name;
        Rpc_UpdateLeaderboard(take, _name);
    }

    [ClientRpc]
    public void Rpc_UpdateLeaderboard(int take, string _name)
    {
        if (text == null || take < 0 || take >= text.Length)
        {
            return;
        }
        if (_name == string.Empty)
        {
            _name = "Unnamed";
        }
        text[take].text = (take + 1) + " - " + _name;
    }

    [Command]
    public void Cmd_ResetAll()
    {
        for (int i = 0; i < text.Length; i++)
        {
            text[i].text = string.Empty;
        }
        Rpc_ResetAll();
    }

    [ClientRpc]
    public void Rpc_ResetAll()
    {
        for (int i = 0; i < text.Length; i++)
        {
            text[i].text = string.Empty;
        }
    }

}
