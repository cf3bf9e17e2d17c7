// Joined from EvteTix 012 (ConfigurationEditorForm.cs) into ZENBEZA as PropertyEditDialog, the main-board page's entry form
// that PropertyDialogEditor opens (OK saves, Ignore restores the defaults); the DGP's record is cleared as ZENBEZA's DGP forms
// clear it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class PropertyEditDialog : Form
{
    private readonly IDbConnection connection;
    private readonly int sensorId;
    private readonly int hardwareId;

    private readonly int deviceId;
    private readonly int deviceNumber;

    private readonly IDictionary<int, Type> sourceFieldTypes = new Dictionary<int, Type>();
    private readonly IDictionary<int, Type> hardwareFieldTypes = new Dictionary<int, Type>();

    private IContainer components;
    private Label nameLabel;
    private TextBox name;
    private Label parameterTypeLabel;
    private ComboBox parameterType;
    private Label parameterCountLabel;
    private NumericUpDown parameterCount;
    private TableLayoutPanel tableLayoutPanel;
    private Label sourceLabel;
    private Label fieldLabel;
    private Label numberLabel;
    private ComboBox source1;
    private ComboBox source2;
    private ComboBox source3;
    private ComboBox source4;
    private ComboBox field1;
    private ComboBox field2;
    private ComboBox field3;
    private ComboBox field4;
    private NumericUpDown numField1;
    private NumericUpDown numField2;
    private NumericUpDown numField3;
    private NumericUpDown numField4;
    private CheckBox invertedField1;
    private CheckBox invertedField2;
    private CheckBox invertedField3;
    private CheckBox invertedField4;
    private Label optionLabel;
    private ComboBox option1;
    private ComboBox option2;
    private ComboBox option3;
    private Label hardwareLabel;
    private ComboBox hardwareType;
    private ComboBox hardwareField;
    private NumericUpDown numHardwareField;
    private CheckBox invertedHardwareField;
    private Button okButton;
    private Button defaultsButton;
    private Button cancelButton;

    /// <summary>
    /// Maps a packed (kind, source, field) key to the largest number the matching number box may
    /// show. Kind 0 keys, 0 to 1032, serve the source rows and kind 1 keys, 65536 and up, serve the
    /// hardware row. Every enum value a field list can show needs an entry here, or GetNumberBytes
    /// throws while the list is being refreshed.
    /// </summary>
    private static IDictionary<int, byte> sensorParameterTypes = new Dictionary<int, byte>
    {
        { 0,    1 },
        { 1,    4 },
        { 2,    4 },
        { 3,    4 },
        { 4,    4 },
        { 5,    4 },
        { 6,    4 },
        { 7,    4 },
        { 8,    4 },
        { 9,    4 },
        { 10,   4 },
        { 11,   4 },
        { 12,   4 },
        { 13,   4 },
        { 14,   4 },
        { 15,   4 },
        { 16,   4 },
        { 17,   4 },
        { 18,   4 },
        { 19,   4 },
        { 20,   4 },
        { 256,  1 },
        { 257,  4 },
        { 258,  4 },
        { 259,  4 },
        { 260,  4 },
        { 261,  4 },
        { 262,  4 },
        { 263,  4 },
        { 264,  4 },
        { 265,  4 },
        { 266,  4 },
        { 267,  4 },
        { 268,  4 },
        { 512,  1 },
        { 513,  4 },
        { 514,  4 },
        { 515, 16 },
        { 516, 16 },
        { 517,  1 },
        { 518,  1 },
        { 519,  1 },
        { 520,  1 },
        { 521,  1 },
        { 522,  1 },
        { 768,  1 },
        { 769,255 },
        { 770, 24 },
        { 1024, 1 },
        { 1025,16 },
        { 1026,16 },
        { 1027,16 },
        { 1028,16 },
        { 1029,255},
        { 1030, 1 },
        { 1031, 1 },
        { 1032, 1 },
        { 65536,1 },
        { 65537,4 },
        { 65538,4 },
        { 65539,4 },
        { 65540,4 },
        { 65541,4 },
        { 65542,4 },
        { 65543,4 },
        { 65544,4 },
        { 65545,4 },
        { 65546,4 },
        { 65547,4 },
        { 65548,4 },
        { 65549,4 },
        { 65550,4 },
        { 65551,4 },
        { 65552,4 },
        { 65553,4 },
        { 65554,4 },
        { 65555,4 },
        { 65792,1 },
        { 65793,4 },
        { 65794,4 },
        { 65795,4 },
        { 65796,4 },
        { 66048,1 },
        { 66049,255},
        { 66050,1 },
        { 66051,255},
        { 66052,1 },
        { 66304,1 },
        { 66305,16 },
        { 66306,255},
    };

    internal PropertyEditDialog(int sensorId, int hardwareId, IDbConnection connection, TypeMaker typeMaker)
    {
        InitializeComponent();
        // Caps the form width at the narrowest screen, but never below the MaximumSize set by the
        // designer. With no screens the Min call is skipped and 0 is used, so the designer width
        // stays.
        MaximumSize = new Size(Math.Max(MaximumSize.Width, CollectionExtensions.HasAny(Screen.AllScreens) ? Screen.AllScreens.Min(SelectorCache.WidthSelector ?? (SelectorCache.WidthSelector = SelectorCache.Instance.SelectWidth)) : 0), MaximumSize.Height);
        this.sensorId = sensorId;
        this.hardwareId = hardwareId;
        this.connection = connection;

        using(var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653582797);
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = sensorId;

            using(var reader = command.ExecuteReader())
            {
                // The return value of Read is not checked. If no row exists, GetInt32 throws, so a
                // row for this sensor must already exist.
                reader.Read();
                deviceId = reader.GetInt32(0);
                deviceNumber = reader.GetInt32(1);
            }
        }

        sourceFieldTypes.Add(0, typeMaker.GetDefType(StringLookup.Lookup(653577061)));
        sourceFieldTypes.Add(1, typeMaker.GetDefType(StringLookup.Lookup(653577032)));
        sourceFieldTypes.Add(2, typeMaker.GetDefType(StringLookup.Lookup(653577134)));
        sourceFieldTypes.Add(3, typeMaker.GetDefType(StringLookup.Lookup(653577139)));
        sourceFieldTypes.Add(4, typeMaker.GetDefType(StringLookup.Lookup(653577104)));
        hardwareFieldTypes.Add(0, typeMaker.GetDefType(StringLookup.Lookup(653577204)));
        hardwareFieldTypes.Add(1, typeMaker.GetDefType(StringLookup.Lookup(653577176)));
        hardwareFieldTypes.Add(2, typeMaker.GetDefType(StringLookup.Lookup(653576767)));
        hardwareFieldTypes.Add(3, typeMaker.GetDefType(StringLookup.Lookup(653576733)));

        Set(parameterType, typeMaker.GetDefType(StringLookup.Lookup(653576802)));

        var sourceType = typeMaker.GetDefType(StringLookup.Lookup(653576779));
        Set(source1, sourceType);
        Set(source2, sourceType);
        Set(source3, sourceType);
        Set(source4, sourceType);

        var optionType = typeMaker.GetDefType(StringLookup.Lookup(653576787));
        Set(option1, optionType);
        Set(option2, optionType);
        Set(option3, optionType);

        Set(hardwareType, typeMaker.GetDefType(StringLookup.Lookup(653576884)));

        // Loading needs the item lists and Tags filled above, because Set(ComboBox, int) reads its
        // enum type from Tag.
        LoadConfiguration();
        // The enabled and limit states are recomputed after loading, since setting a value from
        // code does not raise SelectionChangeCommitted.
        CheckOk();
        UpdateParameterCount(parameterType, parameterCount);
        UpdateSourceField(source1, field1, numField1);
        UpdateSourceField(source2, field2, numField2);
        UpdateSourceField(source3, field3, numField3);
        UpdateSourceField(source4, field4, numField4);
        UpdateHardwareField(hardwareType, hardwareField, numHardwareField);
    }

    internal string GetNameText() => name.Text ?? string.Empty;

    /// <summary>
    /// Converts the selected item back to its int through the enum type kept in Tag. This throws if
    /// nothing is selected or Tag is not an enum type.
    /// </summary>
    private static int Value(ComboBox comboBox)
    {
        var value = comboBox.SelectedItem.ToString();
        return (int)Enum.Parse(comboBox.Tag as Type, value);
    }

    private static void Set(ComboBox comboBox, int value)
    {
        var type = comboBox.Tag as Type;
        // The item is picked by enum value. A number with no item in the list leaves the selection
        // unchanged.
        comboBox.SelectedItem = Enum.ToObject(type, value);
    }

    /// <summary>
    /// Stores the enum type in Tag and fills the list with every value of it, in declaration order.
    /// </summary>
    private static void Set(ComboBox comboBox, Type value)
    {
        comboBox.Tag = value;

        comboBox.Items.Clear();
        var array = Enum.GetValues(value);
        var items = new object[array.Length];
        array.CopyTo(items, 0);
        comboBox.Items.AddRange(items);
    }

    private static int GetNumberBytes(int parameterTypeType, int source, int field)
    {
        // The lookup key packs three parts into one int: the table kind in bits 16 and up, the
        // source in bits 8-15, and the field in bits 0-7. For example, kind 1, source 2, field 3
        // gives (1 << 16) | (2 << 8) | 3 = 66051. Source and field must stay below 256, or they
        // spill into the next part and hit the wrong entry.
        int type = (parameterTypeType << 16) | (source << 8) | field;

        if(sensorParameterTypes.TryGetValue(type, out byte value))
            return value;

        // A pair missing from the table throws rather than falling back to a default, so a new
        // enum member without a table entry breaks the dialog when that pair is selected.
        throw new ArgumentOutOfRangeException();
    }

    private void LoadConfiguration()
    {
        using(var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653576861);
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = sensorId;
            command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = hardwareId;

            using(var reader = command.ExecuteReader())
            {
                // With no stored row, every control falls back to value 0 and the count falls back
                // to 1.
                if(!reader.Read())
                {
                    name.Text = string.Empty;
                    SetSource(source1, 0, field1, numField1);
                    SetSource(source2, 0, field2, numField2);
                    SetSource(source3, 0, field3, numField3);
                    SetSource(source4, 0, field4, numField4);
                    Set(option1, 0);
                    Set(option2, 0);
                    Set(option3, 0);
                    SetParameterType(parameterType, 0, parameterCount);
                    parameterCount.Value = 1;
                    SetHardware(hardwareType, 0, hardwareField, numHardwareField);
                    return;
                }

                int index = reader.GetOrdinal(StringLookup.Lookup(653567983));
                name.Text = reader.IsDBNull(index) ? string.Empty : reader.GetString(index);
                SetSource(source1, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576670))), field1, numField1);
                Set(field1, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576659))));
                // Maximum has to be narrowed before the stored number is assigned. Assigning first
                // checks against the previous maximum, and a number above it throws.
                UpdateSourceField(source1, field1, numField1);
                // The stored number must lie between 1 and the maximum just set, or assigning
                // Value throws.
                numField1.Value = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576231)));
                invertedField1.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.Lookup(653576251)));
                SetSource(source2, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576203))), field2, numField2);
                Set(field2, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576216))));
                UpdateSourceField(source2, field2, numField2);
                numField2.Value = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576300)));
                invertedField2.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.Lookup(653576288)));
                SetSource(source3, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576304))), field3, numField3);
                Set(field3, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576261))));
                UpdateSourceField(source3, field3, numField3);
                numField3.Value = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576281)));
                invertedField3.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.Lookup(653576365)));
                SetSource(source4, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576381))), field4, numField4);
                Set(field4, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576370))));
                UpdateSourceField(source4, field4, numField4);
                numField4.Value = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576326)));
                invertedField4.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.Lookup(653576346)));
                Set(option1, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576426))));
                Set(option2, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576442))));
                Set(option3, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576394))));
                // SetParameterType throws unless the stored type is between 0 and 10.
                SetParameterType(parameterType, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653576410))), parameterCount);
                // The stored count must lie between 1 and 255, the range set up in
                // InitializeComponent.
                parameterCount.Value = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653578031)));
                SetHardware(hardwareType, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653578046))), hardwareField, numHardwareField);
                Set(hardwareField, reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653577998))));
                UpdateHardwareField(hardwareType, hardwareField, numHardwareField);
                numHardwareField.Value = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653578013)));
                invertedHardwareField.Checked = reader.GetBoolean(reader.GetOrdinal(StringLookup.Lookup(653578092)));
            }
        }
    }

    private void Save()
    {
        using(var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653578111);
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = sensorId;
            command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = hardwareId;
            command.AddParameter(StringLookup.Lookup(653577878), DbType.String).Value = name.Text ?? string.Empty;
            command.AddParameter(StringLookup.Lookup(653577962), DbType.Int32).Value = Value(source1);
            command.AddParameter(StringLookup.Lookup(653577976), DbType.Int32).Value = Value(source2);
            command.AddParameter(StringLookup.Lookup(653577934), DbType.Int32).Value = Value(source3);
            command.AddParameter(StringLookup.Lookup(653577948), DbType.Int32).Value = Value(source4);
            command.AddParameter(StringLookup.Lookup(653577938), DbType.Int32).Value = Value(field1);
            command.AddParameter(StringLookup.Lookup(653577511), DbType.Int32).Value = Value(field2);
            command.AddParameter(StringLookup.Lookup(653577524), DbType.Int32).Value = Value(field3);
            command.AddParameter(StringLookup.Lookup(653577481), DbType.Int32).Value = Value(field4);
            command.AddParameter(StringLookup.Lookup(653577502), DbType.Int32).Value = Convert.ToInt32(numField1.Value);
            command.AddParameter(StringLookup.Lookup(653577491), DbType.Int32).Value = Convert.ToInt32(numField2.Value);
            command.AddParameter(StringLookup.Lookup(653577568), DbType.Int32).Value = Convert.ToInt32(numField3.Value);
            command.AddParameter(StringLookup.Lookup(653577589), DbType.Int32).Value = Convert.ToInt32(numField4.Value);
            command.AddParameter(StringLookup.Lookup(653577546), DbType.Boolean).Value = invertedField1.Checked;
            command.AddParameter(StringLookup.Lookup(653577563), DbType.Boolean).Value = invertedField2.Checked;
            command.AddParameter(StringLookup.Lookup(653577636), DbType.Boolean).Value = invertedField3.Checked;
            command.AddParameter(StringLookup.Lookup(653577653), DbType.Boolean).Value = invertedField4.Checked;
            command.AddParameter(StringLookup.Lookup(653577606), DbType.Int32).Value = Value(option1);
            command.AddParameter(StringLookup.Lookup(653577623), DbType.Int32).Value = Value(option2);
            command.AddParameter(StringLookup.Lookup(653577696), DbType.Int32).Value = Value(option3);
            command.AddParameter(StringLookup.Lookup(653577713), DbType.Int32).Value = Value(parameterType);
            command.AddParameter(StringLookup.Lookup(653577671), DbType.Int32).Value = Convert.ToInt32(parameterCount.Value);
            command.AddParameter(StringLookup.Lookup(653577687), DbType.Int32).Value = Value(hardwareType);
            command.AddParameter(StringLookup.Lookup(653577248), DbType.Int32).Value = Value(hardwareField);
            command.AddParameter(StringLookup.Lookup(653577264), DbType.Int32).Value = Convert.ToInt32(numHardwareField.Value);
            command.AddParameter(StringLookup.Lookup(653577216), DbType.Boolean).Value = invertedHardwareField.Checked;

            // The first command returns the number of rows it changed. When that is zero, the
            // second command is run with the same parameters, so both commands have to accept the
            // same parameter names.
            if(command.ExecuteNonQuery() == 0)
            {
                command.CommandText = StringLookup.Lookup(653577324);
                command.ExecuteNonQuery();
            }

            // The parameters are cleared so the command can be reused for DeleteDeviceRow without
            // leftover values.
            command.Parameters.Clear();

            // The cached device entry is deleted after every save so that it is built again from
            // the new row.
            DeviceSqlHelper.DeleteDeviceRow(deviceId, ZENBEZADevices.DGP, deviceNumber, command);
        }
    }

    private void SetDefaults()
    {
        using(var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653575056);
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = sensorId;
            command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = hardwareId;
            command.ExecuteNonQuery();
            command.Parameters.Clear();
            // The cached entry is dropped after defaults are restored, just as it is in Save.
            DeviceSqlHelper.DeleteDeviceRow(deviceId, ZENBEZADevices.DGP, deviceNumber, command);
        }
    }

    /// <summary>
    /// The numericUpDown argument is not used here. Enabling the count is handled by
    /// UpdateParameterCount.
    /// </summary>
    private void SetParameterType(ComboBox comboBox, int index, NumericUpDown numericUpDown)
    {
        if(index < 0 || index > 10)
            throw new ArgumentOutOfRangeException(StringLookup.Lookup(653574693), index, string.Empty);
        Set(comboBox, index);
    }

    private static void UpdateParameterCount(ComboBox comboBox, NumericUpDown numericUpDown)
    {
        var index = Value(comboBox);
        // Types 0, 1 and 10 take a fixed count, so the count box is disabled for them.
        if((index >= 0 && index <= 1) || index == 10)
        {
            numericUpDown.Enabled = false;
            return;
        }

        numericUpDown.Enabled = true;
    }

    private void SetSource(ComboBox combo, int index, ComboBox fieldCombo, NumericUpDown numericUpDown)
    {
        Set(combo, index);
        SetSource(combo, fieldCombo, numericUpDown);
    }

    /// <summary>
    /// A new source gives the field list a new enum type. The number is reset to 1 and the field to
    /// value 0, so both are valid before the new maximum is worked out.
    /// </summary>
    private void SetSource(ComboBox source, ComboBox field, NumericUpDown numericUpDown)
    {
        numericUpDown.Value = 1;
        // Throws KeyNotFoundException for source values above 4, since only 0 to 4 are registered.
        Set(field, sourceFieldTypes[Value(source)]);
        Set(field, 0);
        UpdateSourceField(source, field, numericUpDown);
    }

    private static void UpdateSourceField(ComboBox source, ComboBox field, NumericUpDown numericUpDown)
    {
        var sourceValue = Value(source);
        var fieldValue = Value(field);
        // Maximum is taken from the table each time. In Windows Forms, lowering Maximum below
        // Value pulls Value down to it, so a number loaded earlier can shrink here.
        numericUpDown.Maximum = GetNumberBytes(0, sourceValue, fieldValue);
        // With Minimum fixed at 1, a table value of 1 leaves only one choice, so the box is
        // disabled.
        numericUpDown.Enabled = numericUpDown.Minimum < numericUpDown.Maximum;
    }

    private void SetHardware(ComboBox combo, int index, ComboBox fieldCombo, NumericUpDown numericUpDown)
    {
        Set(combo, index);
        SetHardware(combo, fieldCombo, numericUpDown);
    }

    private void SetHardware(ComboBox source, ComboBox field, NumericUpDown numericUpDown)
    {
        numericUpDown.Value = 1;
        // Only hardware values 0 to 3 are registered.
        Set(field, hardwareFieldTypes[Value(source)]);
        Set(field, 0);
        UpdateHardwareField(source, field, numericUpDown);
    }

    private static void UpdateHardwareField(ComboBox source, ComboBox field, NumericUpDown numericUpDown)
    {
        var sourceValue = Value(source);
        var fieldValue = Value(field);
        // Kind 1 selects the hardware half of the table.
        numericUpDown.Maximum = GetNumberBytes(1, sourceValue, fieldValue);
        numericUpDown.Enabled = numericUpDown.Minimum < numericUpDown.Maximum;
    }

    private void CheckOk()
    {
        // A save is only allowed once a non-empty name has been entered.
        okButton.Enabled = !string.IsNullOrEmpty(name.Text);
    }

    private void Source1SelectionChangeCommitted(object sender, EventArgs e)
    {
        SetSource(source1, field1, numField1);
    }

    private void Source2SelectionChangeCommitted(object sender, EventArgs e)
    {
        SetSource(source2, field2, numField2);
    }

    /// <summary>
    /// This handler is attached to SelectedValueChanged, so unlike rows 1, 2 and 4 it also runs
    /// when the value is set from code, for example during loading.
    /// </summary>
    private void Source3SelectedValueChanged(object sender, EventArgs e)
    {
        SetSource(source3, field3, numField3);
    }

    private void Source4SelectionChangeCommitted(object sender, EventArgs e)
    {
        SetSource(source4, field4, numField4);
    }

    private void HardwareTypeSelectionChangeCommitted(object sender, EventArgs e)
    {
        SetHardware(hardwareType, hardwareField, numHardwareField);
    }

    private void Field1SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdateSourceField(source1, field1, numField1);
    }

    private void Field2SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdateSourceField(source2, field2, numField2);
    }

    private void Field3SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdateSourceField(source3, field3, numField3);
    }

    private void Field4SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdateSourceField(source4, field4, numField4);
    }

    /// <summary>
    /// This handler is attached to SelectedValueChanged, so it also runs when Set changes the
    /// hardware field from code.
    /// </summary>
    private void HardwareFieldSelectedValueChanged(object sender, EventArgs e)
    {
        UpdateHardwareField(hardwareType, hardwareField, numHardwareField);
    }

    private void ParameterTypeSelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdateParameterCount(parameterType, parameterCount);
    }

    private void name_TextChanged(object sender, EventArgs e)
    {
        CheckOk();
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        // Any exception from Save propagates, because the dialog result is already set to OK by
        // the button.
        Save();
    }

    private void defaultsButton_Click(object sender, EventArgs e)
    {
        // The form is not reloaded after defaults are restored. The button's DialogResult of
        // Ignore closes the dialog.
        SetDefaults();
    }

    protected override void Dispose(bool disposing)
    {
        if(disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(PropertyEditDialog));
        nameLabel = new Label();
        name = new TextBox();
        parameterTypeLabel = new Label();
        parameterType = new ComboBox();
        parameterCountLabel = new Label();
        parameterCount = new NumericUpDown();
        tableLayoutPanel = new TableLayoutPanel();
        sourceLabel = new Label();
        fieldLabel = new Label();
        numberLabel = new Label();
        source1 = new ComboBox();
        source2 = new ComboBox();
        source3 = new ComboBox();
        source4 = new ComboBox();
        field1 = new ComboBox();
        field2 = new ComboBox();
        field3 = new ComboBox();
        field4 = new ComboBox();
        numField1 = new NumericUpDown();
        numField2 = new NumericUpDown();
        numField3 = new NumericUpDown();
        numField4 = new NumericUpDown();
        invertedField1 = new CheckBox();
        invertedField2 = new CheckBox();
        invertedField3 = new CheckBox();
        invertedField4 = new CheckBox();
        optionLabel = new Label();
        option1 = new ComboBox();
        option2 = new ComboBox();
        option3 = new ComboBox();
        hardwareLabel = new Label();
        hardwareType = new ComboBox();
        hardwareField = new ComboBox();
        numHardwareField = new NumericUpDown();
        invertedHardwareField = new CheckBox();
        okButton = new Button();
        defaultsButton = new Button();
        cancelButton = new Button();
        ((ISupportInitialize)parameterCount).BeginInit();
        tableLayoutPanel.SuspendLayout();
        ((ISupportInitialize)numField1).BeginInit();
        ((ISupportInitialize)numField2).BeginInit();
        ((ISupportInitialize)numField3).BeginInit();
        ((ISupportInitialize)numField4).BeginInit();
        ((ISupportInitialize)numHardwareField).BeginInit();
        SuspendLayout();

        resources.ApplyResources(nameLabel, StringLookup.Lookup(653574712));
        nameLabel.Name = StringLookup.Lookup(653574712);

        resources.ApplyResources(name, StringLookup.Lookup(653574664));
        name.Name = StringLookup.Lookup(653574664);
        name.TextChanged += name_TextChanged;

        resources.ApplyResources(parameterTypeLabel, StringLookup.Lookup(653574682));
        parameterTypeLabel.Name = StringLookup.Lookup(653574682);

        resources.ApplyResources(parameterType, StringLookup.Lookup(653574758));
        parameterType.DropDownStyle = ComboBoxStyle.DropDownList;
        parameterType.FormattingEnabled = true;
        parameterType.Name = StringLookup.Lookup(653574758);
        parameterType.SelectionChangeCommitted += ParameterTypeSelectionChangeCommitted;

        resources.ApplyResources(parameterCountLabel, StringLookup.Lookup(653574733));
        parameterCountLabel.Name = StringLookup.Lookup(653574733);

        resources.ApplyResources(parameterCount, StringLookup.Lookup(653574745));
        parameterCount.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
        parameterCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        parameterCount.Name = StringLookup.Lookup(653574745);
        parameterCount.Value = new decimal(new int[] { 1, 0, 0, 0 });

        resources.ApplyResources(tableLayoutPanel, StringLookup.Lookup(653587657));
        tableLayoutPanel.Controls.Add(sourceLabel, 0, 0);
        tableLayoutPanel.Controls.Add(fieldLabel, 1, 0);
        tableLayoutPanel.Controls.Add(numberLabel, 2, 0);
        tableLayoutPanel.Controls.Add(source1, 0, 1);
        tableLayoutPanel.Controls.Add(source2, 0, 2);
        tableLayoutPanel.Controls.Add(source3, 0, 3);
        tableLayoutPanel.Controls.Add(source4, 0, 4);
        tableLayoutPanel.Controls.Add(field1, 1, 1);
        tableLayoutPanel.Controls.Add(field2, 1, 2);
        tableLayoutPanel.Controls.Add(field3, 1, 3);
        tableLayoutPanel.Controls.Add(field4, 1, 4);
        tableLayoutPanel.Controls.Add(numField1, 2, 1);
        tableLayoutPanel.Controls.Add(numField2, 2, 2);
        tableLayoutPanel.Controls.Add(numField3, 2, 3);
        tableLayoutPanel.Controls.Add(numField4, 2, 4);
        tableLayoutPanel.Controls.Add(invertedField1, 3, 1);
        tableLayoutPanel.Controls.Add(invertedField2, 3, 2);
        tableLayoutPanel.Controls.Add(invertedField3, 3, 3);
        tableLayoutPanel.Controls.Add(invertedField4, 3, 4);
        tableLayoutPanel.Controls.Add(optionLabel, 4, 0);
        tableLayoutPanel.Controls.Add(option1, 4, 1);
        tableLayoutPanel.Controls.Add(option2, 4, 2);
        tableLayoutPanel.Controls.Add(option3, 4, 3);
        tableLayoutPanel.Controls.Add(hardwareLabel, 0, 5);
        tableLayoutPanel.Controls.Add(hardwareType, 0, 7);
        tableLayoutPanel.Controls.Add(hardwareField, 1, 7);
        tableLayoutPanel.Controls.Add(numHardwareField, 2, 7);
        tableLayoutPanel.Controls.Add(invertedHardwareField, 3, 7);
        tableLayoutPanel.Name = StringLookup.Lookup(653587657);

        resources.ApplyResources(sourceLabel, StringLookup.Lookup(653574845));
        sourceLabel.Name = StringLookup.Lookup(653574845);

        resources.ApplyResources(fieldLabel, StringLookup.Lookup(653574795));
        fieldLabel.Name = StringLookup.Lookup(653574795);

        resources.ApplyResources(numberLabel, StringLookup.Lookup(653574811));
        numberLabel.Name = StringLookup.Lookup(653574811);

        resources.ApplyResources(source1, StringLookup.Lookup(653574891));
        source1.DropDownStyle = ComboBoxStyle.DropDownList;
        source1.FormattingEnabled = true;
        source1.Name = StringLookup.Lookup(653574891);
        source1.SelectionChangeCommitted += Source1SelectionChangeCommitted;

        resources.ApplyResources(source2, StringLookup.Lookup(653574861));
        source2.DropDownStyle = ComboBoxStyle.DropDownList;
        source2.FormattingEnabled = true;
        source2.Name = StringLookup.Lookup(653574861);
        source2.SelectionChangeCommitted += Source2SelectionChangeCommitted;

        resources.ApplyResources(source3, StringLookup.Lookup(653574871));
        source3.DropDownStyle = ComboBoxStyle.DropDownList;
        source3.FormattingEnabled = true;
        source3.Name = StringLookup.Lookup(653574871);
        source3.SelectedValueChanged += Source3SelectedValueChanged;

        resources.ApplyResources(source4, StringLookup.Lookup(653574457));
        source4.DropDownStyle = ComboBoxStyle.DropDownList;
        source4.FormattingEnabled = true;
        source4.Name = StringLookup.Lookup(653574457);
        source4.SelectionChangeCommitted += Source4SelectionChangeCommitted;

        resources.ApplyResources(field1, StringLookup.Lookup(653574403));
        field1.DropDownStyle = ComboBoxStyle.DropDownList;
        field1.FormattingEnabled = true;
        field1.Name = StringLookup.Lookup(653574403);
        field1.SelectionChangeCommitted += Field1SelectionChangeCommitted;

        resources.ApplyResources(field2, StringLookup.Lookup(653574500));
        field2.DropDownStyle = ComboBoxStyle.DropDownList;
        field2.FormattingEnabled = true;
        field2.Name = StringLookup.Lookup(653574500);
        field2.SelectionChangeCommitted += Field2SelectionChangeCommitted;

        resources.ApplyResources(field3, StringLookup.Lookup(653574477));
        field3.DropDownStyle = ComboBoxStyle.DropDownList;
        field3.FormattingEnabled = true;
        field3.Name = StringLookup.Lookup(653574477);
        field3.SelectionChangeCommitted += Field3SelectionChangeCommitted;

        resources.ApplyResources(field4, StringLookup.Lookup(653574486));
        field4.DropDownStyle = ComboBoxStyle.DropDownList;
        field4.FormattingEnabled = true;
        field4.Name = StringLookup.Lookup(653574486);
        field4.SelectionChangeCommitted += Field4SelectionChangeCommitted;

        resources.ApplyResources(numField1, StringLookup.Lookup(653574591));
        numField1.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
        numField1.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        numField1.Name = StringLookup.Lookup(653574591);
        numField1.Value = new decimal(new int[] { 1, 0, 0, 0 });

        resources.ApplyResources(numField2, StringLookup.Lookup(653574557));
        numField2.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
        numField2.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        numField2.Name = StringLookup.Lookup(653574557);
        numField2.Value = new decimal(new int[] { 1, 0, 0, 0 });

        resources.ApplyResources(numField3, StringLookup.Lookup(653574627));
        numField3.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
        numField3.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        numField3.Name = StringLookup.Lookup(653574627);
        numField3.Value = new decimal(new int[] { 1, 0, 0, 0 });

        resources.ApplyResources(numField4, StringLookup.Lookup(653574593));
        numField4.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
        numField4.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        numField4.Name = StringLookup.Lookup(653574593);
        numField4.Value = new decimal(new int[] { 1, 0, 0, 0 });

        resources.ApplyResources(invertedField1, StringLookup.Lookup(653574183));
        invertedField1.Name = StringLookup.Lookup(653574183);
        invertedField1.UseVisualStyleBackColor = true;

        resources.ApplyResources(invertedField2, StringLookup.Lookup(653574155));
        invertedField2.Name = StringLookup.Lookup(653574155);
        invertedField2.UseVisualStyleBackColor = true;

        resources.ApplyResources(invertedField3, StringLookup.Lookup(653574255));
        invertedField3.Name = StringLookup.Lookup(653574255);
        invertedField3.UseVisualStyleBackColor = true;

        resources.ApplyResources(invertedField4, StringLookup.Lookup(653574259));
        invertedField4.Name = StringLookup.Lookup(653574259);
        invertedField4.UseVisualStyleBackColor = true;

        resources.ApplyResources(optionLabel, StringLookup.Lookup(653574231));
        optionLabel.Name = StringLookup.Lookup(653574231);

        resources.ApplyResources(option1, StringLookup.Lookup(653574307));
        option1.DropDownStyle = ComboBoxStyle.DropDownList;
        option1.FormattingEnabled = true;
        option1.Name = StringLookup.Lookup(653574307);

        resources.ApplyResources(option2, StringLookup.Lookup(653574283));
        option2.DropDownStyle = ComboBoxStyle.DropDownList;
        option2.FormattingEnabled = true;
        option2.Name = StringLookup.Lookup(653574283);

        resources.ApplyResources(option3, StringLookup.Lookup(653574291));
        option3.DropDownStyle = ComboBoxStyle.DropDownList;
        option3.FormattingEnabled = true;
        option3.Name = StringLookup.Lookup(653574291);

        resources.ApplyResources(hardwareLabel, StringLookup.Lookup(653574395));
        hardwareLabel.Name = StringLookup.Lookup(653574395);

        resources.ApplyResources(hardwareType, StringLookup.Lookup(653574366));
        hardwareType.DropDownStyle = ComboBoxStyle.DropDownList;
        hardwareType.FormattingEnabled = true;
        hardwareType.Name = StringLookup.Lookup(653574366);
        hardwareType.SelectionChangeCommitted += HardwareTypeSelectionChangeCommitted;

        resources.ApplyResources(hardwareField, StringLookup.Lookup(653575996));
        hardwareField.DropDownStyle = ComboBoxStyle.DropDownList;
        hardwareField.FormattingEnabled = true;
        hardwareField.Name = StringLookup.Lookup(653575996);
        hardwareField.SelectedValueChanged += HardwareFieldSelectedValueChanged;

        resources.ApplyResources(numHardwareField, StringLookup.Lookup(653575937));
        numHardwareField.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
        numHardwareField.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        numHardwareField.Name = StringLookup.Lookup(653575937);
        numHardwareField.Value = new decimal(new int[] { 1, 0, 0, 0 });

        resources.ApplyResources(invertedHardwareField, StringLookup.Lookup(653576035));
        invertedHardwareField.Name = StringLookup.Lookup(653576035);
        invertedHardwareField.UseVisualStyleBackColor = true;

        resources.ApplyResources(okButton, StringLookup.Lookup(653583816));
        okButton.DialogResult = DialogResult.OK;
        okButton.Name = StringLookup.Lookup(653583816);
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += okButton_Click;

        resources.ApplyResources(defaultsButton, StringLookup.Lookup(653583869));
        defaultsButton.DialogResult = DialogResult.Ignore;
        defaultsButton.Name = StringLookup.Lookup(653583869);
        defaultsButton.UseVisualStyleBackColor = true;
        defaultsButton.Click += defaultsButton_Click;

        resources.ApplyResources(cancelButton, StringLookup.Lookup(653583762));
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Name = StringLookup.Lookup(653583762);
        cancelButton.UseVisualStyleBackColor = true;

        resources.ApplyResources(this, StringLookup.Lookup(653568535));
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(cancelButton);
        Controls.Add(defaultsButton);
        Controls.Add(okButton);
        Controls.Add(tableLayoutPanel);
        Controls.Add(parameterCount);
        Controls.Add(parameterCountLabel);
        Controls.Add(parameterType);
        Controls.Add(parameterTypeLabel);
        Controls.Add(name);
        Controls.Add(nameLabel);
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringLookup.Lookup(653576003);
        ((ISupportInitialize)parameterCount).EndInit();
        tableLayoutPanel.ResumeLayout(false);
        tableLayoutPanel.PerformLayout();
        ((ISupportInitialize)numField1).EndInit();
        ((ISupportInitialize)numField2).EndInit();
        ((ISupportInitialize)numField3).EndInit();
        ((ISupportInitialize)numField4).EndInit();
        ((ISupportInitialize)numHardwareField).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    private sealed partial class SelectorCache
    {
        public static Func<Screen, int> WidthSelector;
        public static readonly SelectorCache Instance = new SelectorCache();

        internal int SelectWidth(Screen screen)
        {
            return screen.WorkingArea.Width;
        }
    }
}
