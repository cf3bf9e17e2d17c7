/*
 * Dialog for choosing a start and an end, each a protocol entry paired with a one-based outlet
 * number, and for rejecting an end that lies before the start. The constructor first stores the
 * four one-based initial values through the setter methods, then binds the protocol enum names to
 * both protocol combos and selects them. Their SelectedIndexChanged handlers, wired in
 * InitializeComponent, refill the matching outlet combo through FillOutletList, which is why the
 * outlet selections are applied last. The getters read the combos back and add one, and
 * OKButton_Click keeps the dialog open when the end key is smaller than the start key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using ZENBEZA.Config;
using ZalvaRel.Configuration;

internal sealed class TimeRangeForm : System.Windows.Forms.Form
{
    #region Class Members
    private System.Windows.Forms.Button CancelButton;
    private System.Windows.Forms.Button OKButton;
    private System.Windows.Forms.Label ProtocolLabel;
    private System.Windows.Forms.ComboBox ProtocolComboBox;
    private System.Windows.Forms.Label OutletLabel;
    private System.Windows.Forms.ComboBox OutletComboBox;
    private System.Windows.Forms.Label ProtocolOutletLabel;
    private System.Windows.Forms.Label ActionLabel;
    private System.Windows.Forms.ComboBox ActionComboBox;
    private System.Windows.Forms.ComboBox ActionOutletComboBox;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// The four fields hold the one-based initial selections; the constructor subtracts one to get
    /// combo indexes.
    /// </summary>
    private  int _proportcls;
    private int _outletcls;
    private int _protoutcls;
    private int _actioncls;
    /// <summary>
    /// Enum type whose member names fill both protocol combos.
    /// </summary>
    private System.Type thisType;
    #endregion Class Members
    #region Constructor
    /// <summary>
    /// TimeRangeForm constructor with the start and end selections.
    /// </summary>
    /// <param name="accountType">Type maker that holds the list type</param>
    /// <param name="Proto_select">Start type</param>
    /// <param name="POutlet_select">Start day</param>
    /// <param name="Protocol_Out">End type</param>
    /// <param name="Action_select">End day</param>
    public TimeRangeForm(TypeMaker accountType, int Proto_select, int POutlet_select, int Protocol_Out, int Action_select) 
    {
        InitializeComponent();

        // The setters must run before the SelectedIndex assignments below, which read these
        // fields.
        StartType(Proto_select);
        StartDay(POutlet_select);
        EndType(Protocol_Out);
        EndDay(Action_select);

        thisType = accountType.GetDefType("LabEnums_ProtocolTypes");
        string[] a = Enum.GetNames(thisType);
        ProtocolComboBox.DataSource = a;
        ProtocolComboBox.SelectedIndex = _proportcls - 1;

        // A second GetNames array gives ActionComboBox its own data source; binding the same array
        // to both combos would make them share one currency manager and move together.
        a = Enum.GetNames(thisType);
        ActionComboBox.DataSource = a;
        ActionComboBox.SelectedIndex = _protoutcls - 1;

        // By now the protocol selections have filled the outlet combos through the change
        // handlers, so these indexes refer to the filled lists.
        OutletComboBox.SelectedIndex = _outletcls - 1;
        ActionOutletComboBox.SelectedIndex = _actioncls - 1;
    }

    /// <summary>
    /// Gets the selected start type.
    /// </summary>
    /// <returns>Start type, starting at 1</returns>
    public int StartType()
    {
        // Example: StartType(3) stores 3, the combo selects index 2, and this getter returns 3
        // again.
        return ProtocolComboBox.SelectedIndex + 1;
    }

    public void StartType(int value)
    {
        // Only the field changes; after construction this does not move the combo.
        _proportcls = value;
    }

    /// <summary>
    /// Gets the selected start day.
    /// </summary>
    /// <returns>Start day, starting at 1</returns>
    public int StartDay()
    {
        return OutletComboBox.SelectedIndex + 1;
    }

    public void StartDay(int value)
    {
        _outletcls = value;
    }

    public int EndType()
    {
        return ActionComboBox.SelectedIndex + 1;
    }

    public void EndType(int value)
    {
        _protoutcls = value;
    }

    public int EndDay()
    {
        return ActionOutletComboBox.SelectedIndex + 1;
    }

    public void EndDay(int value)
    {
        _actioncls = value;
    }

    #endregion Constructor

    #region Event Handlers

    void ProtocolComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillOutletList((sender as ComboBox).SelectedIndex, OutletComboBox);
    }

    void ActionComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillOutletList((sender as ComboBox).SelectedIndex, ActionOutletComboBox);
    }

    /// <summary>
    /// Every call builds a new ArrayList, so the two outlet combos never share a list.
    /// </summary>
    void FillOutletList(int device, ComboBox combo)
    {
        //set the combo to only show allowed ranges
        ArrayList outlets = new ArrayList();
        // Starts with 1 to 29; the switch below may extend it to 30 or 31.
        for (int i = 0; i < 29; i++) outlets.Add(i + 1);
        combo.DataSource = outlets;
        switch (device)
        {
            case 3:
            case 5:
            case 8:
            case 10:
            case 12:
                // ArrayList sends no change notice, so the data source is cleared and set again
                // for the combo to show the added item.
                combo.DataSource = null;
                outlets.Add(30);
                combo.DataSource = outlets;
                break;
            case 0:
            case 2:
            case 4:
            case 6:
            case 7:
            case 9:
            case 11:
                combo.DataSource = null;
                outlets.Add(30);
                outlets.Add(31);
                combo.DataSource = outlets;
                break;
            // Index 1 and any unlisted index keep only 1 to 29.
            case 1:
            default:
                break;
        }
    }

    /// <summary>
    /// Checks that the end does not lie before the start.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OKButton_Click(object sender, EventArgs e)
    {
        // Each side becomes one comparable key of protocol index times 30 plus outlet index.
        // Example: start 2 and 4 gives 64, end 2 and 3 gives 63, which is rejected.
        int proto_out = (ProtocolComboBox.SelectedIndex * 30) + OutletComboBox.SelectedIndex;
        int newproto_out = (ActionComboBox.SelectedIndex * 30) + ActionOutletComboBox.SelectedIndex;
        if (newproto_out < proto_out)
        {
            // Overriding the OK button's DialogResult stops the form from closing, so the user can
            // correct the selection after the message.
            DialogResult = DialogResult.None;
            MessageBox.Show(this, CultureResources.GetString("CDC4ConfigurationControlAccountTypeProtocolError"), CultureResources.GetString("CDC4ConfigurationControlAccountTypeProtocol"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);

        }
    }
    #endregion Event Handlers

    #region Dispose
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
    #endregion Dispose

    #region VS Generated
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeRangeForm));
        this.CancelButton = new System.Windows.Forms.Button();
        this.OKButton = new System.Windows.Forms.Button();
        this.ProtocolLabel = new System.Windows.Forms.Label();
        this.ProtocolComboBox = new System.Windows.Forms.ComboBox();
        this.OutletLabel = new System.Windows.Forms.Label();
        this.OutletComboBox = new System.Windows.Forms.ComboBox();
        this.ProtocolOutletLabel = new System.Windows.Forms.Label();
        this.ActionLabel = new System.Windows.Forms.Label();
        this.ActionComboBox = new System.Windows.Forms.ComboBox();
        this.ActionOutletComboBox = new System.Windows.Forms.ComboBox();

        this.SuspendLayout();
//
        // CancelButton
//
        this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.CancelButton, "CancelButton");
        this.CancelButton.Name = "CancelButton";
        this.CancelButton.UseVisualStyleBackColor = true;
//
        // OKButton
//
        this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.OKButton, "OKButton");
        this.OKButton.Name = "OKButton";
        this.OKButton.UseVisualStyleBackColor = true;
        this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
//
        // ProtocolLabel
//
        resources.ApplyResources(this.ProtocolLabel, "ProtocolLabel");
        this.ProtocolLabel.Name = "ProtocolLabel";
//
        // ProtocolComboBox
//
        this.ProtocolComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.ProtocolComboBox.FormattingEnabled = true;
        resources.ApplyResources(this.ProtocolComboBox, "ProtocolComboBox");
        this.ProtocolComboBox.Name = "ProtocolComboBox";
        this.ProtocolComboBox.SelectedIndexChanged += new System.EventHandler(this.ProtocolComboBox_SelectedIndexChanged);
//
        // OutletLabel
//
        resources.ApplyResources(this.OutletLabel, "OutletLabel");
        this.OutletLabel.Name = "OutletLabel";
//
        // OutletComboBox
//
        this.OutletComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.OutletComboBox.FormattingEnabled = true;
        resources.ApplyResources(this.OutletComboBox, "OutletComboBox");
        this.OutletComboBox.Name = "OutletComboBox";
//
        // ProtocolOutletLabel
//
        resources.ApplyResources(this.ProtocolOutletLabel, "ProtocolOutletLabel");
        this.ProtocolOutletLabel.Name = "ProtocolOutletLabel";
//
        // ActionLabel
//
        resources.ApplyResources(this.ActionLabel, "ActionLabel");
        this.ActionLabel.Name = "ActionLabel";
//
        // ActionComboBox
//
        this.ActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.ActionComboBox.FormattingEnabled = true;
        resources.ApplyResources(this.ActionComboBox, "ActionComboBox");
        this.ActionComboBox.Name = "ActionComboBox";
        this.ActionComboBox.SelectedIndexChanged += new System.EventHandler(this.ActionComboBox_SelectedIndexChanged);
//
        // ActionOutletComboBox
//
        this.ActionOutletComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.ActionOutletComboBox.FormattingEnabled = true;
        resources.ApplyResources(this.ActionOutletComboBox, StringTable.GetString2(908971159));
        this.ActionOutletComboBox.Name = StringTable.GetString2(908971159);
//
        // TimeRangeForm
//
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.ActionOutletComboBox);
        this.Controls.Add(this.ActionComboBox);
        this.Controls.Add(this.ActionLabel);
        this.Controls.Add(this.ProtocolOutletLabel);
        this.Controls.Add(this.OutletComboBox);
        this.Controls.Add(this.OutletLabel);
        this.Controls.Add(this.ProtocolComboBox);
        this.Controls.Add(this.ProtocolLabel);
        this.Controls.Add(this.OKButton);
        this.Controls.Add(this.CancelButton);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "AddProtocolInfoClass";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion VS Generated
}
