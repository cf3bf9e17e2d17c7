/*
 * Edits one row of atsconfig, the row linked to the atsobj entry picked by address and location,
 * in a WinForms dialog. The constructor reads the device's address and location, fills the combo
 * boxes with enum values that TypeMaker supplies, loads the stored row or defaults, and then sets
 * which controls are enabled. Each of the four path rows and the "Ignore" row is a dependent trio:
 * the first combo picks the enum that fills the second, and that pair picks the upper limit of the
 * numeric box through targetMaximums. Every combo keeps its enum Type in Tag, which GetValue and
 * SetValue need. OK saves the row through a stored procedure and Delete removes it; both then call
 * DeviceDataCleaner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using ZalvaRel.Configuration;
using BraleNix.Utilities;
using ZalvaRel.Extensions;

internal sealed partial class DefinitionEditorForm : Form
{
    /// <summary>
    /// Maps a path type value (0 to 4) to the enum that fills that row's target combo. These keys
    /// match the type bytes of table 0 in targetMaximums.
    /// </summary>
    private readonly IDictionary<int, Type> pathTargetTypes = new Dictionary<int, Type>();
    /// <summary>
    /// Maps an stid value (0 to 3) to the enum that fills comboBoxIuid. These keys match the type
    /// bytes of table 1 in targetMaximums.
    /// </summary>
    private readonly IDictionary<int, Type> iuidTypes = new Dictionary<int, Type>();

    /// <summary>
    /// The order of steps matters. The type tables and every combo's Tag must be set before
    /// LoadSettings, because SetPathType, SetStid and SetValue all read them.
    /// </summary>
    internal
    DefinitionEditorForm(int controller, int slot, IDbConnection connection, 
        TypeMaker typeMaker)
    {
        InitializeComponent();

        // Widens the width limit to at least the right edge of the screen whose right edge is
        // smallest. For example, a limit of 0 with screens ending at 1920 and 3840 gives max(0,
        // 1920) = 1920.
        var rightX = MaximumSize.Width;
        // Min() throws on an empty sequence, so it runs only when at least one screen is reported.
        if (Screen.AllScreens.Any()) {
            rightX = Math.Max(rightX,
                Screen.AllScreens
                .Select(s => s.Bounds.Right)
                .Min());
        }
        // Only the width changes. The height limit from the resources is kept.
        MaximumSize = new Size(rightX, MaximumSize.Height);

        this.controller = controller;
        this.slot = slot;
        this.connection = connection;

        // Looks up the controller's atsobj row by ID. The address and location read here are used
        // only for the device cleanup after a save or a delete.
        using (IDbCommand command = connection.CreateCommand()) {
            command.CommandText = "SELECT Address, Location FROM atsobj WHERE ID = @Id";
            command.AddParameter("Id", DbType.Int32).Value = controller;

            using (IDataReader reader = command.ExecuteReader()) {
                // The result of Read is not checked. If no row matches, the GetInt32 calls below
                // throw and the form is not built.
                reader.Read();
                deviceAddress = reader.GetInt32(0);
                deviceLocation = reader.GetInt32(1);
            }
        }

        // Setup the tables.
        pathTargetTypes.Add(0, typeMaker.GetDefType("BraleNix.Utilities.Pd0Pd1Types"));
        pathTargetTypes.Add(1, typeMaker.GetDefType("BraleNix.Utilities.Pd2Types"));
        pathTargetTypes.Add(2, typeMaker.GetDefType("BraleNix.Utilities.Pd3Types"));
        pathTargetTypes.Add(3, typeMaker.GetDefType("BraleNix.Utilities.Pd4Types"));
        pathTargetTypes.Add(4, typeMaker.GetDefType("BraleNix.Utilities.Pd5Types"));
        // The stid tables feed ResetIuid, which rebuilds comboBoxIuid whenever the stid selection
        // changes.
        iuidTypes.Add(0, typeMaker.GetDefType("BraleNix.Utilities.Identifier1Types"));
        iuidTypes.Add(1, typeMaker.GetDefType("BraleNix.Utilities.Identifier2Types"));
        iuidTypes.Add(2, typeMaker.GetDefType("BraleNix.Utilities.Identifier3Types"));
        iuidTypes.Add(3, typeMaker.GetDefType("BraleNix.Utilities.Identifier4Types"));
        // ComboBox
        SetupComboBox(comboBoxLetter, typeMaker.GetDefType("BraleNix.Utilities.LetterTypes")); // Device type (letter)
        // All four path type combos share one enum and all three path id combos share another.
        // Only the target and iuid combos get their enum per selection, later, in ResetPathTarget
        // and ResetIuid.
        Type idtype = typeMaker.GetDefType("BraleNix.Utilities.IdentifierTypes");
        SetupComboBox(comboBoxPathType1, idtype);
        SetupComboBox(comboBoxPathType2, idtype);
        SetupComboBox(comboBoxPathType3, idtype);
        SetupComboBox(comboBoxPathType4, idtype);
        Type pdtype = typeMaker.GetDefType("BraleNix.Utilities.Pd6Types");
        SetupComboBox(comboBoxPathId1, pdtype);
        SetupComboBox(comboBoxPathId2, pdtype);
        SetupComboBox(comboBoxPathId3, pdtype);
        SetupComboBox(comboBoxStid, typeMaker.GetDefType("BraleNix.Utilities.StidTypes")); // Stid
        // Update
        LoadSettings();
        // LoadSettings does not set these enabled states. These calls sync the OK button, the LUN
        // box and each numeric box's limit with the values just loaded.
        UpdateOkButton();
        // Letter 
        UpdateLun(comboBoxLetter, numericUpDownLun);
        // Path1
        UpdatePathTargetId(comboBoxPathType1, comboBoxTarget1, numericUpDownTargetId1);
        // Path2
        UpdatePathTargetId(comboBoxPathType2, comboBoxTarget2, numericUpDownTargetId2);
        // Path3
        UpdatePathTargetId(comboBoxPathType3, comboBoxTarget3, numericUpDownTargetId3);
        // Path4
        UpdatePathTargetId(comboBoxPathType4, comboBoxTarget4, numericUpDownTargetId4);
        // Ignore
        UpdateIuidLun(comboBoxStid, comboBoxIuid, numericUpDownIuidLun);
    }

    /// <summary>
    /// Upper limits for the dependent numeric boxes, keyed as (table &lt;&lt; 16) | (type &lt;&lt;
    /// 8) | target. Table 0 serves the path rows and table 1 serves the stid and iuid row. Because
    /// every numeric box has a Minimum of 1, a limit of 1 disables that box. Example: key 0x00203
    /// is table 0, type 2, target 3, so the limit is 16.
    /// </summary>
    private static IDictionary<int, byte>
    targetMaximums = new Dictionary<int, byte> {
        { 0x00000, 1 },
        { 0x00001, 4 }, { 0x00002, 4 }, { 0x00003, 4 }, { 0x00004, 4 }, { 0x00005, 4 },
        { 0x00006, 4 }, { 0x00007, 4 }, { 0x00008, 4 }, { 0x00009, 4 }, { 0x0000A, 4 },
        { 0x0000B, 4 }, { 0x0000C, 4 }, { 0x0000D, 4 }, { 0x0000E, 4 }, { 0x0000F, 4 },
        { 0x00010, 4 }, { 0x00011, 4 }, { 0x00012, 4 }, { 0x00013, 4 }, { 0x00014, 4 },

        { 0x00100, 1 },
        { 0x00101, 4 }, { 0x00102, 4 }, { 0x00103, 4 }, { 0x00104, 4 }, { 0x00105, 4 },
        { 0x00106, 4 }, { 0x00107, 4 }, { 0x00108, 4 }, { 0x00109, 4 }, { 0x0010A, 4 },
        { 0x0010B, 4 }, { 0x0010C, 4 },

        { 0x00200, 1 },
        { 0x00201, 4 }, { 0x00202, 4 }, { 0x00203, 16 }, { 0x00204, 16 },
        { 0x00205, 1 }, { 0x00206, 1 }, { 0x00207, 1 }, { 0x00208, 1 }, { 0x00209, 1 }, { 0x0020A, 1 },

        { 0x00300, 1 },
        { 0x00301, 254 }, { 0x00302, 24 },

        { 0x00400, 1 },
        { 0x00401, 16 }, { 0x00402, 16 }, { 0x00403, 16 }, { 0x00404, 16 }, { 0x00405, 255 },
        { 0x00406, 1 }, { 0x00407, 1 }, { 0x00408, 1 },

        { 0x10000, 1 },
        { 0x10001, 4 }, { 0x10002, 4 }, { 0x10003, 4 }, { 0x10004, 4 }, { 0x10005, 4 },
        { 0x10006, 4 }, { 0x10007, 4 }, { 0x10008, 4 }, { 0x10009, 4 }, { 0x1000A, 4 },
        { 0x1000B, 4 }, { 0x1000C, 4 }, { 0x1000D, 4 }, { 0x1000E, 4 }, { 0x1000F, 4 },
        { 0x10010, 4 }, { 0x10011, 4 }, { 0x10012, 4 }, { 0x10013, 4 },

        { 0x10100, 1 },
        { 0x10101, 4 }, { 0x10102, 4 }, { 0x10103, 4 }, { 0x10104, 4 },

        { 0x10200, 1 },
        { 0x10201, 255 }, { 0x10202, 1 }, { 0x10203, 255 }, { 0x10204, 1 },

        { 0x10300, 1 },
        { 0x10301, 16 }, { 0x10302, 255 },
    };

    // Methods
    internal static string
    LookupName(IDbCommand command, int type, int subId, TypeMaker typeMaker, Dictionary<int, string> names)
    {
        // Uses the -1 key as a marker that names for this type are already loaded. The marker does
        // not record which type filled the dictionary, so each dictionary must serve only one
        // type.
        if (!names.ContainsKey(-1)) {
            command.CommandText = "SELECT SubId, Name FROM atsindividualtype WHERE Type = @Type";
            command.Parameters.Clear();
            command.AddParameter("Type", DbType.Int32).Value = type;

            try {
                // Each row is [SubId, Name]. If the query or an Add throws, for example on a
                // duplicate SubId, the exception is swallowed, the marker is not added, and the
                // next call tries the load again.
                foreach (object[] obj in (List<object[]>) DBMgr.GetArray(command, command.CommandText)) {
                    int index = Convert.ToInt32(obj[0]);
                    names.Add(index, obj[1].ToString());
                }
                // The marker goes in only after every row has loaded, so a later call skips the
                // query.
                names.Add(-1, string.Empty);
            }
            catch (Exception) {
            }
        }

        // An unknown subId, or a failed load, gives an empty string, not an exception.
        return names.ContainsKey(subId) ? names[subId] : string.Empty; 
    }


    private static
    int 
    GetValue(ComboBox comboBox)
    {
        // An item is a boxed enum value whose ToString is its enum name, so Enum.Parse with the
        // Type in Tag gets the value back. The cast to int works only for int-backed enums, and a
        // combo with no selection throws here.
        var text = comboBox.SelectedItem.ToString();
        return (int) Enum.Parse(comboBox.Tag as Type, text);
    }


    private static
    void
    SetValue(ComboBox comboBox, int value)
    {
        // Enum.ToObject boxes the int as the combo's enum. It matches a list item only when the
        // enum defines that value.
        var type = comboBox.Tag as Type;
        comboBox.SelectedItem = Enum.ToObject(type, value);
    }


    private static
    void
    SetupComboBox(ComboBox comboBox, Type type)
    {
        // Tag must hold the enum Type before GetValue or SetValue is called on this combo.
        // Clearing first lets a combo be refilled with a different enum, as ResetPathTarget and
        // ResetIuid do.
        comboBox.Tag = type;
        comboBox.Items.Clear();
        var array = Enum.GetValues(type);
        var items = new object[array.Length];
        array.CopyTo(items, 0);
        comboBox.Items.AddRange(items);
    }


    private static
    int
    GetMaximum(int table, int type, int target)
    {
        // Type and target each take one byte, so values of 256 or more would overlap other keys.
        // Example: table 1, type 2, target 1 gives 0x10000 | 0x200 | 1 = 0x10201, so the limit is
        // 255.
        var key = (table << 16) | (type << 8) | target;
        byte value;
        if (targetMaximums.TryGetValue(key, out value)) {
            return value;
        }
        else {
            // A combination that is not in the table throws. The exception then comes out of the
            // UI handler that asked for the limit.
            throw new ArgumentOutOfRangeException();
        }
    }


    private void
    LoadSettings()
    {
        // Finds the config row through a subquery on atsobj, using controller as Address and slot
        // as Location. These are the same keys that SaveSettings and DeleteSettings use.
        using (IDbCommand command = connection.CreateCommand()) {
            command.CommandText = "SELECT Name, Pd1, Pd2, Pdt1, Pdt2, Pdt3, Pdt4, " +
                "Tgt, Tgt1, Tgt2, Tgt3, Tgt4, Tid, Tid1, Tlun, Tlun1, Tlun2, trg, " +
                "Pti1, Pti2, Pti3, Sid, Letter, Lun, stid, iuid, iuid_lun, enable_ins " +
                "FROM atsconfig WHERE atsobj = (SELECT ID FROM atsobj " +
                "WHERE Address = @Address AND Location = @Location)";
            command.AddParameter("Address", DbType.Int32).Value = controller;
            command.AddParameter("Location", DbType.Int32).Value = slot;

            using (IDataReader reader = command.ExecuteReader()) {
                // If there is no settings
                if (!reader.Read()) {
                    // No stored row: every trio is reset to value 0 and the name is left empty, so
                    // the OK button stays disabled until a name is typed.
                    textBoxName.Text = string.Empty;
                    SetPathType(comboBoxPathType1, 0, comboBoxTarget1, numericUpDownTargetId1);
                    SetPathType(comboBoxPathType2, 0, comboBoxTarget2, numericUpDownTargetId2);
                    SetPathType(comboBoxPathType3, 0, comboBoxTarget3, numericUpDownTargetId3);
                    SetPathType(comboBoxPathType4, 0, comboBoxTarget4, numericUpDownTargetId4);
                    SetValue(comboBoxPathId1, 0);
                    SetValue(comboBoxPathId2, 0);
                    SetValue(comboBoxPathId3, 0);
                    SetLetter(comboBoxLetter, 0, numericUpDownLun);
                    numericUpDownLun.Value = 1;
                    SetStid(comboBoxStid, 0, comboBoxIuid, numericUpDownIuidLun);
                    return;
                }

                // Else
                // Load from the DataReader

                // Name
                var column = reader.GetOrdinal("Name");
                // A NULL name loads as an empty string.
                textBoxName.Text = reader.IsDBNull(column) ? string.Empty : reader.GetString(column);

                // Path
                SetPathType(comboBoxPathType1, reader.GetInt32(reader.GetOrdinal("Pdt1")), comboBoxTarget1, numericUpDownTargetId1);
                // The target combo can take this value only after SetPathType has refilled it with
                // the enum for the loaded path type.
                SetValue(comboBoxTarget1, reader.GetInt32(reader.GetOrdinal("Tgt")));
                // The limit must be set before Value, because NumericUpDown throws when Value is
                // above Maximum. Example: path type 0 with target 1 gives a limit of 4, so a
                // stored Tid of 3 is accepted.
                UpdatePathTargetId(comboBoxPathType1, comboBoxTarget1, numericUpDownTargetId1);
                numericUpDownTargetId1.Value = reader.GetInt32(reader.GetOrdinal("Tid"));
                // The four path check boxes map to the columns Tlun2, Pd1, Pd2 and trg, in that
                // order. SaveSettings writes them back in the same order.
                checkBoxPath1.Checked = reader.GetBoolean(reader.GetOrdinal("Tlun2"));

                // Path2
                SetPathType(comboBoxPathType2, reader.GetInt32(reader.GetOrdinal("Pdt2")), comboBoxTarget2, numericUpDownTargetId2);
                SetValue(comboBoxTarget2, reader.GetInt32(reader.GetOrdinal("Tgt1")));
                UpdatePathTargetId(comboBoxPathType2, comboBoxTarget2, numericUpDownTargetId2);
                numericUpDownTargetId2.Value = reader.GetInt32(reader.GetOrdinal("Tid1"));
                checkBoxPath2.Checked = reader.GetBoolean(reader.GetOrdinal("Pd1"));

                // Path 3
                SetPathType(comboBoxPathType3, reader.GetInt32(reader.GetOrdinal("Pdt3")), comboBoxTarget3, numericUpDownTargetId3);
                SetValue(comboBoxTarget3, reader.GetInt32(reader.GetOrdinal("Tgt2")));
                UpdatePathTargetId(comboBoxPathType3, comboBoxTarget3, numericUpDownTargetId3);
                numericUpDownTargetId3.Value = reader.GetInt32(reader.GetOrdinal("Tlun"));
                checkBoxPath3.Checked = reader.GetBoolean(reader.GetOrdinal("Pd2"));

                // Path4
                SetPathType(comboBoxPathType4, reader.GetInt32(reader.GetOrdinal("Pdt4")), comboBoxTarget4, numericUpDownTargetId4);
                SetValue(comboBoxTarget4, reader.GetInt32(reader.GetOrdinal("Tgt3")));
                UpdatePathTargetId(comboBoxPathType4, comboBoxTarget4, numericUpDownTargetId4);
                numericUpDownTargetId4.Value = reader.GetInt32(reader.GetOrdinal("Tlun1"));
                checkBoxPath4.Checked = reader.GetBoolean(reader.GetOrdinal("trg"));

                // PathId
                SetValue(comboBoxPathId1, reader.GetInt32(reader.GetOrdinal("Pti1")));
                SetValue(comboBoxPathId2, reader.GetInt32(reader.GetOrdinal("Pti2")));
                SetValue(comboBoxPathId3, reader.GetInt32(reader.GetOrdinal("Pti3")));

                // Letter
                SetLetter(comboBoxLetter, reader.GetInt32(reader.GetOrdinal("Letter")), numericUpDownLun);
                // Letter sets only the combo. The LUN box's enabled state comes from UpdateLun in
                // the constructor.
                numericUpDownLun.Value = reader.GetInt32(reader.GetOrdinal("Lun"));

                // Ignore
                SetStid(comboBoxStid, reader.GetInt32(reader.GetOrdinal("stid")), comboBoxIuid, numericUpDownIuidLun);
                // The same order as the path rows: fill the iuid combo for the stid, select the
                // value, set the limit, then set the LUN value.
                SetValue(comboBoxIuid, reader.GetInt32(reader.GetOrdinal("iuid")));
                UpdateIuidLun(comboBoxStid, comboBoxIuid, numericUpDownIuidLun);
                numericUpDownIuidLun.Value = reader.GetInt32(reader.GetOrdinal("iuid_lun"));

                // Enable ins
                checkBoxEnableIns.Checked = reader.GetBoolean(reader.GetOrdinal("enable_ins"));
            }
        }
    }


    private void
    SaveSettings()
    {
        using (IDbCommand command = connection.CreateCommand()) {
            // Every control value goes to the stored procedure as a parameter. GetValue throws if
            // any combo has no selection.
            command.CommandText =
                "CALL updateatsconfig(@Address, @Location, @Name, @Pdt1, @Pdt2, @Pdt3, @Pdt4, " +
                    "@Tgt, @Tgt1, @Tgt2, @Tgt3, @Tid, @Tid1, @Tlun, @Tlun1, @Tlun2, @trg, @Pti1, " +
                    "@Pti2, @Pti3, @Letter, @Lun, @Pd1, @Pd2, @stid, @iuid, @iuid_lun, " +
                    "@enable_ins);";
            command.AddParameter("Address", DbType.Int32).Value = controller;
            command.AddParameter("Location", DbType.Int32).Value = slot;
            command.AddParameter("Name", DbType.String).Value = textBoxName.Text ?? string.Empty;
            command.AddParameter("Pdt1", DbType.Int32).Value = GetValue(comboBoxPathType1);
            command.AddParameter("Pdt2", DbType.Int32).Value = GetValue(comboBoxPathType2);
            command.AddParameter("Pdt3", DbType.Int32).Value = GetValue(comboBoxPathType3);
            command.AddParameter("Pdt4", DbType.Int32).Value = GetValue(comboBoxPathType4);
            command.AddParameter("Tgt", DbType.Int32).Value = GetValue(comboBoxTarget1);
            command.AddParameter("Tgt1", DbType.Int32).Value = GetValue(comboBoxTarget2);
            command.AddParameter("Tgt2", DbType.Int32).Value = GetValue(comboBoxTarget3);
            command.AddParameter("Tgt3", DbType.Int32).Value = GetValue(comboBoxTarget4);
            command.AddParameter("Tid", DbType.Int32).Value = Convert.ToInt32(numericUpDownTargetId1.Value);
            command.AddParameter("Tid1", DbType.Int32).Value = Convert.ToInt32(numericUpDownTargetId2.Value);
            command.AddParameter("Tlun", DbType.Int32).Value = Convert.ToInt32(numericUpDownTargetId3.Value);
            command.AddParameter("Tlun1", DbType.Int32).Value = Convert.ToInt32(numericUpDownTargetId4.Value);
            command.AddParameter("Tlun2", DbType.Boolean).Value = checkBoxPath1.Checked;
            command.AddParameter("Pd1", DbType.Boolean).Value = checkBoxPath2.Checked;
            command.AddParameter("Pd2", DbType.Boolean).Value = checkBoxPath3.Checked;
            command.AddParameter("trg", DbType.Boolean).Value = checkBoxPath4.Checked;
            command.AddParameter("Pti1", DbType.Int32).Value = GetValue(comboBoxPathId1);
            command.AddParameter("Pti2", DbType.Int32).Value = GetValue(comboBoxPathId2);
            command.AddParameter("Pti3", DbType.Int32).Value = GetValue(comboBoxPathId3);
            command.AddParameter("Letter", DbType.Int32).Value = GetValue(comboBoxLetter);
            command.AddParameter("Lun", DbType.Int32).Value = Convert.ToInt32(numericUpDownLun.Value);
            command.AddParameter("stid", DbType.Int32).Value = GetValue(comboBoxStid);
            command.AddParameter("iuid", DbType.Int32).Value = GetValue(comboBoxIuid);
            command.AddParameter("iuid_lun", DbType.Int32).Value = Convert.ToInt32(numericUpDownIuidLun.Value);
            command.AddParameter("enable_ins", DbType.Boolean).Value = checkBoxEnableIns.Checked;
            // If the procedure reports no rows affected, the config row for this address and
            // location is deleted instead.
            if (command.ExecuteNonQuery() == 0) {
                command.CommandText =
                    "DELETE FROM atsconfig WHERE atsobj = (SELECT ID FROM atsobj WHERE Address = @Address AND Location = @Location)";
                command.ExecuteNonQuery();
            }
            // Parameters are cleared so that the cleanup call starts with an empty parameter list
            // on the shared command.
            command.Parameters.Clear();

            // Both a save and a delete finish with this cleanup, using the device address and
            // location that the constructor read.
            DeviceDataCleaner.DeleteDeviceRecords(deviceAddress, ATSDevices.EBMTool, deviceLocation, command);
        }
    }


    private void
    DeleteSettings()
    {
        // Removes the config row by the same Address and Location lookup that LoadSettings uses. A
        // missing row affects nothing.
        using (IDbCommand command = connection.CreateCommand()) {
            command.CommandText =
                "DELETE FROM atsconfig WHERE atsobj = (SELECT ID FROM atsobj " +
                "WHERE Address = @Address AND Location = @Location)";
            command.AddParameter("Address", DbType.Int32).Value = controller;
            command.AddParameter("Location", DbType.Int32).Value = slot;
            command.ExecuteNonQuery();
            command.Parameters.Clear();

            DeviceDataCleaner.DeleteDeviceRecords(deviceAddress, ATSDevices.EBMTool, deviceLocation, command);
        }
    }


    private void
    SetLetter(ComboBox comboBox, int letter, NumericUpDown lun)
    {
        // Accepts 0 to 10 inclusive. Any other value throws before the combo changes.
        if (letter < 0 || letter > 10) {
            throw new ArgumentOutOfRangeException("s", letter, string.Empty);
        }
        SetValue(comboBox, letter);
    }

    private static
    void
    UpdateLun(ComboBox comboBox, NumericUpDown lun) 
    {
        var letter = GetValue(comboBox);
        // Letters 0, 1 and 10 disable the LUN box. Every other letter enables it.
        if (letter == 0 || letter == 1 || letter == 10) {
            lun.Enabled = false;
        }
        else {
            lun.Enabled = true;
        }
    }

    private void 
    SetPathType(ComboBox pathType, int value, ComboBox target, NumericUpDown targetId)
    {
        SetValue(pathType, value);
        ResetPathTarget(pathType, target, targetId);
    }


    private void 
    ResetPathTarget(ComboBox pathType, ComboBox target, NumericUpDown targetId)
    {
        // The box is set back to 1 before its limit shrinks, so the current value can never be
        // above the new limit.
        targetId.Value = 1;
        // Refills the target combo with the enum for the chosen path type, then selects target 0.
        // Every table 0 type has an entry for target 0.
        SetupComboBox(target, pathTargetTypes[GetValue(pathType)]);
        SetValue(target, 0);
        UpdatePathTargetId(pathType, target, targetId);
    }


    private static
    void
    UpdatePathTargetId(ComboBox pathType, ComboBox target, NumericUpDown targetId)
    {
        var pathTypeValue = GetValue(pathType);
        var targetValue = GetValue(target);
        // Looks up the limit in table 0 for this path type and target.
        targetId.Maximum = GetMaximum(0, pathTypeValue, targetValue);
        // The box is enabled only when more than one value is possible. A limit of 1 disables it.
        targetId.Enabled = targetId.Minimum < targetId.Maximum;
    }


    private void 
    SetStid(ComboBox stid, int value, ComboBox iuid, NumericUpDown iuidLun)
    {
        SetValue(stid, value);
        ResetIuid(stid, iuid, iuidLun);
    }


    private void
    ResetIuid(ComboBox stid, ComboBox iuid, NumericUpDown iuidLun)
    {
        // Like ResetPathTarget: reset the value, refill the iuid combo for the stid, select 0,
        // then set the limit from table 1.
        iuidLun.Value = 1;
        SetupComboBox(iuid, iuidTypes[GetValue(stid)]);
        SetValue(iuid, 0);
        UpdateIuidLun(stid, iuid, iuidLun);
    }


    private static
    void
    UpdateIuidLun(ComboBox stid, ComboBox iuid, NumericUpDown iuidLun)
    {
        var stidValue = GetValue(stid);
        var iuidValue = GetValue(iuid);
        // Table 1 holds the limits for each stid and iuid pair. Example: stid 3 with iuid 2 gives
        // key 0x10302, so the limit is 255.
        iuidLun.Maximum = GetMaximum(1, stidValue, iuidValue);
        iuidLun.Enabled = iuidLun.Minimum < iuidLun.Maximum;
    }


    private void 
    UpdateOkButton()
    {
        // An empty name disables OK, so a row is never saved without a name.
        buttonOK.Enabled = !string.IsNullOrEmpty(textBoxName.Text);
    }


    private void 
    comboBoxPathType1_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ResetPathTarget(comboBoxPathType1, comboBoxTarget1, numericUpDownTargetId1);
    }


    private void 
    comboBoxPathType2_SelectionChangeCommitted(object sender, EventArgs e) 
    {
        ResetPathTarget(comboBoxPathType2, comboBoxTarget2, numericUpDownTargetId2);
    }


    private void 
    comboBoxPathType3_SelectedValueChanged(object sender, EventArgs e)
    {
        // Unlike the other path rows, this handler is wired to SelectedValueChanged, which
        // WinForms also raises when the selection is changed from code. So SetPathType on path 3
        // also runs this reset through the event.
        ResetPathTarget(comboBoxPathType3, comboBoxTarget3, numericUpDownTargetId3);
    }


    private void
    comboBoxPathType4_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ResetPathTarget(comboBoxPathType4, comboBoxTarget4, numericUpDownTargetId4);
    }


    private void
    comboBoxStid_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ResetIuid(comboBoxStid, comboBoxIuid, numericUpDownIuidLun);
    }


    private void
    comboBoxTarget1_SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdatePathTargetId(comboBoxPathType1, comboBoxTarget1, numericUpDownTargetId1);
    }


    private void
    comboBoxTarget2_SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdatePathTargetId(comboBoxPathType2, comboBoxTarget2, numericUpDownTargetId2);
    }


    private void
    comboBoxTarget3_SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdatePathTargetId(comboBoxPathType3, comboBoxTarget3, numericUpDownTargetId3);
    }


    private void
    comboBoxTarget4_SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdatePathTargetId(comboBoxPathType4, comboBoxTarget4, numericUpDownTargetId4);
    }

    private void
    comboBoxIuid_SelectedValueChanged(object sender, EventArgs e)
    {
        // Wired to SelectedValueChanged, so SetValue on comboBoxIuid inside ResetIuid and
        // LoadSettings also recalculates the limit here.
        UpdateIuidLun(comboBoxStid, comboBoxIuid, numericUpDownIuidLun);
    }


    private void
    comboBoxLetter_SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdateLun(comboBoxLetter, numericUpDownLun);
    }


    private void
    textBoxName_TextChanged(object sender, EventArgs e)
    {
        UpdateOkButton();
    }


    private void
    buttonOK_Click(object sender, EventArgs e)
    {
        // buttonOK carries DialogResult.OK, so a modal caller gets OK when the form closes after
        // this save.
        SaveSettings();
    }


    private void
    buttonDelete_Click(object sender, EventArgs e)
    {
        // buttonDelete carries DialogResult.Ignore, which lets a modal caller tell a delete apart
        // from a save or a cancel.
        DeleteSettings();
    }

    /// <summary>
    /// Set once in the constructor. Every command that this form runs is created from this
    /// connection.
    /// </summary>
    private readonly
    IDbConnection connection;
    private readonly
    int controller;
    private readonly
    int slot;
    /// <summary>
    /// Read from atsobj in the constructor. Used only for the DeviceDataCleaner calls, not for the
    /// atsconfig queries.
    /// </summary>
    private readonly
    int deviceAddress;
    private readonly
    int deviceLocation;
}
