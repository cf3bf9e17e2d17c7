/*
 * Property-grid editor for a range stored in four integer columns of one table row. EditValue
 * reads the row's current values and lets the user pick a start and end group and slot in a modal
 * form. It then writes the choice back into the same columns. The display text names the start and
 * end groups through one looked-up enum type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using EvteTix.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class TimeRangeEditor : UITypeEditorDisplay
{
    public override bool GetPaintValueSupported(ITypeDescriptorContext context) { return false; }
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return (context != null) ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None; }
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
            return base.EditValue(provider, value);

        PropBag bag = (PropBag)context.Instance;

        TTableData _TableData = bag.AdditionlData;
        var propDesc = (ZalvaRel.Configuration.PropertySpecDescriptor)context.PropertyDescriptor;

        int ColorMatrixId_;
        int ColorMappingId_;
        int TextId_;
        int ColorFontId_;

        // The bag's extra data names the table, its key column and the key; only the first key
        // value is used, and it must be an int.
        GetRowColorMatrix(bag.DBCommand, _TableData.tableName, _TableData.keyFieldName, (int)_TableData.keyValuesList[0],
                           out ColorMatrixId_, out ColorMappingId_, out TextId_, out ColorFontId_);

        // The form starts from the four stored values, passed in column order.
        RangeSelectForm cb = new RangeSelectForm(bag.TypeMaker,
                                                  ColorMatrixId_,
                                                  ColorMappingId_,
                                                  TextId_,
                                                  ColorFontId_) { StartPosition = System.Windows.Forms.FormStartPosition.CenterParent };
        if (cb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // Start group, start slot, end group and end slot are written in that order into
            // ColorMatrixId, ColorMappingId, TextId and ColorFontId, the columns read above. The
            // value then becomes 5; a cancel returns the incoming value.
            UpdateRowColor(bag.DBCommand, _TableData.tableName, _TableData.keyFieldName, (int)_TableData.keyValuesList[0], cb.GetStartGroup(), cb.GetStartSlot(), cb.GetEndGroup(), cb.GetEndSlot());
            value = 5;
        }
        return value;
    }

    private void UpdateRowColor(IDbCommand Command, string TableName, string KeyFieldName, int KeyId, int RowColorMatixId, int RowColorMappingId, int TextId, int ColorFontId)
    {
        // Table and key names come from the bag and are spliced into the text; the numbers are
        // interpolated as literals, not passed as parameters.
        string queryString = $@"UPDATE {TableName} SET ColorMatrixId={RowColorMatixId}," +
                                                         $@"ColorMappingId={RowColorMappingId}," +
                                                         $@"ColorFontId={ColorFontId}," +
                                                         $@"TextId={TextId} " +
                                                         $@"WHERE {KeyFieldName}={KeyId}";
        DBMgr.ModifyData(Command, queryString);
    }

    private void GetRowColorMatrix(IDbCommand Command, string TableName, string KeyFieldName, int KeyId, out int ColorMatrixId, out int ColorMappingId, out int TextId, out int ColorFontId)
    {
        string queryString = $@"SELECT ColorMatrixId,ColorMappingId,TextId,ColorFontId FROM {TableName} WHERE {KeyFieldName}={KeyId}";
        // Only the first row is read, and zero rows make the indexing throw.
        var _Vals = DBMgr.GetArray(Command, queryString);
        ColorMatrixId = Convert.ToInt32(_Vals[0][0]);
        ColorMappingId = Convert.ToInt32(_Vals[0][1]);
        TextId = Convert.ToInt32(_Vals[0][2]);
        ColorFontId = Convert.ToInt32(_Vals[0][3]);
    }

    private string GetStringFromArray(object[] rowData, TypeMaker TypeMaker)
    {
        // Columns 0 and 2 are named through the same enum type and columns 1 and 3 are passed raw,
        // so the format receives start slot, start name, end slot and end name.
        string StartName = Enum.GetName(TypeMaker.GetDefType(StringLookup.Lookup(653543867)), rowData[0]);
        string EndName = Enum.GetName(TypeMaker.GetDefType(StringLookup.Lookup(653543867)), rowData[2]);
        return string.Format(StringLookup.Lookup(653543808), rowData[1], StartName, rowData[3], EndName);
    }

    public override object ToDisplayValue(List<object[]> rowData, TypeMaker TypeMaker)
    {
        // An empty row list shows as an empty string.
        if (rowData.Count > 0) return GetStringFromArray(rowData[0], TypeMaker);
        return string.Empty;
    }
}
