/*
 * Narrows the device property dialog to one indexed record of a configuration, so lookups,
 * creation and CDC4 refreshes all take recordIndex into account. TryGetRecordId binds the index as
 * a third parameter, EnsureRecord passes it among the extra values of a new record, and
 * RefreshDeviceRecord folds it into the id after resolving the panel through GetPanelIdentifier.
 * SaveChanges persists the selection, runs the command callback, refreshes and sets DialogResult
 * to OK. LoadLookupText separately fills a caller-owned cache mapping ids to text for a panel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class SingleRecordDialog : DevicePropertyDialog
{
    private int recordIndex;

    private System.ComponentModel.IContainer components;

    internal SingleRecordDialog(UdPluginApi.Utilities.IUdFailureLog disp, int _f_panelid, int rootNodeId, int recordIndex, int shedId, IDbCommand _dbCommand, TypeEditorClass te)
        : base(disp, _f_panelid, rootNodeId, shedId, _dbCommand, CDC4Devices.RelayCls, te)
    {
        this.Text = CultureResources.GetString("RELAYCONFIGURATION");
        this.recordIndex = recordIndex;
    }

    /// <summary>
    /// The selected UI name is passed as the node key to PersistSelection.
    /// </summary>
    protected override void SaveChanges()
    {
        PersistSelection(SelectedValue);
        GetCommandCallback()?.Invoke(Command);
        RefreshDeviceRecord(PanelId, DeviceTarget, recordIndex);
        this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Parameter names are a prefix plus the current id and parent column names, so they follow
    /// SetIdColumn and SetParentColumn; -1 stays in the out value when no row returns.
    /// </summary>
    protected override bool TryGetRecordId(string p_nodeData, out int p_dataRec)
    {
        p_dataRec = -1;
        string strCommand = string.Format(StringTable.GetString2(908874145), p_nodeData, GetIdColumn());
        Command.Parameters.Clear();
        Command.CommandText = strCommand;
        Command.AddParameter(StringTable.GetString2(908915826) + GetIdColumn(), DbType.Int32).Value = PanelId;
        Command.AddParameter(StringTable.GetString2(908915826) + GetParentColumn(), DbType.Int32).Value = ConfigId;
        Command.AddParameter(StringTable.GetString2(908874493), DbType.Int32).Value = recordIndex;

        object reObj = Command.ExecuteScalar();

        if (reObj == null) return false;

        p_dataRec = (int)reObj;

        return p_dataRec != 0;
    }

    /// <summary>
    /// Same lookup without the record index, using a fixed query text.
    /// </summary>
    protected bool TryGetFirstRecordId(string p_nodeData, out int p_dataRec)
    {
        p_dataRec = -1;
        string strCommand = StringTable.GetString2(908877258);
        Command.Parameters.Clear();
        Command.CommandText = strCommand;
        Command.AddParameter(StringTable.GetString2(908915826) + GetIdColumn(), DbType.Int32).Value = PanelId;
        Command.AddParameter(StringTable.GetString2(908915826) + GetParentColumn(), DbType.Int32).Value = ConfigId;

        object reObj = Command.ExecuteScalar();
        Command.Parameters.Clear();

        if (reObj == null) return false;

        p_dataRec = (int)reObj;

        return p_dataRec != 0;
    }

    protected override int EnsureRecord(string p_nodeData, string _uiName)
    {
        int p_dataId = 0;
        if (!TryGetRecordId(_uiName, out p_dataId))
        {
            TTreeDeviceData _nodeData = new TTreeDeviceData(p_nodeData, _uiName, GetIdColumn(), GetRecordTable(), GetParentColumn());
            // The new record's panel id comes from GetPanelIdentifier rather than PanelId, and the
            // callback runs before the refresh.
            _nodeData.PanelId = GetPanelIdentifier();

            Dictionary<string, object> extraValues = new Dictionary<string, object>();
            extraValues.Add(StringTable.GetString2(908911125), recordIndex);

            p_dataId = PropertyBuilders[p_nodeData].CreateNewRec(_nodeData, ConfigId, null, extraValues);

            GetCommandCallback()?.Invoke(Command);
            RefreshDeviceRecord(PanelId, DeviceTarget, recordIndex);
        }
        return p_dataId;
    }

    protected override void RefreshDeviceRecord(int _f_panelid, CDC4Devices lt, int rootNodeId)
    {
        // Both incoming ids are ignored: ConfigId 7 with recordIndex 3 gives 703, so ids stay
        // distinct per config only while recordIndex is 0 to 99.
        base.RefreshDeviceRecord(GetPanelIdentifier(), lt, ConfigId * 100 + recordIndex);
    }

    protected int GetPanelIdentifier()
    {
        string strCommand = StringTable.GetString2(908897025);
        Command.Parameters.Clear();
        Command.CommandText = strCommand;
        Command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = PanelId;
        // Convert.ToInt32 turns a null result into 0.
        return Convert.ToInt32(Command.ExecuteScalar());
    }

    internal static string LoadLookupText(IDbCommand dbCommand, int p_panelid, int key, TypeMaker tMaker, Dictionary<int, string> cache)
    {
        // Key -1 marks a finished load; it is added with a null value only after the second query
        // completes, so a failure in either query is swallowed and the next call queries again,
        // while the ContainsKey checks keep earlier entries from being duplicated or replaced.
        if (!cache.ContainsKey(-1))
        {
            string strCommand = StringTable.GetString2(908877526);
            dbCommand.CommandText = strCommand;
            dbCommand.Parameters.Clear();
            dbCommand.AddParameter(StringTable.GetString2(908897376), DbType.Int32).Value = p_panelid;

            StringBuilder text = new StringBuilder();
            try
            {
                foreach (object[] row in DBMgr.GetArray(dbCommand, strCommand))
                {
                    int rowId = Convert.ToInt32(row[0]);
                    // Each first-query row maps its id to text formatted from its first five
                    // columns; the builder is cleared per row so texts do not accumulate.
                    text.Append(string.Format(StringTable.GetString2(908874587), row[0], row[1]));
                    text.Append(string.Format(StringTable.GetString2(908874603), DeviceDataAccess.FormatMessage(row[2], row[3], row[4])));
                    if (!cache.ContainsKey(rowId))
                    {
                        cache.Add(rowId, text.ToString());
                    }
                    text.Clear();
                }
            }
            catch (Exception)
            {
            }

            strCommand = StringTable.GetString2(908874622);
            dbCommand.CommandText = strCommand;
            dbCommand.Parameters.Clear();
            dbCommand.AddParameter(StringTable.GetString2(908897376), DbType.Int32).Value = p_panelid;

            try
            {
                foreach (object[] row in DBMgr.GetArray(dbCommand, strCommand))
                {
                    int rowId = Convert.ToInt32(row[0]);
                    // Ids found only by the second query map to an empty string, which sets them
                    // apart from unknown keys, which return null.
                    if (!cache.ContainsKey(rowId))
                    {
                        cache.Add(rowId, string.Empty);
                    }
                }
                cache.Add(-1, null);
            }
            catch (Exception)
            {
            }
        }

        if (cache.ContainsKey(key))
        {
            return cache[key];
        }
        return null;
    }

    protected override void OnApplyClicked(object sender, EventArgs e)
    {
        SaveChanges();
        RefreshDeviceRecord(PanelId, DeviceTarget, recordIndex);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        // 
        // SingleRecordDialog
        // 
        this.ClientSize = new System.Drawing.Size(800, 450);
        this.Text = "Buildup control";
    }
}
