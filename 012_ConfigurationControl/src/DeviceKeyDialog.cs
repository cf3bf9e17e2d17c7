/*
 * Lets the user add, edit or remove one gate record for a panel and logical line, and keeps the
 * typed text, the parsed fields and the Submit button in step. The constructor looks for a stored
 * record. If it finds one, the dialog runs in edit mode with the gate number locked; if not, it
 * collects the panel's configured gates so that duplicates can be refused. The text-changed
 * handlers parse the hexadecimal gate and code text into the unit, gate and code fields, derive
 * the device type code from the unit, and re-run validation. ShowAndApply then writes to the
 * database according to the button that closed the dialog, and calls the refresh callback after
 * any change.
 */
using EvteTix.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceKeyDialog : Form
{
    /// <summary>
    /// Enum types resolved by name through typeMaker. deviceType fills the combo box, while
    /// inputType and outputType decide whether a unit counts as input or output and supply its
    /// display name.
    /// </summary>
    private readonly Type deviceType;
    private readonly Type inputType;
    private readonly Type outputType;

    private readonly IDbConnection connection;
    private readonly Action refreshAction;

    private readonly int panelId;
    private readonly int logicalLineId;

    /// <summary>
    /// Parses the gate text; TryGetGateAndUnitValue reads its first and second capture groups as
    /// the hex unit and gate.
    /// </summary>
    private readonly Regex gateNumberExpression = new Regex(StringLookup.Lookup(653582942), RegexOptions.Singleline);
    /// <summary>
    /// Matches the code text; the whole match, not a group, is parsed as hexadecimal into code.
    /// </summary>
    private readonly Regex codeExpression = new Regex(StringLookup.Lookup(653583031), RegexOptions.Singleline);

    /// <summary>
    /// Packed identifiers (see GetGateIdentifier) of the gates already configured on the panel. It
    /// is filled only in add mode and is used to refuse duplicates.
    /// </summary>
    private readonly HashSet<long> gatesInConfiguration;

    /// <summary>
    /// True when LoadGate found a stored record. It stays fixed for the dialog's lifetime and
    /// controls validation, the Remove button and which write ShowAndApply performs.
    /// </summary>
    private readonly bool editMode;
    /// <summary>
    /// unit and gate come from the stored record in edit mode and from parsing the gate text in add
    /// mode.
    /// </summary>
    private int unit;
    private int gate;

    /// <summary>
    /// code is parsed from the code text; deviceTypeCode is 0 for unknown, 1 for input and 2 for
    /// output.
    /// </summary>
    private long code;
    private int deviceTypeCode;

    internal DeviceKeyDialog(int panelId, int logicalLineId, IDbConnection connection, TypeMaker typeMaker, Action refreshAction)
    {
        this.deviceType = typeMaker.GetDefType(StringLookup.Lookup(653583007));
        this.inputType = typeMaker.GetDefType(StringLookup.Lookup(653583100));
        this.outputType = typeMaker.GetDefType(StringLookup.Lookup(653583066));

        this.panelId = panelId;
        this.logicalLineId = logicalLineId;
        this.connection = connection;
        this.refreshAction = refreshAction;

        this.gatesInConfiguration = new HashSet<long>();

        InitializeComponent();

        // The combo box lists every value of the device enum. It can only be bound after
        // InitializeComponent creates it, and it must be bound before any selection is set.
        cboGateType.DataSource = Enum.GetValues(deviceType);

        // LoadGate decides the mode and, when it succeeds, also fills unit, gate, code and
        // deviceTypeCode.
        editMode = LoadGate();

        this.btnRemove.Enabled = editMode;
        // ReadOnly must be set before SetElementsToGateValues runs, because that method writes the
        // gate text only when the box is read-only, and the gate TextChanged handler then returns
        // early.
        txtGateNumber.ReadOnly = editMode;

        if (editMode)
        {
            SetElementsToGateValues();
        }
        else
        {
            // Only add mode needs the duplicate set, since edit mode never changes unit or gate.
            LoadConfiguredGateNumbers();
            ResetFormToDefaultState();
        }
    }

    /// <summary>
    /// Returns an empty string in add mode. Otherwise it returns the formatted gate, followed by a
    /// separator and the device type name when the unit is defined in the input or output enum.
    /// </summary>
    internal string GetSummary()
    {
        if (!editMode)
        {
            return string.Empty;
        }

        StringBuilder identifier = new StringBuilder(GetConfiguredDeviceIdentifier());

        string deviceTypeString = GetDeviceTypeString();

        if (!string.IsNullOrEmpty(deviceTypeString))
        {
            _ = identifier.Append(StringLookup.Lookup(653567595)).Append(deviceTypeString);
        }

        return identifier.ToString();
    }

    /// <summary>
    /// OK updates or inserts; No removes. Both then call UpdateHardwareCheckSum and the refresh
    /// callback. Cancel or closing the window changes nothing, and the result is returned in every
    /// case.
    /// </summary>
    internal DialogResult ShowAndApply()
    {
        DialogResult result = ShowDialog();

        switch (result)
        {
            case DialogResult.OK:
                if (editMode)
                {
                    UpdateGateHardware();
                }
                else
                {
                    InsertGateHardware();
                }
                UpdateHardwareCheckSum();
                refreshAction.Invoke();
                break;
            case DialogResult.No:
                // Remove is enabled only in edit mode, and RemoveHardwareGate also returns early
                // in add mode.
                RemoveHardwareGate();
                UpdateHardwareCheckSum();
                refreshAction.Invoke();
                break;
            default:
                // Ignore signal.
                break;
        }

        return result;
    }

    private string GetConfiguredDeviceIdentifier()
    {
        return string.Format(StringLookup.Lookup(653582640), gate);
    }

    /// <summary>
    /// Reads unit, gate and type for each row of the panel and stores each row as one packed long,
    /// so the same unit and gate pair is distinct for each type code.
    /// </summary>
    private void LoadConfiguredGateNumbers()
    {
        using (IDbCommand cmmd = connection.CreateCommand())
        {
            cmmd.CommandText = StringLookup.Lookup(653582597);

            cmmd.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = panelId;

            using (IDataReader rder = cmmd.ExecuteReader())
            {
                int unitOrdinal = rder.GetOrdinal(StringLookup.Lookup(653582748));
                int gateOrdinal = rder.GetOrdinal(StringLookup.Lookup(653582830));
                int typeOrdinal = rder.GetOrdinal(StringLookup.Lookup(653582846));

                while (rder.Read())
                {
                    int unitValue = rder.GetInt32(unitOrdinal);
                    int gateValue = rder.GetInt32(gateOrdinal);
                    int typeValue = rder.GetInt32(typeOrdinal);

                    gatesInConfiguration.Add(GetGateIdentifier(typeValue, unitValue, gateValue));
                }
            }
        }
    }

    /// <summary>
    /// Reads two integers from the first row of a panel query. It then clears the parameters and
    /// passes the same command, with those two values and a fixed device constant, to
    /// DeviceDataAccess.DeleteDevice.
    /// </summary>
    private void UpdateHardwareCheckSum()
    {
        using (IDbCommand cmmd = connection.CreateCommand())
        {
            cmmd.CommandText = StringLookup.Lookup(653582797);

            cmmd.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = panelId;

            int major;
            int minor;
            using (IDataReader rder = cmmd.ExecuteReader())
            {
                // DB version should exist, or something is wrong with the DB.
                rder.Read();
                major = rder.GetInt32(0);
                minor = rder.GetInt32(1);
            }

            // Clearing the parameters means DeleteDevice receives the command without the panel
            // parameter.
            cmmd.Parameters.Clear();

            DeviceDataAccess.DeleteDevice(major,
        ATSDevices.BraleNixSystem, minor, cmmd);
        }
    }

    /// <summary>
    /// Used when the gate text doesn't parse: it clears the type name, selects enum value 0, and
    /// disables both the combo box and Submit.
    /// </summary>
    private void ResetFormToDefaultState()
    {
        txtDeviceIdentifier.Text = string.Empty;
        cboGateType.Enabled = false;
        cboGateType.SelectedItem = Enum.ToObject(deviceType, 0);
        btnSubmit.Enabled = false;
    }

    /// <summary>
    /// Packs type code, unit and gate into one long: type in bits 0–7, unit in bits 8–15, and gate
    /// from bit 16 upward. Example: type 1, unit 15, gate 3 gives (3 &lt;&lt; 16) | (15 &lt;&lt; 8)
    /// | 1 = 200449. Gate is capped at 1048575 by TryGetGateAndUnitValue, so it ends below bit 36.
    /// </summary>
    private static long GetGateIdentifier(int port, int unit, int code)
    {
        return ((long)code << 16) | ((long)unit << 8) | ((long)port);
    }

    /// <summary>
    /// Adds a row built from all six values: panel, logical line, unit, gate, type code and code.
    /// </summary>
    private void InsertGateHardware()
    {
        using (IDbCommand insertCommand = connection.CreateCommand())
        {
            insertCommand.CommandText = StringLookup.Lookup(653584158);

            insertCommand.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = panelId;
            insertCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = logicalLineId;
            insertCommand.AddParameter(StringLookup.Lookup(653584138), DbType.Int32).Value = unit;
            insertCommand.AddParameter(StringLookup.Lookup(653559759), DbType.Int32).Value = gate;
            insertCommand.AddParameter(StringLookup.Lookup(653582573), DbType.Int32).Value = deviceTypeCode;
            insertCommand.AddParameter(StringLookup.Lookup(653584320), DbType.Int64).Value = code;

            insertCommand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Deletes by panel, gate and unit. In add mode no stored row exists, so it does nothing.
    /// </summary>
    private void RemoveHardwareGate()
    {
        if (!editMode)
        {
            return;
        }

        using (IDbCommand deleteCommand = connection.CreateCommand())
        {
            deleteCommand.CommandText = StringLookup.Lookup(653582589);

            deleteCommand.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = panelId;
            deleteCommand.AddParameter(StringLookup.Lookup(653559759), DbType.Int32).Value = gate;
            deleteCommand.AddParameter(StringLookup.Lookup(653584138), DbType.Int32).Value = unit;

            _ = deleteCommand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Used in edit mode only. It writes code and type code for the panel and logical line; unit
    /// and gate are not sent, which matches the read-only gate text.
    /// </summary>
    private void UpdateGateHardware()
    {
        using (IDbCommand updateCommand = connection.CreateCommand())
        {
            updateCommand.CommandText = StringLookup.Lookup(653582387);

            updateCommand.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = panelId;
            updateCommand.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = logicalLineId;
            updateCommand.AddParameter(StringLookup.Lookup(653582467), DbType.Int64).Value = code;
            updateCommand.AddParameter(StringLookup.Lookup(653582573), DbType.Int32).Value = deviceTypeCode;

            updateCommand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Returns false when the panel and logical line have no row. Otherwise it copies the first row
    /// into unit, gate, code and deviceTypeCode and returns true.
    /// </summary>
    private bool LoadGate()
    {
        using (IDbCommand cmmd = connection.CreateCommand())
        {
            cmmd.CommandText = StringLookup.Lookup(653584337);

            cmmd.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = panelId;
            cmmd.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = logicalLineId;

            using (IDataReader rder = cmmd.ExecuteReader())
            {
                if (!rder.Read())
                {
                    return false;
                }

                unit = rder.GetInt32(rder.GetOrdinal(StringLookup.Lookup(653582748)));
                gate = rder.GetInt32(rder.GetOrdinal(StringLookup.Lookup(653582830)));
                code = rder.GetInt64(rder.GetOrdinal(StringLookup.Lookup(653584110)));
                deviceTypeCode = rder.GetInt32(rder.GetOrdinal(StringLookup.Lookup(653582846)));

                return true;
            }
        }
    }

    /// <summary>
    /// Parses both capture groups as hexadecimal with no 0x prefix, and accepts unit 0–63 and gate
    /// 0–1048575 (0xFFFFF). Example: groups "F" and "1A" give unit 15 and gate 26. The out
    /// arguments write the fields directly, so a failed parse still sets unit or gate to 0.
    /// </summary>
    private bool TryGetGateAndUnitValue()
    {
        Match gateMatch = gateNumberExpression.Match(txtGateNumber.Text ?? string.Empty);

        return gateMatch.Success
               && int.TryParse(gateMatch.Groups[1].Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out unit)
               && int.TryParse(gateMatch.Groups[2].Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out gate)
               && unit >= 0 && unit <= 63 && gate >= 0 && gate <= 1048575;
    }

    /// <summary>
    /// code is written only if the regex matches; a failed hex parse after a match then sets code
    /// to 0.
    /// </summary>
    private bool TryGetCodeValue()
    {
        Match codeMatch = codeExpression.Match(txtCodeValue.Text ?? string.Empty);

        return codeMatch.Success && long.TryParse(codeMatch.Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code);
    }

    /// <summary>
    /// Classifies the current unit by whether the input enum defines it (bit 1) and whether the
    /// output enum defines it (bit 2). A unit defined in both gives 3, which no case handles, so
    /// deviceTypeCode keeps its previous value.
    /// </summary>
    private void ResolveDeviceTypeCode()
    {
        bool isInput = Enum.IsDefined(inputType, unit);
        bool isOutput = Enum.IsDefined(outputType, unit);

        switch ((isInput ? 1 : 0) | (isOutput ? 2 : 0))
        {
            case 0:
                deviceTypeCode = 0;
                break;
            case 1:
                deviceTypeCode = 1; // Input code.
                break;
            case 2:
                deviceTypeCode = 2; // Output code.
                break;
        }
    }

    /// <summary>
    /// Copies the fields into the controls and then re-validates. Setting txtCodeValue.Text raises
    /// TxtCodeValue_TextChanged, which re-parses code from the formatted text.
    /// </summary>
    private void SetElementsToGateValues()
    {
        cboGateType.Enabled = !editMode;

        if (Enum.IsDefined(deviceType, deviceTypeCode))
        {
            cboGateType.SelectedItem = Enum.ToObject(deviceType, deviceTypeCode);
        }

        if (txtGateNumber.ReadOnly)
        {
            txtGateNumber.Text = GetGateIdentifierHumanReadable();
        }

        txtCodeValue.Text = GetCodeValueHumanReadable();
        txtDeviceIdentifier.Text = GetDeviceTypeString();

        UpdateSubmitValidationState();
    }

    /// <summary>
    /// Submit needs all of the following: gate and code text that equal, ignoring case, the text
    /// formatted from the parsed fields; a non-zero type code defined in the device enum, with a
    /// combo selection; a gate not already configured (checked in add mode only); and
    /// IsValidGateValue. Text that parses but differs from its formatted form leaves Submit
    /// disabled.
    /// </summary>
    private void UpdateSubmitValidationState()
    {
        string expectedIdentifierValue = GetGateIdentifierHumanReadable();
        string readIdentifierValue = txtGateNumber.Text;
        string expectedCodeValue = GetCodeValueHumanReadable();
        string readCodeValue = txtCodeValue.Text;

        bool identifierValid = !string.IsNullOrEmpty(expectedIdentifierValue)
                               && StringComparer.OrdinalIgnoreCase.Equals(expectedIdentifierValue, readIdentifierValue);

        bool codeValueValid = !string.IsNullOrEmpty(expectedCodeValue)
                              && StringComparer.OrdinalIgnoreCase.Equals(expectedCodeValue, readCodeValue);

        bool deviceTypeCodeValid = (deviceTypeCode != 0) && (cboGateType.SelectedItem != null) && Enum.IsDefined(deviceType, deviceTypeCode);
        bool identifierUnique = editMode || !gatesInConfiguration.Contains(GetGateIdentifier(deviceTypeCode, unit, gate));

        btnSubmit.Enabled = identifierValid && codeValueValid && deviceTypeCodeValid && identifierUnique && IsValidGateValue(deviceTypeCode, unit);
    }

    /// <summary>
    /// Only two pairs pass: type 1 with unit 15, or type 2 with unit 30. The parameter is named
    /// port, but callers pass the unit.
    /// </summary>
    private static bool IsValidGateValue(int deviceTypeCode, int port)
    {
        return (deviceTypeCode == 1 && port == 15) || (deviceTypeCode == 2 && port == 30);
    }

    private string GetGateIdentifierHumanReadable()
    {
        return string.Format(StringLookup.Lookup(653584127), unit, gate);
    }

    private string GetCodeValueHumanReadable()
    {
        return string.Format(StringLookup.Lookup(653584074), code);
    }

    /// <summary>
    /// Maps type code 1 to the input enum, 2 to the output enum, and any other value to null.
    /// </summary>
    private Type GetCurrentDeviceType()
    {
        switch (deviceTypeCode)
        {
            default:
            case 0: { return null; }
            case 1: { return inputType; }
            case 2: { return outputType; }
        }
    }

    /// <summary>
    /// Returns null when the type code is unknown or the unit isn't a defined value of that enum;
    /// otherwise it returns the enum member name.
    /// </summary>
    private string GetDeviceTypeString()
    {
        Type currentDeviceType = GetCurrentDeviceType();

        if (currentDeviceType == null)
        {
            return null;
        }

        if (!Enum.IsDefined(currentDeviceType, unit))
        {
            return null;
        }

        return Enum.GetName(currentDeviceType, unit);
    }

    /// <summary>
    /// In edit mode the box is read-only and already filled, so the handler stops. Text that
    /// doesn't parse resets the form; text that parses sets the type code and refreshes every
    /// control.
    /// </summary>
    private void TxtGateNumber_TextChanged(object sender, EventArgs e)
    {
        if (txtGateNumber.ReadOnly)
        {
            return;
        }

        if (!TryGetGateAndUnitValue())
        {
            ResetFormToDefaultState();
            return;
        }

        ResolveDeviceTypeCode();
        SetElementsToGateValues();
    }

    /// <summary>
    /// Upper-cases the key and then blocks anything other than digits, backspace (char 8) and A–F,
    /// so only hex can be typed. The designer also attaches this handler to the code box.
    /// </summary>
    private void TxtGateNumber_KeyPress(object sender, KeyPressEventArgs e)
    {
        e.KeyChar = char.ToUpper(e.KeyChar);

        if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8 && e.KeyChar != 'A' && e.KeyChar != 'B' && e.KeyChar != 'C' && e.KeyChar != 'D' && e.KeyChar != 'E' && e.KeyChar != 'F')
        {
            e.Handled = true;
        }
    }

    private void TxtCodeValue_TextChanged(object sender, EventArgs e)
    {
        // Refreshes the code field from the text and re-evaluates Submit state when the gate number
        // is usable.
        _ = TryGetCodeValue();

        // In add mode the gate text is parsed again here, which refreshes unit and gate. If it
        // doesn't parse, validation is skipped and Submit keeps the state the gate handler left it
        // in.
        if (editMode || TryGetGateAndUnitValue())
        {
            UpdateSubmitValidationState();
        }
    }
}
