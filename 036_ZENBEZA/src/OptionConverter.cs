/*
 * Shows an integer option as one of five fixed latch labels and parses a label back to its
 * position. The standard values are the indices 0 to 4, and ConvertTo turns each index into its
 * label, so the grid lists labels while the stored value stays an int. Parsing is case-insensitive
 * and falls back to the first option rather than failing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZalvaRel.Configuration;
using System.Collections;

sealed class OptionConverter : ZalvaRel.Configuration.StringConverterValidate
{
    /// <summary>
    /// Labels in index order; a label's position is the value stored for it.
    /// </summary>
    private ArrayList _listValues;

    public OptionConverter()
    {
        this._listValues = new System.Collections.ArrayList(new string[] {
        "Latch Until Scheduled",
        "Latch No Delay",
        "Latch Off",
        "A.Fail Latch",
        "L.Open Latch" });
    }

    /// <summary>
    /// Control the standard list of values.
    /// </summary>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext pTran)
    {
        return true;
    }

    /// <summary>
    /// Retrieves a value indicating if custom values can be contained or if the collection 
    /// returned by GetStandardValues is exhaustive.
    /// </summary>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext pTran)
    {
        return true;
    }

    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext pTran)
    {
        // Offers the indices 0 to 4 rather than labels; the grid shows each through ConvertTo.
        List<int> newList = new List<int>();
        for (int i = 0; i < this._listValues.Count; i++)
        {
            newList.Add(i);
        }
        return new TypeConverter.StandardValuesCollection(newList);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext pTran, Type pSourceType)
    {
        if (pSourceType == typeof(string))
        {
            return true;
        }
        return base.CanConvertFrom(pTran, pSourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext pTran, System.Globalization.CultureInfo pCulture, object pValue)
    {
        if (pValue.GetType() == typeof(string))
        {
            int i = 0;
            foreach (Object obj in this._listValues)
            {
                // Invariant, case-insensitive match, so "latch off" returns 2; text matching no
                // label returns 0, the first option, instead of throwing.
                if (((string)obj).Equals(pValue.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;
                }
                i++;
            }
            return 0;
        }
        return base.ConvertFrom(pTran, pCulture, pValue);
    }

    public override object ConvertTo(ITypeDescriptorContext pTran, System.Globalization.CultureInfo pCulture, object pValue, Type pDestType)
    {
        if ((pDestType == typeof(string)) && !(pValue is string))
        {
            // DBNull shows as empty; any other value goes through Convert.ToInt32, and an index
            // outside 0 to 4 makes the ArrayList indexer throw ArgumentOutOfRangeException.
            if (pValue == DBNull.Value)
            {
                return string.Empty;
            }
            return this._listValues[Convert.ToInt32(pValue)];
        }
        // String values and non-string targets are left to the base converter.
        return base.ConvertTo(pTran, pCulture, pValue, pDestType);
    }
}
