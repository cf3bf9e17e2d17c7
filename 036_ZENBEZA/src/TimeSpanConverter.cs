using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using ZalvaRel.Configuration;

/// <summary>
/// A type converter that converts a number of seconds to a single string with format "{x hour} hours {x minute} minutes {x seconds} seconds" and vice versa.
/// </summary>
internal sealed class TimeSpanConverter : StringConverterValidate
{
   public TimeSpanConverter() : base()
   {
   }

   /// <inheritdoc />
   public override bool Validate(PropBag pr, string valEdit)
   {
      // Accepts an empty string or an ordered combination such as "1 hour 5 minutes 3 seconds".
      // Each unit is optional and the singular or plural form is allowed.
      return Regex.IsMatch(valEdit, "^($|(\\d+ hours? )?(\\d+ minutes? )?(\\d+ seconds?)?)$");
   }

   public override object ConvertTo(ITypeDescriptorContext contxt, CultureInfo cultureInfo, object valSource, Type desType)
   {
      if (valSource is DBNull)
         return string.Empty;
      else if (valSource.ToString() == string.Empty)
         return string.Empty;
      else
      {
         // Only the hour part within a day is shown, so days drop out of the text: 90061 seconds
         // gives "1 hours 1 minutes 1 seconds".
         TimeSpan time = TimeSpan.FromSeconds(System.Convert.ToInt32(valSource));

         return string.Format("{0} hours {1} minutes {2} seconds", time.Hours, time.Minutes, time.Seconds);
      }
   }

   public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object valSource)
   {
      if (valSource is string)
      {
         string timeSpanStr = null;

         // Text with no space is treated as a plain number of seconds.
         if (!valSource.ToString().Contains(" "))
            timeSpanStr = string.Format("{0} seconds", valSource as string);
         else
            timeSpanStr = valSource.ToString();

         // The "x hours y minutes z seconds" form is read part by part. Any parse
         // failure returns -1 rather than throwing.
         Match match = Regex.Match(timeSpanStr, "^(?:(?<h>\\d+) hours? )?(?:(?<m>\\d+) minutes? )?(?:(?<s>\\d+) seconds?)?$");
         if (match.Success
            && double.TryParse("0" + match.Groups["h"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out double hours)
            && double.TryParse("0" + match.Groups["m"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out double minutes)
            && double.TryParse("0" + match.Groups["s"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out double seconds)
            && hours * 3600 + minutes * 60 + seconds <= int.MaxValue)
            return (int)(hours * 3600 + minutes * 60 + seconds);
         else
            return -1;
      }
      else
         return base.ConvertFrom(context, culture, valSource);
   }
}
