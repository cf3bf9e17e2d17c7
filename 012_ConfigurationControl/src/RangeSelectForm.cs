/*
 * Edits a range given as a start and an end, each made of a group and a slot, through four
 * drop-down lists. The constructor stores the four one-based values through the setters, fills
 * both group lists with the names of the ON_PANEL type, and selects each stored value minus one.
 * Choosing a group rebuilds its slot list with 29, 30 or 31 entries. On OK the range is checked so
 * the end never comes before the start, and the getters read the current selections back as
 * one-based values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using EvteTix.Config;
using ZalvaRel.Configuration;

/// <summary>
/// Dialog box for editing DeviceHandling.DevicesRelations.Relation fields
/// </summary>
internal sealed class RangeSelectForm : Form
{
    #region Constructor & Dispose

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="tMaker">TypeMaker for needed 'enums'</param>
    /// <param name="inOnPanel">On Panel value</param>
    /// <param name="inRelation">Relation type</param>
    /// <param name="outOnPanel">Relation On panel value</param>
    /// <param name="outRelation">On Panel relation type</param>
    public RangeSelectForm(TypeMaker tMaker, int inOnPanel, int inRelation, int outOnPanel, int outRelation)
    {
        InitializeComponent();

        // Assign values.
        SetStartGroup(inOnPanel);
        SetStartSlot(inRelation);
        SetEndGroup(outOnPanel);
        SetEndSlot(outRelation);

        mOnPanelType = tMaker.GetDefType("ON_PANEL");

        // Each group list is selected before its slot list, because the slot lists get their items
        // only from the group-change handlers.
        cb_InOnPanel.DataSource = Enum.GetNames(mOnPanelType);
        cb_InOnPanel.SelectedIndex = mOnPanelIn - 1;
        cb_OutOnPanel.DataSource = Enum.GetNames(mOnPanelType);
        cb_OutOnPanel.SelectedIndex = mOnPanelOut - 1;

        // A stored slot larger than the list built for the selected group, for example 31 when
        // only 29 entries exist, makes this SelectedIndex assignment throw.
        cb_InRelation.SelectedIndex = mRelationIn - 1; 
        cb_OutRelation.SelectedIndex = mRelationOut - 1;
    }

    #region Public function

    /// <summary>
    /// Get In on panel
    /// </summary>
    public int GetStartGroup()
    {
        // The getters read the combos, not the stored fields, so they return the user's choice;
        // selection index 0 gives 1.
        return cb_InOnPanel.SelectedIndex + 1;
    }

    /// <summary>
    /// Set In on panel
    /// </summary>
    public void SetStartGroup(int value)
    {
        // The setters only change the field. The constructor reads these fields once to make the
        // initial selections, so calling a setter later does not move the combo.
        mOnPanelIn = value;
    }

    /// <summary>
    /// Get In relation
    /// </summary>
    public int GetStartSlot()
    {
        return cb_InRelation.SelectedIndex + 1;
    }

    /// <summary>
    /// Set In relation
    /// </summary>
    public void SetStartSlot(int value)
    {
        mRelationIn = value;
    }

    /// <summary>
    /// Get out on panel
    /// </summary>
    public int GetEndGroup()
    {
        return cb_OutOnPanel.SelectedIndex + 1;
    }

    /// <summary>
    /// Set out on panel
    /// </summary>
    public void SetEndGroup(int value)
    {
        mOnPanelOut = value;
    }

    /// <summary>
    /// Get out relation
    /// </summary>
    public int GetEndSlot()
    {
        return cb_OutRelation.SelectedIndex + 1;
    }

    /// <summary>
    /// Set out relation
    /// </summary>
    public void SetEndSlot(int value)
    {
        mRelationOut = value;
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

    #endregion

    #endregion

    #region Event function

    /// <summary>
    /// Handle In On Panel value changed event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void InOnPanelChanged(object sender, EventArgs e)
    {
        OnPanelChanged((sender as ComboBox).SelectedIndex, cb_InRelation);
    }

    /// <summary>
    /// Handle out on panel value changed event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OutOnPanelChanged(object sender, EventArgs e)
    {
        OnPanelChanged((sender as ComboBox).SelectedIndex, cb_OutRelation);
    }

    /// <summary>
    /// Handle OK button click event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnOK(object sender, EventArgs e)
    {
        // Start and end are each flattened to group index times 30 plus slot index. Group index 2
        // with slot index 4 gives 64, and an end of group index 2 with slot index 3 gives 63,
        // which is rejected; equal values pass.
        var item = cb_InOnPanel.SelectedIndex * 30 + cb_InRelation.SelectedIndex;
        var outItem = cb_OutOnPanel.SelectedIndex * 30 + cb_OutRelation.SelectedIndex;

        if (outItem < item)
        {
            // Resetting DialogResult keeps the modal dialog open even though the OK button carries
            // a DialogResult of OK.
            this.DialogResult = System.Windows.Forms.DialogResult.None;
            MessageBox.Show(this, CultureResources.GetString("Label_RDErrorMsg"),
                CultureResources.GetString("CaptionError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    #endregion

    /// <summary>
    /// Common code to be executed when combobox's value is changed
    /// </summary>
    /// <param name="onPanel">On panel combobox's value</param>
    /// <param name="relation">Relation combobox's value</param>
    private void OnPanelChanged(int onPanel, ComboBox relation)
    {
        // Each call starts from a fresh list of 1 to 29, so the slot list never keeps extra
        // entries from an earlier group.
        relation.DataSource = new ArrayList {1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29};
        ArrayList alRelation = relation.DataSource as ArrayList;
        switch (onPanel)
        {
            case 3:
            case 5:
            case 8:
            case 10:
            case 12:
                // The data source is cleared and then bound again to the grown list, so the combo
                // shows the added entries.
                relation.DataSource = null;
                alRelation.Add(30);
                relation.DataSource = alRelation;
                break;
            case 0:
            case 2:
            case 4:
            case 6:
            case 7:
            case 9:
            case 11:
                relation.DataSource = null;
                alRelation.Add(30);
                alRelation.Add(31);
                relation.DataSource = alRelation;
                break;
            // Group index 1, and any index past 12, keep only the 29 entries.
            case 1:
            default:
                break;
        }
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(RangeSelectForm));
        btnCancel = new Button();
        btnOK = new Button();
        lblInOnPanel = new Label();
        cb_InOnPanel = new ComboBox();
        lblInRelation = new Label();
        cb_InRelation = new ComboBox();
        lblOutOnPanel = new Label();
        lblOutRelation = new Label();
        cb_OutOnPanel = new ComboBox();
        cb_OutRelation = new ComboBox();
        this.SuspendLayout();
        // 
        // btnCancel
        // 
        btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(btnCancel, StringLookup.Lookup(653568716));
        btnCancel.Name = StringLookup.Lookup(653568716);
        btnCancel.UseVisualStyleBackColor = true;
        // 
        // btnOK
        // 
        btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(btnOK, StringLookup.Lookup(653580212));
        btnOK.Name = StringLookup.Lookup(653580212);
        btnOK.UseVisualStyleBackColor = true;
        btnOK.Click += new EventHandler(OnOK);
        // 
        // lblInOnPanel
        // 
        resources.ApplyResources(lblInOnPanel, StringLookup.Lookup(653570057));
        lblInOnPanel.Name = StringLookup.Lookup(653570057);
        // 
        // cb_InOnPanel
        // 
        cb_InOnPanel.DropDownStyle = ComboBoxStyle.DropDownList;
        cb_InOnPanel.FormattingEnabled = true;
        resources.ApplyResources(cb_InOnPanel, StringLookup.Lookup(653552019));
        cb_InOnPanel.Name = StringLookup.Lookup(653552019);
        cb_InOnPanel.SelectedIndexChanged += new EventHandler(InOnPanelChanged);
        // 
        // lblInRelation
        // 
        resources.ApplyResources(lblInRelation, StringLookup.Lookup(653570078));
        lblInRelation.Name = StringLookup.Lookup(653570078);
        // 
        // cb_InRelation
        // 
        cb_InRelation.DropDownStyle = ComboBoxStyle.DropDownList;
        cb_InRelation.FormattingEnabled = true;
        resources.ApplyResources(cb_InRelation, StringLookup.Lookup(653552121));
        cb_InRelation.Name = StringLookup.Lookup(653552121);
        // 
        // lblOutOnPanel
        // 
        resources.ApplyResources(lblOutOnPanel, StringLookup.Lookup(653570100));
        lblOutOnPanel.Name = StringLookup.Lookup(653570100);
        // 
        // lblOutRelation
        // 
        resources.ApplyResources(lblOutRelation, StringLookup.Lookup(653570087));
        lblOutRelation.Name = StringLookup.Lookup(653570087);
        // 
        // cb_OutOnPanel
        // 
        cb_OutOnPanel.DropDownStyle = ComboBoxStyle.DropDownList;
        cb_OutOnPanel.FormattingEnabled = true;
        resources.ApplyResources(cb_OutOnPanel, StringLookup.Lookup(653552069));
        cb_OutOnPanel.Name = StringLookup.Lookup(653552069);
        cb_OutOnPanel.SelectedIndexChanged += new EventHandler(OutOnPanelChanged);
        // 
        // cb_OutRelation
        // 
        cb_OutRelation.DropDownStyle = ComboBoxStyle.DropDownList;
        cb_OutRelation.FormattingEnabled = true;
        resources.ApplyResources(cb_OutRelation, StringLookup.Lookup(653552082));
        cb_OutRelation.Name = StringLookup.Lookup(653552082);
        // 
        // RangeSelectForm
        // 
        resources.ApplyResources(this, StringLookup.Lookup(653568535));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(cb_OutRelation);
        this.Controls.Add(cb_OutOnPanel);
        this.Controls.Add(lblOutRelation);
        this.Controls.Add(lblOutOnPanel);
        this.Controls.Add(cb_InRelation);
        this.Controls.Add(lblInRelation);
        this.Controls.Add(cb_InOnPanel);
        this.Controls.Add(lblInOnPanel);
        this.Controls.Add(btnOK);
        this.Controls.Add(btnCancel);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = StringLookup.Lookup(653551677);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #region Member data

    /// <summary>
    /// Enum type whose names fill both group lists, taken from the TypeMaker.
    /// </summary>
    private System.Type mOnPanelType;

    /// <summary>
    /// One-based values passed to the constructor; they are used only to make the initial
    /// selections.
    /// </summary>
    private int mOnPanelIn;
    private int mRelationIn;
    private int mOnPanelOut;
    private int mRelationOut;

    private IContainer components;
    private Button btnCancel;
    private Button btnOK;
    private Label lblInOnPanel;
    private ComboBox cb_InOnPanel;
    private Label lblInRelation;
    private ComboBox cb_InRelation;
    private Label lblOutOnPanel;
    private Label lblOutRelation;
    private ComboBox cb_OutOnPanel;
    private ComboBox cb_OutRelation;

    #endregion
}
