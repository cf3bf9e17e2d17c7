/*
 * Supplies TypeConverter subclasses that change how values are shown and parsed as text in a
 * property grid. Booleans become No/Yes, enum members show their Description attribute text, and
 * integers render as a percentage or as a clock time. The bool and int converters fall back to
 * their base converter for any other value or destination type.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace ZENBEZA.ConfigurationControl.Converters
{
    /// <summary>
    /// Boolean to value in text converter, for the true/false options etc.    
    /// </summary>
    public class BoolToDefinedConverter : BooleanConverter
    {
        /// <summary>
        /// Index 0 holds the text for false and index 1 the text for true; both ConvertTo and
        /// ConvertFrom rely on this order.
        /// </summary>
        private string[] valueNames = new string[] { "No", "Yes" };

        public BoolToDefinedConverter()
            : base()
        {

        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {                       
            if ((value is bool) && (destinationType == typeof(String)))
            {
                return valueNames[((bool)value == true) ? 1 : 0];
            }          
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string type = value as string;
            // The comparison is exact and case-sensitive. A non-string value becomes null through
            // the as cast, matches neither entry and goes to BooleanConverter.
            if (valueNames[0] == type)
            {
                return false;
            }
            if (valueNames[1] == type)
            {
                return true;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Enum to String names display converter    
    /// </summary>
    public class EnumToStringConverter : EnumConverter
    {
        private Type enumType;

        public EnumToStringConverter(Type type)
          : base(type)
        {
            enumType = type;
        }
        
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only string is reported as a convertible target.
            return destinationType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Enum.GetName returns null for a value that matches no single named member, and
            // GetField(null) then throws, so value must be a defined member.
            FieldInfo fi = enumType.GetField(Enum.GetName(enumType, value));
            DescriptionAttribute dna = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

            if (dna != null)
                return dna.Description;
            
            // Without a Description attribute, the member's own name is shown.
            return value.ToString();
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Description texts are tried first, in field order, so the first member whose
            // description equals the text wins. If none matches, the text is parsed as a member
            // name, and Enum.Parse throws ArgumentException when that fails too.
            foreach (var fi in enumType.GetFields())
            {
                DescriptionAttribute dna = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
                if ((dna != null) && ((string)value == dna.Description))
                    return Enum.Parse(enumType, fi.Name);
            }

            return Enum.Parse(enumType, (string)value);
        }
    }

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
                // For example, 42 becomes "42%". Only display is customised, so text typed back
                // goes through StringConverter unchanged.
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
                // The seconds become ticks counted from DateTime's minimum value, and only the
                // time of day is formatted. So 3725 gives 01:02:05, 90000 (25 hours) wraps to
                // 01:00:00, and a negative count makes DateTime throw.
                return new DateTime(TimeSpan.FromSeconds(Convert.ToInt32(value)).Ticks).ToString("HH:mm:ss");
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }     
    }
}
