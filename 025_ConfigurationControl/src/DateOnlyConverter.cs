/*
 * Converts date-only property values to and from current-culture short-date text. Validate is the
 * gate for text that ConvertFrom later parses; ConvertFrom itself does not reject a time of day.
 */
using System;
using ZalvaRel.Configuration;
using System.Globalization;

internal sealed class DateOnlyConverter: ZalvaRel.Configuration.StringConverterValidate
{
    public DateOnlyConverter()
    {
    }

    public override bool Validate(ZalvaRel.Configuration.PropBag propBag, string text)
    {
        System.DateTime date;
        if(!System.DateTime.TryParse(text, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.AllowInnerWhite | System.Globalization.DateTimeStyles.AssumeLocal, out date))
        {
            return false;
        }

        // Any time part makes the text invalid: a date followed by 10:30 fails, while a date alone
        // or one followed by 00:00 passes.
        return date.TimeOfDay.Ticks == 0L;
    }

    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
    {
        if(destinationType != typeof(string))
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }

        if(!(value is System.DateTime))
        {
            // Null, DBNull and any other non-DateTime value display as an empty cell.
            return string.Empty;
        }

        return ((System.DateTime)value).ToShortDateString();
    }

    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        string text = value as string;
        if(text == null)
        {
            return base.ConvertFrom(context, culture, value);
        }

        // Parses with the current culture and throws FormatException on text it can't read.
        return System.DateTime.Parse(text);
    }
}
