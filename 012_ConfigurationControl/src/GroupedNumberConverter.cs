/*
 * Formats a value for display: DBNull and non-string values become an empty string, a 20-character
 * string is split into groups of 5, 5, 2 and 8 characters joined by a looked-up format, and any
 * other string is shown unchanged. Conversion back is left entirely to the base class.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ZalvaRel.Configuration;

/// <summary>
/// Shows a 20-character number split into groups.
/// </summary>
internal sealed class GroupedNumberConverter : StringConverterValidate
{
    public GroupedNumberConverter()
    {
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (value is DBNull)
            return string.Empty;
        return FormatNumber(value as string);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        return base.ConvertFrom(context, culture, value);
    }

    string FormatNumber(string value)
    {
        if (value == null)
            return string.Empty;
        // For example, 12345678901234567890 yields 12345, 67890, 12 and 34567890.
        if (value.Length != 20)
            return value;

        string first = value.Substring(0, 5);
        string second = value.Substring(5, 5);
        string third = value.Substring(10, 2);
        string fourth = value.Substring(12, 8);
        return string.Format(StringLookup.Lookup(653584836), new object[] { first, second, third, fourth });
    }
}
