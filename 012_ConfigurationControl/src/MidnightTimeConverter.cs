/*
 * Extends the minute/second converter with a never option, so the NeverDuration label validates,
 * displays and parses alongside the base converter's normal values.
 */
using System;
using ZalvaRel.Configuration;
using System.ComponentModel;
using System.Globalization;
using EvteTix.Config;

internal sealed class MidnightTimeConverter : MinuteSecondsConverter
{
    public override bool Validate(PropBag propertyBag, string value)
    {
        return base.Validate(propertyBag, value) || value == CultureResources.GetString("NeverDuration");
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        var result = base.ConvertTo(context, culture, value, destinationType);

        // A base result equal to the InMinutes text is shown as the NeverDuration label instead.
        if (result is string && (string)result == CultureResources.GetString("InMinutes"))
        {
            result = CultureResources.GetString("NeverDuration");
        }
        return result;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        var result = base.ConvertFrom(context, culture, value);

        // The never label is always stored as the never value, whatever the base returned.
        if (value is string && (string)value == CultureResources.GetString("NeverDuration"))
        {
            // 1440 is 24 * 60, the same number ScheduleRepository uses as the start time of
            // placeholder time frames and special days.
            result = 1440;
        }

        return result;
    }
}
