/*
 * Reads and writes a 16-byte trailer that carries a three-part version (major, minor, revision) as
 * little-endian 16-bit values at the end of a data block. The byte[] constructor parses the
 * trailer from the end of the array and checks its length byte, signature and format version.
 * WriteHeader emits the same layout front to back for the stored values, so its output parses back
 * to equal values.
 */
using System;
using System.IO;


namespace BraleNixPlugin
{
	internal struct DfuSuffix
	{
		private ushort major;

		private ushort minor;

		private ushort revision;

		internal static int HeaderSize = 16;

		internal DfuSuffix(byte[] data)
		{
			this = default(DfuSuffix);
			int length = data.Length;
			// Offsets count back from the end of the array; the length byte is fifth from last and
			// must be at least HeaderSize, so a longer declared trailer is also accepted. An array
			// shorter than 16 bytes makes these indexes throw IndexOutOfRangeException.
			if (data[length - 5] < DfuSuffix.HeaderSize)
			{
				throw new ArgumentException("Unsupported DFU suffix length.");
			}
			if (data[length - 6] != 68 || data[length - 7] != 70 || data[length - 8] != 85)
			{
				throw new ArgumentException("DFU signature is missing.");
			}
			// The later byte is the high one, so WriteHeader's bytes 26 and 1 read back as 1<<8|26
			// = 282 and pass this check.
			if ((ushort)(data[length - 9] << 8 | data[length - 10]) != 282)
			{
				throw new ArgumentException("Unsupported DFU version.");
			}
			this.SetMajor((ushort)(data[length - 11] << 8 | data[length - 12]));
			this.SetMinor((ushort)(data[length - 13] << 8 | data[length - 14]));
			this.SetRevision((ushort)(data[length - 15] << 8 | data[length - 16]));
		}

		internal DfuSuffix(ushort major, ushort minor, ushort revision)
		{
			this = default(DfuSuffix);
			this.SetMajor(major);
			this.SetMinor(minor);
			this.SetRevision(revision);
		}

		internal ushort GetMajor()
		{
			return this.major;
		}

		private void SetMajor(ushort value)
		{
			this.major = value;
		}

		internal ushort GetMinor()
		{
			return this.minor;
		}

		private void SetMinor(ushort value)
		{
			this.minor = value;
		}

		internal ushort GetRevision()
		{
			return this.revision;
		}

		private void SetRevision(ushort value)
		{
			this.revision = value;
		}

		/// <summary>
		/// Byte i written here lands at length-16+i of a trailer, matching the parse offsets:
		/// revision, minor and major (low byte first), the version pair, the three signature bytes,
		/// the length byte, then four zero bytes that the parser does not check.
		/// </summary>
		internal void WriteHeader(Stream stream)
		{
			stream.WriteByte((byte)this.GetRevision());
			stream.WriteByte((byte)(this.GetRevision() >> 8));
			stream.WriteByte((byte)this.GetMinor());
			stream.WriteByte((byte)(this.GetMinor() >> 8));
			stream.WriteByte((byte)this.GetMajor());
			stream.WriteByte((byte)(this.GetMajor() >> 8));
			stream.WriteByte(26);
			stream.WriteByte(1);
			stream.WriteByte(85);
			stream.WriteByte(70);
			stream.WriteByte(68);
			stream.WriteByte((byte)DfuSuffix.HeaderSize);
			stream.WriteByte(0);
			stream.WriteByte(0);
			stream.WriteByte(0);
			stream.WriteByte(0);
		}
	}
}
