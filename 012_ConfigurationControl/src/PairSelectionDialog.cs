/*
 * Lets the user pick up to two validity periods from a dictionary keyed by id, one in each
 * drop-down list. Each list starts with ValidityPeriod.Empty for no choice. After that come the
 * periods with an id above 0, except the period chosen in the other list. Choosing in either list
 * refills the other list and shows the chosen period's start and end dates, in local time, in
 * read-only boxes. The getters return null for Empty or for no selection, and the OK button closes
 * the dialog with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

internal sealed class PairSelectionDialog : Form
{
	private readonly IDictionary<int, ValidityPeriod> entries;

	private IContainer components;

	private Label firstLabel;

	private ComboBox firstComboBox;

	private Label secondLabel;

	private ComboBox secondComboBox;

	private Label startLabel;

	private Label endLabel;

	private Button okButton;

	private TextBox firstStartTextBox;

	private TextBox firstEndTextBox;

	private TextBox secondStartTextBox;

	private TextBox secondEndTextBox;

	internal PairSelectionDialog(IDictionary<int, ValidityPeriod> entries)
	{
		this.entries = entries;
		InitializeComponent();
		FillComboBox(firstComboBox, null);
		FillComboBox(secondComboBox, null);
	}

	internal int? GetFirstId()
	{
		return GetSelectedId(firstComboBox);
	}

	internal void SetFirstId(int? id)
	{
		SelectEntry(firstComboBox, id, secondComboBox);
	}

	internal int? GetSecondId()
	{
		return GetSelectedId(secondComboBox);
	}

	internal void SetSecondId(int? id)
	{
		SelectEntry(secondComboBox, id, firstComboBox);
	}

	private int? GetSelectedId(ComboBox comboBox)
	{
		if (!(comboBox.SelectedItem is ValidityPeriod entry) || ReferenceEquals(entry, ValidityPeriod.Empty))
		{
			return null;
		}
		return entry.GetId();
	}

	private void SelectEntry(ComboBox comboBox, int? id, ComboBox otherComboBox)
	{
		// An absent or unknown id selects Empty. The other list is refilled here by hand because
		// SelectionChangeCommitted does not fire for changes made in code.
		if (!id.HasValue || !entries.TryGetValue(id.Value, out var value))
		{
			value = ValidityPeriod.Empty;
		}
		comboBox.SelectedItem = value;
		FillComboBox(otherComboBox, value);
	}

	private void FillComboBox(ComboBox comboBox, ValidityPeriod excluded)
	{
		// The current selection is saved here and restored after the list is rebuilt.
		object selectedItem = comboBox.SelectedItem;
		comboBox.Items.Clear();
		comboBox.Items.Add(ValidityPeriod.Empty);
		ValidityPeriod[] items = entries.Values.Where(entry => entry != excluded && entry.GetId() > 0).ToArray();
		comboBox.Items.AddRange(items);
		comboBox.SelectedItem = selectedItem;
	}

	private void OnFirstSelectionCommitted(object sender, EventArgs e)
	{
		FillComboBox(secondComboBox, firstComboBox.SelectedItem as ValidityPeriod);
	}

	private void OnSecondSelectionCommitted(object sender, EventArgs e)
	{
		FillComboBox(firstComboBox, secondComboBox.SelectedItem as ValidityPeriod);
	}

	private void OnFirstSelectedIndexChanged(object sender, EventArgs e)
	{
		// No item, or an item with an id of 0 or less, clears both date boxes.
		if (!(firstComboBox.SelectedItem is ValidityPeriod entry) || entry.GetId() <= 0)
		{
			firstStartTextBox.Text = null;
			firstEndTextBox.Text = null;
			return;
		}
		firstStartTextBox.Text = entry.GetStartDate().ToLocalTime().ToLongDateString();
		firstEndTextBox.Text = entry.GetEndDate().ToLocalTime().ToLongDateString();
	}

	private void OnSecondSelectedIndexChanged(object sender, EventArgs e)
	{
		if (!(secondComboBox.SelectedItem is ValidityPeriod entry) || entry.GetId() <= 0)
		{
			secondStartTextBox.Text = null;
			secondEndTextBox.Text = null;
			return;
		}
		secondStartTextBox.Text = entry.GetStartDate().ToLocalTime().ToLongDateString();
		secondEndTextBox.Text = entry.GetEndDate().ToLocalTime().ToLongDateString();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PairSelectionDialog));
		firstLabel = new Label();
		firstComboBox = new ComboBox();
		secondLabel = new Label();
		secondComboBox = new ComboBox();
		startLabel = new Label();
		endLabel = new Label();
		okButton = new Button();
		firstStartTextBox = new TextBox();
		firstEndTextBox = new TextBox();
		secondStartTextBox = new TextBox();
		secondEndTextBox = new TextBox();
		SuspendLayout();
		componentResourceManager.ApplyResources(firstLabel, StringLookup.Lookup(653580432));
		firstLabel.Name = StringLookup.Lookup(653580432);
		firstComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		firstComboBox.FormattingEnabled = true;
		componentResourceManager.ApplyResources(firstComboBox, StringLookup.Lookup(653580541));
		firstComboBox.Name = StringLookup.Lookup(653580541);
		firstComboBox.SelectedIndexChanged += OnFirstSelectedIndexChanged;
		firstComboBox.SelectionChangeCommitted += OnFirstSelectionCommitted;
		componentResourceManager.ApplyResources(secondLabel, StringLookup.Lookup(653580485));
		secondLabel.Name = StringLookup.Lookup(653580485);
		secondComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		secondComboBox.FormattingEnabled = true;
		componentResourceManager.ApplyResources(secondComboBox, StringLookup.Lookup(653580498));
		secondComboBox.Name = StringLookup.Lookup(653580498);
		secondComboBox.SelectedIndexChanged += OnSecondSelectedIndexChanged;
		secondComboBox.SelectionChangeCommitted += OnSecondSelectionCommitted;
		componentResourceManager.ApplyResources(startLabel, StringLookup.Lookup(653582138));
		startLabel.Name = StringLookup.Lookup(653582138);
		componentResourceManager.ApplyResources(endLabel, StringLookup.Lookup(653582087));
		endLabel.Name = StringLookup.Lookup(653582087);
		okButton.DialogResult = DialogResult.OK;
		componentResourceManager.ApplyResources(okButton, StringLookup.Lookup(653583816));
		okButton.Name = StringLookup.Lookup(653583816);
		okButton.UseVisualStyleBackColor = true;
		componentResourceManager.ApplyResources(firstStartTextBox, StringLookup.Lookup(653582098));
		firstStartTextBox.Name = StringLookup.Lookup(653582098);
		firstStartTextBox.ReadOnly = true;
		componentResourceManager.ApplyResources(firstEndTextBox, StringLookup.Lookup(653582206));
		firstEndTextBox.Name = StringLookup.Lookup(653582206);
		firstEndTextBox.ReadOnly = true;
		componentResourceManager.ApplyResources(secondStartTextBox, StringLookup.Lookup(653582153));
		secondStartTextBox.Name = StringLookup.Lookup(653582153);
		secondStartTextBox.ReadOnly = true;
		componentResourceManager.ApplyResources(secondEndTextBox, StringLookup.Lookup(653582165));
		secondEndTextBox.Name = StringLookup.Lookup(653582165);
		secondEndTextBox.ReadOnly = true;
		componentResourceManager.ApplyResources(this, StringLookup.Lookup(653568535));
		base.AutoScaleMode = AutoScaleMode.Font;
		base.Controls.Add(secondEndTextBox);
		base.Controls.Add(secondStartTextBox);
		base.Controls.Add(firstEndTextBox);
		base.Controls.Add(firstStartTextBox);
		base.Controls.Add(okButton);
		base.Controls.Add(endLabel);
		base.Controls.Add(startLabel);
		base.Controls.Add(secondComboBox);
		base.Controls.Add(secondLabel);
		base.Controls.Add(firstComboBox);
		base.Controls.Add(firstLabel);
		Name = StringLookup.Lookup(653582240);
		ResumeLayout(false);
		PerformLayout();
	}
}
