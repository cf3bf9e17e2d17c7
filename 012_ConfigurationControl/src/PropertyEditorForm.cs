/*
 * Dialog that shows one upper-case string property per label in a PropertyGrid, prefilled from the
 * entries whose avy matches the label's Code. On OK it rewrites the caller's entry list in place
 * from the grid. The property bag is given the command and type editor passed in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using EvteTix.ConfigurationControl.AccountEditor;
using EvteTix.Config;
using ZalvaRel.Configuration;

internal sealed class PropertyEditorForm : Form
{
	private List<ValueLabel> labels;

	private List<KeyValueEntry> entries;

	private int protocolType;

	private IDbCommand command;

	private TypeEditorClass typeEditor;

	private IContainer components;

	private Panel buttonPanel;

	private Panel gridPanel;

	private PropertyGrid propertyGrid;

	private Button okButton;

	private Button cancelButton;

	public PropertyEditorForm(List<ValueLabel> labels, List<KeyValueEntry> entries, int protocolType, IDbCommand command, TypeEditorClass typeEditor)
	{
		this.protocolType = protocolType;
		this.labels = labels;
		this.entries = entries;
		this.command = command;
		this.typeEditor = typeEditor;
		this.InitializeComponent();
		this.LoadProperties();
	}

	public List<KeyValueEntry> GetValues()
	{
		return this.entries;
	}

	/// <summary>
	/// Ord is the 1-based label position, and the Min text depends on which protocol enum defines
	/// protocolType, with the CID types checked before the VDS types. If several entries share a
	/// code, the last one's value wins.
	/// </summary>
	public void LoadProperties()
	{
		PropBag propBag = new PropBag(null, 0, CultureResources.GetString, this.typeEditor){
			DBCommand = this.command
		};
		for (int i = 0; i < this.labels.Count; i++)
		{
			TPropertyData tPropertyData = new TPropertyData();
			int ord = i + 1;
			tPropertyData.Caption = this.labels[i].ToString();
			tPropertyData.Type = typeof(string).ToString();
			tPropertyData.Id = this.labels[i].Code.ToString();
			tPropertyData.Ord = ord;
			if (Enum.IsDefined(typeof(ProtocolCIDTypes), this.protocolType))
			{
				tPropertyData.Min = StringLookup.Lookup(653568944);
			}
			else if (Enum.IsDefined(typeof(ProtocolVDSTypes), this.protocolType))
			{
				tPropertyData.Min = StringLookup.Lookup(653568926);
			}
			else
			{
				tPropertyData.Min = StringLookup.Lookup(653569002);
			}
			tPropertyData.Max = string.Empty;
			tPropertyData.UpperCase = true;
			PropertySpec propertySpec = new PropertySpec(tPropertyData, CultureResources.GetString);
			foreach (KeyValueEntry entry in this.entries)
			{
				if (this.labels[i].Code == entry.avy)
				{
					propertySpec.Value = entry.avz;
				}
			}
			propBag.PropertySpecList.Add(propertySpec);
		}
		this.propertyGrid.SelectedObject = propBag;
	}

	/// <summary>
	/// Clears the same list that GetValues returns and adds back only properties with non-empty
	/// text, turning the Id string back into the label's code. Cancel skips this and leaves the
	/// list as passed in.
	/// </summary>
	private void OnOkClick(object sender, EventArgs e)
	{
		this.entries.Clear();
		foreach (PropertySpec propertySpec in ((PropBag)this.propertyGrid.SelectedObject).PropertySpecList)
		{
			if (propertySpec.Value != null && propertySpec.Value.ToString().Length > 0)
			{
				KeyValueEntry item = new KeyValueEntry(Convert.ToInt32(propertySpec.Id), propertySpec.Value.ToString());
				this.entries.Add(item);
			}
		}
	}

	private void OnFormLoad(object sender, EventArgs e)
	{
		this.Text = CultureResources.GetString(StringLookup.Lookup(653569008));
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PropertyEditorForm));
		this.buttonPanel = new Panel();
		this.okButton = new Button();
		this.cancelButton = new Button();
		this.gridPanel = new Panel();
		this.propertyGrid = new PropertyGrid();
		this.buttonPanel.SuspendLayout();
		this.gridPanel.SuspendLayout();
		base.SuspendLayout();
		this.buttonPanel.Controls.Add(this.okButton);
		this.buttonPanel.Controls.Add(this.cancelButton);
		componentResourceManager.ApplyResources(this.buttonPanel, StringLookup.Lookup(653568984));
		this.buttonPanel.Name = StringLookup.Lookup(653568984);
		this.okButton.DialogResult = DialogResult.OK;
		componentResourceManager.ApplyResources(this.okButton, StringLookup.Lookup(653568557));
		this.okButton.Name = StringLookup.Lookup(653568557);
		this.okButton.UseVisualStyleBackColor = true;
		this.okButton.Click += OnOkClick;
		this.cancelButton.DialogResult = DialogResult.Cancel;
		componentResourceManager.ApplyResources(this.cancelButton, StringLookup.Lookup(653568545));
		this.cancelButton.Name = StringLookup.Lookup(653568545);
		this.cancelButton.UseVisualStyleBackColor = true;
		this.gridPanel.Controls.Add(this.propertyGrid);
		componentResourceManager.ApplyResources(this.gridPanel, StringLookup.Lookup(653568566));
		this.gridPanel.Name = StringLookup.Lookup(653568566);
		componentResourceManager.ApplyResources(this.propertyGrid, StringLookup.Lookup(653568523));
		this.propertyGrid.Name = StringLookup.Lookup(653568523);
		this.propertyGrid.ToolbarVisible = false;
		base.AcceptButton = this.okButton;
		componentResourceManager.ApplyResources(this, StringLookup.Lookup(653568535));
		base.AutoScaleMode = AutoScaleMode.Font;
		base.CancelButton = this.cancelButton;
		base.Controls.Add(this.gridPanel);
		base.Controls.Add(this.buttonPanel);
		base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
		base.Name = StringLookup.Lookup(653568619);
		base.Load += OnFormLoad;
		this.buttonPanel.ResumeLayout(false);
		this.gridPanel.ResumeLayout(false);
		base.ResumeLayout(false);
	}
}
