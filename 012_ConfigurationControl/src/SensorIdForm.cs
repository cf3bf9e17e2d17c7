/*
 * Hex-id entry form whose sensor ids go through the DGPSensor inversion in both directions: the
 * stored value is inverted for display, and the base form's result is inverted before it is
 * written.
 */
using System;
using System.Collections.Generic;
using EvteTix.ConfigurationControl.DGP;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class SensorIdForm : HexIdEntryForm
{
    private System.ComponentModel.IContainer components;

    public SensorIdForm(IUdFailureLog errorLog, Dictionary<string, int> fieldsData
        , string typeID, System.Data.IDbCommand dbCommand, TypeMaker typeMaker, System.Action onServiceFun)
        : base(errorLog, fieldsData, typeID, dbCommand, typeMaker, onServiceFun)
    {
        InitializeComponent();
    }

    protected override string GetGUISensorID()
    {
        // The null check comes before the int cast, so a missing value yields null instead of a
        // cast failure.
        if (mFieldsData[Locale.KEY_SENSOR_ID] == null)
        {
            return null;
        }
        return string.Format("{0}", DGPSensor.GetInvertedToGUI((int)mFieldsData[Locale.KEY_SENSOR_ID]));
    }

    protected override int GetDBSensorID()
    {
        return DGPSensor.GetInvertedToDB(base.GetDBSensorID());
    }

    /// <summary>
    /// Disposes the designer container, then lets the base form release its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
                components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // SensorIdForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(334, 250);
        this.Controls.Add(this.hexIdLabel);
        this.Controls.Add(this.hexIdTextBox);
        this.Margin = new System.Windows.Forms.Padding(3);
        this.Name = "UIPropertyGridCustomizedActionGroup";
        this.Controls.SetChildIndex(this.hexIdTextBox, 0);
        this.Controls.SetChildIndex(this.hexIdLabel, 0);
        this.Controls.SetChildIndex(this.secondTypeCombo, 0);
        this.Controls.SetChildIndex(this.secondTypeLabel, 0);
        this.Controls.SetChildIndex(this.firstValueCombo, 0);
        this.Controls.SetChildIndex(this.secondValueCombo, 0);
        this.Controls.SetChildIndex(this.Clear, 0);
        this.Controls.SetChildIndex(this.OKBtn, 0);
        this.Controls.SetChildIndex(this.sensorLabel, 0);
        this.Controls.SetChildIndex(this.sensorType, 0);
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion
}
