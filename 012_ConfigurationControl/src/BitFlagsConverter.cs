/*
 * Converts between an integer bit mask and a comma-separated list of 1-based bit positions for
 * display. ConvertTo expands the mask into positions and ConvertFrom sums powers of two back into
 * a mask, so 5 shows as "1,3" and "1,3" parses back to 5.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Timers;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using EvteTix.Utilities;

internal sealed class BitFlagsConverter : StringConverterValidate
{
    public BitFlagsConverter(){}

    #region Methods

    /// <summary>
    /// Accepts any text here, because ConvertFrom drops malformed entries itself.
    /// </summary>
    public override bool Validate(PropBag refBag, string displayedValue)
    {
        return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
    {
        if (value == DBNull.Value || value == null)
            return 0.ToString();
        int val, newVal;
        string binary;
        int number;
        List<string> active;
        if (int.TryParse(value.ToString(), out val))
        {
            // Zero, negatives and anything above 65535 all display as "0", so at most 16 positions
            // are ever listed.
            if (val <= 0 || val > UInt16.MaxValue)
                return 0.ToString();

            binary = Convert.ToString(val, 2);
            number = 1;
            active = new List<string>();
            // Walks the binary digits from the least significant end, so number counts positions
            // upward from 1: 6 is "110" and yields "2,3".
            for (newVal = binary.Length - 1; newVal >= 0; newVal--)
            {
                if (binary[newVal] == '1')
                    active.Add(number.ToString());
                number++;
            }
            return String.Join(",", active);   
        }
        else
            return string.Empty;
       
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value == DBNull.Value || value == null)
            return 0;

        var result = 0;
        // Distinct makes a repeated entry count once, so "1,1" gives 1.
        foreach (var cycle in value.ToString().Split(',').Distinct())
        {
            int cycleValue;
            // Only whole numbers 1 to 16 contribute; an input with no valid entry returns 0.
            if (int.TryParse(cycle.Trim(), out cycleValue) && cycleValue > 0 && cycleValue <= 16)
                result += (int)Math.Pow(2, cycleValue > 0 ? cycleValue - 1 : 0);
        }

        return result;
    }
    #endregion
}
