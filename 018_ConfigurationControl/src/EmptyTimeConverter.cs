/*
 * Extends a seconds-based time converter so the translator's empty-time text round-trips:
 * validation accepts it, text output replaces the base's NA marker with it, and parsing maps it to
 * a fixed sentinel value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ZalvaRel.Configuration;
using SYTELOR.Utilities;

internal sealed class EmptyTimeConverter : SecondsTimeConverter
{
    internal EmptyTimeConverter(IValueTranslator translator) =>
            this.translator = translator;

    /// <summary>
    /// Passes when the base accepts the value or when it equals the empty-time text exactly,
    /// compared ordinally and so case-sensitively.
    /// </summary>
    public override bool Validate(PropBag context, string value)
    {
        return base.Validate(context, value)
               || StringComparer.Ordinal.Equals(value, this.translator.EmptyTime);
    }

    public override object ConvertTo(
            ITypeDescriptorContext context, CultureInfo culture, object val, Type type)
    {
        var baseResult = base.ConvertTo(context, culture, val, type);

        // Only a string result equal to NA is swapped; other strings and non-string results pass
        // through unchanged.
        return (baseResult is string stringResult
                && StringComparer.Ordinal.Equals(stringResult, CdC4Plugin.NA))
                ? this.translator.EmptyTime
                : baseResult;
    }

    public override object ConvertFrom(
            ITypeDescriptorContext context, CultureInfo culture, object val)
    {
        object result = base.ConvertFrom(context, culture, val);

        // Input equal to the placeholder text maps to InvalidTime, and anything else returns the
        // base result unchanged.
        return !(val is string stringVal
                && StringComparer.Ordinal.Equals(stringVal, this.translator.EmptyTime))
                ? result
                : InvalidTime;
    }

    private readonly IValueTranslator translator;

    private const int InvalidTime = 1440;
}
