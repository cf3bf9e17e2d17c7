/*
 * Converts a stored count of seconds to minute and second text for a property grid, and parses
 * edited text back to seconds. Validate checks the input against a pattern taken from StringTable.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

using ZalvaRel.Configuration;

/// <summary>
/// Shows a number of seconds as minutes and seconds
/// </summary>
sealed class MinuteSecondConverter : StringConverterValidate
{
  public override bool Validate(PropBag bag, string val)
  {
    return Regex.IsMatch(val, StringTable.qj(-877437576));
  }

  public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
  {
    if (value is DBNull || value == null) return string.Empty;

    if (value.ToString() == string.Empty) return string.Empty;

    // For example, 125 seconds gives a TimeSpan with Minutes 2 and Seconds 5, and these are the
    // two format arguments.
    TimeSpan time = TimeSpan.FromSeconds(Convert.ToInt32(value));
    return string.Format(StringTable.qj(-877438416), time.Minutes, time.Seconds);
  }

  public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
  {
    if (value is string)
    {
      TimeSpan time;
      // The edited text is wrapped in a format before TimeSpan parsing. Text that fails to parse
      // yields -1 rather than an exception, and non-string input goes to the base converter.
      if (TimeSpan.TryParse(string.Format(StringTable.qj(-877437678), value), out time))
        return (int)time.TotalSeconds;
      return -1;
    }
    return base.ConvertFrom(context, culture, value);
  }
}
