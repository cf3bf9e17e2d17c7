/*
 * Lets a property grid edit a time range kept in four columns of the PropBag's table row: Week,
 * Start_Day, End_Day and Start_Time. EditValue reads the four values for the first key, shows them
 * in a TimeRangeForm and writes them back only on OK. ToDisplayValue turns a row into start and
 * end text using SCH_START_END_MODE enum names.
 */
using ZENBEZA.Config;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class TableDataEditor : UITypeEditorDisplay
{
    public TableDataEditor()
    {
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context != null)
        {
            return UITypeEditorEditStyle.Modal;
        }

        return UITypeEditorEditStyle.None;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider svcprovider, object value)
    {
        if (context == null || svcprovider == null || context.Instance == null)
        {
            // Without a context, a service provider or an instance, the base overload handles the
            // edit and the database is not touched.
            return EditValue(svcprovider, value);
        }
        PropBag propbag = (PropBag)context.Instance;
        TTableData data = propbag.AdditionlData;
        PropertySpecDescriptor prop = (PropertySpecDescriptor)context.PropertyDescriptor;
        int startType;
        int startDay;
        int endType;
        int endDay;
        // Only the first key value is used, cast to int, so a multi-item selection edits just that
        // row.
        GetWeekNDays(propbag.DBCommand, data.tableName, data.keyFieldName, (int)data.keyValuesList[0], out startType, out startDay, out endType, out endDay);
        TimeRangeForm typeEditor = new TimeRangeForm(propbag.TypeMaker, startType, startDay, endType, endDay);

        typeEditor.StartPosition = FormStartPosition.CenterParent;
        if (typeEditor.ShowDialog() == DialogResult.OK)
        {
            SetWeekNDays(propbag.DBCommand, data.tableName, data.keyFieldName, (int)data.keyValuesList[0], typeEditor.StartType(), typeEditor.StartDay(), typeEditor.EndType(), typeEditor.EndDay());
            // On cancel, the original value is returned unchanged.
            value = 5;
        }
        return value;
    }

    private void SetWeekNDays(IDbCommand cmd, string tableName, string keyFieldName, int itemId, int startType, int startDay, int endType, int endDay)
    {
        // The arguments go into the columns in the same order GetWeekNDays reads them back: start
        // type to Week, start day to Start_Day, end type to End_Day and end day to Start_Time.
        // This keeps a read-edit-write round trip consistent. The table and key names are
        // formatted straight into the SQL.
        string query = string.Format("UPDATE {0} SET Week = {1},Start_Day = {2},End_Day = {3},Start_Time = {4} Where {5} = {6}",
            tableName, startType, startDay, endType, endDay, keyFieldName, itemId);
        DBMgr.ModifyData(cmd, query);
    }

    private void GetWeekNDays(IDbCommand cmd, string tableName, string keyFieldName, int itemId, out int startType, out int startDay, out int endType, out int endDay)
    {
        // Placeholder {0} is the item id even though it sits last in the SQL. At least one row is
        // required, because dataArray[0] is read without a check.
        string query = string.Format("SELECT Week, Start_Day, End_Day, Start_Time FROM {1} Where {2} = {0}", itemId, tableName, keyFieldName);

        var dataArray = DBMgr.GetArray(cmd, query);

        startType = Convert.ToInt32(dataArray[0][0]);
        startDay = Convert.ToInt32(dataArray[0][1]);
        endType = Convert.ToInt32(dataArray[0][2]);
        endDay = Convert.ToInt32(dataArray[0][3]);
    }

    private string GetString(object[] item, TypeMaker typemaker)
    {
        string strStart = Enum.GetName(typemaker.GetDefType("SCH_START_END_MODE"), item[0]);
        string strEnd = Enum.GetName(typemaker.GetDefType("SCH_START_END_MODE"), item[2]);
        // For a row {a, 5, b, 10} the text is "5" plus a's enum name, a space, "10-" and b's enum
        // name. A value with no enum name adds nothing after its number.
        return string.Format("{0}{1} {2}-{3}", item[1], strStart, item[3], strEnd);
    }

    public override object ToDisplayValue(System.Collections.Generic.List<object[]> DBvalues, TypeMaker typeMaker)
    {
        if (DBvalues.Count > 0)
        {
            return GetString(DBvalues[0], typeMaker);
        }
        return string.Empty;
    }
}
