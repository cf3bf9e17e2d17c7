/*
 * Converts a number of seconds to and from minute-and-second text for a property grid. Validate
 * accepts "M:S" or "S", with each part from 0 to 59. ConvertFrom turns such text into seconds, and
 * ConvertTo writes "Xm Ys".
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using ZalvaRel.Configuration;

internal class MinuteSecondsConverter : StringConverterValidate
{
    public MinuteSecondsConverter()
    {
    }

    public override bool Validate(PropBag bag, string text)
    {
        return Regex.IsMatch(text, "^(?:(?:(?<M>[0-5]?[0-9]):)?(?<S>[0-5]?[0-9]))$");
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

        TimeSpan duration = TimeSpan.FromSeconds(Convert.ToInt32(value));

        // Only the Minutes and Seconds components are shown, so whole hours drop out: 3725 seconds
        // shows as "2m 5s".
        return string.Format("{0}m {1}s", duration.Minutes, duration.Seconds);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value is string)
        {
            TimeSpan duration;

            // A zero hours part (and a zero minutes part when none is given) is added before parsing; when parsing fails the result is -1.
            string text = (string)value;
            if (text.IndexOf(':') < 0)
            {
                text = "0:" + text;
            }

            // Example: "45" is parsed as "0:0:45" and gives 45, while "3:20" is parsed as "0:3:20"
            // and gives 200.
            if (TimeSpan.TryParse(string.Format("0:{0}", text), out duration))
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
