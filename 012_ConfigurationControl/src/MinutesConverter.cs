/*
 * Shows a stored integer divided by 60 as a whole number, with a looked-up text for zero. Entered
 * numbers are multiplied by 60 on the way back.
 */
using System;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using EvteTix.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;

internal sealed class MinutesConverter : StringConverterValidate
{
    public MinutesConverter(){}

    #region Methods

    public override bool Validate(PropBag refBag, string displayedValue)
    {
        return Regex.IsMatch(displayedValue, StringLookup.Lookup(653584530));
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
    {
        var time = Convert.ToInt32(value);

        if (time == 0)
            return StringLookup.Lookup(653567657);
        // Integer division truncates: 150 shows as "2", which converts back to 120.
        return (time / 60).ToString();
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        // Convert.ToInt32 throws FormatException on empty or non-numeric text.
        if (value is string)
            return (Convert.ToInt32(value) * 60);
        return base.ConvertFrom(context, culture, value);
    }
    #endregion
}
