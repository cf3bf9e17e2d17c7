/*
 * Converts a stored 32-bit integer to dotted IPv4 text and back, for use as a property converter
 * that accepts any display string in Validate.
 */
using ZENBEZA.Config;
using System;
using System.ComponentModel;
using System.Net;
using ZalvaRel.Configuration;

internal sealed class IpAddressConverter2 : StringConverterValidate
{
    public override bool Validate(PropBag propBag, string displayString)
    {
        return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        // Null, DBNull and empty text all display as an empty string, and destinationType is not
        // consulted.
        if (value is DBNull || value == null) return string.Empty;
        if (value.ToString() == string.Empty)
        {
            return String.Empty;
        }
        else
        {
            // BitConverter follows the machine's byte order. On a little-endian machine,
            // 0x0100007F gives bytes 7F 00 00 01, which display as 127.0.0.1.
            return new IPAddress(BitConverter.GetBytes(Convert.ToInt32(value))).ToString();
        }
    }
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        byte[] convertVal = IPAddress.Parse(value.ToString()).GetAddressBytes();

        for (int i = 0; i < convertVal.Length; i++)
        {
            if (convertVal[i] > 255)
                throw new FormatException(CultureResources.GetString(StringTable.GetString2(908893437)));
        }

        // The first four address bytes are read back with the same byte order, so text produced by
        // ConvertTo converts back to the same integer.
        return BitConverter.ToInt32(convertVal, 0);
    }

}
