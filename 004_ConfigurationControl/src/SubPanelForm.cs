/*
 * Edits one sub-panel of a panel: record lookups get a sub_panel filter, new rows get a sub_panel
 * value, and device type 22 is passed to the base form. Device-state entries go to the panel
 * number read from devices, with a combined sequence of Sequence * 100 + subPanel. A static helper
 * fills a caller-owned id-to-text lookup of the panel's devices, using key -1 to mark it as
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using BraleNix.Config;
using BraleNix.Utilities.common;

internal sealed class SubPanelForm : BasePropertyForm
{
    /// <summary>
    /// Sub-panel number: it filters lookups, is stored on new rows and is added to Sequence * 100
    /// for state entries.
    /// </summary>
    private int subPanel;

    internal SubPanelForm(IUdFailureLog failureLog, int deviceId, int panelId, int subPanelNumber,
        int sequence, IDbCommand theConnection, TypeEditorClass editor) : base(failureLog, deviceId,
        panelId, sequence, theConnection, (CDC4Devices) 22, editor)
    {
        this.Text = CultureResources.GetString("SubPanelEditorCaption");
        subPanel = subPanelNumber;
    }

    protected override void SaveChanges()
    {
        // Clears dependent records for the selected key, runs the after-command action and logs
        // state; DialogResult OK closes the form when it is shown modally.
        EnsureRecord(SelectedKey);
        GetAfterCommand()?.Invoke(DbCommand);
        UpdateDeviceState(PanelId, Cdc4Device, subPanel);
        this.DialogResult = DialogResult.OK;
    }

    protected override bool TryGetRecordId(string columnName, out int recordId)
    {
        recordId = -1;
        // The SQL names n directly, so the item-key parameter binds only while GetItemKey()
        // returns n; a non-zero value read gives true.
        string selectCommand = string.Format(
            "SELECT {0} FROM expanded_panel_type_levels_2_8 WHERE {1} = @{1} AND n = @n AND sub_panel = @sub_panel",
            columnName, GetParentKey());
        DbCommand.Parameters.Clear();
        DbCommand.CommandText = selectCommand;
        DbCommand.Parameters.Add(CreateParameter(DbCommand, string.Format("@{0}", GetParentKey()), DbType.Int32, PanelId));
        DbCommand.Parameters.Add(CreateParameter(DbCommand, string.Format("@{0}", GetItemKey()), DbType.Int32, Sequence));
        DbCommand.Parameters.Add(CreateParameter(DbCommand, "@sub_panel", DbType.Int32, subPanel));
        var result = DbCommand.ExecuteScalar();
        if (result == null)
        {
            return false;
        }

        recordId = (int) result;
        return recordId != 0;
    }

    protected bool TryGetPanelRecordId(string columnName, out int recordId)
    {
        recordId = -1;
        // Reads the panel-level row id without the sub_panel filter; the SQL names panel_id and n,
        // which match the default parent and item keys.
        string selectCommand = "SELECT id FROM expanded_panel_type_levels_2_8 WHERE panel_id = @panel_id AND n = @n";
        DbCommand.Parameters.Clear();
        DbCommand.CommandText = selectCommand;
        DbCommand.Parameters.Add(CreateParameter(DbCommand, string.Format("@{0}", GetParentKey()), DbType.Int32, PanelId));
        DbCommand.Parameters.Add(CreateParameter(DbCommand, string.Format("@{0}", GetItemKey()), DbType.Int32, Sequence));
        var result = DbCommand.ExecuteScalar();
        DbCommand.Parameters.Clear();
        if (result == null)
        {
            return false;
        }

        recordId = (int) result;
        return recordId != 0;
    }

    protected override int CreateRecord(string specCenter, string columnName)
    {
        int recordId = 0;
        if (!TryGetRecordId(columnName, out recordId))
        {
            // The new row gets the panel number from devices instead of PanelId, plus sub_panel in
            // the extra values.
            var deviceData = new TTreeDeviceData(specCenter, columnName, GetParentKey(), GetValueKey(), GetItemKey())
            {
                PanelId = GetPanelNumber()
            };
            var extraValues = new Dictionary<string, object>();
            extraValues.Add("sub_panel", subPanel);
            recordId = PropertyBuilders[specCenter].CreateNewRec(deviceData, Sequence, null, extraValues);
            GetAfterCommand()?.Invoke(DbCommand);
            UpdateDeviceState(PanelId, Cdc4Device, subPanel);
        }

        return recordId;
    }

    protected override void UpdateDeviceState(int panelId, CDC4Devices deviceType, int sequence)
    {
        // Ignores the passed panel and sequence: for Sequence 3 and sub-panel 2, the entry goes to
        // the panel number with sequence 302.
        base.UpdateDeviceState(GetPanelNumber(), deviceType, Sequence * 100 + subPanel);
    }

    protected int GetPanelNumber()
    {
        // Reads panel_panel of the devices row whose id is PanelId; a missing row gives 0 through
        // Convert.ToInt32 of null.
        string selectCommand = string.Format("SELECT panel_panel FROM devices WHERE id = @id");
        DbCommand.Parameters.Clear();
        DbCommand.CommandText = selectCommand;
        DbCommand.Parameters.Add(CreateParameter(DbCommand, "@id", DbType.Int32, PanelId));
        return Convert.ToInt32(DbCommand.ExecuteScalar());
    }

    internal static string LoadPanelLookup(IDbCommand command, int panelId, int key, TypeMaker specMaker,
        Dictionary<int, string> lookup)
    {
        // Key -1 is added only after both queries succeed, and later calls then skip the queries;
        // if the second query fails, -1 is left out and the next call queries again.
        if (!lookup.ContainsKey(-1))
        {
            string selectCommand = "SELECT n, nickname, type, subtype, model FROM devices WHERE panel_panel = @panel_id";
            command.CommandText = selectCommand;
            command.Parameters.Clear();
            command.Parameters.Add(CreateParameter(command, "@panel_id", DbType.Int32, panelId));
            var text = new StringBuilder();
            try
            {
                int id;
                foreach (object[] row in DBMgr.GetArray(command, selectCommand))
                {
                    id = Convert.ToInt32(row[0]);
                    // Each device becomes its n, nickname and formatted location, so id 5 named
                    // Lobby gives 5 Lobby followed by the location in brackets; the first text
                    // stored for an id is kept.
                    text.Append(string.Format("{0} {1}", row[0], row[1]));
                    text.Append(string.Format(" ({0})", DeviceDataAccess.FormatLocation(row[2], row[3], row[4])));
                    if (!lookup.ContainsKey(id))
                    {
                        lookup.Add(id, text.ToString());
                    }

                    text.Clear();
                }
            }
            catch (Exception)
            {
            }

            // Ids found only in panel_types get an empty text, so they are present but show
            // nothing.
            selectCommand = "SELECT n FROM panel_types WHERE panel = @panel_id";
            command.CommandText = selectCommand;
            command.Parameters.Clear();
            command.Parameters.Add(CreateParameter(command, "@panel_id", DbType.Int32, panelId));
            {
                int id;
                try
                {
                    foreach (object[] row in DBMgr.GetArray(command, selectCommand))
                    {
                        id = Convert.ToInt32(row[0]);
                        if (!lookup.ContainsKey(id))
                        {
                            lookup.Add(id, string.Empty);
                        }
                    }

                    lookup.Add(-1, null);
                }
                catch (Exception)
                {
                }
            }
        }

        // Unknown keys, and key -1 itself, return null.
        if (lookup.ContainsKey(key))
        {
            return lookup[key];
        }

        return null;
    }

    protected override void OnSaveClick(object sender, EventArgs e)
    {
        // The extra state entry goes through the sub-panel remapping of UpdateDeviceState.
        SaveChanges();
        UpdateDeviceState(PanelId, Cdc4Device, subPanel);
    }
}
