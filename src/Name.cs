/*
 * Holds a player's display name in the _name SyncVar and shows it in nameText. The local player's
 * Start reads the name from a "Username" object's UsernameInput when one exists, shows it and
 * hands it to CallCmd_Name. On the server, Cmd_Name sets the text and the SyncVar, then calls
 * CallRpc_Name so clients update their own text in Rpc_Name. Each Call method serializes its
 * string with NetworkWriter, and the matching Invoke method reads it back. The static constructor
 * registers those Invoke handlers under the ids stored in the two static fields.
 */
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
        if(isLocalPlayer)
        {
            GameObject obj = GameObject.Find("Username");
            // Without a Username object, _name keeps whatever value it already holds.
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
            // A server copy of another player's object pushes its stored name through the same
            // path, so the text is set and an RPC goes out.
            CallCmd_Name(_name);
        }
    }

    #region Server
    UsernameInput usernameInput;

    [Command]
    public void Cmd_Name(string n)
    {
        nameText.text = n;
        // The value goes through the property so that SetSyncVar records the change under dirty
        // bit 1 and it is replicated.
        Network_name = n;
        CallRpc_Name(n);
    }

    [Command]
    public void Cmd_UpdateName()
    {
        // This rebroadcasts the stored name without changing it.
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

    private static int kCmdCmd_Name;
    private static int kRpcRpc_Name;

    public string Network_name
    {
        get
        {
            return _name;
        }
        set
        {
            SetSyncVar(value, ref _name, 1uL);
        }
    }

    protected static void InvokeCmdCmd_Name(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command Cmd_Name called on client.");
        }
        else
        {
            ((Name)obj).Cmd_Name(reader.ReadString());
        }
    }

    public void CallCmd_Name(string n)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function Cmd_Name called on server.");
        }
        else if (isServer)
        {
            Cmd_Name(n);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmd_Name);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // The string goes last, after the id and netId, and it is the only value
            // InvokeCmdCmd_Name reads back.
            networkWriter.Write(n);
            SendCommandInternal(networkWriter, 0, "Cmd_Name");
        }
    }

    protected static void InvokeRpcRpc_Name(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC Rpc_Name called on server.");
        }
        else
        {
            ((Name)obj).Rpc_Name(reader.ReadString());
        }
    }

    public void CallRpc_Name(string n)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function Rpc_Name called on client.");
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpc_Name);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // Rpc_Name receives only this string, read back by InvokeRpcRpc_Name.
            networkWriter.Write(n);
            SendRPCInternal(networkWriter, 0, "Rpc_Name");
        }
    }

    /// <summary>
    /// This runs once before the type is first used, so the handlers are registered before any
    /// command or RPC arrives.
    /// </summary>
    static Name()
    {
        kCmdCmd_Name = -1319542106;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Name), kCmdCmd_Name, new NetworkBehaviour.CmdDelegate(InvokeCmdCmd_Name));
        kRpcRpc_Name = 1873190245;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Name), kRpcRpc_Name, new NetworkBehaviour.CmdDelegate(InvokeRpcRpc_Name));
        NetworkCRC.RegisterBehaviour("Name", 0);
    }
}
