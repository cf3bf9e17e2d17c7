/*
 * Extends MinuteSecondsConverter so a property can also hold an empty value. The literal "<None>"
 * passes validation, the base's display text "无" is shown as "<None>", and typing "<None>"
 * converts to 0.
 */
using System;
using System.ComponentModel;
using ZalvaRel.Configuration;

internal sealed class EmptyValueConverter : MinuteSecondsConverter
{
    public EmptyValueConverter()
    {
    }

    public override bool Validate(PropBag pb, string v)
    {
        return base.Validate(pb, v) || v == "<None>";
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        object ret = base.ConvertTo(context, culture, value, destinationType);
        if (ret is string && (string)ret == "无")
        {
            ret = "<None>";
        }
        return ret;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        object ret = base.ConvertFrom(context, culture, value);
        // The mapping applies only when the base conversion gives no int and the input is exactly
        // "<None>"; other non-int results pass through unchanged.
        if (!(ret is int) && value is string && (string)value == "<None>")
        {
            ret = 0;
        }
        return ret;
    }
}
