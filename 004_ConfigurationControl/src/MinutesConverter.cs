/*
 * Property-grid converter between stored values and whole minutes, with input checked against a
 * StringTable pattern.
 */
using System;
using BraleNix.Config;
using ZalvaRel;
using ZalvaRel.Configuration;
using BraleNix.Utilities;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using UdPluginApi;

/// <summary>
/// Shows a stored value divided by 60 and stores an entered value multiplied by 60
/// </summary>
internal sealed class MinutesConverter : StringConverterValidate
{
    public MinutesConverter()
    {
    }

    public override bool Validate(PropBag propBag, string val)
    {
        return Regex.IsMatch(val, StringTable.bdb(-1942037459));
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        int stored = Convert.ToInt32(value);
        // Zero is shown as a StringTable entry instead of a number.
        if (stored == 0)
            return StringTable.bdb(-1942053601);
        // Integer division drops the remainder: 150 shows as 2, and 59 as 0.
        return (stored / 60).ToString();
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        // An entered "5" is stored as 300, and non-numeric text throws from Convert.ToInt32.
        if (value is string)
            return Convert.ToInt32(value) * 60;
        return base.ConvertFrom(context, culture, value);
    }
}
