// Stand-in for Master Server Kit's network protocol: message ids and messages between clients, master server and game server.
using UnityEngine.Networking;

namespace MasterServerKit
{
    public class BaseServerNetworkProtocol
    {
        public const short SendPlayerData = 200;
    }

    public class SendPlayerDataMessage : MessageBase
    {
        public string username;
    }

    public class DatabaseNetworkProtocol
    {
        public const short RequestIntProperty = 300;
        public const short ResponseIntProperty = 301;
        public const short RequestStringProperty = 302;
        public const short ResponseStringProperty = 303;
    }

    public class RequestIntPropertyMessage : MessageBase
    {
        public string name;
        public int defaultValue;
    }

    public class ResponseIntPropertyMessage : MessageBase
    {
        public int value;
    }

    public class RequestStringPropertyMessage : MessageBase
    {
        public string name;
        public string defaultValue;
    }

    public class ResponseStringPropertyMessage : MessageBase
    {
        public string value;
    }

    // What ClientAPI and the MasterServer stand-in say to each other.
    public class MasterServerNetworkProtocol
    {
        public const short RequestLoginAsGuest = 100;
        public const short ResponseLoginAsGuest = 101;
        public const short RequestPlayNow = 102;
        public const short ResponsePlayNow = 103;
        public const short RequestNumPlayers = 104;
        public const short ResponseNumPlayers = 105;
    }

    public class EmptyMessage : MessageBase
    {
    }

    public class ResponseLoginAsGuestMessage : MessageBase
    {
        public string username;
    }

    public class ResponsePlayNowMessage : MessageBase
    {
        public bool success;
        public string ip;
        public int port;
        public string error;
    }

    public class ResponseNumPlayersMessage : MessageBase
    {
        public int numPlayers;
    }
}
