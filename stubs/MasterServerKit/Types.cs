// Stand-in for Master Server Kit's data types: the login error, a named property and a game server's listing.
namespace MasterServerKit
{
    public enum LoginError { NotConnected }

    public class Property
    {
        public string name;
        public string value;
    }

    public class SpawnedGameNetwork
    {
        public int id;
        public string ip;
        public int port;
        public string name;
        public int numPlayers;
        public int maxPlayers;
        public bool isPrivate;
        public Property[] properties;
    }
}
