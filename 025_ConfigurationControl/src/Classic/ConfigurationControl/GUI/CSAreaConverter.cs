/*
 * Checks area text typed into a property grid cell: it is accepted only as a non-negative number
 * of four or six characters with no sign, and conversion hands the value back unchanged.
 */
using System;
using System.Linq;
using ZalvaRel.Configuration;
using System.ComponentModel;
using System.Globalization;
namespace Classic.ConfigurationControl.GUI
{
    public class CSAreaConverter : StringConverterValidate
    {
        string mZoneArea = string.Empty;
        public CSAreaConverter()
        {
        }

        public override bool Validate(PropBag propertyBag, string value)
        {
            bool cond1 = false;
            // Only a four- or six-character string passes this length check. "-1" also passes
            // here, but it fails the sign check below and is rejected.
            if (!string.IsNullOrEmpty(value) &&
                (value.Equals("-1")||value.Length == 4 || value.Length == 6))
            {
                cond1 = true;
            }

            System.Int32 zone = -1;
            bool cond2 = false;
            if (cond1 && (int.TryParse(value, out zone)) &&
                (!(value.Contains('-') || value.Contains('+'))))
            {
                cond2 = true;
            }

            bool cond3 = false;
            // A negative result is rejected, and zone stays -1 when the parse is skipped. For
            // example, "0042" parses to 42 and is accepted, while "12345" fails the length check.
            if (zone < 0)
            {
                cond3 = false;
            }
            else
            {
                cond3 = true;
            }

            return (cond1) && (cond2) && (cond3);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        /// <summary>
        /// Returns the value as given, whatever the destination type.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context,
                                         CultureInfo culture,
                                         object value,
                                         Type destinationType)
        {
            return value;
        }
    }
}
