// Written: the text editors of AtsDeviceConfigurator's editor map (a box taking only the characters the value may hold).
using System;
using System.Globalization;

/// <summary>Edits a number as hexadecimal text; text that is no hex number keeps the old value.</summary>
internal sealed class HexValueEditor : FilteredTextEditorBase
{
	protected override string AllowedCharacters => "0123456789ABCDEFabcdef";

	protected override string ToText(object value)
	{
		return value == null || value is DBNull ? string.Empty : Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString("X", CultureInfo.InvariantCulture);
	}

	protected override object FromText(string text, object value)
	{
		long number;
		if (!long.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out number))
			return value;
		return value is long ? (object)number : (int)number;
	}
}

/// <summary>Edits a phone number: digits and the dialling characters.</summary>
internal sealed class PhoneNumberEditor : FilteredTextEditorBase
{
	protected override string AllowedCharacters => "0123456789*#,+";
}

/// <summary>Edits a network address: digits and dots.</summary>
internal sealed class AddressEditor : FilteredTextEditorBase
{
	protected override string AllowedCharacters => "0123456789.";
}

/// <summary>Edits a user code: digits only.</summary>
internal sealed class UserCodeEditor : FilteredTextEditorBase
{
	protected override string AllowedCharacters => "0123456789";
}

/// <summary>Edits a device name: letters, digits, spaces and dashes.</summary>
internal sealed class DeviceNameEditor : FilteredTextEditorBase
{
	protected override string AllowedCharacters => "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 -_";
}
