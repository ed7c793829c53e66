// Stand-in for Master Server Kit's master server: an in-process loopback server that logs guests in, counts the game server's players and answers property requests.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace MasterServerKit
{
    public class MasterServer
    {
        public const int DefaultPort = 8000;

        public readonly int port;
        // The one game server this master server knows: this process's own UNET host, on this machine.
        public readonly SpawnedGameNetwork gameServer;

        private readonly Dictionary<string, string> properties;
        private readonly NetworkServerSimple server = new NetworkServerSimple();
        private readonly Dictionary<int, string> guests = new Dictionary<int, string>();
        private readonly Dictionary<int, string> players = new Dictionary<int, string>();
        private int guestsLoggedIn;
        private bool running;

        public MasterServer(int port, int gameServerPort, int maxPlayers, Dictionary<string, string> properties)
        {
            this.port = port;
            this.properties = properties ?? new Dictionary<string, string>();
            gameServer = new SpawnedGameNetwork
            {
                id = 1, ip = "127.0.0.1", port = gameServerPort, name = "Game server",
                maxPlayers = maxPlayers, properties = new Property[0]
            };
        }

        public int numPlayers { get { return gameServer.numPlayers; } }

        // Listens on the port; false when it cannot.
        public bool Start()
        {
            server.RegisterHandler(MsgType.Disconnect, netMsg => guests.Remove(netMsg.conn.connectionId));
            server.RegisterHandler(MasterServerNetworkProtocol.RequestLoginAsGuest, OnLoginAsGuest);
            server.RegisterHandler(MasterServerNetworkProtocol.RequestPlayNow, OnPlayNow);
            server.RegisterHandler(MasterServerNetworkProtocol.RequestNumPlayers, netMsg =>
                netMsg.conn.Send(MasterServerNetworkProtocol.ResponseNumPlayers, new ResponseNumPlayersMessage { numPlayers = numPlayers }));
            server.RegisterHandler(DatabaseNetworkProtocol.RequestIntProperty, OnRequestIntProperty);
            server.RegisterHandler(DatabaseNetworkProtocol.RequestStringProperty, OnRequestStringProperty);
            // The game server reports its players here.
            NetworkServer.RegisterHandler(BaseServerNetworkProtocol.SendPlayerData, OnPlayerData);
            NetworkServer.RegisterHandler(MsgType.Disconnect, OnPlayerDisconnected);
            running = server.Listen(port);
            Debug.Log(running ? "[master] listening on port " + port : "[master] cannot listen on port " + port);
            return running;
        }

        public void Stop()
        {
            running = false;
            server.Stop();
            guests.Clear();
            players.Clear();
            gameServer.numPlayers = 0;
        }

        private void OnLoginAsGuest(NetworkMessage netMsg)
        {
            string name;
            if (!guests.TryGetValue(netMsg.conn.connectionId, out name))
            {
                name = "Guest" + (++guestsLoggedIn);
                guests[netMsg.conn.connectionId] = name;
                Debug.Log("[master] " + name + " logged in");
            }
            netMsg.conn.Send(MasterServerNetworkProtocol.ResponseLoginAsGuest, new ResponseLoginAsGuestMessage { username = name });
        }

        private void OnPlayNow(NetworkMessage netMsg)
        {
            var response = new ResponsePlayNowMessage();
            if (!guests.ContainsKey(netMsg.conn.connectionId))
                response.error = "Not logged in.";
            else if (numPlayers >= gameServer.maxPlayers)
                response.error = "No available games.";
            else
            {
                response.success = true;
                response.ip = gameServer.ip;
                response.port = gameServer.port;
            }
            netMsg.conn.Send(MasterServerNetworkProtocol.ResponsePlayNow, response);
        }

        private void OnRequestIntProperty(NetworkMessage netMsg)
        {
            var request = netMsg.ReadMessage<RequestIntPropertyMessage>();
            string value;
            var response = new ResponseIntPropertyMessage { value = request.defaultValue };
            if (request.name != null && properties.TryGetValue(request.name, out value))
                response.value = int.Parse(value);
            netMsg.conn.Send(DatabaseNetworkProtocol.ResponseIntProperty, response);
        }

        private void OnRequestStringProperty(NetworkMessage netMsg)
        {
            var request = netMsg.ReadMessage<RequestStringPropertyMessage>();
            string value;
            var response = new ResponseStringPropertyMessage { value = request.defaultValue };
            if (request.name != null && properties.TryGetValue(request.name, out value))
                response.value = value;
            netMsg.conn.Send(DatabaseNetworkProtocol.ResponseStringProperty, response);
        }

        // A connection counts once however often it sends its data, until it disconnects.
        private void OnPlayerData(NetworkMessage netMsg)
        {
            if (!running)
                return;
            players[netMsg.conn.connectionId] = netMsg.ReadMessage<SendPlayerDataMessage>().username;
            gameServer.numPlayers = players.Count;
        }

        private void OnPlayerDisconnected(NetworkMessage netMsg)
        {
            if (players.Remove(netMsg.conn.connectionId))
                gameServer.numPlayers = players.Count;
        }
    }
}
