// Stand-in for Master Server Kit's client API: talks to the MasterServer stand-in over a loopback connection and joins the game server.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

namespace MasterServerKit
{
    public static class ClientAPI
    {
        public static string masterServerIp = "127.0.0.1";
        public static int masterServerPort = MasterServer.DefaultPort;
        public static bool useNetworkManager = true;
        // A GameClient (the game's own script) while joined to the game server.
        public static BaseNetworkClient gameClient;

        // The connection to the master server; its username is set by the login.
        private static BaseNetworkClient masterClient;
        private static readonly List<ClientAddon> addons = new List<ClientAddon>();

        // Callbacks waiting for the master server's answers, which come back in the order asked.
        private static readonly Queue<Action<string>> loginCallbacks = new Queue<Action<string>>();
        private static readonly Queue<Action<ResponsePlayNowMessage>> playNowCallbacks = new Queue<Action<ResponsePlayNowMessage>>();
        private static readonly Queue<Action<int>> pingCallbacks = new Queue<Action<int>>();

        private static bool Connected
        {
            get { return masterClient != null && masterClient.client.isConnected; }
        }

        // A new call drops the previous connection and opens a fresh one.
        public static void ConnectToMasterServer(Action onConnected, Action onError)
        {
            if (masterClient != null)
            {
                masterClient.connected = masterClient.disconnected = null;
                masterClient.client.Disconnect();
                FailWaitingRequests();
            }
            var client = new NetworkClient();
            var master = new BaseNetworkClient(client, null);
            bool wasConnected = false;
            master.connected = () =>
            {
                wasConnected = true;
                if (onConnected != null) onConnected();
            };
            master.disconnected = () =>
            {
                FailWaitingRequests();
                if (!wasConnected && onError != null) onError();
            };
            client.RegisterHandler(MasterServerNetworkProtocol.ResponseLoginAsGuest, netMsg =>
            {
                string name = netMsg.ReadMessage<ResponseLoginAsGuestMessage>().username;
                master.username = name;
                if (loginCallbacks.Count > 0) loginCallbacks.Dequeue()(name);
            });
            client.RegisterHandler(MasterServerNetworkProtocol.ResponsePlayNow, netMsg =>
            {
                var response = netMsg.ReadMessage<ResponsePlayNowMessage>();
                if (playNowCallbacks.Count > 0) playNowCallbacks.Dequeue()(response);
            });
            client.RegisterHandler(MasterServerNetworkProtocol.ResponseNumPlayers, netMsg =>
            {
                int numPlayers = netMsg.ReadMessage<ResponseNumPlayersMessage>().numPlayers;
                if (pingCallbacks.Count > 0) pingCallbacks.Dequeue()(numPlayers);
            });
            masterClient = master;
            foreach (var addon in addons)
                GiveConnection(addon);
            client.Connect(masterServerIp, masterServerPort);
        }

        // Answers waiting for a connection that is gone never come: logins and PlayNow report an error, pings are dropped.
        private static void FailWaitingRequests()
        {
            while (loginCallbacks.Count > 0) loginCallbacks.Dequeue()(null);
            while (playNowCallbacks.Count > 0) playNowCallbacks.Dequeue()(null);
            pingCallbacks.Clear();
        }

        public static void LoginAsGuest(Action onSuccess, Action<LoginError> onError)
        {
            if (!Connected)
            {
                if (onError != null) onError(LoginError.NotConnected);
                return;
            }
            loginCallbacks.Enqueue(name =>
            {
                if (name == null) { if (onError != null) onError(LoginError.NotConnected); }
                else if (onSuccess != null) onSuccess();
            });
            masterClient.client.Send(MasterServerNetworkProtocol.RequestLoginAsGuest, new EmptyMessage());
        }

        // The master server's one game server always exists, so onCreated is never needed.
        public static void PlayNow(Action<string, int> onJoined, Action<string, int> onCreated, Action<string> onError)
        {
            if (!Connected)
            {
                if (onError != null) onError("Not connected to the master server.");
                return;
            }
            playNowCallbacks.Enqueue(response =>
            {
                if (response == null) { if (onError != null) onError("Lost the connection to the master server."); }
                else if (!response.success) { if (onError != null) onError(response.error); }
                else if (onJoined != null) onJoined(response.ip, response.port);
            });
            masterClient.client.Send(MasterServerNetworkProtocol.RequestPlayNow, new EmptyMessage());
        }

        // Asks the master server how many players the game server has; nothing answers without a connection.
        public static void Ping(Action<int> onNumPlayers)
        {
            if (!Connected)
                return;
            pingCallbacks.Enqueue(onNumPlayers);
            masterClient.client.Send(MasterServerNetworkProtocol.RequestNumPlayers, new EmptyMessage());
        }

        public static void JoinGameServer(string ip, int port)
        {
            JoinGameServer(ip, port, null);
        }

        public static void JoinGameServer(string ip, int port, Action onJoined)
        {
            string username = masterClient != null && masterClient.username != null ? masterClient.username : "";
            if (useNetworkManager)
            {
                NetworkManager.singleton.networkAddress = ip;
                NetworkManager.singleton.networkPort = port;
                var client = NetworkManager.singleton.StartClient();
                gameClient = NewGameClient(client, username);
                if (onJoined != null) onJoined();
            }
            else
            {
                var client = new NetworkClient();
                gameClient = NewGameClient(client, username);
                gameClient.connected = onJoined;
                client.Connect(ip, port);
            }
        }

        // GameClient is in the game's assembly, which this library cannot name, so it is found by its
        // full name among the loaded assemblies, as Unity's single script assembly would have it.
        private static BaseNetworkClient NewGameClient(NetworkClient client, string username)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("MasterServerKit.GameClient"))
                .FirstOrDefault(t => t != null) ?? typeof(BaseNetworkClient);
            return (BaseNetworkClient)Activator.CreateInstance(type, client, username);
        }

        // The addon gets the master server connection now, and each new one later.
        public static void AddAddon(ClientAddon addon)
        {
            addons.Add(addon);
            if (masterClient != null)
                GiveConnection(addon);
        }

        private static void GiveConnection(ClientAddon addon)
        {
            if (addon.networkClient != null)
                addon.UnregisterNetworkHandlers();
            addon.networkClient = masterClient;
            addon.RegisterNetworkHandlers();
        }
    }
}
