/*
 * Dialog that edits a list of protocol values in a PropertyGrid, one string property per label.
 * The constructor stores the labels and current values and builds the grid at once. Each property
 * is prefilled from the value whose Id matches its label, and its Min text depends on which
 * protocol enum defines the protocol type. Pressing OK rebuilds the shared values list in place
 * from the non-empty grid entries, and GetSavedValues returns that same list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using IXRIREL.Config;
using IXRIREL.ConfigurationControl;
using ZalvaRel.Configuration;

sealed class ProtocolSettingsForm : Form
{
  private List<NumberedLabel> _labels;
  /// <summary>
  /// This is the list object the caller passed in; okButton_Click clears and refills it, so the
  /// caller's list changes too.
  /// </summary>
  private List<IdLabelPair> _values;
  private int _protocolType;
  private IDbCommand _dbCommand;
  private TypeEditorClass _typeEditor;

  private System.ComponentModel.IContainer components;
  private Panel buttonPanel;
  private Panel gridPanel;
  private PropertyGrid propertyGrid;
  private Button okButton;
  private Button cancelButton;


  public ProtocolSettingsForm(List<NumberedLabel> labels, List<IdLabelPair> values, int protocolType,
                              IDbCommand dbCmd, TypeEditorClass typeEditor)
  {
    _protocolType = protocolType;
    _labels = labels;
    _values = values;
    _dbCommand = dbCmd;
    _typeEditor = typeEditor;
    InitializeComponent();
    LoadProperties();
  }


  public List<IdLabelPair> GetSavedValues()
  {
    return _values;
  }


  public void LoadProperties()
  {
    // The bag has no TypeMaker and starts empty; its properties come only from the specs added
    // below.
    PropBag bag = new PropBag((TypeMaker)null, 0, new GetTextDelegate(CultureResources.GetString), _typeEditor);
    bag.DBCommand = _dbCommand;

    for (int i = 0; i < _labels.Count; i++)
    {
      TPropertyData data = new TPropertyData();
      data.Caption = _labels[i].ToString();
      data.Type = typeof(string).ToString();
      data.Id = _labels[i].Id.ToString();
      // Ord is 1-based and follows the label order.
      data.Ord = i + 1;

      // The CID check comes first, so a type value defined in both enums gets the CID Min.
      if (Enum.IsDefined(typeof(ProtocolCIDTypes), _protocolType))
        data.Min = StringTable.qj(-877430298);
      else if (Enum.IsDefined(typeof(ProtocolVDSTypes), _protocolType))
        data.Min = StringTable.qj(-877430288);
      else
        data.Min = StringTable.qj(-877430372);

      data.Max = string.Empty;
      data.UpperCase = true;

      PropertySpec spec = new PropertySpec(data, new GetTextDelegate(CultureResources.GetString));
      foreach (IdLabelPair pair in _values)
      {
        // The loop does not stop at a match, so if several values share a label's Id, the last one
        // wins.
        if (_labels[i].Id == pair.Id)
          spec.Value = pair.Label;
      }
      bag.PropertySpecList.Add(spec);
    }

    propertyGrid.SelectedObject = bag;
  }


  private void okButton_Click(object sender, EventArgs e)
  {
    // Cancel has no click handler, so the list is changed only when OK is clicked.
    _values.Clear();
    foreach (PropertySpec spec in ((PropBag)propertyGrid.SelectedObject).PropertySpecList)
    {
      // Null or empty entries are dropped, so clearing a field removes its pair; spec.Id must
      // parse as an int.
      if (spec.Value != null && spec.Value.ToString().Length > 0)
      {
        IdLabelPair pair = new IdLabelPair(Convert.ToInt32(spec.Id), spec.Value.ToString());
        _values.Add(pair);
      }
    }
  }


  private void ProtocolSettingsForm_Load(object sender, EventArgs e)
  {
    this.Text = CultureResources.GetString(StringTable.qj(-877430362));
  }


  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }


  private void InitializeComponent()
  {
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolSettingsForm));
    this.buttonPanel = new System.Windows.Forms.Panel();
    this.okButton = new System.Windows.Forms.Button();
    this.cancelButton = new System.Windows.Forms.Button();
    this.gridPanel = new System.Windows.Forms.Panel();
    this.propertyGrid = new System.Windows.Forms.PropertyGrid();
    this.buttonPanel.SuspendLayout();
    this.gridPanel.SuspendLayout();
    this.SuspendLayout();
    // 
    // buttonPanel
    // 
    this.buttonPanel.Controls.Add(this.okButton);
    this.buttonPanel.Controls.Add(this.cancelButton);
    resources.ApplyResources(this.buttonPanel, StringTable.qj(-877430450));
    this.buttonPanel.Name = StringTable.qj(-877430450);
    // 
    // okButton
    // 
    this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
    resources.ApplyResources(this.okButton, StringTable.qj(-877430461));
    this.okButton.Name = StringTable.qj(-877430461);
    this.okButton.UseVisualStyleBackColor = true;
    this.okButton.Click += new System.EventHandler(this.okButton_Click);
    // 
    // cancelButton
    // 
    this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    resources.ApplyResources(this.cancelButton, StringTable.qj(-877430441));
    this.cancelButton.Name = StringTable.qj(-877430441);
    this.cancelButton.UseVisualStyleBackColor = true;
    // 
    // gridPanel
    // 
    this.gridPanel.Controls.Add(this.propertyGrid);
    resources.ApplyResources(this.gridPanel, StringTable.qj(-877430424));
    this.gridPanel.Name = StringTable.qj(-877430424);
    // 
    // propertyGrid
    // 
    resources.ApplyResources(this.propertyGrid, StringTable.qj(-877430403));
    this.propertyGrid.Name = StringTable.qj(-877430403);
    this.propertyGrid.ToolbarVisible = false;
    // 
    // ProtocolSettingsForm
    // 
    this.AcceptButton = this.okButton;
    resources.ApplyResources(this, StringTable.qj(-877430519));
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.CancelButton = this.cancelButton;
    this.Controls.Add(this.gridPanel);
    this.Controls.Add(this.buttonPanel);
    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
    this.Name = StringTable.qj(-877430499);
    this.Load += new System.EventHandler(this.ProtocolSettingsForm_Load);
    this.buttonPanel.ResumeLayout(false);
    this.gridPanel.ResumeLayout(false);
    this.ResumeLayout(false);
  }
}
