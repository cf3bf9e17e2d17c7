// Joined from 036_ZENBEZA/src/ZENBEZA/ConfigurationControl/Converters/EnumToStringConverter.cs (its two Int converters, used by the track-bar editors).
using System;
using System.ComponentModel;
using System.Globalization;

namespace BraleNix.ConfigurationControl.Converters
{
    /// <summary>
    /// Converts Int to percentage representation, string values in designer.
    /// </summary>
    public class IntToPercentStringConverter : StringConverter
    {
        public IntToPercentStringConverter()
            : base()
        {

        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((value is int) && (destinationType == typeof(String)))
            {
                // For example, 25 becomes "25%". No ConvertFrom override exists, so the suffix is
                // not stripped when the value is read back.
                return ((int)value).ToString() + @"%";
            }           
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Converts Int to time representation, string values in designer.
    /// </summary>
    public class IntToTimeStringConverter : StringConverter
    {
        public IntToTimeStringConverter()
            : base()
        {

        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((value is int) && (destinationType == typeof(String)))
            {
                // Seconds are shown as a time of day, for example 3725 becomes "01:02:05". The
                // value wraps at 24 hours, and negative input throws.
                return new DateTime(TimeSpan.FromSeconds(Convert.ToInt32(value)).Ticks).ToString("HH:mm:ss");
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }     
    }
}
