/*
 * Shows stored values as read-only text. The grid offers no editor, and a single data row is
 * joined into one string using a separator from the string table.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using ZalvaRel.Configuration;

internal sealed class ReadOnlyDisplayEditor : UITypeEditorDisplay
{
    public ReadOnlyDisplayEditor()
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

    public override object ToDisplayValue(List<object[]> data, TypeMaker typeMaker)
    {
        // Zero rows, or more than one, display as empty text.
        if (data.Count != 1)
        {
            return string.Empty;
        }
        return JoinValues(typeMaker, data[0]);
    }

    private string JoinValues(TypeMaker typeMaker, object[] values)
    {
        try
        {
            return string.Join(StringTable.GetString2(908902844), values);
        }
        catch (System.Exception)
        {
            // Any exception while joining yields empty text.
            return string.Empty;
        }
    }
}
