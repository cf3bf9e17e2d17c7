/*
 * Edits one stored macro condition in a dialog: up to four rule conditions, each with an offset
 * and a negate flag, joined by three operators, plus one output with its own offset and negate
 * flag. The constructor fills the pick lists, resets the offsets, then reads the stored row keyed
 * by parentId and macroId into the controls. OK writes all controls back with one command. Each
 * condition and output combo box keeps its offset up-down in Tag, while each operator combo box
 * keeps the operator enum Type there, and the load, save and selection code relies on that split.
 * The static LoadMacroText and FormatMacroRow turn a stored row into one readable line without
 * opening the dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SYTELOR.Config;
using SYTELOR.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class MacroConditionForm : Form
{
	/// <summary>
	/// Source of the rule and output items; SelectRule, SelectOutput and FormatMacroRow map stored
	/// integers back to these items.
	/// </summary>
	private readonly IMacroItemInfos macroItemInfos;

	/// <summary>
	/// Used only to create commands; the form neither opens nor closes it.
	/// </summary>
	private readonly IDbConnection connection;

	/// <summary>
	/// Together with macroId, picks the stored row, bound as the same two parameters in
	/// LoadCondition and SaveCondition.
	/// </summary>
	private readonly int parentId;

	private readonly int macroId;

	private System.ComponentModel.IContainer components;

	private TableLayoutPanel layoutPanel;

	private NumericUpDown thirdOffsetUpDown;

	private NumericUpDown fourthOffsetUpDown;

	private CheckBox thirdNegateCheckBox;

	private CheckBox fourthNegateCheckBox;

	private ComboBox thirdOperatorComboBox;

	private Label outputHeaderLabel;

	private NumericUpDown outputOffsetUpDown;

	private CheckBox outputNegateCheckBox;

	private Button okButton;

	private Button cancelButton;

	private Label conditionHeaderLabel;

	private Label offsetHeaderLabel;

	private NumericUpDown firstOffsetUpDown;

	private NumericUpDown secondOffsetUpDown;

	private CheckBox firstNegateCheckBox;

	private CheckBox secondNegateCheckBox;

	private Label operatorHeaderLabel;

	private ComboBox firstOperatorComboBox;

	private ComboBox secondOperatorComboBox;

	private ComboBox firstConditionComboBox;

	private ComboBox secondConditionComboBox;

	private ComboBox thirdConditionComboBox;

	private ComboBox fourthConditionComboBox;

	private ComboBox outputComboBox;

	internal MacroConditionForm(int parentId, int macroId, IMacroItemInfos macroItemInfos, IDbConnection connection, TypeMaker typeMaker)
	{
		this.macroItemInfos = macroItemInfos;
		InitializeComponent();
		// Caps the width at the narrowest screen's working area unless the existing maximum is
		// wider. Example: screens 1920 and 1280 wide with a maximum width of 0 give 1280. With no
		// screens the candidate is 0, so Math.Max keeps the existing width.
		MaximumSize = new System.Drawing.Size(Math.Max(MaximumSize.Width, (Screen.AllScreens.Any() ? Screen.AllScreens.Select(screen => screen.WorkingArea.Width).Min() : 0)), MaximumSize.Height);
		this.parentId = parentId;
		this.macroId = macroId;
		this.connection = connection;
		// Items must be in the lists before LoadCondition runs, since SelectRule and SelectOutput
		// can only select items already present.
		FillConditionItems(typeMaker);
		// The operator enum Type is fetched once and shared by all three operator boxes, which
		// keep it in Tag.
		Type operatorType = typeMaker.GetDefType(StringLookup.uf(-508864179));
		FillOperatorItems(firstOperatorComboBox, operatorType);
		FillOperatorItems(secondOperatorComboBox, operatorType);
		FillOperatorItems(thirdOperatorComboBox, operatorType);
		// The resets replace the designer's Value of 1 with 0 and set the maxima from
		// MaximumValues: 255 for rule offsets, 511 for the output.
		ResetRuleOffset(firstOffsetUpDown);
		ResetRuleOffset(secondOffsetUpDown);
		ResetRuleOffset(thirdOffsetUpDown);
		ResetRuleOffset(fourthOffsetUpDown);
		ResetOutputOffset(outputOffsetUpDown);
		// Loading after the resets lets stored offsets override the zeros; selecting an item here
		// also fires ItemComboBoxSelectedIndexChanged.
		LoadCondition();
		// Runs once after loading, so a stored condition opens with OK enabled and an empty one
		// with it disabled.
		UpdateOkButton();
	}

	/// <summary>
	/// Offset caps keyed by looked-up strings; GetMaximumValue throws for any other key.
	/// </summary>
	private static readonly IDictionary<string, int> MaximumValues = new Dictionary<string, int>
	{
		{ StringLookup.uf(-508864156), 255 },
		{ StringLookup.uf(-508864144), 511 }
	};

	/// <summary>
	/// Joins each selected condition as its item text, a space, its offset and a space, then the
	/// output after a looked-up prefix; operators and negate flags are left out. Example: one rule
	/// shown as R with offset 3 gives "R 3 ". With nothing selected the result is empty, which is
	/// what UpdateOkButton tests.
	/// </summary>
	internal string BuildConditionText()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		if (firstConditionComboBox.SelectedItem != null)
		{
			builder.Append(firstConditionComboBox.SelectedItem.ToString());
			builder.Append(' ');
			builder.Append(firstOffsetUpDown.Value);
			builder.Append(' ');
		}
		if (secondConditionComboBox.SelectedItem != null)
		{
			builder.Append(secondConditionComboBox.SelectedItem.ToString());
			builder.Append(' ');
			builder.Append(secondOffsetUpDown.Value);
			builder.Append(' ');
		}
		if (thirdConditionComboBox.SelectedItem != null)
		{
			builder.Append(thirdConditionComboBox.SelectedItem.ToString());
			builder.Append(' ');
			builder.Append(thirdOffsetUpDown.Value);
			builder.Append(' ');
		}
		if (fourthConditionComboBox.SelectedItem != null)
		{
			builder.Append(fourthConditionComboBox.SelectedItem.ToString());
			builder.Append(' ');
			builder.Append(fourthOffsetUpDown.Value);
			builder.Append(' ');
		}
		if (outputComboBox.SelectedItem != null)
		{
			builder.Append(StringLookup.uf(-508864125));
			builder.Append(outputComboBox.SelectedItem.ToString());
			builder.Append(' ');
			builder.Append(outputOffsetUpDown.Value);
		}
		return builder.ToString();
	}

	/// <summary>
	/// Runs the lookup for one parentId and macroId pair on a command supplied by the caller,
	/// clearing its earlier parameters first. Zero rows or several rows give an empty string, as
	/// does any exception from the query or the formatting.
	/// </summary>
	internal static string LoadMacroText(IDbCommand command, int parentId, int macroId, TypeMaker typeMaker, IMacroItemInfos macroItemInfos, IValueTranslator translator)
	{
		command.CommandText = StringLookup.uf(-508864111);
		command.Parameters.Clear();
		command.AddParameter(StringLookup.uf(-508863862), DbType.Int32).Value = parentId;
		command.AddParameter(StringLookup.uf(-508862807), DbType.Int32).Value = macroId;
		try
		{
			List<object[]> rows = DBMgr.GetArray(command, command.CommandText);
			return rows.Count != 1 ? string.Empty : FormatMacroRow(typeMaker, macroItemInfos, translator, rows[0]).Value;
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Reads the row as: [0] id, [1] to [8] four pairs of rule value and negate flag (nonzero means
	/// true), [9] to [11] the operators, [12] and [13] the output value and its flag. A later
	/// condition, with the operator before it, is appended only when its text is not blank. So a
	/// blank second condition does not stop the third from appearing, and the third then uses the
	/// operator from [10]. The output follows a localized label and a looked-up separator.
	/// </summary>
	internal static KeyValuePair<int, string> FormatMacroRow(TypeMaker typeMaker, IMacroItemInfos macroItemInfos, IValueTranslator translator, object[] row)
	{
		int id = Convert.ToInt32(row[0]);
		Type operatorType = typeMaker.GetDefType(StringLookup.uf(-508864179));
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		builder.Append(translator.FormatMacroCondition(macroItemInfos.Rules, Convert.ToInt32(row[1]), Convert.ToInt32(row[2]) != 0));
		string secondCondition = translator.FormatMacroCondition(macroItemInfos.Rules, Convert.ToInt32(row[3]), Convert.ToInt32(row[4]) != 0);
		if (!string.IsNullOrWhiteSpace(secondCondition))
		{
			builder.Append(' ').Append(Enum.GetName(operatorType, row[9])).Append(' ').Append(secondCondition);
		}
		string thirdCondition = translator.FormatMacroCondition(macroItemInfos.Rules, Convert.ToInt32(row[5]), Convert.ToInt32(row[6]) != 0);
		if (!string.IsNullOrWhiteSpace(thirdCondition))
		{
			builder.Append(' ').Append(Enum.GetName(operatorType, row[10])).Append(' ').Append(thirdCondition);
		}
		string fourthCondition = translator.FormatMacroCondition(macroItemInfos.Rules, Convert.ToInt32(row[7]), Convert.ToInt32(row[8]) != 0);
		if (!string.IsNullOrWhiteSpace(fourthCondition))
		{
			builder.Append(' ').Append(Enum.GetName(operatorType, row[11])).Append(' ').Append(fourthCondition);
		}
		string output = translator.FormatMacroCondition(macroItemInfos.Outputs, Convert.ToInt32(row[12]), Convert.ToInt32(row[13]) != 0);
		if (!string.IsNullOrWhiteSpace(output))
		{
			builder.Append(' ').Append(CultureResources.GetString(StringLookup.uf(-508863849))).Append(StringLookup.uf(-508863835)).Append(output);
		}
		return new KeyValuePair<int, string>(id, builder.ToString());
	}

	/// <summary>
	/// Both lists are filtered to items whose Type equals a looked-up definition type, and the four
	/// condition boxes share one array of rules. Each box's Tag is bound to its offset up-down
	/// here, which GetItemValue, SelectRule, SelectOutput and the selection handler read back.
	/// </summary>
	private void FillConditionItems(TypeMaker typeMaker)
	{
		Type ruleType = typeMaker.GetDefType(StringLookup.uf(-508863821));
		Type outputType = typeMaker.GetDefType(StringLookup.uf(-508863799));
		var rules = macroItemInfos.Rules.Where(info => info.Type == ruleType).ToArray();
		firstConditionComboBox.Items.AddRange(rules);
		firstConditionComboBox.Tag = firstOffsetUpDown;
		secondConditionComboBox.Items.AddRange(rules);
		secondConditionComboBox.Tag = secondOffsetUpDown;
		thirdConditionComboBox.Items.AddRange(rules);
		thirdConditionComboBox.Tag = thirdOffsetUpDown;
		fourthConditionComboBox.Items.AddRange(rules);
		fourthConditionComboBox.Tag = fourthOffsetUpDown;
		outputComboBox.Items.AddRange(macroItemInfos.Outputs.Where(info => info.Type == outputType).ToArray());
		outputComboBox.Tag = outputOffsetUpDown;
	}

	/// <summary>
	/// Parses the selected enum name against the Type stored in Tag by FillOperatorItems, then
	/// casts it to int; this requires a selection.
	/// </summary>
	private static int GetOperatorValue(ComboBox comboBox)
	{
		string name = comboBox.SelectedItem.ToString();
		return (int)Enum.Parse(comboBox.Tag as Type, name);
	}

	/// <summary>
	/// Enum.ToObject boxes the integer as the enum type. The result compares equal to the matching
	/// entry added by FillOperatorItems, so the combo box can find it.
	/// </summary>
	private static void SetOperatorValue(ComboBox comboBox, int value)
	{
		Type operatorType = comboBox.Tag as Type;
		comboBox.SelectedItem = Enum.ToObject(operatorType, value);
	}

	/// <summary>
	/// Stores the enum Type in Tag and lists every enum value as a boxed enum, so the box shows the
	/// enum names.
	/// </summary>
	private static void FillOperatorItems(ComboBox comboBox, Type operatorType)
	{
		comboBox.Tag = operatorType;
		comboBox.Items.Clear();
		Array values = Enum.GetValues(operatorType);
		object[] items = new object[values.Length];
		values.CopyTo(items, 0);
		comboBox.Items.AddRange(items);
	}

	private static int GetMaximumValue(string key)
	{
		if (MaximumValues.TryGetValue(key, out int maximum))
		{
			return maximum;
		}
		throw new ArgumentOutOfRangeException();
	}

	/// <summary>
	/// Setting SelectedItem first fires ItemComboBoxSelectedIndexChanged, which resets the offset
	/// to 1 and applies the item's maximum. The stored offset is written only afterwards, so
	/// swapping the two steps would lose it. The offset must fit the new maximum, or NumericUpDown
	/// throws. A value with no matching item leaves the combo box unchanged.
	/// </summary>
	private void SelectRule(int value, ComboBox comboBox)
	{
		MacroItemData item = MacroItemData.Find(macroItemInfos.Rules, value);
		if (item != null)
		{
			comboBox.SelectedItem = item;
			(comboBox.Tag as NumericUpDown).Value = item.GetOffset(value);
		}
	}

	/// <summary>
	/// Same steps as SelectRule, but searches the output items.
	/// </summary>
	private void SelectOutput(int value, ComboBox comboBox)
	{
		MacroItemData item = MacroItemData.Find(macroItemInfos.Outputs, value);
		if (item != null)
		{
			comboBox.SelectedItem = item;
			(comboBox.Tag as NumericUpDown).Value = item.GetOffset(value);
		}
	}

	/// <summary>
	/// When no stored row exists, all condition and output boxes stay unselected and each operator
	/// is set to enum value 0. Otherwise the columns are located by name, not by position.
	/// </summary>
	private void LoadCondition()
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = StringLookup.uf(-508863770);
			command.AddParameter(StringLookup.uf(-508863862), DbType.Int32).Value = parentId;
			command.AddParameter(StringLookup.uf(-508862807), DbType.Int32).Value = macroId;
			using (IDataReader reader = command.ExecuteReader())
			{
				if (!reader.Read())
				{
					SetOperatorValue(firstOperatorComboBox, 0);
					SetOperatorValue(secondOperatorComboBox, 0);
					SetOperatorValue(thirdOperatorComboBox, 0);
					return;
				}
				SelectRule(reader.GetInt32(reader.GetOrdinal(StringLookup.uf(-508863539))), firstConditionComboBox);
				firstNegateCheckBox.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.uf(-508863527)));
				SelectRule(reader.GetInt32(reader.GetOrdinal(StringLookup.uf(-508863511))), secondConditionComboBox);
				secondNegateCheckBox.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.uf(-508863499)));
				SelectRule(reader.GetInt32(reader.GetOrdinal(StringLookup.uf(-508865531))), thirdConditionComboBox);
				thirdNegateCheckBox.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.uf(-508865519)));
				SelectRule(reader.GetInt32(reader.GetOrdinal(StringLookup.uf(-508865503))), fourthConditionComboBox);
				fourthNegateCheckBox.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.uf(-508865491)));
				SetOperatorValue(firstOperatorComboBox, reader.GetInt32(reader.GetOrdinal(StringLookup.uf(-508865475))));
				SetOperatorValue(secondOperatorComboBox, reader.GetInt32(reader.GetOrdinal(StringLookup.uf(-508865459))));
				SetOperatorValue(thirdOperatorComboBox, reader.GetInt32(reader.GetOrdinal(StringLookup.uf(-508865443))));
				SelectOutput(reader.GetInt32(reader.GetOrdinal(StringLookup.uf(-508865427))), outputComboBox);
				outputNegateCheckBox.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.uf(-508865410)));
			}
		}
	}

	/// <summary>
	/// Writes the two keys and thirteen values in one command. An unselected condition or output is
	/// stored as 0, and each operator as its enum integer.
	/// </summary>
	private void SaveCondition()
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = StringLookup.uf(-508865389);
			command.AddParameter(StringLookup.uf(-508863862), DbType.Int32).Value = parentId;
			command.AddParameter(StringLookup.uf(-508862807), DbType.Int32).Value = macroId;
			command.AddParameter(StringLookup.uf(-508865168), DbType.Int32).Value = GetItemValue(firstConditionComboBox);
			command.AddParameter(StringLookup.uf(-508865149), DbType.Int32).Value = GetItemValue(secondConditionComboBox);
			command.AddParameter(StringLookup.uf(-508865138), DbType.Int32).Value = GetItemValue(thirdConditionComboBox);
			command.AddParameter(StringLookup.uf(-508865127), DbType.Int32).Value = GetItemValue(fourthConditionComboBox);
			command.AddParameter(StringLookup.uf(-508865116), DbType.Boolean).Value = firstNegateCheckBox.Checked;
			command.AddParameter(StringLookup.uf(-508865093), DbType.Boolean).Value = secondNegateCheckBox.Checked;
			command.AddParameter(StringLookup.uf(-508865078), DbType.Boolean).Value = thirdNegateCheckBox.Checked;
			command.AddParameter(StringLookup.uf(-508865063), DbType.Boolean).Value = fourthNegateCheckBox.Checked;
			command.AddParameter(StringLookup.uf(-508865048), DbType.Int32).Value = GetOperatorValue(firstOperatorComboBox);
			command.AddParameter(StringLookup.uf(-508865025), DbType.Int32).Value = GetOperatorValue(secondOperatorComboBox);
			command.AddParameter(StringLookup.uf(-508865010), DbType.Int32).Value = GetOperatorValue(thirdOperatorComboBox);
			command.AddParameter(StringLookup.uf(-508864995), DbType.Int32).Value = GetItemValue(outputComboBox);
			command.AddParameter(StringLookup.uf(-508864979), DbType.Boolean).Value = outputNegateCheckBox.Checked;
			command.ExecuteNonQuery();
			command.Parameters.Clear();
		}
	}

	/// <summary>
	/// Inverse of SelectRule: MacroItemData.GetValue combines the selected item with the offset
	/// from the up-down in Tag into one stored integer. Nothing selected gives 0.
	/// </summary>
	private int GetItemValue(ComboBox comboBox)
	{
		if (comboBox.SelectedItem == null)
		{
			return 0;
		}
		MacroItemData item = comboBox.SelectedItem as MacroItemData;
		NumericUpDown offsetUpDown = comboBox.Tag as NumericUpDown;
		return item.GetValue(Convert.ToInt32(offsetUpDown.Value));
	}

	/// <summary>
	/// Drops the value to 0 before applying the rule maximum. The up-down stays enabled only while
	/// Minimum is below Maximum, which holds with the default Minimum of 0.
	/// </summary>
	private void ResetRuleOffset(NumericUpDown upDown)
	{
		upDown.Value = decimal.Zero;
		ApplyRuleMaximum(upDown);
	}

	private static void ApplyRuleMaximum(NumericUpDown upDown)
	{
		upDown.Maximum = (decimal)GetMaximumValue(StringLookup.uf(-508864156));
		upDown.Enabled = upDown.Minimum < upDown.Maximum;
	}

	/// <summary>
	/// Same as ResetRuleOffset, but applies the output maximum of 511.
	/// </summary>
	private void ResetOutputOffset(NumericUpDown upDown)
	{
		upDown.Value = decimal.Zero;
		ApplyOutputMaximum(upDown);
	}

	private static void ApplyOutputMaximum(NumericUpDown upDown)
	{
		upDown.Maximum = (decimal)GetMaximumValue(StringLookup.uf(-508864144));
		upDown.Enabled = upDown.Minimum < upDown.Maximum;
	}

	/// <summary>
	/// Enabled exactly when any condition or the output is selected, because each selection adds
	/// non-empty text to BuildConditionText.
	/// </summary>
	private void UpdateOkButton()
	{
		okButton.Enabled = !string.IsNullOrEmpty(BuildConditionText());
	}

	/// <summary>
	/// Only saves here; the button's DialogResult, set in InitializeComponent, ends the dialog when
	/// it is shown modally.
	/// </summary>
	private void OkButtonClick(object sender, EventArgs args)
	{
		SaveCondition();
	}

	/// <summary>
	/// Shared by the four condition boxes and the output box. Each new selection restarts the
	/// offset at 1 and caps it at the item's maximum. Example: an item with maximum 8 allows
	/// offsets 1 to 8, while a maximum of 1 or less disables the up-down.
	/// </summary>
	private void ItemComboBoxSelectedIndexChanged(object sender, EventArgs args)
	{
		ComboBox comboBox = sender as ComboBox;
		int maxOffset = (comboBox.SelectedItem as MacroItemData).GetMaxOffset();
		NumericUpDown offsetUpDown = comboBox.Tag as NumericUpDown;
		offsetUpDown.Value = decimal.One;
		offsetUpDown.Maximum = maxOffset;
		offsetUpDown.Enabled = maxOffset > 1;
		UpdateOkButton();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Lays out condition rows 1 to 4 in column 0, offsets in column 1, negate boxes in column 2
	/// and operators in column 3 (rows 1 to 3). The output header sits in row 5 and the output
	/// controls in row 7. The constructor's resets replace the Value of 1 and the maximum of 255
	/// set on the up-downs here.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacroConditionForm));
		layoutPanel = new TableLayoutPanel();
		conditionHeaderLabel = new Label();
		offsetHeaderLabel = new Label();
		firstOffsetUpDown = new NumericUpDown();
		secondOffsetUpDown = new NumericUpDown();
		thirdOffsetUpDown = new NumericUpDown();
		fourthOffsetUpDown = new NumericUpDown();
		firstNegateCheckBox = new CheckBox();
		secondNegateCheckBox = new CheckBox();
		thirdNegateCheckBox = new CheckBox();
		fourthNegateCheckBox = new CheckBox();
		operatorHeaderLabel = new Label();
		firstOperatorComboBox = new ComboBox();
		secondOperatorComboBox = new ComboBox();
		thirdOperatorComboBox = new ComboBox();
		outputHeaderLabel = new Label();
		outputOffsetUpDown = new NumericUpDown();
		outputNegateCheckBox = new CheckBox();
		firstConditionComboBox = new ComboBox();
		secondConditionComboBox = new ComboBox();
		thirdConditionComboBox = new ComboBox();
		fourthConditionComboBox = new ComboBox();
		outputComboBox = new ComboBox();
		okButton = new Button();
		cancelButton = new Button();
		layoutPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)firstOffsetUpDown).BeginInit();
		((System.ComponentModel.ISupportInitialize)secondOffsetUpDown).BeginInit();
		((System.ComponentModel.ISupportInitialize)thirdOffsetUpDown).BeginInit();
		((System.ComponentModel.ISupportInitialize)fourthOffsetUpDown).BeginInit();
		((System.ComponentModel.ISupportInitialize)outputOffsetUpDown).BeginInit();
		SuspendLayout();
		resources.ApplyResources(layoutPanel, StringLookup.uf(-508864959));
		layoutPanel.Controls.Add(conditionHeaderLabel, 0, 0);
		layoutPanel.Controls.Add(offsetHeaderLabel, 1, 0);
		layoutPanel.Controls.Add(firstOffsetUpDown, 1, 1);
		layoutPanel.Controls.Add(secondOffsetUpDown, 1, 2);
		layoutPanel.Controls.Add(thirdOffsetUpDown, 1, 3);
		layoutPanel.Controls.Add(fourthOffsetUpDown, 1, 4);
		layoutPanel.Controls.Add(firstNegateCheckBox, 2, 1);
		layoutPanel.Controls.Add(secondNegateCheckBox, 2, 2);
		layoutPanel.Controls.Add(thirdNegateCheckBox, 2, 3);
		layoutPanel.Controls.Add(fourthNegateCheckBox, 2, 4);
		layoutPanel.Controls.Add(operatorHeaderLabel, 3, 0);
		layoutPanel.Controls.Add(firstOperatorComboBox, 3, 1);
		layoutPanel.Controls.Add(secondOperatorComboBox, 3, 2);
		layoutPanel.Controls.Add(thirdOperatorComboBox, 3, 3);
		layoutPanel.Controls.Add(outputHeaderLabel, 0, 5);
		layoutPanel.Controls.Add(outputOffsetUpDown, 1, 7);
		layoutPanel.Controls.Add(outputNegateCheckBox, 2, 7);
		layoutPanel.Controls.Add(firstConditionComboBox, 0, 1);
		layoutPanel.Controls.Add(secondConditionComboBox, 0, 2);
		layoutPanel.Controls.Add(thirdConditionComboBox, 0, 3);
		layoutPanel.Controls.Add(fourthConditionComboBox, 0, 4);
		layoutPanel.Controls.Add(outputComboBox, 0, 7);
		layoutPanel.Name = StringLookup.uf(-508864959);
		resources.ApplyResources(conditionHeaderLabel, StringLookup.uf(-508864935));
		conditionHeaderLabel.Name = StringLookup.uf(-508864935);
		resources.ApplyResources(offsetHeaderLabel, StringLookup.uf(-508864909));
		offsetHeaderLabel.Name = StringLookup.uf(-508864909);
		firstOffsetUpDown.BorderStyle = BorderStyle.None;
		resources.ApplyResources(firstOffsetUpDown, StringLookup.uf(-508864893));
		firstOffsetUpDown.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
		firstOffsetUpDown.Name = StringLookup.uf(-508864893);
		firstOffsetUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
		secondOffsetUpDown.BorderStyle = BorderStyle.None;
		resources.ApplyResources(secondOffsetUpDown, StringLookup.uf(-508864867));
		secondOffsetUpDown.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
		secondOffsetUpDown.Name = StringLookup.uf(-508864867);
		secondOffsetUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
		thirdOffsetUpDown.BorderStyle = BorderStyle.None;
		resources.ApplyResources(thirdOffsetUpDown, StringLookup.uf(-508864833));
		thirdOffsetUpDown.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
		thirdOffsetUpDown.Name = StringLookup.uf(-508864833);
		thirdOffsetUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
		fourthOffsetUpDown.BorderStyle = BorderStyle.None;
		resources.ApplyResources(fourthOffsetUpDown, StringLookup.uf(-508864807));
		fourthOffsetUpDown.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
		fourthOffsetUpDown.Name = StringLookup.uf(-508864807);
		fourthOffsetUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
		resources.ApplyResources(firstNegateCheckBox, StringLookup.uf(-508864773));
		firstNegateCheckBox.Name = StringLookup.uf(-508864773);
		firstNegateCheckBox.UseVisualStyleBackColor = true;
		resources.ApplyResources(secondNegateCheckBox, StringLookup.uf(-508864745));
		secondNegateCheckBox.Name = StringLookup.uf(-508864745);
		secondNegateCheckBox.UseVisualStyleBackColor = true;
		resources.ApplyResources(thirdNegateCheckBox, StringLookup.uf(-508864717));
		thirdNegateCheckBox.Name = StringLookup.uf(-508864717);
		thirdNegateCheckBox.UseVisualStyleBackColor = true;
		resources.ApplyResources(fourthNegateCheckBox, StringLookup.uf(-508864689));
		fourthNegateCheckBox.Name = StringLookup.uf(-508864689);
		fourthNegateCheckBox.UseVisualStyleBackColor = true;
		resources.ApplyResources(operatorHeaderLabel, StringLookup.uf(-508864661));
		operatorHeaderLabel.Name = StringLookup.uf(-508864661);
		resources.ApplyResources(firstOperatorComboBox, StringLookup.uf(-508864641));
		firstOperatorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		firstOperatorComboBox.FormattingEnabled = true;
		firstOperatorComboBox.Name = StringLookup.uf(-508864641);
		resources.ApplyResources(secondOperatorComboBox, StringLookup.uf(-508864617));
		secondOperatorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		secondOperatorComboBox.FormattingEnabled = true;
		secondOperatorComboBox.Name = StringLookup.uf(-508864617);
		resources.ApplyResources(thirdOperatorComboBox, StringLookup.uf(-508864593));
		thirdOperatorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		thirdOperatorComboBox.FormattingEnabled = true;
		thirdOperatorComboBox.Name = StringLookup.uf(-508864593);
		resources.ApplyResources(outputHeaderLabel, StringLookup.uf(-508864569));
		outputHeaderLabel.Name = StringLookup.uf(-508864569);
		outputOffsetUpDown.BorderStyle = BorderStyle.None;
		resources.ApplyResources(outputOffsetUpDown, StringLookup.uf(-508864548));
		outputOffsetUpDown.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
		outputOffsetUpDown.Name = StringLookup.uf(-508864548);
		outputOffsetUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
		resources.ApplyResources(outputNegateCheckBox, StringLookup.uf(-508866558));
		outputNegateCheckBox.Name = StringLookup.uf(-508866558);
		outputNegateCheckBox.UseVisualStyleBackColor = true;
		resources.ApplyResources(firstConditionComboBox, StringLookup.uf(-508866526));
		firstConditionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		firstConditionComboBox.FormattingEnabled = true;
		firstConditionComboBox.Name = StringLookup.uf(-508866526);
		firstConditionComboBox.SelectedIndexChanged += new EventHandler(ItemComboBoxSelectedIndexChanged);
		resources.ApplyResources(secondConditionComboBox, StringLookup.uf(-508866509));
		secondConditionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		secondConditionComboBox.FormattingEnabled = true;
		secondConditionComboBox.Name = StringLookup.uf(-508866509);
		secondConditionComboBox.SelectedIndexChanged += new EventHandler(ItemComboBoxSelectedIndexChanged);
		resources.ApplyResources(thirdConditionComboBox, StringLookup.uf(-508866500));
		thirdConditionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		thirdConditionComboBox.FormattingEnabled = true;
		thirdConditionComboBox.Name = StringLookup.uf(-508866500);
		thirdConditionComboBox.SelectedIndexChanged += new EventHandler(ItemComboBoxSelectedIndexChanged);
		resources.ApplyResources(fourthConditionComboBox, StringLookup.uf(-508866483));
		fourthConditionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		fourthConditionComboBox.FormattingEnabled = true;
		fourthConditionComboBox.Name = StringLookup.uf(-508866483);
		fourthConditionComboBox.SelectedIndexChanged += new EventHandler(ItemComboBoxSelectedIndexChanged);
		resources.ApplyResources(outputComboBox, StringLookup.uf(-508866466));
		outputComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		outputComboBox.FormattingEnabled = true;
		outputComboBox.Name = StringLookup.uf(-508866466);
		outputComboBox.SelectedIndexChanged += new EventHandler(ItemComboBoxSelectedIndexChanged);
		resources.ApplyResources(okButton, StringLookup.uf(-508866445));
		okButton.DialogResult = DialogResult.OK;
		okButton.Name = StringLookup.uf(-508866445);
		okButton.UseVisualStyleBackColor = true;
		okButton.Click += new EventHandler(this.OkButtonClick);
		resources.ApplyResources(cancelButton, StringLookup.uf(-508866436));
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Name = StringLookup.uf(-508866436);
		cancelButton.UseVisualStyleBackColor = true;
		resources.ApplyResources(this, StringLookup.uf(-508864209));
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(cancelButton);
		Controls.Add(okButton);
		Controls.Add(layoutPanel);
		FormBorderStyle = FormBorderStyle.SizableToolWindow;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringLookup.uf(-508866415);
		layoutPanel.ResumeLayout(false);
		layoutPanel.PerformLayout();
		((System.ComponentModel.ISupportInitialize)firstOffsetUpDown).EndInit();
		((System.ComponentModel.ISupportInitialize)secondOffsetUpDown).EndInit();
		((System.ComponentModel.ISupportInitialize)thirdOffsetUpDown).EndInit();
		((System.ComponentModel.ISupportInitialize)fourthOffsetUpDown).EndInit();
		((System.ComponentModel.ISupportInitialize)outputOffsetUpDown).EndInit();
		ResumeLayout(false);
	}
}
