/*
 * Sensor output dialog variant that puts a six-digit hexadecimal ID field where the row controls
 * were. The ID is loaded from and saved to the DGPN field, checked on OK before the base dialog
 * goes on, and appended to the generated name. Key presses in the field are filtered to hex
 * characters.
 */
using IXRIREL.Config;

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal class SensorIdDialog : SensorOutputForm
{
    private System.ComponentModel.IContainer components;
    protected System.Windows.Forms.TextBox IdTextBox;
    protected System.Windows.Forms.Label IdLabel;
    
    public SensorIdDialog(IUdFailureLog pLog, Dictionary<string, int> pAddValuesDict, string pFileName, IDbCommand pCommand, TypeMaker pTypeMaker, System.Action pActionOnServiceFun) 
        : base(pLog, pAddValuesDict, pFileName, pCommand, pTypeMaker, pActionOnServiceFun)
    {
        InitializeComponent();
        SetLayout();
        IdTextBox.MaxLength = 6;
    }

    private void SetLayout()
    {
        HideRowControls();

        Point labelPosition = GetSensorTypeLabelLocation();
        Point textboxPosition = GetSensorTypeTextLocation();

        // BoundsSpecified.Location moves the ID controls to the returned points and ignores the
        // zero width and height.
        IdLabel.SetBounds(labelPosition.X, labelPosition.Y, 0, 0, BoundsSpecified.Location);
        IdTextBox.SetBounds(textboxPosition.X, textboxPosition.Y, 0, 0, BoundsSpecified.Location);

        RelocateSensorType();
    }

    protected override void FillControls()
    {
        base.FillControls();

        mDGPTypeMin = 1;
        mDGPTypeMax = 1;

        if (mFieldsData["DGPN"] != null)
        {
            // Uppercase hex zero-padded to six digits, e.g. 255 shows as 0000FF.
            IdTextBox.Text = string.Format("{0:X6}", mFieldsData["DGPN"]);
        }
    }

    protected override void SetSensorTypes()
    {
        mAllSensorTypes = mTypeMaker.GetDefType("EP_EPCDownSencor");
    }

    protected override String GetGUISensorID()
    {
        if (mFieldsData["GSEN_GSEN"] == null)
        {
            return null;
        }
        // Unpadded uppercase hex with a 0x prefix, e.g. 26 gives 0x1A; null when the field has no
        // value.
        return string.Format("0x{0:X}", mFieldsData["GSEN_GSEN"]);
    }

    protected override void OnOKClick()
    {
        string datavalidationMessge = DataValidation();
        if (datavalidationMessge != string.Empty)
        {
            // Resetting DialogResult to None keeps the dialog open so the ID can be corrected.
            DialogResult = DialogResult.None;

            MessageBox.Show(this, datavalidationMessge, CultureResources.GetString("Caption"),
               MessageBoxButtons.OK, MessageBoxIcon.Hand,
               MessageBoxDefaultButton.Button1, 0);
        }
        else
        {
            base.OnOKClick();
        }
    }

    protected override void ReadControlsData()
    {
        // Six hex digits reach at most FFFFFF (16777215), which fits an int; Parse throws on empty
        // or non-hex text, which DataValidation rejects.
        mFieldsData["DGPN"] = Int32.Parse(IdTextBox.Text, NumberStyles.AllowHexSpecifier);
        base.ReadControlsData();
    }

    protected override void AddFields()
    {
        // DGPN starts with no value, so FillControls leaves the text box empty until a value is
        // set.
        mFieldsData.Add("DGPN", null);
        base.AddFields();
    }

    String DataValidation()
    {
        int value;
        // Char.IsDigit in the key filter also admits non-ASCII digits, which this hex parse
        // rejects, so both checks are needed.
        if (IdTextBox.Text.Length != 6
            || !Int32.TryParse(IdTextBox.Text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
        {
            IdTextBox.Focus();
            return CultureResources.GetString("EPCVARVAL_EXPECT");
        }
        return String.Empty;
    }

    protected override void AppendNameDetails(StringBuilder tName)
    {
        // Unpadded hex, e.g. 255 appends " (FF)".
        tName.AppendFormat(" ({0})", String.Format("{0:X}", mFieldsData["DGPN"]));
    }

    void OnlyEPCValueKeyPress(object sender, KeyPressEventArgs e)
    {
        // Upper-casing first lets a-f through and shows them as capitals; 8 is backspace, and
        // every other key is dropped.
        e.KeyChar = char.ToUpper(e.KeyChar);
        if (!Char.IsDigit(e.KeyChar) && e.KeyChar != 8
            && e.KeyChar != 'A' && e.KeyChar != 'B'
            && e.KeyChar != 'C' && e.KeyChar != 'D'
            && e.KeyChar != 'E' && e.KeyChar != 'F')
            e.Handled = true;
    }

    #region Dispose

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.IdTextBox = new System.Windows.Forms.TextBox();
        this.IdLabel = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // sensorLabel
        // 
        this.sensorLabel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        // 
        // sensorType
        // 
        this.sensorType.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        // 
        // IdTextBox
        // 
        this.IdTextBox.Location = new System.Drawing.Point(15, 221);
        this.IdTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
        this.IdTextBox.Name = "TBEPCOutletCode";
        this.IdTextBox.Size = new System.Drawing.Size(128, 20);
        this.IdTextBox.TabIndex = 21;
        this.IdTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnlyEPCValueKeyPress);
        // 
        // IdLabel
        // 
        this.IdLabel.AutoSize = true;
        this.IdLabel.Location = new System.Drawing.Point(12, 206);
        this.IdLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
        this.IdLabel.Name = "LblEPCOutletCode";
        this.IdLabel.Size = new System.Drawing.Size(77, 13);
        this.IdLabel.TabIndex = 22;
        this.IdLabel.Text = "EP Contents -  Outlet code";
        // 
        // CommDlgSensor
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(334, 250);
        this.Controls.Add(this.IdLabel);
        this.Controls.Add(this.IdTextBox);
        this.Margin = new System.Windows.Forms.Padding(3, 3, 3, 3);
        this.Name = "CommDlgSensor";
        this.Controls.SetChildIndex(this.IdTextBox, 0);
        this.Controls.SetChildIndex(this.IdLabel, 0);
        this.Controls.SetChildIndex(this.outputCombo, 0);
        this.Controls.SetChildIndex(this.outputLabel, 0);
        this.Controls.SetChildIndex(this.valueCombo, 0);
        this.Controls.SetChildIndex(this.secondValueCombo, 0);
        this.Controls.SetChildIndex(this.Clear, 0);
        this.Controls.SetChildIndex(this.OKBtn, 0);
        this.Controls.SetChildIndex(this.sensorLabel, 0);
        this.Controls.SetChildIndex(this.sensorType, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion Component Designer generated code

    #endregion Dispose
}
