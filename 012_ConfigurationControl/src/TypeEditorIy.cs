using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using ZalvaRel.Configuration;

/// <summary>
/// Convert Time zone value in minutes to string in UTC format and vice-versa
/// </summary>
internal sealed class TypeEditorIy : StringConverterValidate
{
    public TypeEditorIy()
    {}

    /// <summary>
    /// Validate the entered UTC time zone value
    /// </summary>
    /// <param name="bag">property bag</param>
    /// <param name="strValue">Time zone in string format</param>
    /// <returns>Validation status</returns>
    public override bool Validate(PropBag bag, string strValue)
    {
        // Passes only when the whole text is an optional sign, one or two hour digits and an
        // optional ":" with two minute digits.
        return Regex.IsMatch(strValue, @"^[-+]?\d{1,2}(:\d{2})?$");
    }

    /// <summary>
    /// Convert the value in minutes to UTC string format
    /// </summary>
    /// <param name="context"></param>
    /// <param name="culture"></param>
    /// <param name="value">Time zone in minutes</param>
    /// <param name="destinationType"></param>
    /// <returns>Time zone string</returns>
    public override object ConvertTo(ITypeDescriptorContext context,
        CultureInfo culture, object value, Type destinationType)
    {
        if (value == null)
        {
            return string.Empty;
        }
        if (value is DBNull)
        {
            return string.Empty;
        }
        if (value.ToString() == string.Empty)
        {
            return string.Empty;
        }
        // -1 is stored for the special 13:00 entry and is shown as that text rather than
        // converted.
        if (value.ToString() == "-1")
            return "13:00";
        // Only the hour and minute parts are formatted, so 330 minutes gives "05:30"; a negative
        // value such as -330 gives "-05:30", and 1440 or more wraps so that 1440 shows as
        // "00:00".
        var Hrs = TimeSpan.FromMinutes(Convert.ToInt32(value));
        return string.Format("{0}{1:00}:{2:00}", Hrs < TimeSpan.Zero ? "-" : string.Empty,
            Math.Abs(Hrs.Hours), Math.Abs(Hrs.Minutes));
    }

    /// <summary>
    /// Convert the time zone string value to minutes, which can be stored in the database
    /// </summary>
    /// <param name="context"></param>
    /// <param name="culture"></param>
    /// <param name="value">Time zone string</param>
    /// <returns>Time zone in minutes</returns>
    public override object ConvertFrom(ITypeDescriptorContext context,
        CultureInfo culture, object value)
    {
        if (value is string)
        {
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return null;
            }
            string strTZ = null;
            // A bare hour such as "5" becomes "5:00" so TimeSpan parses it as hours and minutes,
            // not as days.
            if (!value.ToString().Contains(":"))
            {
                // Make sure ":" always exists, to avoid parse exception
                strTZ = string.Format("{0}:00", value);
            }
            else
            {
                strTZ = value.ToString();
            }

            // "13:00" is read back as the -1 that ConvertTo turns into that text.
            if (strTZ == "13:00")
            {
                return -1;
            }
            TimeSpan Hrs;
            // Converting time string to the time zone in minutes
            if (TimeSpan.TryParse(strTZ, out Hrs))
            {
                return (int) Hrs.TotalMinutes;
            }
            // Text that does not parse yields an empty string instead of a number.
            return string.Empty;
        }
        return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// Time zone may be empty
    /// </summary>
    /// <param name="bag"></param>
    /// <returns></returns>
    public override bool AcceptNull(PropBag bag)
    {
        return true;
    }
}
