/*
 * Maps a stored integer to one of five fixed labels in the property grid, and back again. The
 * standard values offered are the indexes 0 to 4, and they are exclusive, so the grid shows a
 * drop-down list with no free text. ConvertTo turns an index into its label. ConvertFrom turns a
 * label back into its index, ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing.Design;
using ZalvaRel.Configuration;

internal sealed class ChoiceConverter : StringConverterValidate
{
    /// <summary>
    /// A label's position in this list is the stored value, so reordering the labels changes the
    /// meaning of data that is already saved.
    /// </summary>
    private ArrayList _hourList;

    public ChoiceConverter()
    {
        _hourList = new ArrayList
        {
            "MON",
            "TUE",
            "WED",
            "THU",
            "FRI",
        };
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
        return true;
    }

    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        var list = new List<int>();
        for (var i = 0; i < _hourList.Count; i++)
        {
            list.Add(i);
        }
        return new TypeConverter.StandardValuesCollection(list);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        if (sourceType == typeof(string))
        {
            return true;
        }
        return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context,
        System.Globalization.CultureInfo culture, object value)
    {
        if (value.GetType() == typeof(string))
        {
            var count = 0;
            foreach (var item in _hourList)
            {
                if (((string) item).Equals(value.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // Returns the index of the first label that matches. For example, "tue" gives
                    // 1.
                    return count;
                }
                count++;
            }
            // Text that matches no label gives 0, the first label, instead of failing.
            return 0;
        }
        return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value,
        Type destinationType)
    {
        if (destinationType == typeof(string) && !(value is string))
        {
            // DBNull shows as empty. Any other value that is not a string goes through
            // Convert.ToInt32 and is used as the list index, so a value outside 0 to 4 makes the
            // ArrayList indexer throw.
            if (value == DBNull.Value)
            {
                return string.Empty;
            }
            return _hourList[Convert.ToInt32(value)];
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
