/*
 * Lets a property grid edit card data as text. Validate and ConvertFrom accept a value only if
 * CardDataConverter.Parse succeeds, and ConvertFrom keeps the raw input. ConvertTo parses the
 * stored text again and renders it in the format taken from the injected settings.
 */
using System.ComponentModel;
using ZalvaRel.Configuration;
using ZENBEZA.Utilities;

internal sealed class CardDataTypeConverter : StringConverterValidate
{
    private readonly IZenbezaSettings _settings;

    internal CardDataTypeConverter(IZenbezaSettings settings)
    {
        _settings = settings;
    }

    public override bool Validate(PropBag propBag, string strValue)
    {
        try
        {
            // Any exception from parsing counts as invalid, and the parsed value is discarded.
            CardDataConverter.Parse(strValue);
            return true;
        }
        catch
        {
            return false;
        }
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
    {
        if (value == null || value is System.DBNull)
            return string.Empty;

        string strReading = value.ToString();

        if (strReading.Length == 0)
            return string.Empty;

        var preset = CardDataConverter.Parse(strReading);
        return CardDataConverter.ToString(_settings.CardPresentationFormat, preset);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        string strValue = value != null ? value.ToString() : null;

        if (string.IsNullOrEmpty(strValue))
            return null;

        // Parse is called only so that bad input throws. The caller's text is returned as typed,
        // so formatting happens only in ConvertTo.
        CardDataConverter.Parse(strValue);
        return strValue;
    }
}
