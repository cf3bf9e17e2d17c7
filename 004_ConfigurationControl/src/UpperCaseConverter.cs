using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

using BraleNix.Utilities;
using ZalvaRel.Configuration;

internal sealed class UpperCaseConverter : StringConverterValidate
{
	public override bool Validate(PropBag propbag, string value)
	{
		// The whole alternation is grouped and anchored at both ends, so only a complete
		// channel name matches either branch.
		return Regex.IsMatch(value, "^(?:(?:Channel)(?:[012]x?[0-9]|3[0-2]|0?[1-9])|Channel(?:3[3-9]|4[0-9]|5[0-4]))$");
	}

	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		// Display and parse both upper-case the text, so a stored value reads the same whichever
		// way it came in.
		return value.ToString().ToUpper();
	}

	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		return value.ToString().ToUpper();
	}
}
