using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// Converter which converts text data to card data, and vice versa.
	/// </summary>
	public static class CardDataConverter
	{
		/// <summary>
		/// Basic format: a leading type digit of 1, 3, 5 or 7, a second field up to 36, a third
		/// field bounded by the long alternation, and a tail of up to 15 digits.
		/// </summary>
		private static readonly Regex BasicCardNo = new Regex(@"^[1357]\.(([0-9]|((1|3)[0-6]))\.([0-9]{1,9}|([1-3][0-9]{9})|(4([0-1][0-9]{8}|2([0-8][0-9]{7}|9((4[0-8][0-9]{6})|(9((6[0-6][0-9]{5})|(7(1[0-9]{4}|2([0-8][0-9]{3}|9(([0-5][0-9]{2})|(6([0-6][0-9]|7([0-2]|96)))))))))))))))\.[0-9]{1,15}$");
		/// <summary>
		/// F156 or C4 text; the octet alternatives limit fields to the range 0 to 255 where the
		/// pattern spells them out.
		/// </summary>
		private static readonly Regex F156OrC4CardNo = new Regex(@"^(F156|C4)\.(" +
			@"[0-9]{1,2}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}|" +
			@"[1-9]?[0-9]\.(" +
				@"[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}|" +
				@"([0-9]?[0-9]|" +
					@"[0-4][0-9][0-9]|" +
					@"[0-3][0-9][0-9][0-9]|" +
					@"[0-2][0-9][0-9][0-9][0-9]|" +
					@"[0-2][0-9][0-9][0-9][0-9][0-9]|" +
					@"[0-2][0-9][0-9][0-9][0-9][0-9][0-9]|" +
					@"[0-2][0-9][0-9][0-9][0-9][0-9][0-9][0-9]|" +
					@"(1|2)[0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9]|" +
					@"[0-9]?[0-9]\." +
					@"([0-9]?[0-9]|1[0-9][0-9]|2([0-4][0-9]|5[0-3]))\.(" +
						@"[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}|" +
						@"([0-1]?[0-9]?[0-9]|2([0-4][0-9]|5[0-5]))\.(" +
							@"[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}|" +
							@"([0-1]?[0-9]?[0-9]|2([0-4][0-9]|5[0-5]))\.(" +
								@"[0-9]{1,3}\.[0-9]{1,3}|" +
								@"([0-1]?[0-9]?[0-9]|2([0-4][0-9]|5[0-5]))\." +
								@"([0-1]?[0-9]?[0-9]|2([0-4][0-9]|5[0-5]))" +
							@")" +
						@")" +
					@")" +
				@")" +
			@")" +
		@")$");

		/// <summary>
		/// The format card codes are stored in: the basic format.
		/// </summary>
		public const int DefaultFormat = 0;

		private static EventHandler onChanged;
		private static int format;

		/// <summary>
		/// Event when the presentation format is changed.
		/// </summary>
		public static event EventHandler OnChanged
		{
			add { CardDataConverter.onChanged += value; }
			remove { CardDataConverter.onChanged -= value; }
		}

		/// <summary>
		/// A preferred presentation format.
		/// </summary>
		public static int PresentationFormat
		{
			get
			{
				return format;
			}
			set
			{
				// Listeners are captured only when the value actually changes, so setting the same
				// format raises no event.
				var listeners = (format != value) ? onChanged : null;
				format = value;
				if (listeners != null)
					listeners(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Determine the specified text data is formatted in basic format or not.
		/// </summary>
		/// <param name="textData">Text data.</param>
		/// <returns><c>true</c> if the specified text data is formatted in basic format; otherwise, <c>false</c>.</returns>
		public static bool IsBasicCardNo(string textData)
		{
			return !string.IsNullOrEmpty(textData) && BasicCardNo.IsMatch(textData);
		}

		/// <summary>
		/// Determines the presentation format of the specified text data.
		/// </summary>
		/// <param name="textData">Text data.</param>
		/// <returns>A matched presentation format.</returns>
		/// <exception cref="ArgumentException">The text data does not match any format.</exception>
		public static int DetectFormat(string? textData)
		{
			// Null or empty text falls back to the current preferred format instead of throwing.
			if (string.IsNullOrEmpty(textData))
				return format;
			// Basic format is tested first, so text matching both patterns is treated as format 0.
			if (BasicCardNo.IsMatch(textData))
				return 0;
			if (F156OrC4CardNo.IsMatch(textData))
				return 1;
			throw new ArgumentException();
		}
		/// <summary>
		/// Converts the specified data to text data.
		/// </summary>
		/// <param name="format">The presentation format.</param>
		/// <param name="data">Card data.</param>
		/// <returns>The any text representation.</returns>
		/// <exception cref="NotSupportedException">Not support the specified presentation format.</exception>
		public static string? ToString(int format, byte[] data)
		{
			// All-zero data, including an empty array, means no card and returns null.
			if (Array.Exists(data, x => x != 0) == false)
				return null;
			switch (format)
			{
			case 0:
				return ToStringBasicCardNo(data);
			case 1:
				return ToStringF156OrC4CardNo(data);
			default:
				throw new NotSupportedException();
			}
		}
		/// <summary>
		/// Converts the specified data to C4 presentation format.
		/// </summary>
		/// <param name="data">Card data.</param>
		/// <returns>The bit count and C4 text representation.</returns>
		public static KeyValuePair<int, string?> ToC4(byte[] data)
		{
			int len;
			int start;
			bool hasTailZeroBits;
			switch (data[0])
			{
			default:
				return new KeyValuePair<int, string?>();
			case 0x00:
			case 0x01:
			case 0x04:
				start = 2;
				len = data[1];
				hasTailZeroBits = true;
				break;
			case 0x02:
				start = 2;
				len = data[1] << 2;
				hasTailZeroBits = true;
				break;
			case 0x03:
				start = 2;
				len = data[1] << 3;
				hasTailZeroBits = true;
				break;
			case 0x05:
				start = 1;
				len = 40;
				hasTailZeroBits = false;
				break;
			}
			// Lengths over 56 bits cannot fit in the 7 data bytes read below.
			if (len > 56)
				return new KeyValuePair<int, string?>();

			// Byte count rounded up from bits; for example 26 bits gives 4 bytes, so end is 6.
			var end = start + ((len + 7) >> 3);
			if (hasTailZeroBits)
			{
				for (var i = end; i < data.Length; i++)
				{
					if (data[i] != 0)
						return new KeyValuePair<int, string?>();
				}
				// Bits above the length in the last used byte must be clear; a mask of 0 means the
				// length is a whole number of bytes.
				var mask = (1 << (len & 7)) - 1;
				if (mask != 0 && (data[end - 1] & ~mask) != 0)
					return new KeyValuePair<int, string?>();
			}

			ulong integer = 0;
			// The bytes are little endian, so data[start] is the least significant.
			for (var i = start; i < end; ++i)
			{
				var shifted = ((ulong)data[i]) << (8 * (i - start));
				integer += shifted;
			}
			if (len <= 48)
				return new KeyValuePair<int, string?>(len, integer.ToString(System.Globalization.CultureInfo.InvariantCulture));

			// For lengths from 49 to 56 bits, byte 6 moves to the bottom and the lower 48 bits
			// shift up one byte, so the text reads with the top byte last.
			var revised = ((integer >> 48) & 0xFF) | ((integer & 0x0000FFFFFFFFFFFF) << 8);
			return new KeyValuePair<int, string?>(len, revised.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		/// <summary>
		/// Parses the specified text data to card data.
		/// </summary>
		/// <param name="textData">Text data.</param>
		/// <returns>Card data.</returns>
		/// <exception cref="ArgumentException">The text data does not match any format.</exception>
		/// <remarks>It's assumed that the text data does not have any caption prefix.</remarks>
		public static byte[] Parse(string? textData)
		{
			var sourceFormat = DetectFormat(textData);
			return ParseExact(sourceFormat, textData);
		}
		/// <summary>
		/// Parses the specified text data to card data.
		/// </summary>
		/// <param name="format">A rule to parse the text data.</param>
		/// <param name="textData">Text data.</param>
		/// <returns>Card data.</returns>
		/// <exception cref="ArgumentException">The text data is invalid, according to the specified text format.</exception>
		/// <remarks>It's assumed that the text data does not have any caption prefix.</remarks>
		public static byte[] ParseExact(int format, string? textData)
		{
			switch (format)
			{
			case 0:
				return ParseBasicCardNo(textData);
			case 1:
				return ParseF156OrC4CardNo(textData);
			default:
				throw new NotSupportedException();
			}
		}

		private static string ToStringBasicCardNo(byte[] x)
		{
			var sm = new StringBuilder();
			// Every byte is printed in decimal and joined by dots, including trailing zeros.
			sm.Append(x[0]);
			for (var i = 1; i < x.Length; ++i)
			{
				sm.Append('.');
				sm.Append(x[i]);
			}
			return sm.ToString();
		}
		private static string? ToStringF156OrC4CardNo(byte[] x)
		{
			if (x[0] == 0x05)
			{
				var sm = new StringBuilder(@"F156.");
				// Type 5 prints bytes 5 down to 1, most significant first.
				return sm.Append(x[5]).Append('.').Append(x[4]).Append('.').Append(x[3]).Append('.').Append(x[2]).Append('.').Append(x[1]).ToString();
			}

			var len = 0;
			switch (x[0])
			{
			case 0:
			case 1:
			case 4:
				len = x[1];
				break;
			case 2:
				len = x[1] << 2;
				break;
			case 3:
				len = x[1] << 3;
				break;
			default:
				return ToStringBasicCardNo(x);
			}
			if (len <= 56 && EnsureTailBitsAreZero(len, x, 2))
			{
				// Falls back to basic text if unused bytes hold data. The && binds tighter than
				// ||, so bytes 9 to 14 are checked for every length.
				if (len <= 48 && x[8] != 0 || (x[9] != 0 || x[10] != 0 || x[11] != 0 || x[12] != 0 || x[13] != 0 || x[14] != 0))
				{
					return ToStringBasicCardNo(x);
				}
				var sm = new StringBuilder()
					.Append(len).Append('.')
					.Append(x[7]).Append('.')
					.Append(x[6]).Append('.')
					.Append(x[5]).Append('.')
					.Append(x[4]).Append('.')
					.Append(x[3]).Append('.')
					.Append(x[2]);
				// The eighth byte is shown only for lengths over 48 bits, matching the layout that
				// the parser reads back.
				if (len > 48)
					sm.Append('.').Append(x[8]);
				return sm.ToString();
			}
			else
			{
				// Fallback to basic card number.
				return ToStringBasicCardNo(x);
			}
		}
		private static byte[] ParseBasicCardNo(string? x)
		{
			// Always 15 bytes; extra dot fields are ignored and missing ones stay zero.
			var array = new byte[15];
			if (x != null && x.Length > 0)
			{
				var names = x.Split('.');
				for (var i = 0; i < names.Length && i < array.Length; ++i)
				{
					// byte.Parse throws on any field outside 0 to 255 or not numeric.
					array[i] = byte.Parse(names[i], System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			return array;
		}
		private static byte[] ParseF156OrC4CardNo(string? x)
		{
			var result = new byte[15];
			if (x == null)
				return result;
			if (x.Length == 0)
				return result;

			var names = Regex.Replace(x, @"^(F156|C4)\.", string.Empty).Split('.');
			var length = byte.Parse(names[0], System.Globalization.CultureInfo.InvariantCulture);
			if (length <= 56)
			{
				// At least 6 byte fields are always expected, so 1 to 48 bits needs exactly 6
				// fields after the length.
				var count = Math.Max(6, (length + 7) >> 3);
				if (names.Length == 1 + count)
				{
					result[0] = 0;
					result[1] = length;
					for (var i = 1; i <= 6; i++)
					{
						// The first six fields are written in reverse order to bytes 7 down to 2,
						// the reverse of the ToString order.
						result[8 - i] = byte.Parse(names[i], System.Globalization.CultureInfo.InvariantCulture);
					}
					for (var i = 7; i <= count; i++)
					{
						// Field 7, if present, goes to byte 8.
						result[i + 1] = byte.Parse(names[i], System.Globalization.CultureInfo.InvariantCulture);
					}
					if (EnsureTailBitsAreZero((int)length, result, 2))
						return result;
				}
			}
			throw new ArgumentException();
		}
		private static bool EnsureTailBitsAreZero(int bitIndex, byte[] x, int start)
		{
			// Checks only the six bytes after start; bytes past the bit length must be zero and
			// the byte holding the boundary must be below 2 to the number of remaining bits.
			for (var i = 0; i < 6; i++)
			{
				var baseIndex = i * 8;
				var lastIndex = baseIndex + 7;
				if (baseIndex >= bitIndex && x[start + i] != 0)
				{
					return false;
				}
				if (lastIndex >= bitIndex)
				{
					var bitCount = bitIndex - baseIndex;
					var maxValue = 1 << bitCount;
					if (x[start + i] >= maxValue)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
