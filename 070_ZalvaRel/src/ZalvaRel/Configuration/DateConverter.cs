/*
 * Converts between DateTime values and short date strings, and decides whether an entered string
 * is a valid date. Validate accepts text only when it parses in the current culture to a value
 * with no time of day. ConvertTo renders a DateTime with ToShortDateString. ConvertFrom parses a
 * string back, and any other input goes to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ZalvaRel.Configuration
{
    public class DateConverter : StringConverterValidate
    {
        public DateConverter()
        {
        }

        public override bool Validate(PropBag propertyBag, string value)
        {
            DateTime dt;

            // AssumeUniversal treats input with no zone as UTC, and AdjustToUniversal keeps the
            // result in UTC, so a midnight input keeps a time of day of zero.
            if (false == DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dt))
                return false;

            // Any nonzero time part rejects the value, so text that includes a time such as 10:30
            // fails validation.
            if (0 != dt.TimeOfDay.Ticks)
                return false;

            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                DateTime date;
                // A value that is not a DateTime, including null, is shown as an empty string.
                if (value is DateTime)
                    date = (DateTime)value;
                else
                    return string.Empty;

                return date.ToShortDateString();
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var str = value as string;
            if (null != str)
            {
                // An empty string becomes DateTime.Now, which includes the current time of day.
                // Other text goes through DateTime.Parse with the current culture, not the culture
                // argument, and unparsable text throws FormatException.
                return string.Empty != str ? DateTime.Parse(str) : DateTime.Now;
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }
    }
}
