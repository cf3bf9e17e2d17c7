// Joined from EvteTix 012 (HexIdEntryForm.cs) into the BraleNix family as FobSensorPicker, the DGP sensor form SensorPropertyEditor names.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using BraleNix.Config;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Sensor dialog with an additional six digit hexadecimal id field
/// </summary>
internal class FobSensorPicker : FobSensorControl
{
	#region Constructor & Dispose

	private IContainer components;
	protected TextBox hexIdTextBox;
	protected Label hexIdLabel;

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="log"></param>
	/// <param name="updateIDs"></param>
	/// <param name="dbTable"></param>
	/// <param name="dbCmd"></param>
	/// <param name="tMaker"></param>
	/// <param name="onServiceFun"></param>
	public FobSensorPicker(IUdFailureLog log, Dictionary<string, int> updateIDs, string dbTable, IDbCommand dbCmd, TypeMaker tMaker, Action onServiceFun)
        : base(log, updateIDs, dbTable, dbCmd, tMaker, onServiceFun)
	{
		// InitializeComponent must run before SetPositions, which moves the controls it creates.
		InitializeComponent();
        // Intialize control in corresponding positions.
        SetPositions();
        // Set max length.
        hexIdTextBox.MaxLength = 6;
	}

    /// <summary>
    /// Place the hex id controls at the sensor type position
    /// </summary>
    private void SetPositions()
    {
        // The hex id controls take the place of the sensor type label and text, which are then
        // relocated.
        HideControls();
        Point labelLocation = GetSensorTypeLabelLocation();
        Point textLocation = GetSensorTypeTextLocation();
        hexIdLabel.SetBounds(labelLocation.X, labelLocation.Y, 0, 0, BoundsSpecified.Location);
        hexIdTextBox.SetBounds(textLocation.X, textLocation.Y, 0, 0, BoundsSpecified.Location);
        RelocateSensorType();
    }

    /// <summary>
    /// Dispose all resources
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Protected function

    /// <summary>
    /// Populate control values from the database
    /// </summary>
    protected override void FillControls()
    {
        base.FillControls();
        // Min and max are both 1, so only one sensor type can be set.
        mDGPTypeMin = 1;
        // Always one at a MAX value.
        mDGPTypeMax = 1;

        // A stored id is shown as six uppercase hex digits with leading zeros, so 255 gives
        // "0000FF".
        if (mFieldsData[StringLookup.Lookup(653584110)] != null)
            hexIdTextBox.Text = string.Format("{0:X6}", mFieldsData[StringLookup.Lookup(653584110)]);
    }

    /// <summary>
    /// Set the enum type from UD looks that has to be displayed in the GUI (corresponding combo supposed to have).
    /// </summary>
    protected override void SetSensorTypes()
    {
        mAllSensorTypes = mTypeMaker.GetDefType("SENSOR_TYPE");
    }

    /// <summary>
    /// Returns GUI sensor id
    /// </summary>
    /// <returns></returns>
    protected override string GetGUISensorID()
    {
        if (mFieldsData[StringLookup.Lookup(653582830)] == null)
            return null;
        return string.Format(StringLookup.Lookup(653582640), mFieldsData[StringLookup.Lookup(653582830)]);
    }

    #endregion

    #region Event Methods

    /// <summary>
    /// Checks the hex id before accepting the input
    /// </summary>
    protected override void OnOKClick()
    {
        string strMsg = ValidateToolControls();
        // Any validation message keeps the dialog open and stops the base OK handling.
        if (strMsg != string.Empty)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.None;
            MessageBox.Show(this, strMsg, CultureResources.GetString("CaptionError"),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }
        base.OnOKClick();
    }

    #endregion

