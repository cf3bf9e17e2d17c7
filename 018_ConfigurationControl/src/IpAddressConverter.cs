/*
 * Converts between a 32-bit integer holding an IPv4 address and its dotted text, for property
 * editing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using ZalvaRel.Configuration;
internal sealed class IpAddressConverter : StringConverterValidate {
    public IpAddressConverter() {
    }
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
        if (!string.IsNullOrEmpty(value != null ? value.ToString() : null)) {
            return new IPAddress(BitConverter.GetBytes(Convert.ToInt32(value))).ToString();
        }
        return string.Empty;
    }
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
        return BitConverter.ToInt32(IPAddress.Parse(value.ToString()).GetAddressBytes(), 0);
    }
}
