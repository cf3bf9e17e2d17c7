/*
 * Converts between a count of seconds and an hours-minutes-seconds string, and checks input text
 * against the TimeSpanRegEx resource pattern.
 */
using System;
using System.Text.RegularExpressions;
using EvteTix.Config;
using System.ComponentModel;
using ZalvaRel.Configuration;
using System.Globalization;

internal sealed class TimeSpanConverter3 : StringConverterValidate
{
    public override bool Validate(PropBag propertyBag, string value)
    {
        return Regex.IsMatch(value, CultureResources.GetString("TimeSpanRegEx"));
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        // DBNull and empty values display as an empty string rather than as a time.
        if (value is System.DBNull)
        {
            return string.Empty;
        }

        if (value.ToString() == string.Empty)
        {
            return string.Empty;
        }

        // Only the Hours, Minutes and Seconds parts are formatted, so whole days are lost. For
        // example, 3725 gives 1, 2, 5, while 90000 seconds (25 hours) gives 1, 0, 0. A non-numeric
        // value makes Convert.ToInt32 throw.
        TimeSpan span = TimeSpan.FromSeconds(Convert.ToInt32(value));

        return string.Format(CultureResources.GetString("TimeSpanFormat"), span.Hours, span.Minutes, span.Seconds);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value is string)
        {
            string timeSpanString = null;

            // Text without a colon is first wrapped by the TimeSpanConvertFrom format before
            // parsing.
            if (!value.ToString().Contains(":"))
            {
                timeSpanString = string.Format(CultureResources.GetString("TimeSpanConvertFrom"), value);
            }
            else
            {
                timeSpanString = value.ToString();
            }

            TimeSpan span = new TimeSpan();

            if (TimeSpan.TryParse(timeSpanString, out span))
            {
                return (Int32)span.TotalSeconds;
            }

            // Unparseable text returns -1 instead of throwing.
            return -1;
        }

        return base.ConvertFrom(context, culture, value);
    }
}
