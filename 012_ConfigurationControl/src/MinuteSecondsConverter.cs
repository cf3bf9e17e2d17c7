using System;
using System.Globalization;
using ZalvaRel.Configuration;
using System.Text.RegularExpressions;

/// <summary>
/// Used for converting Second Value to closing time format
/// such as 00:00 (Minutes:Seconds). Use Propertygrid attribute
/// with [TypeConverter(typeof(MinuteSecondsConverter))]
/// </summary>
internal class MinuteSecondsConverter : StringConverterValidate
{
    /// <summary>
    /// Test the value is correct
    /// </summary>
    /// <returns></returns>
    public override bool Validate(PropBag o, string v)
        => Regex.IsMatch(v, @"^(|(\b[0-9]{1,3}:[0-5]\d\b))$");
    /// <summary>
    /// Convert input from database to Text
    /// </summary>
    /// <param name="context">Vector context info</param>
    /// <param name="culture">Language culture information</param>
    /// <param name="value">Current value</param>
    /// <param name="destinationType">Target type</param>
    /// <returns>string</returns>
    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        // DBNull, null and empty all show as a blank field.
        if (value is DBNull || value == null)
            return string.Empty;
        else if (value.ToString() == string.Empty)
            return string.Empty;

        // Only Minutes and Seconds are shown, so hours are folded into minutes. Example: 3725
        // seconds shows 62:05. Validate accepts up to 999 minutes.
        var time = TimeSpan.FromSeconds(Convert.ToInt32(value));

        return string.Format("{0:D2}:{1:D2}", (int)time.TotalMinutes, time.Seconds);
    }
    /// <summary>
    /// Convert Text to database
    /// </summary>
    /// <param name="context">Vector context info</param>
    /// <param name="culture">Language culture information</param>
    /// <param name="value">Current value</param>
    /// <returns>Integer</returns>
    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value is string)
        {
            // Minutes:Seconds text such as "1:30" or "75:00" gives the total seconds. Other text
            // is prefixed as hours zero, so "1:30" parses as 00:1:30, which is 90 seconds.
            // Text that does not parse returns -1. An empty string gives DBNull.
            if (value.ToString() == string.Empty)
                return DBNull.Value;
            var parts = ((string)value).Split(':');
            if (parts.Length == 2
                && int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int minutes)
                && int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int seconds)
                && seconds < 60)
                return minutes * 60 + seconds;
            if (TimeSpan.TryParse(string.Format("00:{0}", value), out TimeSpan time))
                return (int)time.TotalSeconds;
            else
                return -1;

        }
        return base.ConvertFrom(context, culture, value);
    }

}
