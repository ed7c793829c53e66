/*
 * Keeps numbered leaderboard rows in step across the network. A client request runs on the server,
 * which writes the row into its own Text slots and then repeats the write on every client through
 * an RPC. The Call methods are the entry points: a host runs the command directly, while other
 * clients serialize the arguments and send them. The static Invoke methods, registered under fixed
 * ids in the static constructor, decode those arguments on the server.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GlobalLeaderboard : NetworkBehaviour
{
    /// <summary>
    /// Row slots in display order; row 0 is labelled rank 1.
    /// </summary>
    public Text[] text;


    [Command]
    public void Cmd_UpdateLeaderboard(int row, string _name)
    {
        // An out-of-range row is ignored without error, so a bad index changes nothing.
        if (text == null || row < 0 || row >= text.Length)
        {
            return;
        }
        // The substituted "Unnamed" is what gets sent to clients below.
        if (_name == string.Empty)
        {
            _name = "Unnamed";
        }
        // For row 2 and name "Ace" the slot reads "3 - Ace".
        text[row].text = (row + 1) + " - " + _name;
        Rpc_UpdateLeaderboard(row, _name);
    }

    [ClientRpc]
    public void Rpc_UpdateLeaderboard(int row, string _name)
    {
        // Clients repeat the same checks because the RPC arrives with the raw row and name.
        if (text == null || row < 0 || row >= text.Length)
        {
            return;
        }
        if (_name == string.Empty)
        {
            _name = "Unnamed";
        }
        text[row].text = (row + 1) + " - " + _name;
    }

    [Command]
    public void Cmd_ResetAll()
    {
        // Clears every slot on the server; the RPC then clears the same slots on each client.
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

    private static int kCmdCmd_UpdateLeaderboard;
    private static int kCmdCmd_ResetAll;

    /// <summary>
    /// Reads the row, then the name, in the order CallCmd_UpdateLeaderboard writes them; changing
    /// one order without the other garbles the call.
    /// </summary>
    protected static void InvokeCmdCmd_UpdateLeaderboard(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command Cmd_UpdateLeaderboard called on client.");
        }
        else
        {
            ((GlobalLeaderboard)obj).Cmd_UpdateLeaderboard((int)reader.ReadPackedUInt32(), reader.ReadString());
        }
    }

    protected static void InvokeCmdCmd_ResetAll(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command Cmd_ResetAll called on client.");
        }
        else
        {
            ((GlobalLeaderboard)obj).Cmd_ResetAll();
        }
    }

    public void CallCmd_UpdateLeaderboard(int row, string _name)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function Cmd_UpdateLeaderboard called on server.");
        }
        else if (isServer)
        {
            // A host is both client and server, so it runs the command locally without sending a
            // message.
            Cmd_UpdateLeaderboard(row, _name);
        }
        else
        {
            // Writes header values, the command id, this object's network id, then the arguments.
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmd_UpdateLeaderboard);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)row);
            networkWriter.Write(_name);
            SendCommandInternal(networkWriter, 0, "Cmd_UpdateLeaderboard");
        }
    }

    public void CallCmd_ResetAll()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function Cmd_ResetAll called on server.");
        }
        else if (isServer)
        {
            Cmd_ResetAll();
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmd_ResetAll);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(networkWriter, 0, "Cmd_ResetAll");
        }
    }

    static GlobalLeaderboard()
    {
        // Each id must match the one its Call method writes, since the server dispatches incoming
        // commands by it.
        kCmdCmd_UpdateLeaderboard = 906711542;
        NetworkBehaviour.RegisterCommandDelegate(typeof(GlobalLeaderboard), kCmdCmd_UpdateLeaderboard, new NetworkBehaviour.CmdDelegate(InvokeCmdCmd_UpdateLeaderboard));
        kCmdCmd_ResetAll = -2065843331;
        NetworkBehaviour.RegisterCommandDelegate(typeof(GlobalLeaderboard), kCmdCmd_ResetAll, new NetworkBehaviour.CmdDelegate(InvokeCmdCmd_ResetAll));
        NetworkCRC.RegisterBehaviour("GlobalLeaderboard", 0);
    }

}
