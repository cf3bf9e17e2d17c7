/*
 * Converts between a stored count of minutes and hours-and-minutes text. ConvertTo formats the
 * minutes. ConvertFrom parses text back to minutes and returns -1 instead of throwing when it
 * can't read the text. Validate checks text against a string-table pattern.
 */
using ZalvaRel.Configuration;
using System;

internal sealed class TimeOffsetConverter: ZalvaRel.Configuration.StringConverterValidate
{
    public TimeOffsetConverter()
    {
    }

    public override bool Validate(ZalvaRel.Configuration.PropBag propBag, string text)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(text, StringTable.ni(-593017566));
    }

    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
    {
        if(value is System.DBNull)
        {
            // DBNull, null and empty values all display as an empty cell.
            return string.Empty;
        }

        if(value == null)
        {
            return string.Empty;
        }

        if(string.IsNullOrEmpty(value.ToString()))
        {
            return string.Empty;
        }

        System.TimeSpan offset = System.TimeSpan.FromMinutes(System.Convert.ToInt32(value));
        // TimeSpan.Hours wraps at 24, so from 1440 minutes on, the hours are total minutes divided
        // by 60: 1500 gives 25 hours and 0 minutes instead of 1.
        if(System.Convert.ToInt32(value) < 1440)
        {
            return string.Format(StringTable.ni(-593017598), offset.Hours, offset.Minutes);
        }

        return string.Format(StringTable.ni(-593017598), System.Convert.ToInt32(value) / 60, offset.Minutes);
    }

    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        if(value is string)
        {
            string text = null;
            // Text lacking the string-table marker is first rewritten through a format string, and
            // the rewritten text is what both parsers see.
            if(!value.ToString().Contains(StringTable.ni(-593032668)))
            {
                text = string.Format(StringTable.ni(-593017482), value);
            }
            else
            {
                text = value.ToString();
            }

            string[] parts;
            int minutes, hours;
            System.TimeSpan timeSpan;
            if(System.TimeSpan.TryParse(text, out timeSpan))
            {
                // A successful parse returns total minutes, with any seconds truncated.
                return (int)timeSpan.TotalMinutes;
            }

            // Reached when TimeSpan parsing fails, as for 25:30, whose hour is out of range for
            // TimeSpan; this path returns 25 * 60 + 30 = 1530. Anything but exactly two integer
            // parts with minutes below 60 gives -1.
            parts = text.Split(new char[] { ':' });
            if(parts.Length != 2)
            {
                return -1;
            }

            hours = 0;
            minutes = 0;
            if(!int.TryParse(parts[0], out hours))
            {
                return -1;
            }

            if(!int.TryParse(parts[1], out minutes))
            {
                return -1;
            }

            if(minutes >= 60)
            {
                return -1;
            }

            return hours * 60 + minutes;
        }

        return base.ConvertFrom(context, culture, value);
    }
}
