// Written: the two list converters of AtsDeviceConfigurator's editor map.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using ZalvaRel.Configuration;

/// <summary>
/// Shows a list of yes/no values as the comma list of the (1-based) positions that are set, and
/// reads such a list back; "1,3" is { true, false, true }.
/// </summary>
internal sealed class BooleanListConverter : TypeConverter
{
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
	}

	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		string text = value as string;
		if (text == null)
			return base.ConvertFrom(context, culture, value);
		int[] positions = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(x => int.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
		bool[] flags = new bool[positions.Length > 0 ? positions.Max() : 0];
		foreach (int position in positions)
			flags[position - 1] = true;
		return flags;
	}

	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		IEnumerable<bool> flags = value as IEnumerable<bool>;
		if (destinationType != typeof(string) || flags == null)
			return base.ConvertTo(context, culture, value, destinationType);
		return string.Join(",", flags.Select((flag, i) => flag ? (i + 1).ToString(CultureInfo.InvariantCulture) : null).Where(x => x != null));
	}
}

/// <summary>
/// Shows a list of devices as the comma list of their names.
/// </summary>
internal sealed class NameListConverter : TypeConverter
{
	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		DeviceDataCollection devices = value as DeviceDataCollection;
		if (destinationType != typeof(string) || devices == null)
			return base.ConvertTo(context, culture, value, destinationType);
		return string.Join(", ", devices.Cast<UIDeviceData>().Select(x => x.Name));
	}
}
