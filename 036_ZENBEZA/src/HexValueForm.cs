/*
 * Extends the base sensor picker dialog with a six-digit hexadecimal number stored under the
 * DGP_NUM field. AddFields registers the field, and FillControls shows the stored integer as six
 * uppercase hex digits. The key-press filter limits typing to hex digits and backspace. On OK,
 * ValidateData must pass before the base OK handling runs. ReadControlsData then parses the text
 * back into an integer before the base reads its own controls.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using ZENBEZA.Config;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal class HexValueForm : DgpSensorFobPicker
{
    private IContainer components;
    protected System.Windows.Forms.TextBox hexTextBox;
    protected System.Windows.Forms.Label hexLabel;

    public HexValueForm(IUdFailureLog udFailureLog)
      : base(udFailureLog)
    {
        InitializeComponent();
    }

    public HexValueForm(IUdFailureLog udFailureLog, System.Collections.Generic.Dictionary<string, int> parameters, string iconsPath, IDbCommand cmd, TypeMaker typeMaker, Action action)
      : base(udFailureLog, parameters, iconsPath, cmd, typeMaker, action)
    {
        InitializeComponent();
        InitializeComponentNew();
        // Only this constructor caps the box at six characters, which is the exact length
        // ValidateData demands.
        hexTextBox.MaxLength = 6;
    }

    private void InitializeComponentNew()
    {
        // The hex label and box take the positions reported for the sensor-type label and text,
        // and RelocateSensorType is called only after that.
        PrepareSensorLayout();
        System.Drawing.Point poS = base.GetSensorTypeLabelLocation();
        System.Drawing.Point poS3 = base.GetSensorTypeTextLocation();
        this.hexLabel.SetBounds(poS.X, poS.Y, 0, 0, BoundsSpecified.Location);
        this.hexTextBox.SetBounds(poS3.X, poS3.Y, 0, 0, BoundsSpecified.Location);
        RelocateSensorType();
    }

    protected override void FillControls()
    {
        base.FillControls();
        this.mDGPTypeMin = 1;
        this.mDGPTypeMax = 1;
        if (this.mFieldsData["DGP_NUM"] != null)
        {
            // For a stored 4660 the box shows "001234". When the field is null, as for a new item,
            // the box is left as the designer set it.
            this.hexTextBox.Text = string.Format("{0:X06}", this.mFieldsData["DGP_NUM"]);
        }
    }

    protected override void SetSensorTypes()
    {
        this.mAllSensorTypes = this.mTypeMaker.GetDefType("SensorIoType");
    }

    protected override string GetGUISensorID()
    {
        if (this.mFieldsData["GUI_SENSOR_ID"] == null) return null;
        // For example, 7 becomes "IO0007". A null ID gives null rather than "IO" with empty
        // digits.
        return string.Format("IO{0:0000}", this.mFieldsData["GUI_SENSOR_ID"]);
    }

    protected override void OnOKClick()
    {
        string message = this.ValidateData();
        // ValidateData returns an empty string on success. Setting DialogResult to None keeps the
        // dialog open so the user can correct the text after the error box.
        if (message != string.Empty)
        {
            this.DialogResult = DialogResult.None;
            MessageBox.Show(
                this,
                message,
                CultureResources.GetString("ERROR_2"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Hand);
        }
        else
        {
            base.OnOKClick();
        }
    }

    protected override void ReadControlsData()
    {
        // This parse assumes ValidateData has already passed. The hex text "00FF10" becomes 65296,
        // and the value is written before the base reads its controls.
        this.mFieldsData["DGP_NUM"] = Int32.Parse(this.hexTextBox.Text, NumberStyles.AllowHexSpecifier);
        base.ReadControlsData();
    }

    protected override void AddFields()
    {
        // The DGP_NUM slot must exist before FillControls and ReadControlsData index it. It is
        // added ahead of the base fields.
        this.mFieldsData.Add("DGP_NUM", null);
        base.AddFields();
    }

    private string ValidateData()
    {
        int value;
        // Exactly six characters are required, so "12AB" fails even though it is valid hex.
        // AllowHexSpecifier accepts 0-9 and A-F in either case with no prefix, and the largest
        // value, FFFFFF, is 16777215, which fits an int.
        if (this.hexTextBox.Text.Length != 6
            || !Int32.TryParse(this.hexTextBox.Text, NumberStyles.AllowHexSpecifier, CultureInfo.CurrentCulture, out value))
        {
            this.hexTextBox.Focus();
            return CultureResources.GetString("Invalid_input");
        }
        return string.Empty;
    }

    protected override void AppendNameDetails(StringBuilder builder)
    {
        // For a value of 43981 this appends "_00ABCD". A null field formats as empty text, leaving
        // just "_".
        builder.AppendFormat("_{0}", string.Format("{0:X06}", this.mFieldsData["DGP_NUM"]));
    }

    private void IOBoardDgpNumKeyPress(object s, KeyPressEventArgs e)
    {
        // The key is uppercased first, so a typed 'a' is accepted and shown as 'A'. Code 8 is
        // backspace, and any other key is swallowed. Pasted text does not raise KeyPress, which is
        // why ValidateData checks the text again.
        e.KeyChar = char.ToUpper(e.KeyChar);
        if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8
            && e.KeyChar != 'A' && e.KeyChar != 'B' && e.KeyChar != 'C'
            && e.KeyChar != 'D' && e.KeyChar != 'E' && e.KeyChar != 'F')
            e.Handled = true;
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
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
        this.hexTextBox = new System.Windows.Forms.TextBox();
        this.hexLabel = new System.Windows.Forms.Label();
        this.SuspendLayout();

        // sensorLabel
        this.sensorLabel.Margin = new System.Windows.Forms.Padding(4);

        // sensorType
        this.sensorType.Margin = new System.Windows.Forms.Padding(4);
        //
        // hexTextBox
        // 
        this.hexTextBox.Location = new System.Drawing.Point(15, 221);
        this.hexTextBox.Margin = new System.Windows.Forms.Padding(2);
        this.hexTextBox.Name = "hexTextBox";
        this.hexTextBox.Size = new System.Drawing.Size(128, 20);
        this.hexTextBox.TabIndex = 21;
        this.hexTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IOBoardDgpNumKeyPress);
        // 
        // hexLabel
        // 
        this.hexLabel.AutoSize = true;
        this.hexLabel.Location = new System.Drawing.Point(12, 206);
        this.hexLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
        this.hexLabel.Name = "hexLabel";
        this.hexLabel.Size = new System.Drawing.Size(77, 13);
        this.hexLabel.TabIndex = 22;
        this.hexLabel.Text = "DGP number:";
        // 
        // IOBoardDGPControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(334, 250);
        this.Controls.Add(this.hexLabel);
        this.Controls.Add(this.hexTextBox);
        this.Margin = new System.Windows.Forms.Padding(3);
        this.Name = "IOBoardDGPControl";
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
    #endregion
}
