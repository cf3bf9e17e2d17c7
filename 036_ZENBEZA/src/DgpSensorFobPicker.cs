// The DGP sensor form with a location and a device-type field, written from its subclass HexValueForm (036, reached
// through TableSelectionEditor and FormValueEditor) on DGPSensor as 012's DgpSensorControl builds on it; HexValueForm
// hides both fields (PrepareSensorLayout, as 012's HideControls) and puts its hex number in their place.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZENBEZA.ConfigurationControl.DGP;

internal class DgpSensorFobPicker : DGPSensor
{
    private IContainer components;

    protected Label hfLocationlbl;
    protected TextBox hfLocationtxt;
    protected Label hfDeviceTypelbl;
    protected TextBox hfDeviceTypetxt;

    public DgpSensorFobPicker(IUdFailureLog failureLog)
        : base(failureLog)
    {
        InitializeComponent();
    }

    public DgpSensorFobPicker(IUdFailureLog failureLog, Dictionary<string, int> keyFields, string tableName, IDbCommand dbCommand, TypeMaker typeMaker, Action refreshItemGrid)
        : base(failureLog, dbCommand, typeMaker, keyFields, tableName)
    {
        InitializeComponent();
        mRefreshItemGrid = refreshItemGrid;
    }

    /// <summary>
    /// Hides the location and device-type fields and shrinks the form by their span, so a subclass
    /// can place its own field at the sensor type's position.
    /// </summary>
    protected internal void PrepareSensorLayout()
    {
        hfLocationlbl.Visible = false;
        hfLocationtxt.Visible = false;
        hfDeviceTypelbl.Visible = false;
        hfDeviceTypetxt.Visible = false;
        int first = hfLocationlbl.Location.Y;
        int last = hfDeviceTypetxt.Location.Y + hfDeviceTypetxt.Size.Height;
        Height -= last - first;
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
        hfLocationlbl = new Label();
        hfLocationtxt = new TextBox();
        hfDeviceTypelbl = new Label();
        hfDeviceTypetxt = new TextBox();
        SuspendLayout();
        hfLocationlbl.AutoSize = true;
        hfLocationlbl.Location = new System.Drawing.Point(12, 130);
        hfLocationlbl.Name = "hfLocationlbl";
        hfLocationtxt.Location = new System.Drawing.Point(15, 146);
        hfLocationtxt.Name = "hfLocationtxt";
        hfLocationtxt.ReadOnly = true;
        hfLocationtxt.TabIndex = 17;
        hfDeviceTypelbl.AutoSize = true;
        hfDeviceTypelbl.Location = new System.Drawing.Point(12, 170);
        hfDeviceTypelbl.Name = "hfDeviceTypelbl";
        hfDeviceTypetxt.Location = new System.Drawing.Point(15, 186);
        hfDeviceTypetxt.Name = "hfDeviceTypetxt";
        hfDeviceTypetxt.ReadOnly = true;
        hfDeviceTypetxt.TabIndex = 18;
        Controls.Add(hfLocationlbl);
        Controls.Add(hfLocationtxt);
        Controls.Add(hfDeviceTypelbl);
        Controls.Add(hfDeviceTypetxt);
        ResumeLayout(false);
        PerformLayout();
    }
}
