using UnityEngine.Networking;

/// <summary>
/// Packs small fields into the bits of one number; they are read back in the order they were written.
/// </summary>
public class SmallBitFieldBuffer
{
	internal ulong m_bits;
	private int m_writePosition;
	private int m_readPosition;

	public void Write(int value, int bits)
	{
		m_bits |= ((ulong)value & Mask(bits)) << m_writePosition;
		m_writePosition += bits;
	}

	public void Write(bool value) => Write(value ? 1 : 0, 1);

	/// <summary>
	/// Writes a value from 0 to 1 as a fraction of the largest number that fits in bits.
	/// </summary>
	public void WriteUNorm(float value, int bits) => Write((int)System.Math.Round(value * Mask(bits)), bits);

	public int Read(int bits)
	{
		int value = (int)((m_bits >> m_readPosition) & Mask(bits));
		m_readPosition += bits;
		return value;
	}

	public bool Read() => Read(1) != 0;

	public float ReadUNorm(int bits) => Read(bits) / (float)Mask(bits);

	private static ulong Mask(int bits) => (1UL << bits) - 1;
}

public static class BitFieldExtensions
{
	public static void WriteBitField(this NetworkWriter writer, SmallBitFieldBuffer buffer, int byteCount)
	{
		for (int i = 0; i < byteCount; i++)
			writer.Write((byte)(buffer.m_bits >> (8 * i)));
	}

	public static SmallBitFieldBuffer ReadBitField(this NetworkReader reader, int byteCount)
	{
		var buffer = new SmallBitFieldBuffer();
		for (int i = 0; i < byteCount; i++)
			buffer.m_bits |= (ulong)reader.ReadByte() << (8 * i);
		return buffer;
	}
}
