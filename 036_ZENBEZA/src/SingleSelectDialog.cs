/*
 * A device property dialog for the SletMini device, with its caption read from culture resources.
 * The static LookupEnumName fills a caller-owned label-by-id dictionary from a stored procedure
 * once, then returns the label for a value. The constructor registers a value-changed callback
 * that runs a command when an "Enabled" boolean property has an empty value. SaveChanges persists
 * the selection and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.Configuration;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.Utilities.common;

internal sealed class SingleSelectDialog : DevicePropertyDialog
{
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// The procedure that the value-changed callback runs.
    /// </summary>
    string _idSetSelectCommand = "y_ds_setvaluewindow_mini_idlookup";

    #region Constructor
    /// <summary>
    /// The base receives the SletMini device constant; the callback is hooked up before the caption
    /// is set.
    /// </summary>
    internal SingleSelectDialog(IUdFailureLog err, Int32 length, Int32 maxLength, Int32 propertyIndex, IDbCommand selectCmdForDbTxns, TypeEditorClass typeMaker)
        : base(err, length, maxLength, propertyIndex, selectCmdForDbTxns, ZENBEZA.Utilities.common.CDC4Devices.SletMini, typeMaker)
    {
        ValueChangedCallback = SetOrBindDataSourceForCurrentValueControl;
        this.Text = CultureResources.GetString("SletMini_SLET_Comms_Retry_Window_caption");
    }
    #endregion
    #region Runtime methods
    //this method looks up the label of the current set value ID when opening the dialog
    internal static string LookupEnumName(
                                        IDbCommand dbSelectCmd,//command
                                        Int32 uniqueIDPropIdValue,//pro_id
                                        Int32 currentValue,//''
                                        Dictionary<int, string> valuesCombo)//SetValue
    {
        // Key -1 marks a dictionary that has already been loaded, so each dictionary queries the
        // DB at most once; -1 is added even after a failed query, so that query is not repeated.
        if (!valuesCombo.ContainsKey(-1))
        {
            const string sqlCmd = "y_ds_setvaluewindow_mini_idlookup";
            dbSelectCmd.CommandText = sqlCmd;
            dbSelectCmd.Parameters.Clear();
            dbSelectCmd.AddParameter("@vpro_id", DbType.Int32).Value = uniqueIDPropIdValue;
            try
            {
                var allRecords = (List<object[]>)ZalvaRel.Configuration.DBMgr.GetArray(dbSelectCmd, sqlCmd);
                foreach (object[] rec in allRecords)
                {
                    // Rows without exactly two columns are skipped. Column 0 is the label and
                    // column 1 the id; a null label becomes empty and a null id becomes 0. A
                    // duplicate id makes Add throw, which ends the loop inside the catch.
                    if (rec.Length == 2)
                    {
                        var label = (rec[0] != null) ? rec[0].ToString() : String.Empty;
                        var id = (rec[1] != null) ? int.Parse(rec[1].ToString()) : 0;
                        valuesCombo.Add(id, label);
                    }
                }
            }
            catch (Exception)
            {
            }
            valuesCombo.Add(-1, string.Empty);
        }
        // Unknown ids return an empty string, and so does -1.
        if (valuesCombo.ContainsKey(currentValue))
        {
            return valuesCombo[currentValue];
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// On a modal form, setting DialogResult closes it once the selection has been persisted.
    /// </summary>
    protected override void SaveChanges()
    {
        PersistSelection(SelectedValue);
        this.DialogResult = DialogResult.OK;
    }

    void SetOrBindDataSourceForCurrentValueControl(
        ZalvaRel.Configuration.PropertySpecDescriptor _psDescriptor,
        object p_val_value,
        string p_StrEnum)
    {
        if (p_StrEnum != "BooleanEnum")
        {
            return;
        }
        if (_psDescriptor.GetPropId.Contains("Enabled") && String.IsNullOrEmpty(p_val_value.ToString()))
        {
            var someID = _psDescriptor.GetPropId.Replace("Enabled", string.Empty);

            int value = 0;
            Int32 id = 0;
            this.TryGetRecordId("SetPointID", out id);
            if (int.TryParse(someID, out value))
            {
                Command.CommandText = _idSetSelectCommand;
                Command.Parameters.Clear();
                Command.AddParameter("@ID", DbType.Int32).Value = id;
                Command.AddParameter("@SetID", DbType.Int32).Value = value;
                Command.ExecuteNonQuery();
            }
        }
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the container that Dispose releases.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Text = "SingleSelectDialog";
    }
    #endregion
}
