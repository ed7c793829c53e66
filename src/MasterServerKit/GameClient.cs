/*
 * A game-server client that sends the player's username to the server once it connects, and clears
 * the shared ClientAPI.gameClient reference when it disconnects.
 */
using UnityEngine;
using UnityEngine.Networking;
using RSG;

namespace MasterServerKit
{
	public class GameClient : BaseNetworkClient
	{
        public GameClient(NetworkClient client, string username) : base(client, username)
        {
            
        }

        protected override void OnConnected()
        {
            var message = new SendPlayerDataMessage();
            message.username = username;
            client.Send(BaseServerNetworkProtocol.SendPlayerData, message);
        }

        protected override void OnDisconnected()
		{
            ClientAPI.gameClient = null;
		}
	}
}
