/*
 * Extends the minute converter so the text "Never" is accepted when editing, is shown where the
 * base class would show "Not set", and is read back as 1440.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ZalvaRel.Configuration;

/// <summary>
/// Custom converter for minute values to ensure that "Never" and 0 can be parsed properly.
/// </summary>
internal sealed class DayMinutesConverter : MinuteSecondsConverter
{
   /// <inheritdoc />
   public override bool Validate(PropBag pr, string valEdit)
   {
      return base.Validate(pr, valEdit) || valEdit == "Never";
   }

   /// <inheritdoc />
   public override object ConvertTo(ITypeDescriptorContext contxt, CultureInfo cultureInfo, object valSource, Type desType)
   {
      object retObj = base.ConvertTo(contxt, cultureInfo, valSource, desType);
      if (retObj is string && (string)retObj == "Not set")
         retObj = "Never";

      return retObj;
   }

   /// <inheritdoc />
   public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object valSource)
   {
      object ret = base.ConvertFrom(context, culture, valSource);
      // Only a non-int base result is replaced, so input that the base converter already turns
      // into a number keeps that number.
      if (!(ret is int) && valSource is string && (string)valSource == "Never")
         ret = 1440;

      return ret;
   }
}
