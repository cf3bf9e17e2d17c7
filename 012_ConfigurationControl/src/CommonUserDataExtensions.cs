/*
 * Extension methods that read numbered properties of a common user record through GetProperty and
 * turn each raw object into a typed value. Each public reader fixes the index, the special-index
 * flag and, for text, sometimes a maximum length, then hands off to one of four private helpers
 * that do the conversion. Every reader returns null when the property is null, so callers must
 * handle missing data. Conversion failures surface as exceptions from Convert, or as an
 * ArgumentException for card data.
 */
using System;

static class CommonUserDataExtensions
{
	/// <summary>
	/// Reads index 1004 as text cut to at most 32 characters; the other GetText readers that call
	/// GetShortString differ only in index.
	/// </summary>
	static internal string GetText1004(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1004, 32);
	}

	static internal string GetText1005(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1005, 32);
	}

	static internal string GetText1003(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1003, 32);
	}

	static internal string GetText1006(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1006, 32);
	}

	static internal string GetText1007(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1007, 32);
	}

	static internal string GetText1008(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1008, 32);
	}

	static internal string GetText1009(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1009, 32);
	}

	static internal string GetText1010(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1010, 32);
	}

	static internal string GetText1002(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1002, 32);
	}

	/// <summary>
	/// Caps at 16 characters instead of 32; GetShortText1003 and GetText1003 read the same index
	/// with different limits.
	/// </summary>
	static internal string GetShortText1011(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1011, 16);
	}

	static internal string GetShortText2003(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 2003, 20);
	}

	static internal string GetShortText1012(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1012, 16);
	}

	static internal string GetShortText1003(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetShortString(false, 1003, 16);
	}

	/// <summary>
	/// No length cap here: returns the full string, or null when the value is null or empty.
	/// </summary>
	static internal string GetText2001(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetString(false, 2001);
	}

	/// <summary>
	/// Round-trips card data: the raw value's string form is parsed to bytes and formatted again
	/// through ToString(0, ...), so the output is in the converter's format rather than the stored
	/// one.
	/// </summary>
	static internal string GetCardData2002(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		object unprocessedField = data.GetProperty(false, 2002);

		if (unprocessedField == null)
		{
			return null;
		}

		byte[] cardData;
		
		try
		{
			cardData = EvteTix.Utilities.CardDataConverter.Parse(unprocessedField.ToString());
		}
		catch (Exception)
		{
			// Any parse failure becomes an ArgumentException that carries the raw value; the
			// original exception is not attached as its inner exception.
			throw new ArgumentException(string.Format(
				"Unable to parse card data value: {0}", unprocessedField));
		}

		return EvteTix.Utilities.CardDataConverter.ToString(0, cardData);
	}

	/// <summary>
	/// Reads special index 1001 and maps 0 to null, so callers get null both for an absent value
	/// and for zero.
	/// </summary>
	static internal int? GetNonZeroInt1001(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		int? value = GetInt(data, true, 1001);

		if(value == 0)
		{
			value = null;
		}

		return value;
	}

	/// <summary>
	/// Reads special index 1000 through GetString, so an empty string comes back as null.
	/// </summary>
	static internal string GetTrimmedText1000(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return data.GetString(true, 1000);
	}

	/// <summary>
	/// Returns null when unset, otherwise Convert.ToBoolean of the value: "True"/"False" strings
	/// and numbers (nonzero is true) are accepted, and other strings throw FormatException.
	/// </summary>
	static internal bool? GetFlag2006(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return GetBool(data, false, 2006);
	}

	static internal bool? GetFlag2005(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return GetBool(data, false, 2005);
	}

	static internal bool? GetFlag2004(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return GetBool(data, false, 2004);
	}

	static internal int? GetInt1003(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data)
	{
		return GetInt(data, true, 1003);
	}

	/// <summary>
	/// Truncates rather than rejects long text: with maxLen 32, a 40-character value returns its
	/// first 32 characters, and a 32-character value is returned whole.
	/// </summary>
	private static string GetShortString(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data,
			bool isSpecialIndex, int index, int maxLen)
	{
		object value = data.GetProperty(isSpecialIndex, index);

		if (value == null)
		{
			return null;
		}

		string sValue = value.ToString();

		return (sValue == null) ? null
			: (sValue.Length <= maxLen) ? sValue
				: sValue.Substring(0, maxLen);
	}

	private static string GetString(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data,
		bool isSpecialIndex, int index)
	{
		object value = data.GetProperty(isSpecialIndex, index);
		// Null and empty both collapse to null, so callers never receive an empty string.
		string sValue = (value != null) ? value.ToString() : null;

		if (string.IsNullOrEmpty(sValue))
		{
			return null;
		}

		return sValue;
	}

	private static int? GetInt(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data,
		bool isSpecialIndex, int index)
	{
		object value = data.GetProperty(isSpecialIndex, index);

		if(value == null)
		{
			return null;
		}

		// Convert.ToInt32 accepts numeric types and numeric strings; a non-numeric string throws
		// FormatException and an out-of-range number throws OverflowException.
		return Convert.ToInt32(value);
	}

	private static bool? GetBool(this UdPluginApi.Utilities.CommonUsers.IUdCommonUserData data,
		bool isSpecialIndex, int index)
	{
		object value = data.GetProperty(isSpecialIndex, index);

		if (value == null)
		{
			return null;
		}

		return Convert.ToBoolean(value);
	}
}
