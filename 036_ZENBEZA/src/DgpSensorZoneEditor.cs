// The DGP sensor form with a configuration-type list (config_type), written from its subclass DgpSensorEditor (036,
// reached through DialogTypeEditor) on DGPSensor as 012's DgpSensorDialog builds on it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZENBEZA.ConfigurationControl.DGP;

internal class DgpSensorZoneEditor : DGPSensor
{
    /// <summary>
    /// The configuration-type enum the subclass fills Configuration from.
    /// </summary>
    protected Type mConfigType;

    protected ComboBox Configuration;

    private IContainer components;

    public DgpSensorZoneEditor(IUdFailureLog failureLog, Dictionary<string, int> keyFields, string tableName, IDbCommand dbCommand, TypeMaker typeMaker, Action refreshItemGrid)
        : base(failureLog, dbCommand, typeMaker, keyFields, tableName)
    {
        InitializeComponent();
        mRefreshItemGrid = refreshItemGrid;
    }

    protected override void AddFields()
    {
        mFieldsData.Add("config_type", null);
        base.AddFields();
    }

    protected override void ReadControlsData()
    {
        // An empty list leaves the stored configuration type as it is.
        if (Configuration.SelectedItem != null)
        {
            mFieldsData["config_type"] = Convert.ToInt32(Configuration.SelectedItem);
        }
        base.ReadControlsData();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        Configuration = new ComboBox();
        SuspendLayout();
        Configuration.DropDownStyle = ComboBoxStyle.DropDownList;
        Configuration.FormattingEnabled = true;
        Configuration.Location = new System.Drawing.Point(15, 127);
        Configuration.Name = "Configuration";
        Configuration.TabIndex = 15;
        Controls.Add(Configuration);
        ResumeLayout(false);
        PerformLayout();
    }
}
