/*
 * Renders a byte array as its decimal byte values joined by dots, so {10, 0, 255} shows as
 * "10.0.255"; DBNull, null or any value that is not a byte array shows as an empty string, and
 * parsing text back is left to the base converter.
 */
using System.ComponentModel;
using System;
using System.Linq;
using System.Globalization;
using System.Text;
using ZalvaRel.Configuration;

sealed class ByteArrayConverter : StringConverterValidate
{
    public override object ConvertTo(ITypeDescriptorContext pTran, CultureInfo pCulture, object value, Type pDestType)
    {
        if (value is DBNull)
        {
            return string.Empty;
        }
        return this.AsString(value as byte[]);
    }

    public override object ConvertFrom(ITypeDescriptorContext pTran, CultureInfo pCulture, object pValue)
    {
        return base.ConvertFrom(pTran, pCulture, pValue);
    }

    string AsString(byte[] pValue)
    {
        StringBuilder builder = new StringBuilder();
        if (pValue == null)
        {
            return string.Empty;
        }
        for (int i = 0; i < pValue.Length; ++i)
        {
            // Every byte but the last gets a trailing dot, so the result never ends with a
            // separator.
            if (i != pValue.Length - 1)
            {
                builder.Append(string.Format("{0}.", pValue[i]));
            }
            else
            {
                builder.Append(string.Format("{0}", pValue[i]));
            }
        }
        return builder.ToString();
    }
}