    /// <summary>
    /// Get the hex id value from the text box and assign to the class member.
    /// </summary>
    protected override  void ReadControlsData()
    {
        // Parsing cannot fail on content because keys are limited to hex digits and length is
        // checked before OK, but pasted text is not filtered.
        mFieldsData[StringLookup.Lookup(653584110)] = int.Parse(hexIdTextBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
        base.ReadControlsData();
    }

    /// <summary>
    /// Add the hex id field to the list.
    /// </summary>
    protected override void AddFields()
    {
        // The field is added as null before the base fields, so FillControls leaves the box empty
        // until a stored value arrives.
        mFieldsData.Add(StringLookup.Lookup(653584110), null);
        base.AddFields();
       
    }

    /// <summary>
    /// Validate the control units.
    /// </summary>
    /// <returns></returns>
    private string ValidateToolControls()
    {
       
        // The id needs all six digits, leading zeros included, and must read as hexadecimal.
        int hexValue;
        if (hexIdTextBox.Text.Length != 6 ||
            !int.TryParse(hexIdTextBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out hexValue))
        {
            hexIdTextBox.Focus();
            return CultureResources.GetString("Label_RFIDInvalid");
        }
        return string.Empty;
    }

    /// <summary>
    /// Add the sensor id to descrption field after appending
    /// </summary>
    /// <param name="nameDetailes"></param>
    protected override void AppendNameDetails(StringBuilder nameDetailes)
    {
        nameDetailes.AppendFormat(StringLookup.Lookup(653587419), string.Format("{0:X6}", mFieldsData[StringLookup.Lookup(653584110)]));
    }

    #region Hex Key Press Event

    /// <summary>
    /// Hex Textbox Numeric number
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RFIDHexKeyPress(object sender, KeyPressEventArgs e )
    {
        // Lowercase letters are turned to uppercase before the test, so "a" is entered as "A".
        e.KeyChar = Char.ToUpper(e.KeyChar);
            if( !char.IsDigit(e.KeyChar) && e.KeyChar != '\b' &&
                e.KeyChar != 'A' && e.KeyChar != 'B' &&
                e.KeyChar != 'C' && e.KeyChar != 'D' &&
                e.KeyChar != 'E' && e.KeyChar != 'F' )
            {
                // Marking the key handled drops any character that is not a hex digit or
                // backspace.
                e.Handled = true;
            }
    }

    #endregion

    private void InitializeComponent()
    {
        hexIdTextBox = new TextBox();
        hexIdLabel = new Label();
        this.SuspendLayout();
        // 
        // sensorLabel
        // 
        sensorLabel.Margin = new Padding(4);
        // 
        // sensorType
        // 
        sensorType.Margin = new Padding(4);
        // 
        // hexIdTextBox
        // 
        hexIdTextBox.Location = new Point(15, 221);
        hexIdTextBox.Margin = new Padding(2);
        hexIdTextBox.Name = StringLookup.Lookup(653586991);
        hexIdTextBox.Size = new Size(128, 20);
        hexIdTextBox.TabIndex = 21;
        hexIdTextBox.KeyPress += new KeyPressEventHandler(RFIDHexKeyPress);
        // 
        // hexIdLabel
        // 
        hexIdLabel.AutoSize = true;
        hexIdLabel.Location = new Point(12, 206);
        hexIdLabel.Margin = new Padding(2, 0, 2, 0);
        hexIdLabel.Name = StringLookup.Lookup(653587003);
        hexIdLabel.Size = new Size(77, 13);
        hexIdLabel.TabIndex = 22;
        hexIdLabel.Text = StringLookup.Lookup(653586949);
        // 
        // FobSensorPicker
        // 
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(334, 250);
        this.Controls.Add(hexIdLabel);
        this.Controls.Add(hexIdTextBox);
        this.Margin = new Padding(3);
        this.Name = StringLookup.Lookup(653586962);
        this.Controls.SetChildIndex(hexIdTextBox, 0);
        this.Controls.SetChildIndex(hexIdLabel, 0);
        this.Controls.SetChildIndex(secondTypeCombo, 0);
        this.Controls.SetChildIndex(secondTypeLabel, 0);
        this.Controls.SetChildIndex(firstValueCombo, 0);
        this.Controls.SetChildIndex(secondValueCombo, 0);
        this.Controls.SetChildIndex(Clear, 0);
        this.Controls.SetChildIndex(OKBtn, 0);
        this.Controls.SetChildIndex(sensorLabel, 0);
        this.Controls.SetChildIndex(sensorType, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
