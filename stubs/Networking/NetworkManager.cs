// Stand-in for the Unity engine's NetworkManager and NetworkBehaviour (UNet): starts and stops
// the host and the client on the stand-in transport and calls the On... methods as the engine
// would. Not Unity's code.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	public class NetworkBehaviour : MonoBehaviour
	{
		public bool isServer { get { return NetworkServer.active; } }
	}

	public class NetworkManager : MonoBehaviour
	{
		const short SceneMsgId = 39;
		internal static NetworkManager running;
		public NetworkMatch matchMaker;
		public MatchInfo matchInfo;
		public NetworkClient client;

		static NetworkManager() { StandIn.poll += Transport.Poll; }

		public void StartMatchMaker() { matchMaker = gameObject.AddComponent<NetworkMatch>(); }

		/// <summary>Serves on the port the match was created with, and starts the host's own client.</summary>
		public NetworkClient StartHost(MatchInfo info)
		{
			running = this;
			NetworkServer.active = true;
			OnStartServer();
			client = new NetworkClient();
			NetworkConnection toClient = new NetworkConnection { localReceiver = client.handlers };
			NetworkConnection toServer = new NetworkConnection { localReceiver = NetworkServer.handlers, localSender = toClient };
			toClient.localSender = toServer;
			NetworkServer.connections.Add(toClient);
			NetworkServer.localConnections.Add(toClient);
			client.connection = toServer;
			OnStartClient(client);
			ClientScene.Ready(toServer);
			return client;
		}

		/// <summary>Connects to the match's host; throws when nobody answers.</summary>
		public NetworkClient StartClient(MatchInfo info)
		{
			running = this;
			TcpClient tcp = new TcpClient();
			tcp.Connect(IPAddress.Loopback, info.port);
			client = new NetworkClient { connection = new NetworkConnection { tcp = tcp } };
			client.RegisterHandler(SceneMsgId, m => SceneManager.LoadScene(m.ReadMessage<StringMessage>().value));
			OnStartClient(client);
			ClientScene.Ready(client.connection);
			return client;
		}

		public void StopHost()
		{
			NetworkServer.Shutdown();
			StopClient();
		}

		public void StopClient()
		{
			client?.connection?.Disconnect();
			client = null;
			ClientScene.readyConnection = null;
		}

		/// <summary>Loads the scene here and on every remote client.</summary>
		public void ServerChangeScene(string sceneName)
		{
			SceneManager.LoadScene(sceneName);
			foreach (NetworkConnection c in NetworkServer.connections.Where(c => c.tcp != null).ToList())
				c.Send(SceneMsgId, new StringMessage(sceneName));
		}

		public virtual void OnStartServer() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnServerDisconnect(NetworkConnection conn) { }
		public virtual void OnClientDisconnect(NetworkConnection conn) { }
		public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo) { }
		public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches) { }
		public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo) { }
	}
}
