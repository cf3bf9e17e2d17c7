/*
 * Checks card data text by parsing it with CardDataConverter. Stored values are re-rendered in its
 * presentation format for display.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Globalization;
using System.Windows.Forms;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel;
using ZalvaRel.Configuration;
using EvteTix.Utilities;

internal sealed class CardDataStringConverter : StringConverterValidate
{
    public CardDataStringConverter(){ }

    #region Methods

    public override bool Validate(PropBag refBag, string displayedValue)
    {
        try
        {
            // Parse serves only as a check; any exception it throws marks the text invalid.
            CardDataConverter.Parse(displayedValue);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
    {
        if (value is DBNull || value == null)
            return string.Empty;
        var stringValue = value.ToString();
        if (stringValue.Length == 0)
            return string.Empty;
        // Parsing and re-formatting normalizes the stored text into PresentationFormat; a stored
        // value that fails to parse throws here.
        return CardDataConverter.ToString(CardDataConverter.PresentationFormat, CardDataConverter.Parse(stringValue));
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        var valueString = value == null ? null : value.ToString();
        if (string.IsNullOrEmpty(valueString))
            return null;
        // The parse result is discarded: the call rejects bad input by throwing, and the original
        // string, not a normalized form, is returned.
        CardDataConverter.Parse(valueString);
        return valueString;
    }
    #endregion
}
