/*
 * Read-only property-grid editor: it offers no edit button, returns any value unchanged, and
 * displays the first column of a single row as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;
using ZENBEZA.ConfigurationControl.Functions;

internal sealed class PassThroughEditor : UITypeEditorDisplay
{

    public PassThroughEditor()
        : base()
    {
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return UITypeEditorEditStyle.None;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        return value;
    }

    public override object ToDisplayValue(List<object[]> objArrs, TypeMaker TypeMaker)
    {
        // Zero rows or several rows both display as an empty string. Only exactly one row is
        // shown.
        if (objArrs.Count != 1)
        {
            return string.Empty;
        }
        return ToDisplayValue(objArrs[0]);
    }

    private static string ToDisplayValue(object[] objArr)
    {
        // A DBNull column shows as an empty string, because DBNull.ToString returns one.
        return objArr[0].ToString();
    }
}
