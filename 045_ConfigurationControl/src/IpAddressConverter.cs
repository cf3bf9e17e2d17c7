/*
 * Converts between IPv4 address text and the int that stores it, taking the int's bytes in
 * BitConverter order as the octets; null, DBNull and empty values show as an empty string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using ZalvaRel.Configuration;

internal sealed class IpAddressConverter : StringConverterValidate
{
    public IpAddressConverter()
    {
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        object result;
        if (value is DBNull || value == null)
        {
            result = string.Empty;
        }
        else if (value.ToString() == string.Empty)
        {
            result = string.Empty;
        }
        else
        {
            result = new IPAddress(BitConverter.GetBytes(Convert.ToInt32(value))).ToString();
        }
        return result;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        // Text that is not an IP address makes IPAddress.Parse throw.
        return BitConverter.ToInt32(IPAddress.Parse(value.ToString()).GetAddressBytes(), 0);
    }
}
