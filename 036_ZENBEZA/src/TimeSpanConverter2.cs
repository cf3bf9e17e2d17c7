/*
 * Shows a count of minutes in a property grid as hours:minutes text and parses such text back to
 * minutes.
 */
using ZENBEZA.Config;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using ZalvaRel.Configuration;

sealed class TimeSpanConverter2 : StringConverterValidate
{


    public TimeSpanConverter2() : base()
    {
    }
    public override bool Validate(PropBag pb, string s)
    {
        // Accepts one to three digits, a colon and one or two digits, such as 12:30. Text without
        // a colon fails here.
        return Regex.IsMatch(s, $@"^[0-9]{{1,3}}:[0-9]{{1,2}}$");
    }
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (value is System.DBNull)
            return string.Empty;
        else
        {
            if (value.ToString() == string.Empty)
                return string.Empty;
            else
            {
                // 125 minutes gives 2:05. Only the Hours and Minutes fields of the TimeSpan are
                // printed.
                TimeSpan ts = TimeSpan.FromMinutes(Convert.ToInt32(value));
                return $@"{ts.Hours}:{ts.Minutes:00}";

            }
        }
    }
    public override object ConvertFrom(ITypeDescriptorContext context,
                                        System.Globalization.CultureInfo culture,
                                        object value)
    {
        if (value is string)
        {
            string strTmp = null;
            // A bare number is taken as hours, so 2 becomes 2:00 and then 120 minutes, where
            // TimeSpan parsing of 2 alone would read days.
            if (!value.ToString().Contains(":"))
            {
                strTmp = string.Format("{0}:00", value);
            }
            else
            {
                strTmp = value.ToString();
            }

            if (TimeSpan.TryParse(strTmp, out TimeSpan ts))
            {
                return (int)ts.TotalMinutes;
            }
            else
            {
                // Text that TimeSpan cannot parse yields -1 instead of an exception.
                return -1;
            }
        }
        else
        {
            return base.ConvertFrom(context, culture, value);
        }
    }
}
