/*
 * Schedule property form with three tabs, general, time frames and special days, each showing a
 * PropertyGrid that BindPropertyGrids binds to its own table key. The save button starts disabled
 * and SaveChanges writes nothing. LoadDescriptionText returns the device id text assigned to a
 * schedule sequence for a panel.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BraleNix.Utilities.common;
using ZalvaRel.Configuration;

internal sealed class TabbedPropertiesDialog : BasePropertyForm
{
    private IContainer components;
    private TabPage tbpTimeFrames;
    private TabPage tbpSpecialDays;
    private PropertyGrid pgTimeFrames;
    private PropertyGrid pgSpecialDays;

    #region Constructors

    internal TabbedPropertiesDialog(UdPluginApi.Utilities.IUdFailureLog failureLog, int idPanel, int idIndex, int selectedSchDbId, IDbCommand dataCommand, TypeEditorClass propertiesEditor)
        : base(failureLog, idPanel, idIndex, selectedSchDbId, dataCommand, CDC4Devices.Schedule, propertiesEditor)
    {
        InitializeComponent();

        Text = BraleNix.Config.CultureResources.GetString("ScheduleTimeAssign");
        SaveButton.Enabled = false;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Method that returns a String with the device assigned to the queried schedule.
    /// </summary>
    /// <param name="dataCommand"></param>
    /// <param name="idPanel"></param>
    /// <param name="idIndex"></param>
    /// <returns></returns>
    internal static String LoadDescriptionText(IDbCommand dataCommand, Int32 idPanel, Int32 idIndex)
    {
        // Three scalar queries read id_device, id_zone and T_Name for the panel and seq, and `as
        // string` turns any non-string result into null. The result is empty when all three are
        // blank, a zone of "0" counting as blank. Otherwise only id_device is returned, so a null
        // device with zone "3" still gives an empty string. Any exception also gives an empty
        // string.
        string result;
        const string idDeviceQuery = "SELECT id_device FROM schedules_assignations WHERE id_panel=@panelid AND seq=@idindex";
        const string idDeviceNameQuery = "SELECT T_Name FROM schedules_assignations WHERE id_panel=@panelid AND seq=@idindex";
        const string idZoneQuery = "SELECT id_zone FROM schedules_assignations WHERE id_panel=@panelid AND seq=@idindex";

        try
        {
            dataCommand.CommandText = idDeviceQuery;
            // The parameters are rebuilt for each query because the shared command gets new text
            // and a cleared collection each time.
            dataCommand.Parameters.Clear();
            dataCommand.Parameters.Add(CreateParameter(dataCommand, "@panelid", DbType.Int32, idPanel));
            dataCommand.Parameters.Add(CreateParameter(dataCommand, "@idindex", DbType.Int32, idIndex));
            var idDevice = dataCommand.ExecuteScalar() as string;
            dataCommand.CommandText = idZoneQuery;
            dataCommand.Parameters.Clear();
            dataCommand.Parameters.Add(CreateParameter(dataCommand, "@panelid", DbType.Int32, idPanel));
            dataCommand.Parameters.Add(CreateParameter(dataCommand, "@idindex", DbType.Int32, idIndex));
            var idZone = dataCommand.ExecuteScalar() as string;
            dataCommand.CommandText = idDeviceNameQuery;
            dataCommand.Parameters.Clear();
            dataCommand.Parameters.Add(CreateParameter(dataCommand, "@panelid", DbType.Int32, idPanel));
            dataCommand.Parameters.Add(CreateParameter(dataCommand, "@idindex", DbType.Int32, idIndex));
            var idDeviceName = dataCommand.ExecuteScalar() as string;

            if (string.IsNullOrWhiteSpace(idDevice) && (string.IsNullOrWhiteSpace(idZone) || idZone.Equals("0")) && string.IsNullOrWhiteSpace(idDeviceName))
                result = string.Empty;
            else
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(idDevice);
                result = sb.ToString();
            }
        }
        catch (System.Exception)
        {
            result = string.Empty;
        }

        return result;
    }

    /// <summary>
    /// This must run after construction, since InitializeComponent creates pgTimeFrames and
    /// pgSpecialDays; the base Grid is bound to "schedules" with the "ScheduleGeneral" key.
    /// </summary>
    internal void BindPropertyGrids()
    {
        BindPropertyGrid("schedules", "ScheduleGeneral", Grid);
        BindPropertyGrid("schedules_time", "ScheduleTimeFrames", pgTimeFrames);
        BindPropertyGrid("schedules_special", "ScheduleSpecialDays", pgSpecialDays);
    }

    #endregion

    #region Overridden methods

    /// <summary>
    /// Left empty, so saving from this form writes nothing to the database.
    /// </summary>
    protected override void SaveChanges()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    /// <summary>
    /// Adds the two tab pages to the base MainTabs. SetChildIndex(x, 0) moves each control to the
    /// front in turn, so calling it for SpecialDays, then TimeFrames, then DetailsTab leaves the
    /// order General, TimeFrames, SpecialDays. Layout is suspended on every container until all the
    /// sizes are set.
    /// </summary>
    private void InitializeComponent()
    {
        this.tbpTimeFrames = new System.Windows.Forms.TabPage();
        this.pgTimeFrames = new System.Windows.Forms.PropertyGrid();
        this.tbpSpecialDays = new System.Windows.Forms.TabPage();
        this.pgSpecialDays = new System.Windows.Forms.PropertyGrid();
        this.MainTabs.SuspendLayout();
        this.DetailsTab.SuspendLayout();
        this.tbpTimeFrames.SuspendLayout();
        this.tbpSpecialDays.SuspendLayout();
        this.SuspendLayout();
        // 
        // MainTabs
        // 
        this.MainTabs.Controls.Add(this.tbpTimeFrames);
        this.MainTabs.Controls.Add(this.tbpSpecialDays);
        this.MainTabs.Size = new System.Drawing.Size(560, 548);
        this.MainTabs.Controls.SetChildIndex(this.tbpSpecialDays, 0);
        this.MainTabs.Controls.SetChildIndex(this.tbpTimeFrames, 0);
        this.MainTabs.Controls.SetChildIndex(this.DetailsTab, 0);
        // 
        // DetailsTab
        // 
        this.DetailsTab.Size = new System.Drawing.Size(552, 522);
        this.DetailsTab.Text = BraleNix.Config.CultureResources.GetString("General");
        // 
        // SaveButton
        // 
        this.SaveButton.Enabled = false;
        this.SaveButton.Location = new System.Drawing.Point(493, 573);
        // 
        // ConfirmButton
        // 
        this.ConfirmButton.Location = new System.Drawing.Point(412, 573);
        // 
        // Grid
        // 
        this.Grid.Size = new System.Drawing.Size(546, 516);
        // 
        // tbpTimeFrames
        // 
        this.tbpTimeFrames.Controls.Add(this.pgTimeFrames);
        this.tbpTimeFrames.Location = new System.Drawing.Point(4, 22);
        this.tbpTimeFrames.Name = "tbpTimeFrames";
        this.tbpTimeFrames.Padding = new System.Windows.Forms.Padding(3);
        this.tbpTimeFrames.Size = new System.Drawing.Size(552, 522);
        this.tbpTimeFrames.TabIndex = 1;
        this.tbpTimeFrames.Text = BraleNix.Config.CultureResources.GetString("TimeFrames");
        this.tbpTimeFrames.UseVisualStyleBackColor = true;
        // 
        // pgTimeFrames
        // 
        this.pgTimeFrames.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pgTimeFrames.LineColor = System.Drawing.SystemColors.ControlDark;
        this.pgTimeFrames.Location = new System.Drawing.Point(3, 3);
        this.pgTimeFrames.Name = "pgTimeFrames";
        this.pgTimeFrames.Size = new System.Drawing.Size(546, 516);
        this.pgTimeFrames.TabIndex = 0;
        // 
        // tbpSpecialDays
        // 
        this.tbpSpecialDays.Controls.Add(this.pgSpecialDays);
        this.tbpSpecialDays.Location = new System.Drawing.Point(4, 22);
        this.tbpSpecialDays.Name = "tbpSpecialDays";
        this.tbpSpecialDays.Padding = new System.Windows.Forms.Padding(3);
        this.tbpSpecialDays.Size = new System.Drawing.Size(552, 522);
        this.tbpSpecialDays.TabIndex = 2;
        this.tbpSpecialDays.Text = BraleNix.Config.CultureResources.GetString("SpecialDays");
        this.tbpSpecialDays.UseVisualStyleBackColor = true;
        // 
        // pgSpecialDays
        // 
        this.pgSpecialDays.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pgSpecialDays.LineColor = System.Drawing.SystemColors.ControlDark;
        this.pgSpecialDays.Location = new System.Drawing.Point(3, 3);
        this.pgSpecialDays.Name = "pgSpecialDays";
        this.pgSpecialDays.Size = new System.Drawing.Size(546, 516);
        this.pgSpecialDays.TabIndex = 0;
        // 
        // TabbedPropertiesDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 608);
        this.Name = "TabbedPropertiesDialog";
        this.Text = "Schedule";
        this.MainTabs.ResumeLayout(false);
        this.DetailsTab.ResumeLayout(false);
        this.tbpTimeFrames.ResumeLayout(false);
        this.tbpSpecialDays.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
