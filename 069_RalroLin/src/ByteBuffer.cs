/*
 * Keeps bytes in a growable list, storing bcg(value, index) on write and returning bcf(stored,
 * index) on read, so both calls also see the position.
 */
using System;
using System.Collections.Generic;

internal sealed partial class ByteBuffer : IByteBuffer, IDisposable
{
	private List<byte> bytes = new List<byte>();

	public int Count
	{
		get
		{
			return bytes.Count;
		}
	}

	public void Clear()
	{
		bytes.Clear();
	}

	public IByteBuffer CreateEmpty()
	{
		return new ByteBuffer();
	}

	public void Dispose()
	{
		Clear();
		bytes = null;
	}

	public void ReadByte(int index, out byte value)
	{
		value = bcf(bytes[index], index);
	}

	public void UpdateByte(int index, ref byte value)
	{
		if (index < bytes.Count)
		{
			bytes[index] = bcg(value, index);
			return;
		}
		// Writing past the end pads each missing index i with bcg(0, i); e.g. Count 2 and index 5
		// adds indexes 2, 3 and 4, then 5.
		for (int i = bytes.Count; i < index; i++)
		{
			bytes.Add(bcg(0, i));
		}
		bytes.Add(bcg(value, index));
	}
}
