// Joined from EvteTix 012 (DefinitionEditorForm.cs) into ZENBEZA as DeviceEditorDialog, the lights page's entry form that
// DgpPropertyGridController reads and DeviceSelectionEditor2 opens (GetName is 012's BuildDescription, ModifyRegisterDeviceData
// its ShowAndApply; the DGP's record is cleared as ZENBEZA's DGP forms clear it).
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceEditorDialog : Form
{
    private readonly Type kindType;
    private readonly Type auxType1;
    private readonly Type auxType2;
    private readonly Type auxType3;
    private readonly Type codeType1;
    private readonly Type codeType2;
    private readonly Type codeType3;
    private readonly Type levelType;
    private readonly Type modeType;
    private readonly Regex identifierPattern = new Regex(StringLookup.Lookup(653582942), RegexOptions.Singleline);
    private readonly IDbConnection connection;
    private readonly Action onChanged;
    private readonly int deviceId;
    private readonly int baseIndex;
    private readonly int maxLevels;

    private readonly EntryDefinition emptyDefinition = new EntryDefinition(0, 0, null);

    private readonly System.Collections.Generic.IDictionary<int, EntryDefinition> definitions;
    private readonly System.Collections.Generic.HashSet<long> usedKeys = new System.Collections.Generic.HashSet<long>();
    private readonly bool isExisting;
    private int code;
    private int address;
    private int mode;
    private int option;
    private int kind;

    private IContainer components;
    private GroupBox identifierGroupBox;
    private TextBox nameTextBox;
    private Label nameLabel;
    private ComboBox kindComboBox;
    private Label kindLabel;
    private TextBox identifierTextBox;
    private Label identifierLabel;
    private Label levelsLabel;
    private ComboBox levelsComboBox;
    private ComboBox optionComboBox;
    private Label modeLabel;
    private ComboBox modeComboBox;
    private Button okButton;
    private Button deleteButton;
    private Button cancelButton;

    internal DeviceEditorDialog(int deviceId, int baseIndex, IDbConnection connection, TypeMaker typeMaker, Action onChanged)
    {
        kindType = typeMaker.GetDefType(StringLookup.Lookup(653583007));
        auxType1 = typeMaker.GetDefType(StringLookup.Lookup(653583400));
        auxType2 = typeMaker.GetDefType(StringLookup.Lookup(653583375));
        auxType3 = typeMaker.GetDefType(StringLookup.Lookup(653583468));
        codeType1 = typeMaker.GetDefType(StringLookup.Lookup(653583100));
        codeType2 = typeMaker.GetDefType(StringLookup.Lookup(653583066));
        codeType3 = typeMaker.GetDefType(StringLookup.Lookup(653583475));
        levelType = typeMaker.GetDefType(StringLookup.Lookup(653583529));
        modeType = typeMaker.GetDefType(StringLookup.Lookup(653583538));

        definitions = EntryDefinition.CreateAll(this);

        this.deviceId = deviceId;
        this.baseIndex = baseIndex;
        this.connection = connection;
        this.onChanged = onChanged;
        InitializeComponent();
        kindComboBox.DataSource = Enum.GetValues(kindType);
        modeComboBox.DataSource = Enum.GetValues(modeType);

        // Fills code, address, mode, option and kind when a row exists; the controls below depend
        // on this result.
        isExisting = LoadEntry();

        deleteButton.Enabled = isExisting;
        identifierTextBox.ReadOnly = isExisting;

        if (isExisting)
        {
            // An existing entry cannot change its level count, so the limit is fixed at 1.
            maxLevels = 1;
            UpdateControls();
        }
        else
        {
            // Used keys and the level limit are needed only when a new identifier is being typed.
            LoadUsedKeys();
            maxLevels = GetMaxLevels(32);
            ResetControls();
        }
    }

    internal string GetName()
    {
        if (!isExisting)
        {
            return string.Empty;
        }

        // Only existing entries get a description; new ones return an empty string.
        var description = new StringBuilder(FormatShortIdentifier());

        var name = GetCodeName();
        if (!string.IsNullOrEmpty(name))
        {
            description.Append(StringLookup.Lookup(653567595));
            _ = description.Append(name);
        }

        return description.ToString();
    }

    internal DialogResult ModifyRegisterDeviceData()
    {
        var result = ShowDialog();

        switch (result)
        {
            case DialogResult.OK:
                if (isExisting)
                {
                    UpdateEntry();
                }
                else
                {
                    InsertEntry();
                }

                // The device data is reset and the caller told only after the database write, for
                // both save and delete; Cancel changes nothing.
                RefreshDevice();
                onChanged();
                break;
            // The delete button returns DialogResult.No.
            case DialogResult.No:
                DeleteEntry();
                RefreshDevice();
                onChanged();
                break;
        }

        return result;
    }

    private void ResetControls()
    {
        nameTextBox.Text = string.Empty;
        kindComboBox.Enabled = false;
        kindComboBox.SelectedItem = Enum.ToObject(kindType, 0);
        levelsComboBox.Enabled = false;
        optionComboBox.Enabled = false;
        modeComboBox.Enabled = false;
        okButton.Enabled = false;
    }

    private void UpdateControls()
    {
        // Kind is fixed once the entry exists.
        kindComboBox.Enabled = !isExisting;
        if (Enum.IsDefined(kindType, kind))
        {
            kindComboBox.SelectedItem = Enum.ToObject(kindType, kind);
        }

        if (identifierTextBox.ReadOnly)
        {
            identifierTextBox.Text = FormatIdentifier();
        }

        var definition = CurrentDefinition();

        nameTextBox.Text = GetCodeName();

        // Existing entries and definitions with at most one level show the full list, locked to
        // the first item.
        if (isExisting || definition.GetLevelCount() <= 1)
        {
            levelsComboBox.DataSource = Enum.GetValues(levelType);
            levelsComboBox.Enabled = false;
            levelsComboBox.SelectedIndex = 0;
        }
        else
        {
            var levels = Enum.GetValues(levelType);
            // The offered levels are limited by both the definition and the number of enum values.
            var count = Math.Min(definition.GetLevelCount(), levels.Length);
            var items = new object[count];
            Array.Copy(levels, items, count);
            levelsComboBox.DataSource = items;
            levelsComboBox.Enabled = true;
        }

        // Changing DataSource can raise SelectedIndexChanged and overwrite option, so the value is
        // kept and put back.
        var currentOption = option;
        var optionType = definition.GetOptionType();
        if (optionType == null)
        {
            optionComboBox.DataSource = null;
            optionComboBox.Enabled = false;
            option = currentOption;
        }
        else
        {
            optionComboBox.DataSource = Enum.GetValues(optionType);
            optionComboBox.Enabled = true;
            optionComboBox.SelectedItem = Enum.ToObject(optionType, currentOption);
            option = currentOption;
        }

        modeComboBox.SelectedItem = Enum.ToObject(modeType, mode);
        // Mode cannot be chosen for kind 3.
        modeComboBox.Enabled = kind != 3;

        UpdateOkButton();
    }

    private EntryDefinition CurrentDefinition()
    {
        // Unknown kind and code pairs get an empty definition with no option type and no levels.
        if (!definitions.TryGetValue(EntryDefinition.GetKey(kind, code), out var definition))
        {
            return emptyDefinition;
        }

        return definition;
    }

    private void UpdateOkButton()
    {
        var optionType = CurrentDefinition().GetOptionType();
        // Selected index is zero-based, so index 0 means one level.
        var levels = levelsComboBox.SelectedIndex + 1;
        var expected = FormatIdentifier();
        var entered = identifierTextBox.Text;
        var levelsValid = levels <= maxLevels;
        // The typed text must round-trip through FormatIdentifier, ignoring case, so any spelling
        // the pattern accepts but the formatter would write differently is refused.
        var identifierValid = !string.IsNullOrEmpty(expected) && StringComparer.OrdinalIgnoreCase.Equals(expected, entered);
        var modeValid = modeComboBox.SelectedItem != null && Enum.IsDefined(modeType, mode);
        var optionValid = optionType == null || optionComboBox.SelectedItem != null && Enum.IsDefined(optionType, option);
        var kindValid = kind != 0 && kindComboBox.SelectedItem != null && Enum.IsDefined(kindType, kind);
        // Kind 3 is accepted only with address 1 or 2, the two addresses that have a fixed text
        // form when code is 63.
        var addressValid = kind != 3 || address == 1 || address == 2;
        // Only new entries are checked against usedKeys, which is loaded only when no entry
        // exists; an existing entry keeps its own key and would otherwise always collide with
        // itself.
        var isUnique = isExisting || !usedKeys.Contains(MakeKey(kind, code, address));

        okButton.Enabled = levelsValid && identifierValid && modeValid && optionValid && kindValid && addressValid && isUnique;
    }

    private string FormatShortIdentifier()
    {
        if (kind == 3 && code == 63)
        {
            switch (address)
            {
                case 1:
                    return StringLookup.Lookup(653567569);
                case 2:
                    return StringLookup.Lookup(653583511);
            }
        }

        return string.Format(StringLookup.Lookup(653582640), address);
    }

    private string FormatIdentifier()
    {
        if (kind == 3 && code == 63)
        {
            switch (address)
            {
                case 1:
                    return StringLookup.Lookup(653567569);
                case 2:
                    return StringLookup.Lookup(653583511);
            }
        }

        return string.Format(StringLookup.Lookup(653584127), code, address);
    }

    private Type GetCodeType()
    {
        switch (kind)
        {
            case 1:
                return codeType1;
            case 2:
                return codeType2;
            case 3:
                return codeType3;
            default:
                return null;
        }
    }

    private string GetCodeName()
    {
        var codeType = GetCodeType();
        if (codeType == null)
        {
            return null;
        }

        if (!Enum.IsDefined(codeType, code))
        {
            return null;
        }

        return Enum.GetName(codeType, code);
    }

    private void UpdateEntry()
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653583599);
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = deviceId;
            command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = baseIndex;
            command.AddParameter(StringLookup.Lookup(653589362), DbType.Int32).Value = mode;
            command.AddParameter(StringLookup.Lookup(653589318), DbType.Int32).Value = option;
            command.AddParameter(StringLookup.Lookup(653582573), DbType.Int32).Value = kind;
            command.ExecuteNonQuery();
        }
    }

    private void DeleteEntry()
    {
        if (!isExisting)
        {
            return;
        }

        using (var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653589333);
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = deviceId;
            command.AddParameter(StringLookup.Lookup(653559759), DbType.Int32).Value = address;
            _ = command.AddParameter(StringLookup.Lookup(653584138), DbType.Int32).Value = code;
            command.ExecuteNonQuery();
        }
    }

    private void InsertEntry()
    {
        var definition = CurrentDefinition();
        // Clamped to the definition's level count because the selection may exceed what the
        // current definition allows.
        var levels = Math.Min(levelsComboBox.SelectedIndex + 1, definition.GetLevelCount());

        var builder = new StringBuilder(StringLookup.Lookup(653589475));
        // Level 1 is covered by the base command text; each further level appends one clause, so 3
        // levels add clauses for the pairs (1,2) and (2,3).
        for (var i = 2; i <= levels; i++)
        {
            builder.AppendFormat(StringLookup.Lookup(653589131), i - 1, i);
        }

        using (var command = connection.CreateCommand())
        {
            command.CommandText = builder.ToString();
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = deviceId;
            command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = baseIndex;
            command.AddParameter(StringLookup.Lookup(653584138), DbType.Int32).Value = code;
            command.AddParameter(StringLookup.Lookup(653559759), DbType.Int32).Value = address;
            command.AddParameter(StringLookup.Lookup(653589362), DbType.Int32).Value = mode;
            // True only when more than one level is written.
            _ = command.AddParameter(StringLookup.Lookup(653589208), DbType.Boolean).Value = levels > 1;
            _ = command.AddParameter(StringLookup.Lookup(653589318), DbType.Int32).Value = option;
            _ = command.AddParameter(StringLookup.Lookup(653582573), DbType.Int32).Value = kind;
            // Adds one parameter per extra level, matching the clauses appended above; both loops
            // must use the same range or the command and its parameters disagree.
            for (var level = 2; level <= levels; level++)
            {
                command.AddParameter(string.Format(StringLookup.Lookup(653589201), level), DbType.Int32).Value = definition.GetValue(level);
            }
            command.ExecuteNonQuery();
        }
    }

    private int GetMaxLevels(int defaultCount)
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653588771);
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = deviceId;
            _ = command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = baseIndex;
            var result = command.ExecuteScalar();
            // With no stored value the count is defaultCount - baseIndex + 1, so with 32 and
            // baseIndex 30 it is 3; with a stored value of 33 it is 33 - 30 = 3. Note the two
            // branches differ by one for the same number.
            return result is DBNull || result is null ? defaultCount - baseIndex + 1 : Convert.ToInt32(result) - baseIndex;
        }
    }

    private void LoadUsedKeys()
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653582597);
            _ = command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = deviceId;
            using (var reader = command.ExecuteReader())
            {
                var codeOrdinal = reader.GetOrdinal(StringLookup.Lookup(653582748));
                var addressOrdinal = reader.GetOrdinal(StringLookup.Lookup(653582830));
                var kindOrdinal = reader.GetOrdinal(StringLookup.Lookup(653582846));
                while (reader.Read())
                {
                    var entryCode = reader.GetInt32(codeOrdinal);
                    var entryAddress = reader.GetInt32(addressOrdinal);
                    var entryKind = reader.GetInt32(kindOrdinal);
                    _ = usedKeys.Add(MakeKey(entryKind, entryCode, entryAddress));
                }
            }
        }
    }

    private static long MakeKey(int kind, int code, int address)
    {
        // Packs the three parts into one long: address from bit 16 up, code in bits 8 to 15, kind
        // in bits 0 to 7. Codes are limited to 0..63 and addresses to 20 bits by ParseIdentifier,
        // so fields cannot overlap; for example kind 2, code 5, address 3 gives 0x30502.
        return ((long)address << 16) | ((long)code << 8) | kind;
    }

    private bool LoadEntry()
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653588812);
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = deviceId;
            _ = command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = baseIndex;
            using (var reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return false;
                }

                code = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653582748)));
                address = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653582830)));
                mode = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653588534)));
                option = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653588509)));
                kind = reader.GetInt32(reader.GetOrdinal(StringLookup.Lookup(653582846)));
                return true;
            }
        }
    }

    private bool ParseIdentifier()
    {
        var text = identifierTextBox.Text;
        // The two fixed texts are matched exactly, before the pattern, and stand for kind 3, code
        // 63 at address 1 or 2.
        if (text == StringLookup.Lookup(653567569))
        {
            code = 63;
            address = 1;
            kind = 3;
            return true;
        }

        if (text == StringLookup.Lookup(653583511))
        {
            code = 63;
            address = 2;
            kind = 3;
            return true;
        }

        var match = identifierPattern.Match(identifierTextBox.Text ?? string.Empty);
        // Both groups are read as hexadecimal. The code must be 0..63 and the address must fit in
        // 20 bits (0..1048575). A failed parse can leave code or address partly overwritten, so
        // callers reset the controls on false.
        return match.Success && int.TryParse(match.Groups[1].Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)
            && int.TryParse(match.Groups[2].Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out address)
            && code >= 0
            && code <= 63
            && address >= 0
            && address <= (1 << 20) - 1;
    }

    private void DetectKind()
    {
        var inFirst = Enum.IsDefined(codeType1, code) ? 1 : 0;
        var inSecond = Enum.IsDefined(codeType2, code) ? 2 : 0;
        var inThird = Enum.IsDefined(codeType3, code) ? 4 : 0;

        // A code found in the first two code types alike (3) leaves kind as it was, so the user's
        // earlier choice stands; any other mix that includes the third type also leaves kind
        // unchanged.
        switch (inFirst | inSecond | inThird)
        {
            case 0:
                kind = 0;
                break;
            case 1:
                kind = 1;
                break;
            case 2:
                kind = 2;
                break;
            case 3:
                break;
            case 4:
                kind = 3;
                break;
        }
    }

    private void ResetOption()
    {
        // Each new identifier starts with the definition's first value as its option.
        option = CurrentDefinition().GetValue(1);
    }

    private void RefreshDevice()
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653582797);
            command.AddParameter(StringLookup.Lookup(653585207), DbType.Int32).Value = deviceId;
            int recordId;
            int ownerId;
            using (var reader = command.ExecuteReader())
            {
                // The result of Read is not checked; GetInt32 then needs a row to be present.
                reader.Read();
                recordId = reader.GetInt32(0);
                ownerId = reader.GetInt32(1);
            }

            // The same command is handed on to DeleteDeviceRow, so the deviceId parameter is cleared
            // first.
            command.Parameters.Clear();

            // Clears the device's stored data so it is built again from the changed configuration.
            DeviceSqlHelper.DeleteDeviceRow(recordId, ZENBEZADevices.DGP, ownerId, command);
        }
    }

    private void IdentifierTextBox_TextChanged(object sender, EventArgs e)
    {
        // The identifier of an existing entry is set by code and not parsed again.
        if (identifierTextBox.ReadOnly)
        {
            return;
        }

        if (!ParseIdentifier())
        {
            ResetControls();
            return;
        }

        DetectKind();
        ResetOption();
        UpdateControls();
    }

    private void KindComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Selecting a kind by hand overrides the one detected from the code.
        kind = Convert.ToInt32(kindComboBox.SelectedItem);
        UpdateControls();
    }

    private void LevelsComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateOkButton();
    }

    private void OptionComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        option = Convert.ToInt32(optionComboBox.SelectedItem);
        UpdateOkButton();
    }

    private void ModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        mode = Convert.ToInt32(modeComboBox.SelectedItem);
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

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(DeviceEditorDialog));
        identifierGroupBox = new GroupBox();
        nameTextBox = new TextBox();
        nameLabel = new Label();
        kindComboBox = new ComboBox();
        kindLabel = new Label();
        identifierTextBox = new TextBox();
        identifierLabel = new Label();
        levelsLabel = new Label();
        levelsComboBox = new ComboBox();
        optionComboBox = new ComboBox();
        modeLabel = new Label();
        modeComboBox = new ComboBox();
        okButton = new Button();
        deleteButton = new Button();
        cancelButton = new Button();
        identifierGroupBox.SuspendLayout();
        SuspendLayout();
        //
        // identifierGroupBox
        //
        identifierGroupBox.Controls.Add(nameTextBox);
        identifierGroupBox.Controls.Add(nameLabel);
        identifierGroupBox.Controls.Add(kindComboBox);
        identifierGroupBox.Controls.Add(kindLabel);
        identifierGroupBox.Controls.Add(identifierTextBox);
        identifierGroupBox.Controls.Add(identifierLabel);
        resources.ApplyResources(identifierGroupBox, StringLookup.Lookup(653584088));
        identifierGroupBox.Name = StringLookup.Lookup(653584088);
        identifierGroupBox.TabStop = false;
        //
        // nameTextBox
        //
        resources.ApplyResources(nameTextBox, StringLookup.Lookup(653583636));
        nameTextBox.Name = StringLookup.Lookup(653583636);
        nameTextBox.ReadOnly = true;
        //
        // nameLabel
        //
        resources.ApplyResources(nameLabel, StringLookup.Lookup(653583740));
        nameLabel.Name = StringLookup.Lookup(653583740);
        //
        // kindComboBox
        //
        kindComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        kindComboBox.FormattingEnabled = true;
        resources.ApplyResources(kindComboBox, StringLookup.Lookup(653583690));
        kindComboBox.Name = StringLookup.Lookup(653583690);
        kindComboBox.SelectedIndexChanged += KindComboBox_SelectedIndexChanged;
        //
        // kindLabel
        //
        resources.ApplyResources(kindLabel, StringLookup.Lookup(653583697));
        kindLabel.Name = StringLookup.Lookup(653583697);
        //
        // identifierTextBox
        //
        resources.ApplyResources(identifierTextBox, StringLookup.Lookup(653583805));
        identifierTextBox.Name = StringLookup.Lookup(653583805);
        identifierTextBox.TextChanged += IdentifierTextBox_TextChanged;
        //
        // identifierLabel
        //
        resources.ApplyResources(identifierLabel, StringLookup.Lookup(653583755));
        identifierLabel.Name = StringLookup.Lookup(653583755);
        //
        // levelsLabel
        //
        resources.ApplyResources(levelsLabel, StringLookup.Lookup(653588499));
        levelsLabel.Name = StringLookup.Lookup(653588499);
        //
        // levelsComboBox
        //
        levelsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        levelsComboBox.FormattingEnabled = true;
        resources.ApplyResources(levelsComboBox, StringLookup.Lookup(653588596));
        levelsComboBox.Name = StringLookup.Lookup(653588596);
        levelsComboBox.SelectedIndexChanged += LevelsComboBox_SelectedIndexChanged;
        //
        // optionComboBox
        //
        optionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        optionComboBox.FormattingEnabled = true;
        resources.ApplyResources(optionComboBox, StringLookup.Lookup(653588568));
        optionComboBox.Name = StringLookup.Lookup(653588568);
        optionComboBox.SelectedIndexChanged += OptionComboBox_SelectedIndexChanged;
        //
        // modeLabel
        //
        resources.ApplyResources(modeLabel, StringLookup.Lookup(653588642));
        modeLabel.Name = StringLookup.Lookup(653588642);
        //
        // modeComboBox
        //
        modeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        modeComboBox.FormattingEnabled = true;
        resources.ApplyResources(modeComboBox, StringLookup.Lookup(653588613));
        modeComboBox.Name = StringLookup.Lookup(653588613);
        modeComboBox.SelectedIndexChanged += ModeComboBox_SelectedIndexChanged;
        //
        // okButton
        //
        resources.ApplyResources(okButton, StringLookup.Lookup(653583816));
        okButton.DialogResult = DialogResult.OK;
        okButton.Name = StringLookup.Lookup(653583816);
        okButton.UseVisualStyleBackColor = true;
        //
        // deleteButton
        //
        resources.ApplyResources(deleteButton, StringLookup.Lookup(653583869));
        deleteButton.DialogResult = DialogResult.No;
        deleteButton.Name = StringLookup.Lookup(653583869);
        deleteButton.UseVisualStyleBackColor = true;
        //
        // cancelButton
        //
        resources.ApplyResources(cancelButton, StringLookup.Lookup(653583762));
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Name = StringLookup.Lookup(653583762);
        cancelButton.UseVisualStyleBackColor = true;
        //
        // DeviceEditorDialog
        //
        AcceptButton = okButton;
        resources.ApplyResources(this, StringLookup.Lookup(653568535));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(cancelButton);
        Controls.Add(deleteButton);
        Controls.Add(okButton);
        Controls.Add(modeComboBox);
        Controls.Add(modeLabel);
        Controls.Add(optionComboBox);
        Controls.Add(levelsComboBox);
        Controls.Add(levelsLabel);
        Controls.Add(identifierGroupBox);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        Name = StringLookup.Lookup(653588715);
        identifierGroupBox.ResumeLayout(false);
        identifierGroupBox.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    private sealed partial class EntryDefinition
    {
        private readonly int kind;
        private readonly int code;
        private readonly Type optionType;
        private readonly int[] values;

        /// <summary>
        /// The definitions keyed by kind and code. The form's table of definitions is missing, so every
        /// kind and code reads as the empty definition.
        /// </summary>
        internal static System.Collections.Generic.IDictionary<int, EntryDefinition> CreateAll(DeviceEditorDialog form)
        {
            return new System.Collections.Generic.Dictionary<int, EntryDefinition>();
        }

        internal static int GetKey(int kind, int code)
        {
            return (kind << 16) | (code & 0xFFFF);
        }

        internal int GetLevelCount()
        {
            return values == null ? 0 : values.Length;
        }

        internal Type GetOptionType()
        {
            return optionType;
        }

        /// <summary>
        /// The value of a level, counted from 1; 0 past the last level.
        /// </summary>
        internal int GetValue(int level)
        {
            return values != null && level >= 1 && level <= values.Length ? values[level - 1] : 0;
        }

        internal EntryDefinition(int kind, int code, Type optionType, params int[] values)
        {
            this.kind = kind;
            this.code = code;
            this.optionType = optionType;
            this.values = values;
        }
    }
}
