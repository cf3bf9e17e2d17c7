/*
 * Lets the user edit one text value per port in a PropertyGrid and hands the edited values back as
 * key/label pairs. The constructor keeps the port list, the saved values, the plugin ID, the
 * database command and the editor, builds the controls, and then LoadProperties fills a PropBag
 * with one string PropertySpec per port, prefilled from any saved pair whose key equals the port
 * ordinal. Clicking OK runs SaveEvent, which rewrites the saved list from the grid, and the caller
 * reads it through GetSavedValues.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using System.Data;
using ZENBEZA.Config;
using ZalvaRel.Extensions;
using ZENBEZA.ConfigurationControl.AccountEditor;

#pragma warning disable 1591

///<summary>
/// Form to edit the values of the ports in a property grid.
///</summary>
internal sealed class ConfigPropertyForm : System.Windows.Forms.Form
{
    #region class members

    /// <summary>
    /// Saved key/label pairs; this is the caller's own list object, so SaveEvent's clear-and-refill
    /// changes the caller's list in place.
    /// </summary>
    private List<KeyLabelPair> ExtData;
    /// <summary>
    /// Ports to display; their order sets each property's Ord, and each ordinal becomes the
    /// property Id.
    /// </summary>
    private List<PortLabel> ExtData2;

    private int _plugin_ID;
    private IDbCommand _myconnection;
    private TypeEditorClass _Editor;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel buttonPanel;
    private System.Windows.Forms.Panel gridPanel;
    private System.Windows.Forms.PropertyGrid propertyGrid1;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;

    #endregion class members

    #region Constructor

    /// <summary>
    /// ConfigPropertyForm constructor.
    /// </summary>
    /// <param name="ExtenderData2">Ports to show</param>
    /// <param name="ExtenderData">Saved values of the ports</param>
    /// <param name="PluginID">PlugInID of the device being edited</param>
    /// <param name="myconnection">Database connection</param>
    /// <param name="Editor">The editor that is being configured</param>
    public ConfigPropertyForm(List<PortLabel> ExtenderData2, List<KeyLabelPair> ExtenderData, int PluginID, IDbCommand myconnection, TypeEditorClass Editor)
    {
        _plugin_ID = PluginID;
        ExtData = ExtenderData;
        ExtData2 = ExtenderData2;
        _myconnection = myconnection;
        _Editor = Editor;
        // InitializeComponent must run before LoadProperties, which assigns to propertyGrid1 and
        // would otherwise hit a null grid.
        InitializeComponent();
        LoadProperties();
    }
    #endregion Constructor

    #region Event Handlers
    private void SaveEvent(object sender, EventArgs e)
    {
        // Clearing first means a port whose value was blanked out is dropped instead of keeping
        // its old label.
        ExtData.Clear();
        foreach (PropertySpec prop in ((ZalvaRel.Configuration.PropBag)propertyGrid1.SelectedObject).PropertySpecList)
        {
            if (prop.Value != null && prop.Value.ToString().Length > 0)
            {

                // Id was set from the port ordinal in LoadProperties, so converting it back gives
                // the key; a non-numeric Id would throw here.
                KeyLabelPair data = new KeyLabelPair(Convert.ToInt32(prop.Id), prop.Value.ToString());
                ExtData.Add(data);
            }
        }
    }

    private void cdc4PropGridClass_Load(object sender, EventArgs e)
    {
        Text = CultureResources.GetString("CDC4ConfigurationControlAccountProperty");
    }
    #endregion Event Handlers

    #region Methods

    /// <summary>
    /// Returns the same list instance; it is rewritten only when OK is clicked, so after Cancel it
    /// still holds the values passed in.
    /// </summary>
    public List<KeyLabelPair> GetSavedValues()
    {
        return ExtData;
    }


    /// <summary>
    /// Each call builds a fresh PropBag and replaces the grid's selected object, so earlier edits
    /// in the grid are discarded.
    /// </summary>
    public void LoadProperties()
    {
        TPropertyData data;

        PropBag myVV = new PropBag(null, 0, new GetTextDelegate(CultureResources.GetString), _Editor);
        myVV.DBCommand = _myconnection;

        for (int i = 0; i < ExtData2.Count; i++)
        {
            data = new TPropertyData();
            data.Caption = ExtData2[i].ToString();
            data.Type = typeof(string).ToString();
            data.Id = ExtData2[i].ordinal.ToString();
            // One-based display order, for example the third port in the list gets 3.
            data.Ord = i + 1;
            // The CID enum is checked first, so a plugin ID that both enums define gets the CID
            // minimum.
            if (Enum.IsDefined(typeof(ProtocolCIDTypes), _plugin_ID))
            {
                data.Min = "000000000000000000000000";
            }
            else if (Enum.IsDefined(typeof(ProtocolVDSTypes), _plugin_ID))
            {
                data.Min = "0000 00000000";
            }
            else
            {
                data.Min = "0";
            }
            data.Max = string.Empty;
            data.UpperCase = true;

            PropertySpec dat = new PropertySpec(data, new GetTextDelegate(CultureResources.GetString));

            // Every saved pair is scanned; if several share the ordinal, the last one wins, and
            // with no match the value stays unset.
            foreach (KeyLabelPair adrs in ExtData)
            {
                if (ExtData2[i].ordinal == adrs.Key)
                {
                    dat.Value = adrs.Label;
                }

            }

            myVV.PropertySpecList.Add(dat);
        }

        // SaveEvent later casts this object back to PropBag to read the edited values.
        propertyGrid1.SelectedObject = myVV;

    }
    #endregion Methods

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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigPropertyForm));
        this.buttonPanel = new System.Windows.Forms.Panel();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.gridPanel = new System.Windows.Forms.Panel();
        this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
        this.buttonPanel.SuspendLayout();
        this.gridPanel.SuspendLayout();
        this.SuspendLayout();
        //
        // buttonPanel
        //
        this.buttonPanel.Controls.Add(this.okButton);
        this.buttonPanel.Controls.Add(this.cancelButton);
        resources.ApplyResources(this.buttonPanel, StringTable.GetString2(908907571));
        this.buttonPanel.Name = StringTable.GetString2(908907571);
        //
        // okButton
        //
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.okButton, StringTable.GetString2(908907974));
        this.okButton.Name = StringTable.GetString2(908907974);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.SaveEvent);
        //
        // cancelButton
        //
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.cancelButton, StringTable.GetString2(908907978));
        this.cancelButton.Name = StringTable.GetString2(908907978);
        this.cancelButton.UseVisualStyleBackColor = true;
        //
        // gridPanel
        //
        this.gridPanel.Controls.Add(this.propertyGrid1);
        resources.ApplyResources(this.gridPanel, StringTable.GetString2(908907997));
        this.gridPanel.Name = StringTable.GetString2(908907997);
        //
        // propertyGrid1
        //
        resources.ApplyResources(this.propertyGrid1, StringTable.GetString2(908908000));
        this.propertyGrid1.Name = StringTable.GetString2(908908000);
        this.propertyGrid1.ToolbarVisible = false;
        //
        // ConfigPropertyForm
        //
        this.AcceptButton = this.okButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.gridPanel);
        this.Controls.Add(this.buttonPanel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = StringTable.GetString2(908907904);
        this.Load += new System.EventHandler(this.cdc4PropGridClass_Load);
        this.buttonPanel.ResumeLayout(false);
        this.gridPanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }
    #endregion VS Generated

}

#pragma warning restore 1591
