/*
 * Opens a NewRecordForm for an output-related property and shows a row of related data as text.
 * EditValue resolves the record key from the bag's table data and the output index from the
 * property ID. It then runs the form modally and returns true. ToDisplayValue formats the first
 * row as a name line plus type, extended type and source lines, each mapped to an enum name
 * through the TypeMaker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SYTELOR.Config;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Configuration;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
internal sealed class RelatedTypeEditor : UITypeEditorDisplay {
    private readonly IUdFailureLog failureLog;
    internal RelatedTypeEditor(IUdFailureLog log) {
        failureLog = log;
    }
    public override bool GetPaintValueSupported(ITypeDescriptorContext context) {
        return false;
    }
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
        if (context == null) {
            return UITypeEditorEditStyle.None;
        }
        return UITypeEditorEditStyle.Modal;
    }
    public override object ToDisplayValue(List<object[]> rows, TypeMaker maker) {
        if (rows.Count <= 0) {
            return string.Empty;
        }
        return FormatRow(rows[0], maker);
    }
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
        // Without a grid context, a service provider or a selected object, base handling takes
        // over.
        if (context == null || provider == null || context.Instance == null) {
            return base.EditValue(provider, value);
        }
        PropBag bag = (PropBag)context.Instance;
        NewRecordForm form;
        TTableData tableData = bag.AdditionlData;
        PropertySpecDescriptor descriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
        int panelId = bag.PanelID;
        // The first key value must be a boxed int, or the unboxing cast throws.
        int rowId = (int)tableData.keyValuesList[0];
        // Returns the row ID itself when a row with that key exists, and 0 when none does.
        int recordKey = FindRowKey(bag.DBCommand.Connection, tableData, rowId);
        string propId = descriptor.GetPropId;
        // Only the last character of the property ID is parsed, so "Output3" gives 3 and "Out12"
        // gives 2.
        int outputIndex = Convert.ToInt32(propId.Substring(propId.Length - 1));
        form = new NewRecordForm(failureLog, panelId, recordKey, outputIndex, bag.DBCommand, bag.TypeEditor, bag.TypeMaker);
        try {
            // The two resource strings are passed as BindPanel's key and panel arguments.
            form.BindPanel(CultureResources.GetString("UD.MessageBox.InvalidLabelCaption"), CultureResources.GetString("EditOutputSettingDlg.OEXNotExist.Message"));
            form.ShowDialog();
            // The edit reports true whatever the dialog returned.
            value = true;
        } finally {
            form.Dispose();
        }
        return value;
    }
    private static int FindRowKey(IDbConnection connection, TTableData tableData, int rowId) {
        using (IDbCommand command = connection.CreateCommand()) {
            command.CommandText = "SELECT [" + tableData.tableName + "].[" + tableData.keyFieldName + "] FROM [" + tableData.tableName + "] WHERE [" + tableData.keyFieldName + "]=@RowID";
            command.AddParameter("@RowID", DbType.Int32).Value = rowId;
            return Convert.ToInt32(command.ExecuteScalar());
        }
    }
    /// <summary>
    /// Any failure, such as an unknown type name or an enum whose values are not int, yields an
    /// empty string. A value the enum does not define also yields an empty string.
    /// </summary>
    private static string GetEnumName(TypeMaker maker, string typeName, int value) {
        try {
            Type enumType = maker.GetDefType(typeName);
            int[] values = (int[])Enum.GetValues(enumType);
            string[] names = Enum.GetNames(enumType);
            int index = Array.IndexOf(values, value);
            if (index >= 0) {
                return names[index];
            }
        } catch (Exception) {
        }
        return string.Empty;
    }
    /// <summary>
    /// Reads columns 0, 2, 3 and 4: a name, two booleans mapped to 1 or 0, and a source code parsed
    /// from text; null columns count as empty or 0. For {"Pump", x, true, null, "2"}, the first
    /// line is "Pump". The next lines pair the name caption with XOType's name for 1, the type
    /// caption with ExtOutputType's name for 0, and the source caption with ExtOutputSource's name
    /// for 2.
    /// </summary>
    private static string FormatRow(object[] row, TypeMaker maker) {
        string name = row[0] != null ? row[0].ToString() : string.Empty;
        int outputType = row[2] != null ? (bool)row[2] ? 1 : 0 : 0;
        int extOutputType = row[3] != null ? (bool)row[3] ? 1 : 0 : 0;
        int source = row[4] != null ? int.Parse(row[4].ToString()) : 0;
        string nameCaption = CultureResources.GetString("EditOutputSettingDlg.Col.Name");
        string outputTypeName = GetEnumName(maker, "XOType", outputType);
        string typeCaption = CultureResources.GetString("EditOutputSettingDlg.Col.Type");
        string extOutputTypeName = GetEnumName(maker, "ExtOutputType", extOutputType);
        string sourceCaption = CultureResources.GetString("EditOutputSettingDlg.Col.Source");
        string sourceName = GetEnumName(maker, "ExtOutputSource", source);
        return name + "\n" + nameCaption + ":" + outputTypeName + "\n" + typeCaption + ":" + extOutputTypeName + "\n" + sourceCaption + ":" + sourceName;
    }
}
