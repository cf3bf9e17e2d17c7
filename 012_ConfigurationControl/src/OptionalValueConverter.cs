/*
 * Extends the minute-seconds conversion with one optional marker text: validation accepts it, one
 * particular base text is shown as the marker, and the marker reads back as 0.
 */
using System.Globalization;
using System.ComponentModel;
using ZalvaRel.Configuration;

/// <summary>
/// perform the conersion/validation for a string
/// used by the property grid
/// </summary>
internal sealed class OptionalValueConverter : MinuteSecondsConverter
{
    public override bool Validate(PropBag bag, string value) { return base.Validate(bag, value) || value == StringLookup.Lookup(653586220); }
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
    {
        object res = base.ConvertTo(context, culture, value, destinationType);
        if (res is string && (string)res == StringLookup.Lookup(653586208))
        {
            res = StringLookup.Lookup(653586220);
        }
        return res;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object val)
    {
        object res = base.ConvertFrom(context, culture, val);
        // The marker applies only when the base conversion did not yield an int, so parsed values
        // are kept.
        if (!(res is int))
        {
            if (val is string && (string)val == StringLookup.Lookup(653586220))
            {
                res = 0;
            }
        }
        return res;
    }

}
