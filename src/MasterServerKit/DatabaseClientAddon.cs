using UnityEngine;
using System;
using UnityEngine.Networking;

namespace MasterServerKit
{
    // ClientAddon is a class that you can add to the master server kit client to extend its functionalities
    // You can add this class by calling ClientAPI.AddAddon(MyAddon)
    // After added the addon will be updated and its hard methods will be called automatically
    // You can access the network client instance by the property networkClient provided by the base addon class
    public class DatabaseClientAddon : ClientAddon
    {
        protected override void RegisterNetworkHandlers()
        {
            base.RegisterNetworkHandlers();
            networkClient.client.RegisterHandler(DatabaseNetworkProtocol.ResponseIntProperty, OnResponseIntProperty);
            networkClient.client.RegisterHandler(DatabaseNetworkProtocol.ResponseStringProperty, OnResponseStringProperty);
        }

        protected override void UnregisterNetworkHandlers()
        {
            // Handlers come off in the reverse order from how they were registered, so this
            // addon's handlers go before the base ones.
            networkClient.client.UnregisterHandler(DatabaseNetworkProtocol.ResponseStringProperty);
            networkClient.client.UnregisterHandler(DatabaseNetworkProtocol.ResponseIntProperty);
            base.UnregisterNetworkHandlers();
        }

        protected virtual void OnResponseIntProperty(NetworkMessage netMsg)
        {
            var messageInfo = netMsg.ReadMessage<ResponseIntPropertyMessage>();
            if (messageInfo != null && onReceivedIntProperty != null)
            {
                onReceivedIntProperty(messageInfo.value);
                // Clearing the callback means each request is answered only once. A response that
                // arrives with no callback waiting is read and then dropped.
                onReceivedIntProperty = null;
            }
        }

        protected virtual void OnResponseStringProperty(NetworkMessage netMsg)
        {
            var messageInfo = netMsg.ReadMessage<ResponseStringPropertyMessage>();
            if (messageInfo != null && onReceivedStringProperty != null)
            {
                onReceivedStringProperty(messageInfo.value);
                onReceivedStringProperty = null;
            }
        }

        public Action<int> onReceivedIntProperty;
        public void GetIntProperty(string name, Action<int> onSuccess, int defaultValue = 0)
        {
            // Only one int request can wait at a time. Calling this again before the answer
            // arrives replaces the callback, and the first response to arrive goes to the newest
            // one.
            onReceivedIntProperty = onSuccess;

            var message = new RequestIntPropertyMessage();
            message.name = name;
            message.defaultValue = defaultValue;
            networkClient.client.Send(DatabaseNetworkProtocol.RequestIntProperty, message);
        }

        public Action<string> onReceivedStringProperty;
        public void GetStringProperty(string name, Action<string> onSuccess, string defaultValue = "")
        {
            // The single-slot rule from GetIntProperty applies here too.
            onReceivedStringProperty = onSuccess;

            var message = new RequestStringPropertyMessage();
            message.name = name;
            message.defaultValue = defaultValue;
            networkClient.client.Send(DatabaseNetworkProtocol.RequestStringProperty, message);
        }
    }
}
