/*
 * Modal property-grid editor for the value entries of the selected table rows. EditValue loads the
 * panel's value labels and, when the current value is not empty, the entries of the first key. It
 * shows PropertyEditorForm with both lists, and on OK rewrites the entries for every key in the
 * property bag. A FormatException is logged, reported in a message box, and the incoming value is
 * returned unchanged. ToDisplayValue joins the rows into one string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

using ZalvaRel.Configuration;
using UdPluginApi.Utilities;
using EvteTix.Config;

internal sealed class ConfigTableEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog mErrorLog;

    internal ConfigTableEditor(IUdFailureLog errorLog)
    {
        mErrorLog = errorLog;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// With no context the grid offers no edit button; with one, it opens a modal dialog.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
        {
            return UITypeEditorEditStyle.None;
        }

        return UITypeEditorEditStyle.Modal;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context,
        IServiceProvider provider, object value)
    {
        try
        {
            // The base editor handles the call when any of these is missing, so the casts below
            // always have a context and instance.
            if (context == null || provider == null || context.Instance == null)
            {
                return base.EditValue(provider, value);
            }

            // These casts expect the grid to be bound to a PropBag with PropertySpecDescriptor
            // properties; an InvalidCastException is not caught by the handler below.
            PropBag propBagData = (PropBag)context.Instance;
            PropertySpecDescriptor propertySpec = (PropertySpecDescriptor)context.PropertyDescriptor;
            List<ValueLabel> valueLabels = new List<ValueLabel>();
            List<KeyValueEntry> entries = new List<KeyValueEntry>();

            int controllerType = RetriveControllerType(propBagData);
            LoadValues(valueLabels, entries, propBagData.AdditionlData.keyValuesList
                , propBagData.DBCommand, value, propBagData.PanelID);

            PropertyEditorForm editorForm = new PropertyEditorForm(valueLabels, entries, controllerType
                , propBagData.DBCommand, propBagData.TypeEditor)
            {
                StartPosition = FormStartPosition.CenterParent
            };
            if (editorForm.ShowDialog() == DialogResult.OK)
            {
                SaveValues(editorForm.GetValues(), propBagData.AdditionlData.keyValuesList, propBagData.DBCommand);
                // After saving, the boxed integer 1 is handed back as the new value, and
                // RefreshProperties.All makes the grid redraw its properties.
                value = 1;
            }

            return value;
        }
        catch (FormatException ex)
        {
            if (mErrorLog.LogOn)
            {
                mErrorLog.Write(string.Format("{0}: {1}", context, ex));
            }
            MessageBox.Show(CultureResources.GetString("ConfigureReaderError"),
                CultureResources.GetString("Err_ATS150_ErrorMsg"),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return value;
        }
    }

    /// <summary>
    /// Fills the two lists passed in by the caller; label rows need int, int and string in columns
    /// 0 to 2.
    /// </summary>
    private void LoadValues(List<ValueLabel> valueLabels, List<KeyValueEntry> entries, IList<long> keyValues
        , IDbCommand dbCmd, object value, int panelId)
    {
        string labelQuery = string.Format("VALUE_LABELS_QUERY {0}", panelId);
        foreach (object[] row in DBMgr.GetArray(dbCmd, labelQuery))
        {
            ValueLabel label = new ValueLabel((int)row[0], (int)row[1], (string)row[2]);
            valueLabels.Add(label);
        }

        // value must not be null here. An empty value string leaves only the labels loaded and no
        // entries.
        if (value.ToString().Length == 0)
        {
            return;
        }

        // Needs at least one key value; only the first key's entries are read, while SaveValues
        // writes to every key.
        string entryQuery = string.Format("VALUE_ENTRIES_QUERY {0}", keyValues[0]);
        foreach (object[] row in DBMgr.GetArray(dbCmd, entryQuery))
        {
            KeyValueEntry entry = new KeyValueEntry((int)row[0], (string)row[1]);
            entries.Add(entry);
        }
    }

    private void SaveValues(List<KeyValueEntry> entries, IList<long> keyValues, IDbCommand dbCmd)
    {
        foreach (long keyValue in keyValues)
        {
            int id = (int)keyValue;
            string deleteSql = string.Format("DELETE_VALUE_ENTRIES_QUERY {0}", id);
            DBMgr.ModifyData(dbCmd, deleteSql);

            foreach (KeyValueEntry entry in entries)
            {
                IDbDataParameter parameter = dbCmd.CreateParameter();
                parameter.DbType = DbType.String;
                parameter.ParameterName = "@Value";
                parameter.Value = entry.Text;
                dbCmd.Parameters.Add(parameter);
                string insertSql = string.Format("INSERT_VALUE_ENTRY_QUERY {0} {1}", id, entry.Id);
                DBMgr.ModifyData(dbCmd, insertSql);
                // The parameter is cleared after each insert, so the next insert does not carry a
                // second @Value.
                dbCmd.Parameters.Clear();
            }
        }
    }

    /// <summary>
    /// The first property whose id matches case-insensitively decides; 1 is returned when none
    /// matches.
    /// </summary>
    private int RetriveControllerType(PropBag propBag)
    {
        foreach (var item in propBag.PropertySpecList)
        {
            if(item.Id.Equals("CONF_CONTROLLER_TYPE", StringComparison.InvariantCultureIgnoreCase))
            {
                return Convert.ToInt32(item.Value);
            }
        }
        return 1;
    }

    /// <summary>
    /// Stops at the first row whose column 0 is DBNull. The format places columns 0, 1 and 2 in
    /// that order, with no separator between rows: row (7, "-", "A") gives "7-A".
    /// </summary>
    public override object ToDisplayValue(System.Collections.Generic.List<object[]> list,
        TypeMaker typeMaker)
    {
        StringBuilder rltStr = new StringBuilder();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i][0] is DBNull) { break; }

            rltStr.Append(String.Format("{0}{2}{1}", list[i][0], list[i][2], list[i][1]));
        }

        return rltStr.ToString();
    }
}
