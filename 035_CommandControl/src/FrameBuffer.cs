// Joined from IXRIREL's ImageBuffer (044; BraleNix 003's PictureBuffer is the same class): a picture's
// bytes as its chunks arrive, under the names ZENBEZA's picture operations call.
using System;
using System.Threading;
using System.Drawing;
using System.IO;
using ZENBEZA.Utilities;

internal sealed class FrameBuffer
{
	private readonly int totalSize;
	private readonly Atomic<byte[]> buffer;

	private int size;

	internal FrameBuffer(int w)
	{
		totalSize = w;
		buffer = new Atomic<byte[]>(new byte[w]);
	}

	internal int GetWrittenCount()
	{
		// Adding zero gives an atomic, fresh read of the count that other threads write.
		return Interlocked.Add(ref size, 0);
	}

	internal void Append(
		int offset,
		byte[] bits,
		int length)
	{
		var localBuffer = buffer.Value;
		if (localBuffer == null)
		{
			throw new InvalidOperationException();
		}
		// Length is capped at bits.Length; writes past the buffer end still throw from Array.Copy.
		if (length != bits.Length && length > bits.Length)
		{
			length = bits.Length;
		}
		Array.Copy(bits, 0, localBuffer, offset, length);
		Interlocked.Add(ref size, length);
	}

	internal Image TakeImage()
	{
		// Swapping in null makes the conversion one-shot; later writes throw and later calls
		// return null.
		var localBuffer = buffer.GetAndSet(null);
		if (localBuffer == null)
		{
			return null;
		}
		using (var stream = new MemoryStream(localBuffer))
		{
			Image image = Image.FromStream(stream);
			// The byte array is kept on the Tag so it lives as long as the image.
			image.Tag = localBuffer;
			return image;
		}
	}

	internal void WaitForData(int msTimeout)
	{
		var start = Environment.TickCount;
		do
		{
			if (Interlocked.Add(ref size, 0) >= totalSize)
			{
				break;
			}
			// Sleep(0) gives up the time slice without a fixed delay; the loop ends on full or
			// timeout without telling the caller which.
			Thread.Sleep(0);
		}
		while ((Environment.TickCount - start) <= msTimeout);
	}
}
