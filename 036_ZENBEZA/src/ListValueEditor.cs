/*
 * Property-grid editor that lets the user edit the external ids linked to the selected device
 * records. EditValue loads the panel's linked tables and the first record's current ids through
 * LoadLabels and shows them in a ConfigPropertyForm. On OK it writes the form's values back with
 * SaveLabels for every key of the record. ToDisplayValue renders query rows as the text the grid
 * shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using ZENBEZA.Config;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class ListValueEditor : UITypeEditorDisplay
{
    private readonly IUdFailureLog failureLog;

    internal ListValueEditor(IUdFailureLog failureLog)
    {
        this.failureLog = failureLog;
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
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Returns 1 after a confirmed save and the incoming value otherwise. The incoming value is
        // also returned after a FormatException, which is logged when logging is on and shown to
        // the user.
        object result;
        try
        {
            if (context == null || provider == null || context.Instance == null)
            {
                result = base.EditValue(provider, value);
            }
            else
            {
                PropBag propBag = (PropBag)context.Instance;
                PropertySpecDescriptor propertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
                List<PortLabel> portLabels = new List<PortLabel>();
                List<KeyLabelPair> keyLabels = new List<KeyLabelPair>();
                int tableId = this.GetTableId(propBag);
                this.LoadLabels(portLabels, keyLabels, propBag.AdditionlData.keyValuesList, propBag.DBCommand, value, propBag.PanelID);
                ConfigPropertyForm form = new ConfigPropertyForm(portLabels, keyLabels, tableId, propBag.DBCommand, propBag.TypeEditor);
                form.StartPosition = FormStartPosition.CenterParent;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.SaveLabels(form.GetSavedValues(), propBag.AdditionlData.keyValuesList, propBag.DBCommand);
                    value = 1;
                }
                result = value;
            }
        }
        catch (FormatException ex)
        {
            if (this.failureLog.LogOn)
            {
                this.failureLog.Write(string.Format(CultureInfo.CurrentCulture, Resources.EditValueCatchFormatLogText, new object[]
                    {
                        context,
                        ex
                    }));
            }
            MessageBox.Show(CultureResources.GetString("TNSModeInfoEditor_EditValue_NotNumber"), CultureResources.GetString("WIP_001"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            result = value;
        }
        return result;
    }

    /// <summary>
    /// Fills ports with every table row linked to panelId, ordered by link_tbl_id, and fills labels
    /// with the ext_id rows of the first key's device. The label query is skipped when the current
    /// grid value prints as empty, so the form then opens with no ids.
    /// </summary>
    private void LoadLabels(List<PortLabel> ports, List<KeyLabelPair> labels, IList<long> keys, IDbCommand command, object deviceName, int panelId)
    {
        string sql = string.Format(CultureInfo.CurrentCulture, "SELECT link_pnl_id, link_tbl_id, tbl_name FROM VMUTableDef WHERE link_pnl_id = {0} ORDER BY link_tbl_id", panelId);
        foreach (object[] row in DBMgr.GetArray(command, sql))
        {
            PortLabel portLabel = new PortLabel((int)row[0], (int)row[1], (string)row[2]);
            ports.Add(portLabel);
        }
        if (deviceName.ToString().Length == 0)
        {
            return;
        }
        string sql2 = string.Format(CultureInfo.CurrentCulture, "Select device_id, ext_id from VMUDeviceDef where device_id = {0}", keys[0]);
        foreach (object[] row2 in DBMgr.GetArray(command, sql2))
        {
            KeyLabelPair keyLabelPair = new KeyLabelPair((int)row2[0], (string)row2[1]);
            labels.Add(keyLabelPair);
        }
    }

    /// <summary>
    /// Replaces the stored ids of each key's device: all of its VMUDeviceDef rows are deleted, then
    /// one row is inserted per label. Only each pair's Label is written, so every key receives the
    /// same set. Example: keys 7 and 9 with labels A and B leave rows (7,A), (7,B), (9,A) and
    /// (9,B).
    /// </summary>
    private void SaveLabels(List<KeyLabelPair> labels, IList<long> keys, IDbCommand command)
    {
        foreach (long key in keys)
        {
            IDbDataParameter dbDataParameter;
            int deviceId = (int)key;
            string commandText = string.Format(CultureInfo.CurrentCulture, "DELETE VMUDeviceDef WHERE device_id = {0}", deviceId);
            DBMgr.ModifyData(command, commandText);
            foreach (KeyLabelPair keyLabelPair
                in labels)
            {
                dbDataParameter = command.CreateParameter();
                dbDataParameter.DbType = DbType.String;
                dbDataParameter.ParameterName = "p0";
                dbDataParameter.Value = keyLabelPair.Label;
                // The label goes in as @p0 while the device id is formatted into the text. The
                // parameter is cleared after each insert because the same command object is reused
                // for every statement.
                command.Parameters.Add(dbDataParameter);
                string commandText2 = string.Format(CultureInfo.CurrentCulture, "INSERT INTO VMUDeviceDef(device_id, ext_id) VALUES ({0}, @p0)", deviceId);
                DBMgr.ModifyData(command, commandText2);
                command.Parameters.Clear();
            }
        }
    }

    /// <summary>
    /// Returns the integer value of the cbBobTable property, matched without regard to case, or 1
    /// when the bag has no such property.
    /// </summary>
    private int GetTableId(PropBag propBag)
    {
        foreach (PropertySpec propertySpec in propBag.PropertySpecList)
        {
            if (propertySpec.Id.Equals("cbBobTable", StringComparison.InvariantCultureIgnoreCase))
            {
                return Convert.ToInt32(propertySpec.Value);
            }
        }
        return 1;
    }

    /// <summary>
    /// Concatenates columns 0, 2 and 1 of each row, separated by commas within a row and with
    /// nothing between rows. It stops at the first row whose column 0 is DBNull. Example: rows (5,
    /// a, b) and (6, c, d) give "5,b,a6,d,c".
    /// </summary>
    public override object ToDisplayValue(List<object[]> rows, TypeMaker typeMaker)
    {
        var s = new StringBuilder();

        for (int count = 0; count < rows.Count; count++)
        {
            if (rows[count][0] is DBNull)
            {
                break;
            }
            s.Append(($"{rows[count][0]},{rows[count][2]},{rows[count][1]}"));
        }
        return s.ToString();
    }
}
