/*
 * Shows a signed number of seconds as minutes-and-seconds text and reads such text back, with
 * int.MaxValue marking a value that could not be read. Validate checks input against a pattern
 * from the string table.
 */
using System;
using System.ComponentModel;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.ConfigurationControl.Helpers;
using ZalvaRel.Configuration;
using System.Text.RegularExpressions;
using Cpt;

internal sealed class TimeSpanConverter3 : StringConverterValidate
{

    public override bool Validate(PropBag bag, String val)
    {
        return Regex.IsMatch(val, StringTable.GetString2(908893224));
    }

    public override object ConvertTo(ITypeDescriptorContext _context, System.Globalization.CultureInfo _culture, object _value, Type _destType)
    {
        try
        {
            if (_value is DBNull)
            {
                return string.Empty;
            }
            TimeSpan _ts = TimeSpan.FromSeconds(Convert.ToInt32(_value));
            int _i = Convert.ToInt32(_value);
            // int.MaxValue is returned unconverted, matching what ConvertFrom gives for
            // unparseable text.
            if (_i == int.MaxValue)
            {
                return int.MaxValue;
            }

            // Negative values use their own template with absolute parts. For example, -90 seconds
            // is -00:01:30, so Minutes -1 and Seconds -30 are shown as 1 and 30.
            if (_i < 0)
            {
                return string.Format(Cpt.Commands.Instance.Query.Get(Query.ConvertToWhenINeg).Text, Math.Abs(_ts.Minutes), Math.Abs(_ts.Seconds));
            }

            return string.Format(Cpt.Commands.Instance.Query.Get(Query.ConvertToWhenIPos).Text, _ts.Minutes, _ts.Seconds);
        }
        catch (Exception)
        {
            // Any conversion failure shows the raw value.
            return _value;
        }
    }

    public override object ConvertFrom(ITypeDescriptorContext _context, System.Globalization.CultureInfo _culture, object _value)
    {
        if (_value is string)
        {
            string _s;
            // A leading sign is removed before parsing and applied again afterwards; a '+' is
            // simply dropped.
            if (_value.ToString()[0] == '+' || _value.ToString()[0] == '-')
            {
                _s = _value.ToString().Substring(1);
            }
            else
            {
                _s = _value.ToString();
            }

            TimeSpan _ts;
            if (TimeSpan.TryParse(string.Format(Cpt.Commands.Instance.Query.Get(Query.ConvertFromTrySet).Text, _s), out _ts))
            {
                if (_value.ToString()[0] == '-')
                {
                    return -(int)_ts.TotalSeconds;
                }

                return (int)_ts.TotalSeconds;
            }

            // Unparseable text becomes int.MaxValue.
            return int.MaxValue;
        }

        // Non-string values go to the base converter.
        return base.ConvertFrom(_context, _culture, _value);
    }

}
