/*
 * Shows a byte array in the property grid as its decimal byte values joined by "; ". For example,
 * {1, 2, 255} becomes "1; 2; 255". A DBNull or null value shows as an empty string, and turning
 * text back into a value is left to the base converter.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvteTix.Utilities;
using ZalvaRel.Configuration;

internal sealed class ByteArrayConverter : StringConverterValidate
{
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (value is DBNull)
        {
            return string.Empty;
        }
        return GetStampData(value as byte[]);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        return base.ConvertFrom(context, culture, value);
    }
    
    private string GetStampData(byte[] value)
    {
        var sourceValue = new System.Text.StringBuilder();
        if (value == null)
        {
            return string.Empty;
        }
        // The separator goes after every byte except the last, so the text never ends with "; ".
        for (var i = 0; i < value.Length; i++)
            if (i != value.Length - 1)
            {
                sourceValue.Append($"{value[i]}; ");
            }
            else
            {
                sourceValue.Append($"{value[i]}");
            }
        return sourceValue.ToString();
    }
}
