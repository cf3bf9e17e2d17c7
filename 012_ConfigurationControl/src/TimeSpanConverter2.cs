/*
 * Converts between a minute count stored as an int and hours:minutes text for the property grid,
 * and validates typed text.
 */
using System;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using EvteTix.Config;
using ZalvaRel.Configuration;

/// <summary>
/// perform the conersion/validation for a string
/// used by the property grid
/// </summary>
internal sealed class TimeSpanConverter2 : StringConverterValidate
{
    public override bool Validate(PropBag bag, string value) 
    {
        // Accepts hours 0 to 23 with one or two digits and exactly two minute digits, such as
        // "7:05" or "23:59" but not "24:00".
        return Regex.IsMatch(value, @"^([01]?\d|2[0-3]):[0-5]\d$");                                               
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (value is DBNull)
            return string.Empty;

        if( value.ToString() == string.Empty)
            return string.Empty;

        // Example: 495 minutes gives "08:15". Only the span's hours part is shown, so 1500 minutes
        // gives "01:00".
        TimeSpan ts = TimeSpan.FromMinutes(Convert.ToInt32(value));
        string str = string.Format("{00:00}:{1:00}", ts.Hours, ts.Minutes);

        return str;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object val)
    {
        if (val is string)
        {
            string joinedS = null;
            // Text with no zero digit gets a leading 0, so "8:15" becomes "08:15" and parses to
            // 495; text that does not parse yields -1.
            if (!val.ToString().Contains("0"))
            {
                joinedS = string.Format("0{0}", val);
            }
            else
            {
                joinedS = val.ToString();
            }

            TimeSpan ts;
            if (TimeSpan.TryParse(joinedS, out ts))
            {
                return (int)ts.TotalMinutes;
            }

            return -1;
        }
        return base.ConvertFrom(context, culture, val);
    }
}
