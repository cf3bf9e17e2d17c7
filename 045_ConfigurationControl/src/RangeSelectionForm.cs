/*
 * A dialog for choosing a range whose start and end are each a unit, picked from the names of a
 * runtime enum type, plus a subunit. The stored start and end values are 1-based, while the combo
 * indexes are 0-based, and kLowIndex converts between them. The constructor stores the incoming
 * values, binds the unit lists, and then selects indexes. The unit selection handlers rebuild the
 * matching subunit list. On OK, the end is checked against the start.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using ZalvaRel.Configuration;

using IXRIREL.Config;

internal sealed class RangeSelectionForm : Form
{
	#region Constructors

	/// <summary>
	/// Create a new instance of the range selection form
	/// </summary>
	/// <param name="tMaker">Identifies the type of the units</param>
	/// <param name="startUnit">Current start unit</param>
	/// <param name="startSubunit">Current start subunit</param>
	/// <param name="endUnit">Current end unit</param>
	/// <param name="endSubunit">Current end subunit</param>
	public RangeSelectionForm(TypeMaker tMaker, int startUnit, int startSubunit, int endUnit, int endSubunit)
	{
		//
		// The InitializeComponent() call is required for Windows Forms designer support.
		//
		InitializeComponent();
		// These setters must run before the SelectedIndex assignments below, because those
		// assignments read the fields they fill.
		SetStartUnit(startUnit);
		SetStartSubunit(startSubunit);
		SetEndUnit(endUnit);
		SetEndSubunit(endSubunit);

		// Fill in the drop down lists
		unitType = tMaker.GetDefType(StringTable.qj(-877441941));
		startUnitCombo.DataSource = Enum.GetNames(unitType);
		// A start unit of 1 selects index 0. The index change fires StartUnitChangedHandler, which
		// fills startSubunitCombo, so the subunit indexes can only be set afterwards.
		startUnitCombo.SelectedIndex = startUnitValue - kLowIndex;

		endUnitCombo.DataSource = Enum.GetNames(unitType);
		endUnitCombo.SelectedIndex = endUnitValue - kLowIndex;

		startSubunitCombo.SelectedIndex = startSubunitValue - kLowIndex;
		endSubunitCombo.SelectedIndex = endSubunitValue - kLowIndex;
	}

	#endregion

	#region Publics

	/// <summary>
	/// Returns the current selection converted back to 1-based, not the value passed to
	/// SetStartUnit.
	/// </summary>
	public int GetStartUnit()
	{
		return startUnitCombo.SelectedIndex + kLowIndex;
	}

	public void SetStartUnit(int value)
	{
		startUnitValue = value;
	}

	public int GetStartSubunit()
	{
		return startSubunitCombo.SelectedIndex + kLowIndex;
	}

	public void SetStartSubunit(int value)
	{
		startSubunitValue = value;
	}

	public int GetEndUnit()
	{
		return endUnitCombo.SelectedIndex + kLowIndex;
	}

	public void SetEndUnit(int value)
	{
		endUnitValue = value;
	}

	public int GetEndSubunit()
	{
		return endSubunitCombo.SelectedIndex + kLowIndex;
	}

	public void SetEndSubunit(int value)
	{
		endSubunitValue = value;
	}

	#endregion

	#region Privates

	private void StartUnitChangedHandler(object sender, EventArgs e)
	{
		FillSubunits((sender as ComboBox).SelectedIndex, startSubunitCombo);
	}

	private void EndUnitChangedHandler(object sender, EventArgs e)
	{
		FillSubunits((sender as ComboBox).SelectedIndex, endSubunitCombo);
	}

	/// <summary>
	/// Fill the subunit list that belongs to the selected unit
	/// </summary>
	/// <param name="unitIndex">Selected unit</param>
	/// <param name="subunitCombo">List to fill</param>
	private void FillSubunits(int unitIndex, ComboBox subunitCombo)
	{
		// Every call starts from subunits 1 to 29. Unit indexes 3, 5, 8, 10 and 12 add 30, and
		// indexes 0, 2, 4, 6, 7, 9 and 11 add 30 and 31. Any other index, such as 1, keeps 29
		// entries.
		subunitCombo.DataSource = new ArrayList() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29 };
		ArrayList subunits = subunitCombo.DataSource as ArrayList;
		switch (unitIndex)
		{
			case 3:
			case 5:
			case 8:
			case 10:
			case 12:
				// The data source is cleared before the same list is assigned again, so the combo
				// rebinds and shows the added entries.
				subunitCombo.DataSource = null;
				subunits.Add(30);
				subunitCombo.DataSource = subunits;
				break;
			case 0:
			case 2:
			case 4:
			case 6:
			case 7:
			case 9:
			case 11:
				subunitCombo.DataSource = null;
				subunits.Add(30);
				subunits.Add(31);
				subunitCombo.DataSource = subunits;
				break;
		}
	}

	private void OkClickHandler(object sender, EventArgs e)
	{
		// Verify that the end of the range is not before its start
		int minNum = (startUnitCombo.SelectedIndex * kUnitSpan) + startSubunitCombo.SelectedIndex;
		// Each unit counts as kUnitSpan subunits. For example, start index 2 with subunit index 4
		// gives 64, and end index 2 with subunit index 3 gives 63, which is rejected.
		int maxNum = (endUnitCombo.SelectedIndex * kUnitSpan) + endSubunitCombo.SelectedIndex;

		if (maxNum < minNum)
		{
			// Resetting DialogResult keeps the dialog open after the OK button's own
			// DialogResult.OK, so the user can correct the range.
			DialogResult = DialogResult.None;
			MessageBox.Show(
				this,
				CultureResources.GetString(CultureResources.ResourcesConfig.loCPLNumber),
				CultureResources.GetString(CultureResources.ResourcesConfig.deviceEditorTitle),
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">True to dispose managed resources</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Required method for Designer support
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(RangeSelectionForm));
		cancelButton = new Button();
		okButton = new Button();
		startUnitLabel = new Label();
		startUnitCombo = new ComboBox();
		startSubunitLabel = new Label();
		startSubunitCombo = new ComboBox();
		endUnitLabel = new Label();
		endSubunitLabel = new Label();
		endUnitCombo = new ComboBox();
		endSubunitCombo = new ComboBox();
		SuspendLayout();
		//
		// cancelButton
		//
		cancelButton.DialogResult = DialogResult.Cancel;
		resources.ApplyResources(cancelButton, StringTable.qj(-877429890));
		cancelButton.Name = StringTable.qj(-877429890);
		cancelButton.UseVisualStyleBackColor = true;
		//
		// okButton
		//
		okButton.DialogResult = DialogResult.OK;
		resources.ApplyResources(okButton, StringTable.qj(-877429910));
		okButton.Name = StringTable.qj(-877429910);
		okButton.UseVisualStyleBackColor = true;
		okButton.Click += new EventHandler(OkClickHandler);
		//
		// startUnitLabel
		//
		resources.ApplyResources(startUnitLabel, StringTable.qj(-877429927));
		startUnitLabel.Name = StringTable.qj(-877429927);
		//
		// startUnitCombo
		//
		startUnitCombo.DropDownStyle = ComboBoxStyle.DropDownList;
		startUnitCombo.FormattingEnabled = true;
		resources.ApplyResources(startUnitCombo, StringTable.qj(-877442017));
		startUnitCombo.Name = StringTable.qj(-877442017);
		startUnitCombo.SelectedIndexChanged += new EventHandler(StartUnitChangedHandler);
		//
		// startSubunitLabel
		//
		resources.ApplyResources(startSubunitLabel, StringTable.qj(-877433763));
		startSubunitLabel.Name = StringTable.qj(-877433763);
		//
		// startSubunitCombo
		//
		startSubunitCombo.DropDownStyle = ComboBoxStyle.DropDownList;
		startSubunitCombo.FormattingEnabled = true;
		resources.ApplyResources(startSubunitCombo, StringTable.qj(-877442007));
		startSubunitCombo.Name = StringTable.qj(-877442007);
		//
		// endUnitLabel
		//
		resources.ApplyResources(endUnitLabel, StringTable.qj(-877433746));
		endUnitLabel.Name = StringTable.qj(-877433746);
		//
		// endSubunitLabel
		//
		resources.ApplyResources(endSubunitLabel, StringTable.qj(-877433085));
		endSubunitLabel.Name = StringTable.qj(-877433085);
		//
		// endUnitCombo
		//
		endUnitCombo.DropDownStyle = ComboBoxStyle.DropDownList;
		endUnitCombo.FormattingEnabled = true;
		resources.ApplyResources(endUnitCombo, StringTable.qj(-877441995));
		endUnitCombo.Name = StringTable.qj(-877441995);
		endUnitCombo.SelectedIndexChanged += new EventHandler(EndUnitChangedHandler);
		//
		// endSubunitCombo
		//
		endSubunitCombo.DropDownStyle = ComboBoxStyle.DropDownList;
		endSubunitCombo.FormattingEnabled = true;
		resources.ApplyResources(endSubunitCombo, StringTable.qj(-877441058));
		endSubunitCombo.Name = StringTable.qj(-877441058);
		//
		// RangeSelectionForm
		//
		resources.ApplyResources(this, StringTable.qj(-877430519));
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(endSubunitCombo);
		Controls.Add(endUnitCombo);
		Controls.Add(endSubunitLabel);
		Controls.Add(endUnitLabel);
		Controls.Add(startSubunitCombo);
		Controls.Add(startSubunitLabel);
		Controls.Add(startUnitCombo);
		Controls.Add(startUnitLabel);
		Controls.Add(okButton);
		Controls.Add(cancelButton);
		FormBorderStyle = FormBorderStyle.FixedToolWindow;
		Name = StringTable.qj(-877441043);
		ResumeLayout(false);
		PerformLayout();
	}

	#endregion

	#region Variables

	/// <summary>
	/// Offset between a list index and its value
	/// </summary>
	private const int kLowIndex = 1;

	/// <summary>
	/// Subunits counted for each unit when comparing the range ends
	/// </summary>
	private const int kUnitSpan = 30;

	private Type unitType;
	/// <summary>
	/// These fields hold the initial values only until the constructor has selected them in the
	/// combos.
	/// </summary>
	private int startUnitValue;
	private int startSubunitValue;
	private int endUnitValue;
	private int endSubunitValue;

	private IContainer components;
	private Button cancelButton;
	private Button okButton;
	private Label startUnitLabel;
	private ComboBox startUnitCombo;
	private Label startSubunitLabel;
	private ComboBox startSubunitCombo;
	private Label endUnitLabel;
	private Label endSubunitLabel;
	private ComboBox endUnitCombo;
	private ComboBox endSubunitCombo;

	#endregion
}
