/*
 * Packs a four- or six-digit decimal string into one long and unpacks it again. The low 16 bits
 * hold a number from 0 to 9999, and the bits from 16 up hold a two-digit prefix from 0 to 99, or
 * 0xFF when there is no prefix. ConvertToRangedValue builds the packed form through
 * ConvertOctoValue. GetStatus and GetValue apply the same range checks when reading it back, one
 * reporting a status and the other throwing.
 */
using System;
using System.Globalization;

internal sealed class FloatType : ValueCodec
{
	internal FloatType(MetadataReader encoding, EncodedPacket minRange, BufferReader maxRange) : base(encoding, minRange, maxRange)
	{
	}

	internal override void Describe(AttributeMap session, BufferReader piece)
	{
		session.WithLabel(StringTable.GetString(126760980));
		session.WithNote(StringTable.GetString(126760991));
		session.WithTitle(StringTable.GetString(126761361));
		WriteDescription(session);
	}

	internal override Ace.PropertyStatus GetStatus(BufferReader actual, int charLength)
	{
		var bitLength = GetBitLength(actual.GetValueBits());
		if (bitLength == -1) return Ace.PropertyStatus.Missing;
		if (bitLength < 1 || bitLength > 64) throw new Ace.InternalErrorException(9570817);

		var value = GetLongValue(actual, charLength);
		if (value < 0 || value >= 0xFFFFFF) return Ace.PropertyStatus.OutOfRange;

		if ((value & 0xFFFF) > 9999) return Ace.PropertyStatus.OutOfRange;

		// The shift keeps every bit from 16 up, and the 0xFFFFFF bound above limits that to 0xFF,
		// so only the no-prefix marker may exceed 99.
		var century = (int)value >> 16;
		if (century != 0xFF && century > 99) return Ace.PropertyStatus.OutOfRange;

		return Ace.PropertyStatus.Okay;
	}

	internal override object GetValue(BufferReader actual, int charLength, object destinationType)
	{
		if (GetBitLength(actual.GetValueBits()) == -1) throw new Ace.InternalErrorException(13042176);

		var value = GetLongValue(actual, charLength);
		// A default value returns null before any range check, so it never reaches the exceptions
		// below.
		if (IsDefaultValue(value)) return null;

		if (value < 0 || value >= 0xFFFFFF) throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.OutOfBoundsFormat(), value));

		int baseNumber = (int)value & 0xFFFF;
		if (baseNumber > 9999) throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.OutOfBoundsFormat(), baseNumber));

		int numDigits = 4;
		int century = (int)value >> 16;
		if (century != 0xFF)
		{
			if (century > 99) throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.OutOfBoundsFormat(), century));
			// Example: prefix 12 with low part 345 gives 120345 and six digits, while prefix 0xFF
			// with low part 42 stays 42 with four digits.
			baseNumber += century * 10000;
			numDigits = 6;
		}

		var data = new char[numDigits];
		// Digits are filled from the right while dividing by ten, so leading zeros are kept and 42
		// becomes "0042".
		for (int i = 1; i <= numDigits; ++i)
		{
			data[numDigits - i] = NumericUtil.ToDigitChar(baseNumber % 10, 10);
			baseNumber /= 10;
		}

		if (destinationType == typeof(char[])) return data;
		if (destinationType == null || destinationType == typeof(string)) return new string(data, 0, numDigits);
		throw new ArgumentException(ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString(126760993));
	}

	protected override long ConvertToRangedValue(int bitLength, object value)
	{
		try
		{
			if (value is char[] charValue) return ConvertOctoValue(new string(charValue));
			if (value is string stringValue) return ConvertOctoValue(stringValue);
		}
		catch (ArgumentException)
		{
			throw new ArgumentOutOfRangeException(StringTable.GetString(126761012), value, ErrorMessages2.RangeErrorMessage());
		}

		throw new ArgumentException(ErrorMessages2.UnsupportedTypeMessage());
	}

	private static long ConvertOctoValue(string value)
	{
		var numericValue = int.Parse(value, CultureInfo.InvariantCulture);
		// The string's length, not its numeric value, picks the form, so "0042" gives the
		// four-digit form and "000042" the six-digit one.
		switch (value.Length)
		{
			case 4:
				if (numericValue >= 0 && numericValue <= 9999) return numericValue | (0xFF << 16);
				break;
			case 6:
				// Example: "123456" puts 3456 in the low 16 bits and 12 above them, giving
				// 0xC0D80; "0042" in the case above gives 0xFF002A.
				if (numericValue >= 0 && numericValue <= 999999) return (numericValue % 10000) | ((numericValue / 10000) << 16);
				break;
		}

		throw new ArgumentException(ErrorMessages2.RangeErrorMessage());
	}
}
