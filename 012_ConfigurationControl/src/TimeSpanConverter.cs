/*
 * Converts between a signed number of seconds and minutes:seconds text; int.MaxValue passes
 * through unchanged and is also what unparsable text becomes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using ZalvaRel.Configuration;

internal sealed class TimeSpanConverter : StringConverterValidate
{
    public override bool Validate(PropBag propBag, string value)
    {
        // The pattern is unanchored, so any text containing digits, a colon and digits passes.
        Regex regex = new Regex("([-]?)(\\d+):(\\d+)");
        return regex.IsMatch(value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        try
        {
            if (value is DBNull)
            {
                return string.Empty;
            }
            TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToInt32(value));
            int num = Convert.ToInt32(value);
            if (num == int.MaxValue)
            {
                return int.MaxValue;
            }
            if (num >= 0)
            {
                // Seconds are not zero-padded: 125 shows as "2:5", and -65 as "-1:5" below.
                return string.Format("{0}:{1}", timeSpan.Minutes, timeSpan.Seconds);
            }
            return string.Format("-{0}:{1}", Math.Abs(timeSpan.Minutes), Math.Abs(timeSpan.Seconds));
        }
        catch (Exception)
        {
            // A value that is not numeric is returned as it came.
            return value;
        }
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value is string)
        {
            string text = value.ToString();
            if (value.ToString()[0] == '+' || value.ToString()[0] == '-')
            {
                text = value.ToString().Substring(1);
            }
            TimeSpan timeSpan;
            // After the sign is stripped, "00:" is prefixed so the text reads as
            // hours:minutes:seconds: "-1:30" becomes "00:1:30", 90 seconds, returned as -90.
            if (TimeSpan.TryParse(string.Format("00:{0}", text), out timeSpan))
            {
                if (value.ToString()[0] == '-')
                {
                    return -(int)timeSpan.TotalSeconds;
                }
                return (int)timeSpan.TotalSeconds;
            }
            // Out-of-range parts fail the parse, so "1:75" gives int.MaxValue.
            return int.MaxValue;
        }
        return base.ConvertFrom(context, culture, value);
    }
}
