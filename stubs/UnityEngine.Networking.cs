// Stand-in for Unity's networking layer, which is not rebuilt: what the scripts call, without a transport.
using System.IO;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		/// <summary>Whether this process is the server; settable in the stand-in.</summary>
		public static bool active;
	}

	public class NetworkIdentity : MonoBehaviour
	{
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public uint syncVarDirtyBits { get; private set; }

		public void SetDirtyBit(uint dirtyBit) => syncVarDirtyBits |= dirtyBit;

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}
	}

	public class NetworkWriter
	{
		private readonly BinaryWriter m_writer = new BinaryWriter(new MemoryStream());

		public void Write(byte value) => m_writer.Write(value);
		public void Write(int value) => m_writer.Write(value);
		public byte[] ToArray() => ((MemoryStream)m_writer.BaseStream).ToArray();
	}

	public class NetworkReader
	{
		private readonly BinaryReader m_reader;

		public NetworkReader(byte[] buffer)
		{
			m_reader = new BinaryReader(new MemoryStream(buffer));
		}

		public byte ReadByte() => m_reader.ReadByte();
		public int ReadInt32() => m_reader.ReadInt32();
	}
}
