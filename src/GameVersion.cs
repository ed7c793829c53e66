/*
 * Holds a version number that the server syncs to clients.
 */
using UnityEngine.Networking;
using UnityEngine;

public class GameVersion : NetworkBehaviour
{
    [SyncVar]
    public float version = 1.17f;      
}
