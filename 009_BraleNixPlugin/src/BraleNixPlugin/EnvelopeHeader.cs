/*
 * Parses and builds a 32-byte header: a four-byte signature, a little-endian 32-bit data length at
 * offset 4, a 16-bit version at offset 8, a 16-byte ASCII product name at offset 10 and a flags
 * byte at offset 31. The constructor throws ArgumentException on any mismatch, and
 * FormatSerializer.DetectFormat relies on that to test for this format.
 */
using System;
using System.Text;


namespace BraleNixPlugin
{
	internal sealed class EnvelopeHeader
	{
		private static readonly byte[] Signature = new byte[]
		{
			68,
			85,
			70,
			33
		};

		private readonly int   dataLength;

		private readonly int   version;

		private readonly string productName;

		private readonly byte  flags;


		internal EnvelopeHeader(byte[] data)
		{
			for (int index = 0; index < EnvelopeHeader.Signature.Length; index++)
			{
				if (data[index] != EnvelopeHeader.Signature[index])
				{
					throw new ArgumentException("失败检测代码：不支持 IDF 格式。", "data");
				}
			}
			// The value is assembled as a uint so that a set top bit is caught below instead of
			// becoming a negative int; for example, byte 7 equal to 0x80 gives a value above
			// int.MaxValue, which is rejected.
			uint length = (uint)((int)data[4] + ((int)data[5] << 8) + ((int)data[6] << 16) + ((int)data[7] << 24));
			if (length > 2147483647u)
			{
				throw new ArgumentException("失败检测代码：不支持 IDF 格式。", "data");
			}
			this.dataLength = (int)length;
			this.version = (int)(data[8] + (data[9] << 8));
			try
			{
				// Encoding.ASCII replaces invalid bytes instead of throwing, so this catch mostly
				// covers arrays shorter than 26 bytes.
				this.productName = Encoding.ASCII.GetString(data, 10, 16);
			}
			catch (Exception exception)
			{
				throw new ArgumentException("失败检测代码：不支持 IDF 格式。", exception);
			}
			this.flags = data[31];
		}


		internal int GetDataLength()
		{
			return this.dataLength;
		}

		internal int GetVersion()
		{
			return this.version;
		}

		internal string GetProductName()
		{
			return this.productName;
		}

		internal byte GetFlags()
		{
			return this.flags;
		}

		/// <summary>
		/// Writes the fields at the offsets the constructor reads. The name is written from offset
		/// 10 with its own length, while the constructor always reads exactly 16 bytes there.
		/// </summary>
		internal static void Serialize(byte[] buffer, int dataLength, int version, string productName, byte flags)
		{
			Buffer.BlockCopy(EnvelopeHeader.Signature, 0, buffer, 0, EnvelopeHeader.Signature.Length);
			buffer[4] = (byte)dataLength;
			buffer[5] = (byte)(dataLength >> 8);
			buffer[6] = (byte)(dataLength >> 16);
			buffer[7] = (byte)(dataLength >> 24);
			buffer[8] = (byte)version;
			buffer[9] = (byte)(version >> 8);
			Encoding.ASCII.GetBytes(productName, 0, productName.Length, buffer, 10);
			buffer[31] = flags;
		}
	}
}
