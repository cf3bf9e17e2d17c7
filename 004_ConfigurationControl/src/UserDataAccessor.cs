// Joined from EvteTix 012 (CommonUserDataExtensions.cs): the shared user's fields PanelRecordWriter writes, by property id,
// under the names PanelRecordWriter calls them by, and under the names CommonUserUpdate calls the same fields by (it writes
// them to the same places); the card goes through BraleNix's CardDataConverter.
using System;
using BraleNix.Utilities;
using UdPluginApi.Utilities.CommonUsers;

/// <summary>
/// Reads user card fields by numeric property index. Fixed-length text fields are cut to their
/// maximum length.
/// </summary>
static class UserDataAccessor
{
	static internal string cgv(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1004, 32);
	}

	static internal string cgw(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1005, 32);
	}

	static internal string cgx(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1003, 32);
	}

	static internal string cgy(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1006, 32);
	}

	static internal string cgz(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1007, 32);
	}

	static internal string cha(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1008, 32);
	}

	static internal string chb(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1009, 32);
	}

	static internal string chc(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1010, 32);
	}

	static internal string chd(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1011, 16);
	}

	static internal string che(IUdCommonUserData data)
	{
		return data.GetShortString(false, 2003, 20);
	}

	static internal string chf(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1012, 16);
	}

	static internal string chg(IUdCommonUserData data)
	{
		return data.GetShortString(false, 1003, 16);
	}

	static internal string chh(IUdCommonUserData data)
	{
		return data.GetString(false, 2001);
	}

	static internal string chj(IUdCommonUserData data)
	{
		return data.GetString(true, 1000);
	}

	/// <summary>
	/// Returns null when the field is absent. A value that cannot be parsed throws
	/// ArgumentException that includes the raw value.
	/// </summary>
	static internal string chi(IUdCommonUserData data)
	{
		object unprocessedField = data.GetProperty(false, 2002);

		if (unprocessedField == null)
		{
			return null;
		}

		byte[] cardData;

		try
		{
			cardData = CardDataConverter.Parse(unprocessedField.ToString());
		}
		catch (Exception)
		{
			throw new ArgumentException(string.Format(
				"Unable to parse card data value: {0}", unprocessedField));
		}

		return CardDataConverter.ToString(0, cardData);
	}

	/// <summary>
	/// Treats 0 the same as absent and returns null for both.
	/// </summary>
	static internal int? dod(IUdCommonUserData data)
	{
		int? value = GetInt(data, true, 1001);

		if (value == 0)
		{
			value = null;
		}

		return value;
	}

	static internal bool? doe(IUdCommonUserData data)
	{
		return GetBool(data, false, 2006);
	}

	static internal bool? dof(IUdCommonUserData data)
	{
		return GetBool(data, false, 2005);
	}

	static internal bool? doh(IUdCommonUserData data)
	{
		return GetBool(data, false, 2004);
	}

	static internal int? dog(IUdCommonUserData data)
	{
		return GetInt(data, true, 1003);
	}

	static internal string GetCard(IUdCommonUserData data)
	{
		return cgv(data);
	}

	static internal string GetFinger1(IUdCommonUserData data)
	{
		return cgw(data);
	}

	static internal string GetFinger2(IUdCommonUserData data)
	{
		return cgx(data);
	}

	static internal string GetFinger3(IUdCommonUserData data)
	{
		return cgy(data);
	}

	static internal string GetFinger4(IUdCommonUserData data)
	{
		return cgz(data);
	}

	static internal string GetFinger5(IUdCommonUserData data)
	{
		return cha(data);
	}

	static internal string GetFinger6(IUdCommonUserData data)
	{
		return chb(data);
	}

	static internal string GetFinger7(IUdCommonUserData data)
	{
		return chc(data);
	}

	static internal string GetFinger8(IUdCommonUserData data)
	{
		return chd(data);
	}

	static internal string GetFinger9(IUdCommonUserData data)
	{
		return che(data);
	}

	static internal string GetFinger10(IUdCommonUserData data)
	{
		return chf(data);
	}

	static internal string GetPassword(IUdCommonUserData data)
	{
		return chg(data);
	}

	static internal string GetCardNumber(IUdCommonUserData data)
	{
		return chh(data);
	}

	static internal string GetFingerprintData(IUdCommonUserData data)
	{
		return chj(data);
	}

	static internal string GetFacesample(IUdCommonUserData data)
	{
		return chi(data);
	}

	static internal int? GetCode(IUdCommonUserData data)
	{
		return dod(data);
	}

	static internal bool? GetCardActive(IUdCommonUserData data)
	{
		return doe(data);
	}

	static internal bool? GetDoorAntipassback(IUdCommonUserData data)
	{
		return dof(data);
	}

	static internal bool? GetDispAccess(IUdCommonUserData data)
	{
		return doh(data);
	}

	static internal int? GetCardMode(IUdCommonUserData data)
	{
		return dog(data);
	}

	private static string GetShortString(this IUdCommonUserData data, bool isSpecialIndex, int index, int maxLen)
	{
		object value = data.GetProperty(isSpecialIndex, index);

		if (value == null)
		{
			return null;
		}

		string sValue = value.ToString();

		return (sValue.Length <= maxLen) ? sValue : sValue.Substring(0, maxLen);
	}

	private static string GetString(this IUdCommonUserData data, bool isSpecialIndex, int index)
	{
		object value = data.GetProperty(isSpecialIndex, index);
		string sValue = (value != null) ? value.ToString() : null;

		if (string.IsNullOrEmpty(sValue))
		{
			return null;
		}

		return sValue;
	}

	private static int? GetInt(IUdCommonUserData data, bool isSpecialIndex, int index)
	{
		object value = data.GetProperty(isSpecialIndex, index);

		if (value == null)
		{
			return null;
		}

		return Convert.ToInt32(value);
	}

	private static bool? GetBool(IUdCommonUserData data, bool isSpecialIndex, int index)
	{
		object value = data.GetProperty(isSpecialIndex, index);

		if (value == null)
		{
			return null;
		}

		return Convert.ToBoolean(value);
	}
}
