/*
 * Converts a whole number of seconds to and from text shaped like "1d.2h 3m 4s" for a property
 * grid. ConvertTo writes that shape, and ConvertFrom reads it back, giving -1 for text that does
 * not parse. Validate accepts any text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ZalvaRel.Configuration;

internal sealed class DurationStringConverter : StringConverterValidate
{
    public DurationStringConverter()
    {
    }

    public override bool Validate(PropBag bag, string text)
    {
        return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if ((value is DBNull) || (value == null))
        {
            return string.Empty;
        }

        if (value.ToString() == string.Empty)
        {
            return string.Empty;
        }

        // Example: 93784 seconds is 1 day, 2 hours, 3 minutes and 4 seconds, shown as "1d.2h 3m
        // 4s".
        TimeSpan duration = TimeSpan.FromSeconds(Convert.ToInt32(value));

        return string.Format("{0}d.{1}h {2}m {3}s",
            duration.Days, duration.Hours, duration.Minutes, duration.Seconds);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value is string)
        {
            string text = null;

            // Text without a day part gets "0d." in front, so "2h 3m 4s" becomes "0d.2h 3m 4s" and
            // parses to 7384 seconds.
            if (!(value.ToString().Contains("d.")))
            {
                text = string.Format("0d.{0}", value);
            }
            else
            {
                text = value.ToString();
            }

            // The day, hour, minute and second markers become the separators the parser expects,
            // so "1d.2h 3m 4s" is read as "1.2:3:4".
            text = text.Replace("d.", ".").Replace("h ", ":").Replace("m ", ":").TrimEnd('s');

            TimeSpan duration;

            if (TimeSpan.TryParse(text, out duration))
            {
                return (int)duration.TotalSeconds;
            }
            else
            {
                return -1;
            }
        }

        return base.ConvertFrom(context, culture, value);
    }
}
