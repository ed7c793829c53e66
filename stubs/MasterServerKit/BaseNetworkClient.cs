// Stand-in for Master Server Kit's BaseNetworkClient and ClientAddon: a NetworkClient with its user's name.
using System;
using UnityEngine.Networking;

namespace MasterServerKit
{
    public class BaseNetworkClient
    {
        public NetworkClient client;
        public string username;

        // Run after OnConnected / OnDisconnected, for ClientAPI's own callbacks.
        internal Action connected;
        internal Action disconnected;

        public BaseNetworkClient(NetworkClient client, string username)
        {
            this.client = client;
            this.username = username;
            client.RegisterHandler(MsgType.Connect, netMsg =>
            {
                OnConnected();
                if (connected != null) connected();
            });
            client.RegisterHandler(MsgType.Disconnect, netMsg =>
            {
                OnDisconnected();
                if (disconnected != null) disconnected();
            });
        }

        protected virtual void OnConnected()
        {
        }

        protected virtual void OnDisconnected()
        {
        }
    }

    public class ClientAddon
    {
        public BaseNetworkClient networkClient;

        protected internal virtual void RegisterNetworkHandlers()
        {
        }

        protected internal virtual void UnregisterNetworkHandlers()
        {
        }
    }
}
