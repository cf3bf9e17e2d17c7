/*
 * Converts between an integer bitmask and a comma-separated list of 1-based bit positions, so that
 * a property grid can show and edit bits 1 to 16 as text. ConvertTo and ConvertFrom round-trip
 * each other over that range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ZalvaRel.Configuration;

internal sealed class BitmaskConverter : StringConverterValidate
{
    public BitmaskConverter()
        : base()
    {

    }
    public override bool Validate(PropBag propBag, string text)
    {
        // Every text is accepted here, because ConvertFrom drops entries it cannot use.
        return true;
    }

    /// <summary>
    /// Konwertowanie bitów na numerki rozdzielone przecinkami
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (value == DBNull.Value || value == null)
        {
            return 0.ToString();
        }

        int _val;
        if (int.TryParse(value.ToString(), out _val))
        {
            // Only 1..65535 (bits 1 to 16) are listed; anything else shows as "0".
            if (_val <= 0 || _val > 65535)
            {
                return 0.ToString();
            }
            string _binary = Convert.ToString(_val, 2);
            int _i = 1;
            List<string> _return = new List<string>();
            // Walks the binary string from its last character, so position 1 is the lowest bit: 5
            // gives "101", which yields "1,3".
            for (int _step = (_binary.Length - 1); _step >= 0; _step--)
            {
                if (_binary[_step] == '1')
                    _return.Add(_i.ToString());
                _i++;
            }
            return String.Join(",", _return);
        }
        // Text that is not an integer shows as empty.
        return String.Empty;
    }

    /// <summary>
    /// Konwertowanie z numerków na bity
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value == DBNull.Value || value == null)
        {
            return 0;
        }

        int _ret_val = 0;

        //unique values and parse to integer
        HashSet<int> _new_values = new HashSet<int>(value.ToString().Split(',').Select(x => { int _ires = 0; return int.TryParse(x.Trim(), out _ires) ? _ires : _ires; }));
        // Unparsable entries became 0 and duplicates collapsed in the set, so "1,3,3,x" sums 2^0 +
        // 2^2 = 5.
        foreach (int pos in _new_values.Where(x => x > 0 && x <= 16))
        {
            _ret_val += (int)Math.Pow(2, pos > 0 ? pos - 1 : 000);
        }
        return _ret_val;
    }
}
