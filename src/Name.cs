using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine;

public class Name : NetworkBehaviour
{
    public Text nameText;

    [SyncVar]
    public string _name;

	void Start ()
    {
        // The local player takes the name typed into the Username object, if that object exists,
        // and sends it to the server.
        if(isLocalPlayer)
        {
            GameObject obj = GameObject.Find("Username");
            if (obj != null)
            {
                usernameInput = obj.GetComponent<UsernameInput>();
                Network_name = usernameInput.username;
            }

            nameText.text = _name;
            CallCmd_Name(_name);
        }
        else if(isServer)
        {
            CallCmd_Name(_name);
        }
    }

    #region Server
    UsernameInput usernameInput;

    [Command]
    public void Cmd_Name(string n)
    {
        // Sets the server's label and the synced name, then pushes the text to every client.
        nameText.text = n;
        Network_name = n;
        CallRpc_Name(n);
    }

    [Command]
    public void Cmd_UpdateName()
    {
        CallRpc_Name(_name);
    }
    #endregion

    #region Client
    [ClientRpc]
    void Rpc_Name(string n)
    {
        nameText.text = n;
    }
    #endregion
}
