using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

partial class DeviceKeyDialog
{
	private IContainer components = null;

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceKeyDialog));
        grpDevice = new GroupBox();
        txtCodeValue = new TextBox();
        lblCodeValue = new Label();
        txtDeviceIdentifier = new TextBox();
        lblIdentifierText = new Label();
        cboGateType = new ComboBox();
        lblDeviceTypeCode = new Label();
        txtGateNumber = new TextBox();
        lblGateText = new Label();
        btnCancel = new Button();
        btnRemove = new Button();
        btnSubmit = new Button();
        grpDevice.SuspendLayout();
        SuspendLayout();
        //
        // grpDevice
        //
        grpDevice.Controls.Add(txtCodeValue);
        grpDevice.Controls.Add(lblCodeValue);
        grpDevice.Controls.Add(txtDeviceIdentifier);
        grpDevice.Controls.Add(lblIdentifierText);
        grpDevice.Controls.Add(cboGateType);
        grpDevice.Controls.Add(lblDeviceTypeCode);
        grpDevice.Controls.Add(txtGateNumber);
        grpDevice.Controls.Add(lblGateText);
        resources.ApplyResources(grpDevice, StringLookup.Lookup(653584088));
        grpDevice.Name = StringLookup.Lookup(653584088);
        grpDevice.TabStop = false;
        //
        // txtCodeValue
        //
        resources.ApplyResources(txtCodeValue, StringLookup.Lookup(653583656));
        txtCodeValue.Name = StringLookup.Lookup(653583656);
        txtCodeValue.TextChanged += new System.EventHandler(this.TxtCodeValue_TextChanged);
        txtCodeValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TxtGateNumber_KeyPress);
        //
        // lblCodeValue
        //
        resources.ApplyResources(lblCodeValue, StringLookup.Lookup(653583667));
        lblCodeValue.Name = StringLookup.Lookup(653583667);
        //
        // txtDeviceIdentifier
        //
        resources.ApplyResources(txtDeviceIdentifier, StringLookup.Lookup(653583636));
        txtDeviceIdentifier.Name = StringLookup.Lookup(653583636);
        txtDeviceIdentifier.ReadOnly = true;
        //
        // lblIdentifierText
        //
        resources.ApplyResources(lblIdentifierText, StringLookup.Lookup(653583740));
        lblIdentifierText.Name = StringLookup.Lookup(653583740);
        //
        // cboGateType
        //
        cboGateType.DropDownStyle = ComboBoxStyle.DropDownList;
        cboGateType.FormattingEnabled = true;
        resources.ApplyResources(cboGateType, StringLookup.Lookup(653583690));
        cboGateType.Name = StringLookup.Lookup(653583690);
        //
        // lblDeviceTypeCode
        //
        resources.ApplyResources(lblDeviceTypeCode, StringLookup.Lookup(653583697));
        lblDeviceTypeCode.Name = StringLookup.Lookup(653583697);
        //
        // txtGateNumber
        //
        resources.ApplyResources(txtGateNumber, StringLookup.Lookup(653583805));
        txtGateNumber.Name = StringLookup.Lookup(653583805);
        txtGateNumber.TextChanged += new System.EventHandler(this.TxtGateNumber_TextChanged);
        //
        // lblGateText
        //
        resources.ApplyResources(lblGateText, StringLookup.Lookup(653583755));
        lblGateText.Name = StringLookup.Lookup(653583755);
        //
        // btnCancel
        //
        resources.ApplyResources(btnCancel, StringLookup.Lookup(653583762));
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Name = StringLookup.Lookup(653583762);
        btnCancel.UseVisualStyleBackColor = true;
        //
        // btnRemove
        //
        resources.ApplyResources(btnRemove, StringLookup.Lookup(653583869));
        btnRemove.DialogResult = DialogResult.No;
        btnRemove.Name = StringLookup.Lookup(653583869);
        btnRemove.UseVisualStyleBackColor = true;
        //
        // btnSubmit
        //
        resources.ApplyResources(btnSubmit, StringLookup.Lookup(653583816));
        btnSubmit.DialogResult = DialogResult.OK;
        btnSubmit.Name = StringLookup.Lookup(653583816);
        btnSubmit.UseVisualStyleBackColor = true;
        //
        // DeviceKeyDialog
        //
        AcceptButton = btnSubmit;
        resources.ApplyResources(this, StringLookup.Lookup(653568535));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btnCancel;
        Controls.Add(grpDevice);
        Controls.Add(btnCancel);
        Controls.Add(btnRemove);
        Controls.Add(btnSubmit);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        Name = StringLookup.Lookup(653583839);
        grpDevice.ResumeLayout(false);
        grpDevice.PerformLayout();
        ResumeLayout(false);
    }
	#endregion

	private GroupBox grpDevice;
	private TextBox txtDeviceIdentifier;
	private Label lblIdentifierText;
	private ComboBox cboGateType;
	private Label lblDeviceTypeCode;
	private TextBox txtGateNumber;
	private Label lblGateText;
	private Button btnSubmit;
	private Button btnCancel;
	private Button btnRemove;
    private TextBox txtCodeValue;
    private Label lblCodeValue;
}
