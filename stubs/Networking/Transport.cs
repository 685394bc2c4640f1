// Stand-in for the Unity engine's networking transport (UNet): the host listens on the loopback
// address on a free port; messages ({id, length, bytes}) go over TCP and are polled once a frame
// without blocking; the host's own client is reached without a socket. Not Unity's code.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		internal TcpClient tcp;
		internal Dictionary<short, NetworkMessageDelegate> localReceiver;
		internal NetworkConnection localSender;
		readonly List<byte> received = new List<byte>();
		bool closed;

		public void Send(short msgType, MessageBase msg)
		{
			NetworkWriter w = new NetworkWriter();
			msg.Serialize(w);
			byte[] payload = w.ToArray();
			if (tcp == null)
			{
				StandIn.nextFrame.Add(() => Transport.Dispatch(localReceiver, msgType, payload, localSender));
				return;
			}
			// A failed write is dropped silently here and Send returns nothing; Unity's
			// NetworkConnection.Send gives back false on failure.
			try
			{
				MemoryStream frame = new MemoryStream();
				BinaryWriter bw = new BinaryWriter(frame);
				bw.Write(msgType);
				bw.Write(payload.Length);
				bw.Write(payload);
				tcp.GetStream().Write(frame.ToArray());
			}
			catch (System.Exception) { }
		}

		public void Disconnect()
		{
			closed = true;
			tcp?.Close();
		}

		/// <summary>Takes the whole messages that have come; false once the peer has gone.</summary>
		internal bool Receive(List<(short, byte[])> messages)
		{
			if (closed) return true;
			bool gone = false;
			try
			{
				Socket s = tcp.Client;
				byte[] chunk = new byte[4096];
				while (s.Available > 0) received.AddRange(chunk.Take(s.Receive(chunk)));
				gone = s.Poll(0, SelectMode.SelectRead) && s.Available == 0;
			}
			catch (System.Exception) { gone = true; }
			while (received.Count >= 6)
			{
				int length = System.BitConverter.ToInt32(received.ToArray(), 2);
				if (received.Count < 6 + length) break;
				messages.Add((System.BitConverter.ToInt16(received.ToArray(), 0), received.Skip(6).Take(length).ToArray()));
				received.RemoveRange(0, 6 + length);
			}
			return !gone;
		}
	}

	public class NetworkClient
	{
		internal readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		public NetworkConnection connection;
		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
	}

	public static class NetworkServer
	{
		internal static TcpListener listener;
		internal static bool active;
		internal static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		public static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
		public static readonly List<NetworkConnection> localConnections = new List<NetworkConnection>();

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

		public static void SendToAll(short msgType, MessageBase msg)
		{
			foreach (NetworkConnection c in connections.ToList()) c.Send(msgType, msg);
		}

		/// <summary>Turns on the scene's inactive networked objects.</summary>
		public static void SpawnObjects() { Transport.ActivateSceneObjects(); }

		internal static int Listen()
		{
			listener?.Stop();
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		internal static void Shutdown()
		{
			listener?.Stop();
			listener = null;
			active = false;
			foreach (NetworkConnection c in connections) c.Disconnect();
			connections.Clear();
			localConnections.Clear();
			handlers.Clear();
		}
	}

	public static class ClientScene
	{
		public static NetworkConnection readyConnection;

		/// <summary>Marks the connection ready and turns on the scene's inactive networked objects.</summary>
		public static bool Ready(NetworkConnection conn)
		{
			// This stub only records the connection and turns objects on, answering true every
			// time; Unity's sends a ready message to the server and answers false for a null
			// connection.
			readyConnection = conn;
			Transport.ActivateSceneObjects();
			return true;
		}
	}

	static class Transport
	{
		internal static void Dispatch(Dictionary<short, NetworkMessageDelegate> handlers, short msgType, byte[] payload, NetworkConnection from)
		{
			if (handlers.TryGetValue(msgType, out NetworkMessageDelegate handler))
				StandIn.Guard(() => handler(new NetworkMessage { msgType = msgType, conn = from, reader = new NetworkReader(payload) }));
		}

		internal static void ActivateSceneObjects()
		{
			foreach (GameObject go in StandIn.all.ToList())
			{
				Transform p = go.transform.parent;
				if (!go.activeSelf && go.GetComponent<NetworkBehaviour>() && (p == null ? !go.asset : p.gameObject.activeInHierarchy))
					go.SetActive(true);
			}
		}

		/// <summary>Runs once a frame: accepts peers, hands on what has come, reports peers that left.</summary>
		internal static void Poll()
		{
			NetworkManager manager = NetworkManager.running;
			List<(short id, byte[] data)> messages = new List<(short, byte[])>();
			if (NetworkServer.active && NetworkServer.listener != null)
			{
				while (NetworkServer.listener.Pending())
					NetworkServer.connections.Add(new NetworkConnection { tcp = NetworkServer.listener.AcceptTcpClient() });
				foreach (NetworkConnection c in NetworkServer.connections.Where(c => c.tcp != null).ToList())
				{
					messages.Clear();
					bool alive = c.Receive(messages);
					foreach ((short id, byte[] data) in messages) Dispatch(NetworkServer.handlers, id, data, c);
					if (alive) continue;
					NetworkServer.connections.Remove(c);
					if (manager) StandIn.Guard(() => manager.OnServerDisconnect(c));
				}
			}
			NetworkConnection server = manager ? manager.client?.connection : null;
			if (server?.tcp != null)
			{
				messages.Clear();
				bool alive = server.Receive(messages);
				foreach ((short id, byte[] data) in messages) Dispatch(manager.client.handlers, id, data, server);
				if (!alive)
				{
					server.Disconnect();
					StandIn.Guard(() => manager.OnClientDisconnect(server));
				}
			}
		}
	}
}
