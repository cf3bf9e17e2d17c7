/*
 * Boolean type converter that shows and reads true and false as the localized texts from the
 * application resources.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GUIClient.Properties;

namespace GUIClient.CommonUsers
{
    internal class LocalizedBooleanConverter : BooleanConverter
    {
        /// <summary>
        /// Matching is ordinal and case-sensitive. Any other string, or a value that is not a
        /// string, goes to the base converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var ls = value as string;
            if (StringComparer.Ordinal.Equals(ls, Resources.BoolPropTrue))
            {
                return true;
            }
            else if (StringComparer.Ordinal.Equals(ls, Resources.BoolPropFalse))
            {
                return false;
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only bool-to-string conversion is localized; every other conversion goes to the base
            // converter.
            if ((destinationType == typeof(string)) && (value != null) && (value is bool))
            {
                return (bool)value ? Resources.BoolPropTrue : Resources.BoolPropFalse;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
