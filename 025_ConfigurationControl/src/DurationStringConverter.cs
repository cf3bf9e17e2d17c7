/*
 * Converts between a duration stored as whole seconds and "hh:mm:ss" text. Validate accepts three
 * colon-separated digit groups with an optional fractional part.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using ZalvaRel.Configuration;

internal sealed class DurationStringConverter : StringConverterValidate
{
    public DurationStringConverter()
    {
    }

    #region StringConverter Members
    public override bool Validate(ZalvaRel.Configuration.PropBag sender, string strValue)
    {
        return Regex.IsMatch(strValue, @"^(\d)+:(\d)+:(\d)+((\.)(\d+))?$");
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo info, object value, Type destType)
    {
        if (value is System.DBNull)
        {
            // A database null shows as zero duration.
            return "00:00:00";
        }
        TimeSpan val = System.TimeSpan.FromSeconds(Convert.ToInt32(value));
        // Hours is the part below a whole day, so 90000 seconds (1 day 1 hour) shows as 01:00:00.
        return string.Format("{0:00}:{1:00}:{2:00}", val.Hours, val.Minutes, val.Seconds);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
    {
        if (value is string)
        {
            string time = null;
            if (!value.ToString().Contains(StringTable.ni(-593032668)))
            {
                time = string.Format("{0:0.0}", value);
            }
            else
            {
                time = value.ToString();
            }
            TimeSpan ts;
            // Success truncates to whole seconds, for example "01:02:03.7" gives 3723. Text that
            // cannot be parsed gives -1.
            if (TimeSpan.TryParse(time, out ts))
            {
                return (int)ts.TotalSeconds;
            }
            else
            {
                return -1;
            }
        }
        return base.ConvertFrom(context, info, value);
    }
    #endregion
}
