/*
 * Stores a fixed-length string of digits as a long, with four bits per digit. The digit count
 * comes from the bit length of the value bits. GetStatus and GetValue share WriteNumber, so a
 * value it cannot write is OutOfRange for one and an exception for the other. ReadNumber does the
 * reverse for ConvertToRangedValue.
 */
using System;
using System.Globalization;

internal sealed class ObjectType : ValueCodec
{
	internal ObjectType(MetadataReader encoding, EncodedPacket minRange, BufferReader maxRange) : base(encoding, minRange, maxRange)
	{
	}

	internal override void Describe(AttributeMap session, BufferReader piece)
	{
		// The note is the digit count, formatted with a format string taken from the string table.
		session.WithNote(GetDigitCount(piece).ToString(StringTable.GetString(126761914), CultureInfo.InvariantCulture));
		session.WithLabel(StringTable.GetString(126760980));
		session.WithTitle(StringTable.GetString(126761361));
		WriteDescription(session);
	}

	internal override Ace.PropertyStatus GetStatus(BufferReader actual, int charLength)
	{
		var bitLength = GetDigitCount(actual.GetValueBits());
		if (bitLength == -1) return Ace.PropertyStatus.Missing;

		var fraction = GetLongValue(actual, charLength);
		// A default value is Okay here and yields null in GetValue, and in both cases no digits
		// are written.
		if (IsDefaultValue(fraction)) return Ace.PropertyStatus.Okay;

		if (!WriteNumber(fraction, new char[bitLength])) return Ace.PropertyStatus.OutOfRange;

		return Ace.PropertyStatus.Okay;
	}

	internal override object GetValue(BufferReader actual, int charLength, object destinationType)
	{
		var bitLength = GetDigitCount(actual.GetValueBits());
		if (bitLength == -1) throw new Ace.InternalErrorException(13042258);

		var fraction = GetLongValue(actual, charLength);
		if (IsDefaultValue(fraction)) return null;

		var data = new char[bitLength];
		if (!WriteNumber(fraction, data)) throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.OutOfBoundsFormat(), fraction));
		if (destinationType == typeof(char[])) return data;
		if (destinationType == null || destinationType == typeof(string)) return new string(data);
		throw new ArgumentException(ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString(126762806));
	}

	protected override long ConvertToRangedValue(int bitLength, object value)
	{
		if (bitLength % 4 != 0) throw new Ace.InternalErrorException(10753536);
		try
		{
			// Here bitLength / 4 is the exact string length that ReadNumber demands. A wrong
			// length or an unknown character surfaces as ArgumentOutOfRangeException.
			if (value is char[] charValue) return ReadNumber(new string(charValue), bitLength / 4);
			if (value is string stringValue) return ReadNumber(stringValue, bitLength / 4);
		}
		catch (ArgumentException)
		{
			throw new ArgumentOutOfRangeException(StringTable.GetString(126762809), value, ErrorMessages2.RangeErrorMessage());
		}

		throw new ArgumentException(ErrorMessages2.UnsupportedTypeMessage());
	}

	private static bool WriteNumber(long value, char[] destination)
	{
		var converter = HexDigits.Create(4);
		// The lowest nibble fills the last character, so only as many nibbles as the destination
		// has characters are read and any higher bits are ignored. A '\0' from the table returns
		// false.
		for (int i = destination.Length - 1; i >= 0; --i)
		{
			var nextChar = converter.FromHexTable((int)(value & 0xF));
			if (nextChar == '\0') return false;
			destination[i] = nextChar;

			value >>= 4;
		}

		return true;
	}

	private static long ReadNumber(string value, int length)
	{
		if (value.Length != length) throw new ArgumentException(ErrorMessages2.RangeErrorMessage(), StringTable.GetString(126762956));
		long result = 0;
		var converter = HexDigits.Create(4);
		// Each character shifts the result left four bits before its digit is added, so digit
		// values 1, 2, 3, 4 give 0x1234.
		for (int i = 0; i < length; ++i)
		{
			result <<= 4;
			var next = converter.ToHexTable(value[i]);
			if (-1 == next) throw new ArgumentException(ErrorMessages2.RangeErrorMessage(), StringTable.GetString(126762967));
			result += next;
		}

		return result;
	}

	private int GetDigitCount(BufferReader actual)
	{
		var bitLength = GetBitLength(actual);
		if (bitLength == -1) return -1;
		// Example: 16 bits give four digits, while 18 bits are an internal error.
		if (bitLength < 1 || bitLength > 64 || bitLength % 4 != 0) throw new Ace.InternalErrorException(9570817);

		return bitLength / 4;
	}
}
