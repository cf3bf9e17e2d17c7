/*
 * Converts between the int stored for an IPv4 address and its dotted text; DBNull, null and empty
 * values show as an empty string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using ZalvaRel.Configuration;

internal sealed class IpAddressConverter : StringConverterValidate
{
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (value is DBNull)
        {
            return string.Empty;
        }
        if (value == null)
        {
            return string.Empty;
        }
        if (value.ToString() == string.Empty)
        {
            return string.Empty;
        }
        int num = Convert.ToInt32(value);
        // Bytes follow machine order; on little-endian hardware 16777343 shows as 127.0.0.1.
        return new IPAddress(BitConverter.GetBytes(num)).ToString();
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        // Reads the first four address bytes in the same order, so the two methods round-trip;
        // text IPAddress.Parse rejects throws FormatException.
        IPAddress iPAddress = IPAddress.Parse(value.ToString());
        byte[] addressBytes = iPAddress.GetAddressBytes();
        return BitConverter.ToInt32(addressBytes, 0);
    }
}
