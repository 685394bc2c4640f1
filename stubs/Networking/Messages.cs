// Stand-in for the Unity engine's networking messages (UNet): messages are written with a
// BinaryWriter and read back on the other side. Not Unity's code.
using System.IO;

namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public class MessageBase
	{
		public virtual void Serialize(NetworkWriter writer) { }
		public virtual void Deserialize(NetworkReader reader) { }
	}

	public class NetworkWriter
	{
		readonly MemoryStream stream = new MemoryStream();
		readonly BinaryWriter writer;
		public NetworkWriter() { writer = new BinaryWriter(stream); }
		public void Write(int value) { writer.Write(value); }

		public void Write(string value)
		{
			// Here a null string is sent as a false flag and read back as null; Unity's writer
			// sends it as a zero length, which its reader gives back as an empty string.
			writer.Write(value != null);
			if (value != null) writer.Write(value);
		}

		public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }
	}

	public class NetworkReader
	{
		readonly BinaryReader reader;
		public NetworkReader(byte[] data) { reader = new BinaryReader(new MemoryStream(data)); }
		public int ReadInt32() { return reader.ReadInt32(); }
		public string ReadString() { return reader.ReadBoolean() ? reader.ReadString() : null; }
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(reader);
			return msg;
		}
	}
}

namespace UnityEngine.Networking.NetworkSystem
{
	public class StringMessage : MessageBase
	{
		public string value;
		public StringMessage() { }
		public StringMessage(string v) { value = v; }
		public override void Serialize(NetworkWriter writer) { writer.Write(value); }
		public override void Deserialize(NetworkReader reader) { value = reader.ReadString(); }
	}

	public class IntegerMessage : MessageBase
	{
		public int value;
		public override void Serialize(NetworkWriter writer) { writer.Write(value); }
		public override void Deserialize(NetworkReader reader) { value = reader.ReadInt32(); }
	}
}
