/*
 * A property panel dialog tied to one panel number. The constructor reads the item's mode from
 * PanelItems. Record lookup queries Peripherals1553Data_Cbbm1553 by panel, item and panel number,
 * and a missing record is created through the panel's property builder. When the mode is 1,
 * loading a record makes eighteen listed properties read-only. Refreshing deletes the selected
 * panel's record, runs any after-command on the shared command and sets the dialog result to OK.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYTELOR.Config;
using SYTELOR.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Property panel dialog which finds or creates the record of a panel number and locks its fields when required.
/// </summary>
internal sealed class NewRecordForm : PropertyPanelForm
{
    /// <summary>
    /// Properties made read-only in OnRecordLoaded, but only when the mode is 1.
    /// </summary>
    private static readonly string[] LockedPropertyIds =
    {
        "LockedProperty01", "LockedProperty02", "LockedProperty03", "LockedProperty04", "LockedProperty05", "LockedProperty06",
        "LockedProperty07", "LockedProperty08", "LockedProperty09", "LockedProperty10", "LockedProperty11", "LockedProperty12",
        "LockedProperty13", "LockedProperty14", "LockedProperty15", "LockedProperty16", "LockedProperty17", "LockedProperty18"
    };

    /// <summary>
    /// Holds -1 when no PanelItems row matched. The result of TryReadMode is ignored, so with
    /// several rows this holds the first row's mode.
    /// </summary>
    private readonly int _mode;
    private readonly int _panelNumber;
    private System.ComponentModel.IContainer components;

    internal NewRecordForm(IUdFailureLog log, int panelId, int itemId, int panelNumber, IDbCommand command, TypeEditorClass typeEditor, TypeMaker typeMaker)
        : base(log, panelId, itemId, command, CDC4Devices.FBC, typeEditor, typeMaker)
    {
        // Uses a new command on the same connection, so the shared Command keeps its text and
        // parameters.
        TryReadMode(command.Connection, panelId, itemId, out _mode);
        _panelNumber = panelNumber;
        this.InitializeComponent();
        this.Text = CultureResources.GetString("NewRecordFormText");
    }

    protected override void RefreshPanel()
    {
        this.DeleteRecord(SelectedPanel);
        GetAfterCommand()?.Invoke(Command);
        DialogResult = DialogResult.OK;
    }

    protected override bool TryFindRecordId(string recordName, out int recordId)
    {
        recordId = 0;
        // Command is shared across queries, so earlier parameters must be cleared before these are
        // added.
        Command.Parameters.Clear();
        // recordName is not used; the record is identified by panel, item and panel number.
        Command.CommandText = "Select [Peripherals1553DataKey] from [Peripherals1553Data_Cbbm1553] Where [PanelId]=@panelId and [ItemId]=@itemId and [panelNumber]=@panelNumber";
        Command.AddParameter("@panelId", DbType.Int32).Value = PanelId;
        Command.AddParameter("@itemId", DbType.Int32).Value = ItemId;
        Command.AddParameter("@panelNumber", DbType.Int32).Value = _panelNumber;

        using (var reader = Command.ExecuteReader())
        {
            // No row means this panel number has no record yet, and recordId stays 0.
            if (!reader.Read())
            {
                return false;
            }

            // If several rows match, only the first key is returned.
            recordId = reader.GetInt32(0);
            return true;
        }
    }

    protected override int GetOrCreateRecordId(string panelName, string recordName)
    {
        if (TryFindRecordId(recordName, out var recordId))
        {
            return recordId;
        }

        PropertyBuilders.TryGetValue(panelName, out var builder);
        var deviceData = new TTreeDeviceData(panelName, recordName, GetTableName(), this.GetKeyFieldName(), GetParentFieldName())
        {
            PanelId = this.PanelId
        };

        // Passes the panel number and ItemId to the new record, so later lookups in
        // TryFindRecordId find it.
        recordId = builder.CreateNewRec(deviceData, _panelNumber, null, new Dictionary<string, object> { { "ItemId", ItemId } });
        return recordId;
    }

    protected override void OnRecordLoaded(PropertyBuilder builder, string recordName, int recordId)
    {
        // Any other mode, including -1 when the mode could not be read, leaves every property
        // editable.
        if (_mode != 1)
        {
            return;
        }

        var bag = builder.GetPropertyBag();
        foreach (var propertyId in LockedPropertyIds)
        {
            bag.SetReadOnly(propertyId, true);
        }
    }

    private static bool TryReadMode(IDbConnection connection, int panelId, int itemId, out int mode)
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText = "Select [Mode] from [PanelItems] Where [PanelId]=@panelId and [ItemId]=@itemId";
            command.AddParameter("@panelId", DbType.Int32).Value = panelId;
            command.AddParameter("@itemId", DbType.Int32).Value = itemId;

            using (var reader = command.ExecuteReader())
            {
                // The ordinal comes from the result schema, so it is available before the first
                // Read.
                var modeIndex = reader.GetOrdinal("Mode");
                if (!reader.Read())
                {
                    mode = -1;
                    return false;
                }

                mode = reader.GetInt32(modeIndex);
                // Returns true only for exactly one row. With two rows, mode takes the first row's
                // value and the method returns false.
                return !reader.Read();
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // InitializeComponent never assigns components, so this is null unless other code sets it.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        MainTabs.SuspendLayout();
        DetailsTab.SuspendLayout();
        this.SuspendLayout();
        OkButton.DialogResult = DialogResult.OK;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 461);
        this.Name = "NewRecordForm";
        this.Text = "NewRecordForm";
        MainTabs.ResumeLayout(false);
        DetailsTab.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
