/*
 * A hex-value dialog for a sensor id. It converts between the stored value and the one shown
 * through the DGPSensor inversion helpers, in both directions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class SensorIdDialog : HexValueForm
{
    private System.ComponentModel.IContainer components;

    public SensorIdDialog(IUdFailureLog iFailureLog)
        : base(iFailureLog)
    {
        InitializeComponent();
    }

    public SensorIdDialog(IUdFailureLog iFailureLog, Dictionary<string, int> iValues, string iTitle, IDbCommand iCommand, TypeMaker iTypeMaker, Action iOnChanged)
        : base(iFailureLog, iValues, iTitle, iCommand, iTypeMaker, iOnChanged)
    {
        InitializeComponent();
    }

    protected override string GetGUISensorID()
    {
        // A null field gives null instead of a formatted id.
        if (mFieldsData[StringTable.GetString2(908893002)] == null)
        {
            return null;
        }

        // The stored field is inverted for display and then put into a string-table format.
        return string.Format(StringTable.GetString2(908892704), ZENBEZA.ConfigurationControl.DGP.DGPSensor.GetInvertedToGUI((int)mFieldsData[StringTable.GetString2(908893002)]));
    }

    protected override int GetDBSensorID()
    {
        // The base class reads the value, and it is inverted back before it is returned.
        return ZENBEZA.ConfigurationControl.DGP.DGPSensor.GetInvertedToDB(base.GetDBSensorID());
    }

    protected override void Dispose(bool iDisposing)
    {
        if (iDisposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(iDisposing);
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(334, 250);
        this.Controls.Add(this.hexLabel);
        this.Controls.Add(this.hexTextBox);
        this.Margin = new Padding(3);
        this.Name = StringTable.GetString2(908888417);
        this.Controls.SetChildIndex(this.hexTextBox, 0);
        this.Controls.SetChildIndex(this.hexLabel, 0);
        this.Controls.SetChildIndex(this.hfLocationlbl, 0);
        this.Controls.SetChildIndex(this.hfLocationtxt, 0);
        this.Controls.SetChildIndex(this.hfDeviceTypelbl, 0);
        this.Controls.SetChildIndex(this.hfDeviceTypetxt, 0);
        this.Controls.SetChildIndex(this.Clear, 0);
        this.Controls.SetChildIndex(this.OKBtn, 0);
        this.Controls.SetChildIndex(this.sensorLabel, 0);
        this.Controls.SetChildIndex(this.sensorType, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
