/*
 * A property-grid editor that shows a value list as text and offers no editing: it has no paint
 * box, its edit style is None, and EditValue hands the value back unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

internal sealed class ValueListDisplayEditor : ZalvaRel.Configuration.UITypeEditorDisplay
{
    public ValueListDisplayEditor() : base() { }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context) { return false; }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.None; }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return value; }

    /// <summary>
    /// Only a list of exactly one row is shown, as the text of its first cell; zero or several rows
    /// show an empty string.
    /// </summary>
    public override object ToDisplayValue(List<object[]> value, ZalvaRel.Configuration.TypeMaker itemsTypeInfo)
    {
        if (value.Count != 1) return string.Empty;
        return FormatFirstValue(value[0]);
    }

    private static string FormatFirstValue(object[] row)
    {
        return row[0].ToString();
    }
}
