/*
 * Shows a stored int32 as a dotted IP address and turns a typed address back into an int32, using
 * the machine's byte order both ways.
 */
using System;
using System.ComponentModel;
using System.Net;
using ZalvaRel.Configuration;

internal sealed class IpAddressConverter : StringConverterValidate
{
    /// <summary>
    /// Example on a little-endian machine: 16885952 (0x0101A8C0) gives the bytes C0 A8 01 01, shown
    /// as 192.168.1.1.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext _context,
                                     System.Globalization.CultureInfo _culture, object _value, Type _destType)
    {
        if (_value is DBNull || _value == null)
        {
            return string.Empty;
        }

        if (_value.ToString() == string.Empty)
        {
            return string.Empty;
        }

        // convert to int32 and then into an ip address:
        return new System.Net.IPAddress(BitConverter.GetBytes(Convert.ToInt32(_value))).ToString();
    }

    public override object ConvertFrom(ITypeDescriptorContext _context,
                                       System.Globalization.CultureInfo _culture, object _value)
    {
        // convert ip address to int32
        return BitConverter.ToInt32(IPAddress.Parse(_value.ToString()).GetAddressBytes(), 0);
    }
}
