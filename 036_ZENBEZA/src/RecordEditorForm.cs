/*
 * Lets the user view and change one table record's mode, item and number values in a WinForms
 * dialog. The constructor reads the record through the shared IDbCommand, fills three lookup
 * dictionaries and the combo boxes, and then selects the loaded values. Changing the mode or item
 * combo reruns FillItems and the option loaders, which query the database again and enable, fill
 * or clear the dependent controls. On save, ConfirmSave collects the rows that GetUsedOutputs
 * reports, leaving out the record itself, and asks for confirmation. SaveData then writes option
 * rows for modes 2 and 3 and updates the record. Every instance query runs on the one command, and
 * each method replaces its text and parameters before use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

#region Record Editor (Form)

internal sealed partial class RecordEditorForm : Form
{
    #region Private Readonly Fields

    /// <summary>
    /// Shared by every instance query. Each method overwrites CommandText and clears or rebuilds
    /// Parameters, so a query's setup has to come directly before its execution.
    /// </summary>
    private readonly IDbCommand                         command;
    /// <summary>
    /// tableName and keyFieldName are spliced into statements, and keyValuesList[0] is bound as the
    /// key of the record being edited.
    /// </summary>
    private readonly TTableData                         tableInfo;
    /// <summary>
    /// Built in the constructor with a filter chosen from propertyNames. Its entries drive both
    /// FindEntry and the combined query in GetUsedOutputs.
    /// </summary>
    private readonly NavigatedNodeSource                deviceLinkingData;
    /// <summary>
    /// Supplies the source name, aliases and field names that LoadData puts into its query, so it
    /// must be found before LoadData runs.
    /// </summary>
    private readonly NavigatedNodeSource.CatalogEntry   channelInfo;
    /// <summary>
    /// Comes from the first column LoadData reads and is bound as the owner parameter in most
    /// lookups. It stays 0 when no row was loaded.
    /// </summary>
    private readonly int                                ultPortId;
    /// <summary>
    /// Together with neuroportNeuId and channelInfo's id, identifies the edited record's own row,
    /// which GetUsedOutputs skips.
    /// </summary>
    private readonly int                                neuroportId;
    private readonly int                                neuroportNeuId;
    /// <summary>
    /// These four come from propertyNames in the order part 0, part 2, part 1, part 3. SaveData
    /// splices namePropOut, nameEUnitOut and namePropInp into its update as names.
    /// </summary>
    private readonly string                             namePropOut;
    private readonly string                             namePropInp;
    private readonly string                             nameEUnitOut;
    private readonly string                             nameEUnitInp;
    /// <summary>
    /// Invoked after SaveData has stored its message, so the callback can read GetLastMessage. May
    /// be null.
    /// </summary>
    private readonly Action                             onSaveData;
    /// <summary>
    /// Holds the loaded item value. While it is 0 or below, FillItems auto-selects the first item
    /// not reported as used.
    /// </summary>
    private readonly int                                numberOut;
    /// <summary>
    /// FillComboEnum uses typeEUnit for the detail combo in mode 2, typeRangeEUnit for the detail
    /// combo in mode 3, and typeOutput for the subtype combo in mode 3.
    /// </summary>
    private readonly Type                               typeOutput,
                                                        typeRangeEUnit,
                                                        typeEUnit;
    private readonly bool                               isAnalogInput;
    /// <summary>
    /// Upper bound for the number: FillItems searches 1 to this value, and OnChannelNameTextChanged
    /// disables save above it.
    /// </summary>
    private readonly int                                maximumChannelNumber;
    /// <summary>
    /// Filled by FillMenusFromTranslationTable and used to label the items in mode 3.
    /// </summary>
    private readonly IDictionary<int, string>           analoginputList                = new Dictionary<int, string>();
    /// <summary>
    /// Filled by FillMenusFromTranslationTables and used to label the items in mode 2.
    /// </summary>
    private readonly IDictionary<int, string>           channelfilterList              = new Dictionary<int, string>();
    /// <summary>
    /// Filled by FillMenusFromDescriptionTable and read by GetChannelValue and
    /// GetTranslationWithDefault when describing conflicting rows.
    /// </summary>
    private readonly IDictionary<int, string>           channelvisiblepropList         = new Dictionary<int, string>();

    #endregion

    #region Private Fields

    /// <summary>
    /// Message returned by the last SaveData call, and null until a save happens.
    /// </summary>
    private string                                      outputChannelName;

    #endregion

    /// <summary>
    /// Initializes an instance of the <see cref="RecordEditorForm"/> class.
    /// </summary>
    /// <param name="command">A <see cref="IDbCommand"/> object.</param>
    /// <param name="tableInfo">The table info.</param>
    /// <param name="propertyNames">Semicolon separated list of the four field names.</param>
    /// <param name="typeMaker">A <see cref="TypeMaker"/> object.</param>
    /// <param name="isInput">Indicates whether the record is an input.</param>
    /// <param name="onSaveData">Called when the record is saved.</param>
    public RecordEditorForm(IDbCommand command, TTableData tableInfo, string propertyNames, TypeMaker typeMaker, bool isInput, Action onSaveData)
    {
        isAnalogInput = isInput;
        // The handlers are wired here but stay quiet until the combos receive items and selections
        // below.
        InitializeComponent();

        this.command = command;
        this.tableInfo = tableInfo;
        this.onSaveData = onSaveData;

        typeOutput = typeMaker.GetDefType(StringTable.GetString2(908897910));
        typeRangeEUnit = typeMaker.GetDefType(StringTable.GetString2(908897895));
        typeEUnit = typeMaker.GetDefType(StringTable.GetString2(908897712));

        // The checks run in order and the first match wins. A match on either of the first two
        // names gives Extended, the third gives Alternate, and anything else gives Standard; each
        // sets the bound from a differently named member of classType.
        Type classType = typeMaker.GetDefType(StringTable.GetString2(908870523));
        if (propertyNames.Contains(StringTable.GetString2(908870432)) || propertyNames.Contains(StringTable.GetString2(908870451)))
        {
            maximumChannelNumber = (int)Enum.Parse(classType, StringTable.GetString2(908872903));
            deviceLinkingData = new NavigatedNodeSource(NavigatedNodeSource.CatalogFilter.Extended);
        }
        else if (propertyNames.Contains(StringTable.GetString2(908872905)))
        {
            maximumChannelNumber = (int)Enum.Parse(classType, StringTable.GetString2(908872924));
            deviceLinkingData = new NavigatedNodeSource(NavigatedNodeSource.CatalogFilter.Alternate);
        }
        else
        {
            maximumChannelNumber = (int)Enum.Parse(classType, StringTable.GetString2(908872942));
            deviceLinkingData = new NavigatedNodeSource(NavigatedNodeSource.CatalogFilter.Standard);
        }

        // Save stays off while loading. It is switched back on below whether or not a row was
        // found.
        saveButton.Enabled = false;

        // The split must give exactly four parts, for example "a;b;c;d". Three or five parts
        // throw, with the whole input inside the message.
        string[] propArray = propertyNames.Split(';');
        if (propArray.Length != 4)
            throw new Exception(StringTable.GetString2(908872945) + propertyNames + StringTable.GetString2(908872863));

        namePropOut = propArray[0];
        nameEUnitOut = propArray[1];
        namePropInp = propArray[2];
        nameEUnitInp = propArray[3];

        channelInfo = deviceLinkingData.FindEntry(tableInfo.tableName, namePropOut, nameEUnitOut, namePropInp);

        int ownerId, sourceId, targetId, modeValue, itemValue, numberValue;
        // When no row is found, the ids stay 0, no lists or combos are filled, and modeComboBox is
        // left empty.
        if (LoadData(out ownerId, out sourceId, out targetId, out modeValue, out itemValue, out numberValue))
        {
            this.ultPortId = ownerId;
            this.neuroportId = sourceId;
            this.neuroportNeuId = targetId;
            // The lists are filled before any selection because selecting a mode raises handlers
            // that call FillItems, which labels items from these dictionaries. Their queries bind
            // ultPortId, which is assigned just above.
            FillMenusFromTranslationTables(channelfilterList);
            FillMenusFromTranslationTable(analoginputList);
            FillMenusFromDescriptionTable(channelvisiblepropList);
            // FillComboEnum has to run before SetComboIndex because it stores the enum type in
            // Tag, which SetComboIndex reads. The enum name depends on isInput.
            FillComboEnum(modeComboBox, typeMaker.GetDefType(isInput ? StringTable.GetString2(908872871) : StringTable.GetString2(908916189)));
            // Selecting the mode raises OnResourceSelectedIndexChanged, which refills
            // itemComboBox. numberOut is still 0 at that point, so FillItems may pick the first
            // unused item, and the loop below replaces that pick with the loaded one.
            SetComboIndex(modeComboBox, modeValue);
            this.numberOut = itemValue;
            // Select the loaded item in the combobox:
            itemComboBox.SelectedIndex = -1;
            // Linear search by item value; with no match the index stays -1. Setting SelectedIndex
            // raises OnInputSelectedIndexChanged.
            for (int i = 0; i < itemComboBox.Items.Count; i++)
            {
                ComboItem item = itemComboBox.Items[i] as ComboItem;
                if (item != null && item.GetValue() == itemValue)
                {
                    itemComboBox.SelectedIndex = i;
                    break;
                }
            }
            // Set last because the handlers fired above call FillItems, which empties this text
            // box.
            tbxChannelName.Text = numberValue.ToString();
        }
        saveButton.Enabled = true;
    }

    #region Internal Methods

    /// <summary>
    /// Returns the message from the most recent SaveData call, or null before any save.
    /// </summary>
    internal string GetLastMessage()
    {
        return outputChannelName;
    }

    /// <summary>
    /// Static and independent of any form. It creates its own command on the connection and runs
    /// two scalar queries: the first reads the field named by part 3 of propertyNames from the
    /// keyed row, and the second uses that result as its parameter.
    /// </summary>
    internal static KeyValuePair<DgpPageKind, int> LoadRecordKey(IDbConnection connection, TTableData tableInfo, string propertyNames)
    {
        // Expects at least four semicolon-separated parts; with fewer, the index throws
        // IndexOutOfRangeException.
        string linkFieldName = propertyNames.Split(';')[3];
        int recordId, recordValue;
        using (IDbCommand recordCommand = connection.CreateCommand())
        {
            recordCommand.CommandText = StringTable.GetString2(908872890) + linkFieldName + StringTable.GetString2(908872790) + tableInfo.tableName
                                        + StringTable.GetString2(908872793) + tableInfo.keyFieldName + StringTable.GetString2(908872811);
            recordCommand.AddParameter(StringTable.GetString2(908903250), DbType.Int32).Value = tableInfo.keyValuesList[0];
            recordId = Convert.ToInt32(recordCommand.ExecuteScalar());
            // The parameters are cleared so the second query can rebind the same parameter name to
            // recordId.
            recordCommand.Parameters.Clear();
            recordCommand.CommandText = StringTable.GetString2(908872816);
            recordCommand.AddParameter(StringTable.GetString2(908903250), DbType.Int32).Value = recordId;
            recordValue = Convert.ToInt32(recordCommand.ExecuteScalar());
        }
        // Pairs the panel model looked up for recordId with the second scalar result.
        return new KeyValuePair<DgpPageKind, int>(DeviceDataAccess.GetPanelModel(connection, recordId), recordValue);
    }

    #endregion

    #region Private Methods

    private void SetLastMessage(string message)
    {
        outputChannelName = message;
    }

    /// <summary>
    /// Needs a selected mode and the Tag set by FillComboEnum, because GetComboValue parses the
    /// selected item back through that enum type.
    /// </summary>
    private int GetSelectedDeviceType()
    {
        return GetComboValue(modeComboBox);
    }

    /// <summary>
    /// Returns -1 when nothing is selected or the selection is not a ComboItem; callers such as
    /// SaveData check for that -1.
    /// </summary>
    private int GetSelectedManufacturer()
    {
        ComboItem item = itemComboBox.SelectedItem as ComboItem;
        if (item == null)
        {
            return -1;
        }
        return item.GetValue();
    }

    /// <summary>
    /// Returns 0 when the text is not an integer: "" and "1.5" give 0, and "12" gives 12.
    /// </summary>
    private int GetSelectedDeviceName()
    {
        int number;
        if (!int.TryParse(tbxChannelName.Text, out number))
        {
            return 0;
        }
        return number;
    }

    // buttons //
    private void OnSaveButtonClick(object sender, EventArgs e)
    {
        // Without a mode nothing happens. ConfirmSave may show a dialog and cancel the save.
        if (modeComboBox.SelectedIndex == -1 || !ConfirmSave())
        {
            return;
        }

        // Save stays disabled while writing; SaveData turns it back on when it returns normally.
        saveButton.Enabled = false;
        SetLastMessage(SaveData());

        onSaveData?.Invoke();
    }

    /// <summary>
    /// Reads the record's current values with a query built from channelInfo and the record key.
    /// Only the first row is used, and its six columns map in order to the six out parameters.
    /// </summary>
    private bool LoadData(out int ownerId, out int sourceId, out int targetId, out int modeValue, out int itemValue, out int numberValue)
    {
        IDataReader reader;
        // A blank alias is replaced by a fixed text; both aliases follow the same rule.
        string firstAlias = !string.IsNullOrWhiteSpace(channelInfo.GetFirstAlias())
            ? StringTable.GetString2(908872751) + channelInfo.GetFirstAlias() + StringTable.GetString2(908872759)
            : StringTable.GetString2(908903932);
        string secondAlias = !string.IsNullOrWhiteSpace(channelInfo.GetSecondAlias())
            ? StringTable.GetString2(908872751) + channelInfo.GetSecondAlias() + StringTable.GetString2(908872759)
            : StringTable.GetString2(908903932);

        command.CommandText = StringTable.GetString2(908872767) + channelInfo.GetSourceName()
                              + StringTable.GetString2(908873166) + firstAlias
                              + StringTable.GetString2(908873177) + secondAlias
                              + StringTable.GetString2(908873205) + channelInfo.GetModeField()
                              + StringTable.GetString2(908873088) + channelInfo.GetItemField()
                              + StringTable.GetString2(908873116) + channelInfo.GetNumberField()
                              + StringTable.GetString2(908873140) + channelInfo.GetJoinField()
                              + StringTable.GetString2(908873034) + tableInfo.keyFieldName
                              + StringTable.GetString2(908873049);
        // Parameters left from earlier queries on the shared command are removed before binding
        // the key.
        command.Parameters.Clear();
        command.AddParameter(StringTable.GetString2(908873064), DbType.Int32).Value = tableInfo.keyValuesList[0];

        reader = command.ExecuteReader();
        try
        {
            // The ordinals are resolved from the result schema before Read, and are then used in
            // the same order as the out parameters.
            int rdr_ord0 = reader.GetOrdinal(StringTable.GetString2(908873085));
            int rdr_ord1 = reader.GetOrdinal(StringTable.GetString2(908872961));
            int rdr_ord2 = reader.GetOrdinal(StringTable.GetString2(908872981));
            int rdr_ord3 = reader.GetOrdinal(StringTable.GetString2(908872985));
            int rdr_ord4 = reader.GetOrdinal(StringTable.GetString2(908873007));
            int rdr_ord5 = reader.GetOrdinal(StringTable.GetString2(908873009));

            // No row means every output is zero and the result is false.
            if (!reader.Read())
            {
                ownerId = 0;
                sourceId = 0;
                targetId = 0;
                modeValue = 0;
                itemValue = 0;
                numberValue = 0;
                return false;
            }

            ownerId = reader.GetInt32(rdr_ord0);
            sourceId = reader.GetInt32(rdr_ord1);
            targetId = reader.GetInt32(rdr_ord2);
            modeValue = reader.GetInt32(rdr_ord3);
            itemValue = reader.GetInt32(rdr_ord4);
            numberValue = reader.GetInt32(rdr_ord5);
            return true;
        }
        finally
        {
            // The finally block disposes the reader even when reading throws.
            reader?.Dispose();
        }
    }

    /// <summary>
    /// Returns one pair per reported row: the key holds the first name and id and the second name
    /// and id, and the value holds mode, item and number. onlyOtherOutputs narrows the query by the
    /// chosen item and number.
    /// </summary>
    private IList<KeyValuePair<Tuple<string, int, string, int>, Tuple<int, int, int>>> GetUsedOutputs(bool onlyOtherOutputs)
    {
        var usedOutputs = new List<KeyValuePair<Tuple<string, int, string, int>, Tuple<int, int, int>>>();
        IDataReader reader;

        // Mode 0 skips the database and returns an empty list.
        if (GetSelectedDeviceType() != 0)
        {
            // Builds one subquery per entry with GetUsedOutputsCommand and joins them with a fixed
            // separator line; three entries give two separators.
            command.CommandText = string.Join(Environment.NewLine + StringTable.GetString2(908873412) + Environment.NewLine,
                                            deviceLinkingData.GetEntries().Select(info => GetUsedOutputsCommand(info, onlyOtherOutputs)));

            command.Parameters.Clear();
            command.AddParameter(StringTable.GetString2(908905192), DbType.Int32).Value = ultPortId;
            command.AddParameter(StringTable.GetString2(908873416), DbType.Int32).Value = GetSelectedDeviceType();
            // The item and number parameters are bound only in this mode, matching the extra
            // clauses GetUsedOutputsCommand appends when onlyOtherOutputs is set.
            if (onlyOtherOutputs)
            {
                command.AddParameter(StringTable.GetString2(908873437), DbType.Int32).Value = GetSelectedManufacturer();
                command.AddParameter(StringTable.GetString2(908873454), DbType.Int32).Value = GetSelectedDeviceName();
            }

            reader = command.ExecuteReader();
            try
            {
                int entryId = reader.GetOrdinal(StringTable.GetString2(908917317));
                int firstName = reader.GetOrdinal(StringTable.GetString2(908873456));
                int firstId = reader.GetOrdinal(StringTable.GetString2(908873464));
                int secondName = reader.GetOrdinal(StringTable.GetString2(908873359));
                int secondId = reader.GetOrdinal(StringTable.GetString2(908873367));
                int usedMode = reader.GetOrdinal(StringTable.GetString2(908873374));
                int usedItem = reader.GetOrdinal(StringTable.GetString2(908873382));
                int usedNumber = reader.GetOrdinal(StringTable.GetString2(908873390));

                while (reader.Read())
                {
                    int currEntryId = reader.GetInt32(entryId);
                    int currFirstId = reader.GetInt32(firstId);
                    int currSecondId = reader.GetInt32(secondId);

                    // A row is skipped only when the entry id and both ids all equal the edited
                    // record's, so the record never counts as conflicting with itself.
                    if (currEntryId != channelInfo.GetId() || currFirstId != neuroportId || currSecondId != neuroportNeuId)
                    {
                        string currFirstName = reader.GetString(firstName);
                        string currSecondName = reader.GetString(secondName);
                        int currMode = reader.GetInt32(usedMode);
                        int currItem = reader.GetInt32(usedItem);
                        int currNumber = reader.GetInt32(usedNumber);
                        Tuple<string, int, string, int> usedOutput =
                            new Tuple<string, int, string, int>(currFirstName, currFirstId, currSecondName, currSecondId);
                        Tuple<int, int, int> usedPorts = new Tuple<int, int, int>(currMode, currItem, currNumber);

                        usedOutputs.Add(new KeyValuePair<Tuple<string, int, string, int>, Tuple<int, int, int>>(
                            usedOutput, usedPorts));
                    }
                }
            }
            finally
            {
                reader?.Dispose();
            }
        }

        return usedOutputs;
    }

    /// <summary>
    /// Compares the kind text with a series of constants and formats y with the first match. When
    /// no constant matches, it falls back to CultureResources.Format with the text itself.
    /// </summary>
    private string GetUsedOutputDescription(string output, int y)
    {
        // The first two kinds look y up in channelvisiblepropList and differ only in the fallback
        // text used when the name is missing or blank.
        if (output == StringTable.GetString2(908904513))
            return GetTranslationWithDefault(y);

        if (output == StringTable.GetString2(908873398))
            return GetChannelValue(y);

        if (output == StringTable.GetString2(908873403))
            return string.Format(Resources2.GetDisconnOut_ImgSize(), y);

        if (output == StringTable.GetString2(908873295))
            return string.Format(Resources2.GetBzDisOut_ImgLocation(), y);

        if (output == StringTable.GetString2(908873310))
            return string.Format(Resources2.GetCurrent_ImageLocation(), y);

        if (output == StringTable.GetString2(908873324))
            return string.Format(Resources2.GetDisconnectedOutput_Offset(), y);

        if (output == StringTable.GetString2(908873337))
            return string.Format(Resources2.GetDisconnectedOutput_Orientation(), y);

        return CultureResources.Format(output, y);
    }

    /// <summary>
    /// Builds the subquery for one entry. The leading part is formatted with the entry id and its
    /// mode, item and number field names, and a body is chosen by the entry's kind.
    /// </summary>
    private string GetUsedOutputsCommand(NavigatedNodeSource.CatalogEntry info, bool onlyOtherOutputs)
    {
        // Uses the same blank-alias rule as LoadData but a different prefix before the alias.
        string firstAlias = string.IsNullOrWhiteSpace(info.GetFirstAlias())
            ? StringTable.GetString2(908903932)
            : StringTable.GetString2(908873237) + info.GetFirstAlias() + StringTable.GetString2(908872759);
        string secondAlias = string.IsNullOrWhiteSpace(info.GetSecondAlias())
            ? StringTable.GetString2(908903932)
            : StringTable.GetString2(908873237) + info.GetSecondAlias() + StringTable.GetString2(908872759);
        StringBuilder queryBuilder;
        queryBuilder = new StringBuilder();

        queryBuilder.Append(string.Format(StringTable.GetString2(908873243),
                                    info.GetId(), info.GetModeField(), info.GetItemField(), info.GetNumberField()));

        // The kind picks one of four bodies; the last one splices the kind text itself into the
        // query.
        string kind = info.GetKind();
        if (kind == StringTable.GetString2(908904513))
        {
            queryBuilder.Append(StringTable.GetString2(908873709) + info.GetTableName() + StringTable.GetString2(908873606) + firstAlias
                                + StringTable.GetString2(908873623) + secondAlias + StringTable.GetString2(908873624) + info.GetJoinField()
                                + StringTable.GetString2(908873651) + info.GetSourceName() + StringTable.GetString2(908873583) + firstAlias
                                + StringTable.GetString2(908873481));
        }
        else if (kind == StringTable.GetString2(908873398))
        {
            queryBuilder.Append(StringTable.GetString2(908873522) + info.GetTableName() + StringTable.GetString2(908873606) + firstAlias
                                + StringTable.GetString2(908873623) + secondAlias + StringTable.GetString2(908873624) + info.GetJoinField()
                                + StringTable.GetString2(908873651) + info.GetSourceName() + StringTable.GetString2(908873583) + firstAlias
                                + StringTable.GetString2(908871883));
        }
        else if (kind == StringTable.GetString2(908873690))
        {
            queryBuilder.Append(StringTable.GetString2(908871924) + info.GetTableName() + StringTable.GetString2(908873606) + firstAlias
                                + StringTable.GetString2(908873623) + secondAlias + StringTable.GetString2(908873624) + info.GetJoinField()
                                + StringTable.GetString2(908873651) + info.GetSourceName() + StringTable.GetString2(908873583) + firstAlias
                                + StringTable.GetString2(908871765));
        }
        else
        {
            queryBuilder.Append(StringTable.GetString2(908871686) + info.GetKind() + StringTable.GetString2(908871692) + info.GetTableName()
                                + StringTable.GetString2(908873606) + firstAlias + StringTable.GetString2(908873623) + secondAlias
                                + StringTable.GetString2(908873624) + info.GetJoinField() + StringTable.GetString2(908871708)
                                + info.GetSourceName() + StringTable.GetString2(908871735));
        }

        // The mode clause is always appended, which is why GetUsedOutputs binds the mode parameter
        // in both modes.
        queryBuilder.Append(StringTable.GetString2(908871738) + info.GetModeField() + StringTable.GetString2(908872139));

        // Mode 1 adds a number clause, mode 3 adds an item clause, and mode 2 and any other mode
        // add a clause using both the item and number fields.
        if (onlyOtherOutputs)
        {
            switch (GetSelectedDeviceType())
            {
                case 1:
                    queryBuilder.Append(StringTable.GetString2(908871738) + info.GetNumberField() + StringTable.GetString2(908872158));
                    break;
                case 2:
                    queryBuilder.Append(StringTable.GetString2(908871738) + info.GetItemField() + StringTable.GetString2(908872174)
                                        + info.GetNumberField() + StringTable.GetString2(908872158));
                    break;
                case 3:
                    queryBuilder.Append(StringTable.GetString2(908871738) + info.GetItemField() + StringTable.GetString2(908872069));
                    break;
                default:
                    queryBuilder.Append(StringTable.GetString2(908871738) + info.GetItemField() + StringTable.GetString2(908872174)
                                        + info.GetNumberField() + StringTable.GetString2(908872158));
                    break;
            }
        }

        return queryBuilder.ToString();
    }

    /// <summary>
    /// Runs when the mode changes. It rebuilds the item list and option controls for the new mode,
    /// and for modes 2 and 3 loads the stored options of the selected item.
    /// </summary>
    private void OnResourceSelectedIndexChanged(object sender, EventArgs e)
    {
        switch (GetSelectedDeviceType())
        {
            // Items are disabled and the number is enabled, so FillItems proposes the first free
            // number.
            case 1:
                FillItems(false, true);
                SetOptionsState(true, false, false, false);
                break;
            case 2:
                FillComboEnum(detailComboBox, typeEUnit);
                FillItems(true, true);
                subtypeComboBox.Enabled = false;
                subtypeComboBox.SelectedIndex = -1;
                // Options load only when FillItems left an item selected; otherwise
                // LoadDetailOptions would bind -1 as the item.
                if (itemComboBox.SelectedIndex > -1)
                {
                    LoadDetailOptions();
                }
                break;
            case 3:
                FillComboEnum(detailComboBox, typeRangeEUnit);
                FillComboEnum(subtypeComboBox, typeOutput);
                FillItems(true, false);
                // Mode 3 shows a fixed number text with the number box disabled, and SaveData
                // stores number 1 for this mode regardless.
                tbxChannelName.Text = StringTable.GetString2(908886205);
                if (itemComboBox.SelectedIndex > -1)
                {
                    LoadExtendedOptions();
                }
                // Runs after the options load and may lock the detail combo to a value read from
                // the database.
                UpdateDetailSelection();
                break;
            default:
                // Any other mode clears and disables every input except the mode combo, but still
                // allows saving.
                ClearInputs();
                saveButton.Enabled = true;
                break;
        }
    }

    /// <summary>
    /// Runs when the item changes. In every case it enables save and refreshes the notes and option
    /// controls for the new item.
    /// </summary>
    private void OnInputSelectedIndexChanged(object sender, EventArgs e)
    {
        switch (GetSelectedDeviceType())
        {
            case 1:
                FillItems(true, true);
                SetOptionsState(true, false, false, false);
                saveButton.Enabled = true;
                break;
            case 2:
                FillComboEnum(detailComboBox, typeEUnit);
                // Notes and detail become editable, and the stored options for this item are read
                // into them.
                SetOptionsState(false, true, true, false);
                saveButton.Enabled = true;
                LoadDetailOptions();
                break;
            case 3:
                FillComboEnum(detailComboBox, typeRangeEUnit);
                FillComboEnum(subtypeComboBox, typeOutput);
                SetOptionsState(false, true, true, false);
                saveButton.Enabled = true;
                LoadExtendedOptions();
                UpdateDetailSelection();
                break;
            default:
                // Neither items nor number are enabled, and the options are reset.
                FillItems(false, false);
                SetOptionsState(true, false, false, false);
                saveButton.Enabled = true;
                break;
        }
    }

    private bool ConfirmSave()
    {
        IEnumerable<string> descriptions = GetUsedOutputs(true).Select(DescribeUsedOutput); // Get the list of other outputs.
        // The Select is lazy, so descriptions are built once for Any and again for the set. The
        // database was queried only once, in GetUsedOutputs.
        if (descriptions.Any())
        {
            // Duplicate descriptions collapse. One distinct description picks the first message
            // format and more than one picks the other, and in both cases only the first distinct
            // description is inserted.
            HashSet<string> dupDesc = new HashSet<string>(descriptions);
            // The caption uses item 0 when no item is selected, the same rule SaveData uses.
            string channelLabel = string.Format(Resources2.GetAutoLoss(),
                                                DeviceDataAccess.FormatMessage(GetSelectedDeviceType(),
                                                    itemComboBox.SelectedIndex != -1 ? GetSelectedManufacturer() : 0,
                                                    GetSelectedDeviceName()));

            string message = string.Format(dupDesc.Count == 1 ? Resources2.GetGnFld_ImgLocation() : Resources2.GetG总显示板(), dupDesc.First());
            // Any answer except Yes cancels the save; with no reported rows no dialog appears and
            // the save goes ahead.
            if (MessageBox.Show(message, channelLabel, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Derives a bank from the item value: item 5 gives (5+15)/16 = 1, item 20 gives 35/16 = 2, and
    /// item 32 gives 2. Item 33 gives 3, and -1 or 0 give 0; those leave the detail combo at index
    /// 0 and editable.
    /// </summary>
    private void UpdateDetailSelection()
    {
        int bank = (GetSelectedManufacturer() + 15) / 16;
        if (bank != 1 && bank != 2)
        {
            detailComboBox.SelectedIndex = 0;
            detailComboBox.Enabled = true;
            detailComboBox.ResetText();
            return;
        }

        // For bank 1 or 2 the bank number is formatted into the query text. The scalar result
        // becomes the detail index, and the combo is locked.
        command.Parameters.Clear();
        command.CommandText = string.Format(StringTable.GetString2(908872084), bank);
        command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = ultPortId;
        int detailIndex = Convert.ToInt32(command.ExecuteScalar());
        detailComboBox.SelectedIndex = detailIndex;
        detailComboBox.Enabled = false;
        detailComboBox.ResetText();
    }

    /// <summary>
    /// The subtype combo is enabled only when the detail is at index 0 and the last mode in the
    /// list is selected; otherwise it is disabled and cleared.
    /// </summary>
    private void OnDomainSelectedIndexChanged(object sender, EventArgs e)
    {
        if (detailComboBox.SelectedIndex == 0 && modeComboBox.SelectedIndex == modeComboBox.Items.Count - 1)
        {
            subtypeComboBox.Enabled = true;
            return;
        }

        subtypeComboBox.Enabled = false;
        subtypeComboBox.SelectedIndex = -1;
    }

    private void OnChannelNameTextChanged(object sender, EventArgs e)
    {
        // Only modes 1 and 2 check the number. With maximumChannelNumber at 16, "16" enables save,
        // while "0", "17" and "abc" disable it.
        int deviceType = GetSelectedDeviceType();
        if (deviceType == 1 || deviceType == 2)
        {
            saveButton.Enabled = GetSelectedDeviceName() >= 1 && !(GetSelectedDeviceName() > maximumChannelNumber);
        }
    }

    /// <summary>
    /// Stores the enum type in Tag for GetComboValue and SetComboIndex, then adds the boxed values
    /// in the order Enum.GetValues returns them. Code that maps by index, such as
    /// LoadDetailOptions, depends on that order.
    /// </summary>
    private void FillComboEnum(ComboBox comboBox, Type enumType)
    {
        comboBox.Tag = enumType;
        comboBox.Items.Clear();
        Array values = Enum.GetValues(enumType);
        object[] items = new object[values.Length];
        values.CopyTo(items, 0);
        comboBox.Items.AddRange(items);
    }

    /// <summary>
    /// Round-trips the displayed enum name back to its value. It needs a selected item and a Tag of
    /// an enum type.
    /// </summary>
    private static int GetComboValue(ComboBox comboBox)
    {
        return (int)Enum.Parse(comboBox.Tag as Type, comboBox.SelectedItem.ToString());
    }

    /// <summary>
    /// Selects the item equal to the boxed enum value of the given number.
    /// </summary>
    private static void SetComboIndex(ComboBox comboBox, int value)
    {
        Type enumType = comboBox.Tag as Type;
        comboBox.SelectedItem = Enum.ToObject(enumType, value);
    }

    /// <summary>
    /// Disables and blanks every input except the mode combo; it is used when the mode has no
    /// inputs.
    /// </summary>
    private void ClearInputs()
    {
        itemComboBox.Enabled = false;
        tbxChannelName.Enabled = false;
        tbxNotes.Enabled = false;
        detailComboBox.Enabled = false;
        subtypeComboBox.Enabled = false;
        itemComboBox.SelectedIndex = -1;
        itemComboBox.ResetText();
        tbxChannelName.Text = string.Empty;
        tbxNotes.Text = string.Empty;
        detailComboBox.SelectedIndex = -1;
        detailComboBox.ResetText();
        subtypeComboBox.SelectedIndex = -1;
        subtypeComboBox.ResetText();
    }

    /// <summary>
    /// Rebuilds the item list for the current mode, then either auto-selects a free item or
    /// proposes a free number. enableItems and enableNumber set which of the two inputs stays
    /// editable.
    /// </summary>
    private void FillItems(bool enableItems, bool enableNumber)
    {
        NameHolder holder = new NameHolder();
        IEnumerable<int> numbers;

        switch (GetSelectedDeviceType())
        {
            case 2:
                // Mode 2 offers 30 items, 1 to 15 and 17 to 31, skipping 16 and 32. Mode 3 and
                // every other mode offer 1 to 32.
                numbers = Enumerable.Range(1, 15).Concat(Enumerable.Range(17, 15));
                holder.NameLookup = channelfilterList;
                break;
            case 3:
                numbers = Enumerable.Range(1, 32);
                holder.NameLookup = analoginputList;
                break;
            default:
                numbers = Enumerable.Range(1, 32);
                holder.NameLookup = new Dictionary<int, string>();
                break;
        }

        // Each number becomes an item through holder.CreateItem, which has access to the lookup
        // chosen above.
        IEnumerable<ComboItem> items = numbers.Select(holder.CreateItem);
        itemComboBox.Items.Clear();
        itemComboBox.Items.AddRange(items.ToArray());
        itemComboBox.ResetText();
        tbxChannelName.Text = string.Empty;
        itemComboBox.Enabled = enableItems;

        // Auto-selection happens only while no item was loaded (numberOut 0 or less). The used
        // keys come from GetUsedOutputs through the DelegateCache selectors.
        if (itemComboBox.Enabled && itemComboBox.Items.Count > 0 && numberOut <= 0)
        {
            HashSet<int> usedItems = new HashSet<int>(GetUsedOutputs(false)
                .Select(DelegateCache.Instance.SelectPairKey)
                .Where(DelegateCache.Instance.FilterPairKey));
            // When every item is reported as used, the first item is selected anyway.
            int index = 0;
            for (int i = 0; i < itemComboBox.Items.Count; i++)
            {
                ComboItem item = itemComboBox.Items[i] as ComboItem;
                if (item != null && !usedItems.Contains(item.GetValue()))
                {
                    index = i;
                    break;
                }
            }
            itemComboBox.SelectedIndex = index;
        }
        else if (enableNumber)
        {
            // This branch is also taken when items are enabled but numberOut is above 0.
            HashSet<int> usedNumbers = new HashSet<int>(GetUsedOutputs(false)
                .Select(DelegateCache.Instance.SelectPairValue)
                .Where(DelegateCache.Instance.FilterPairValue));
            // Proposes the lowest number from 1 to maximumChannelNumber that is not reported as
            // used; if all are used, the text stays empty.
            for (int number = 1; number <= maximumChannelNumber; number++)
            {
                if (!usedNumbers.Contains(number))
                {
                    tbxChannelName.Text = number.ToString();
                    break;
                }
            }
        }

        tbxChannelName.Enabled = enableNumber;
    }

    /// <summary>
    /// Sets whether notes and detail are editable, clears selections that are disabled, and
    /// optionally applies the defaults from ResetOptions.
    /// </summary>
    private void SetOptionsState(bool reset, bool enableNotes, bool enableDetail, bool reserved)
    {
        tbxNotes.Enabled = enableNotes;
        detailComboBox.Enabled = enableDetail;
        // Mode 3 keeps its detail selection, because UpdateDetailSelection sets the detail while
        // the combo is disabled.
        if (!detailComboBox.Enabled && GetSelectedDeviceType() != 3)
        {
            detailComboBox.SelectedIndex = -1;
        }
        if (!subtypeComboBox.Enabled)
        {
            subtypeComboBox.SelectedIndex = -1;
        }
        if (reset)
        {
            ResetOptions();
        }
    }

    /// <summary>
    /// Blanks notes and texts, then defaults the detail to index 0 (except in mode 3) and the
    /// subtype to its last item, in each case only when that combo is enabled and has items.
    /// </summary>
    private void ResetOptions()
    {
        detailComboBox.ResetText();
        subtypeComboBox.ResetText();
        tbxNotes.Text = string.Empty;
        if (detailComboBox.Enabled && detailComboBox.Items.Count > 0 && GetSelectedDeviceType() != 3)
        {
            detailComboBox.SelectedIndex = 0;
        }
        if (subtypeComboBox.Enabled && subtypeComboBox.Items.Count > 0)
        {
            subtypeComboBox.SelectedIndex = subtypeComboBox.Items.Count - 1;
        }
    }

    /// <summary>
    /// Fills the given dictionary from a fixed query bound to the owner id. A repeated key makes
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    private void FillMenusFromTranslationTables(IDictionary<int, string> list)
    {
        list.Clear();
        command.CommandText = StringTable.GetString2(908872036);
        command.Parameters.Clear();
        command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = ultPortId;
        using (IDataReader reader = command.ExecuteReader())
        {
            int cmItem = reader.GetOrdinal(StringTable.GetString2(908904359));
            int cmItemValue = reader.GetOrdinal(StringTable.GetString2(908872416));

            while (reader.Read())
            {
                list.Add(reader.GetInt32(cmItem), reader.GetString(cmItemValue));
            }
        }
    }

    /// <summary>
    /// Same pattern as the previous method with a different query and label column.
    /// GetValue().ToString() accepts non-string columns and turns DBNull into "".
    /// </summary>
    private void FillMenusFromTranslationTable(IDictionary<int, string> list)
    {
        list.Clear();
        command.CommandText = StringTable.GetString2(908872434);
        command.Parameters.Clear();
        command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = ultPortId;
        using (IDataReader reader = command.ExecuteReader())
        {
            int cmItem = reader.GetOrdinal(StringTable.GetString2(908904359));
            int cmItemValue = reader.GetOrdinal(StringTable.GetString2(908872318));
            while (reader.Read())
            {
                list.Add(reader.GetInt32(cmItem), reader.GetValue(cmItemValue).ToString());
            }
        }
    }

    /// <summary>
    /// Builds one label per row. A linked row whose linked name differs from its own name, ignoring
    /// case and surrounding spaces, gets a formatted label with the name, linked id and linked
    /// name. An unlinked row gets its name followed by a generated text, and any other row gets
    /// just its name.
    /// </summary>
    private void FillMenusFromDescriptionTable(IDictionary<int, string> list)
    {
        list.Clear();
        command.CommandText = StringTable.GetString2(908872192);
        command.Parameters.Clear();
        command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = ultPortId;
        using (IDataReader reader = command.ExecuteReader())
        {
            int idOrdinal = reader.GetOrdinal(StringTable.GetString2(908883140));
            int nameOrdinal = reader.GetOrdinal(StringTable.GetString2(908883154));
            int linkedIdOrdinal = reader.GetOrdinal(StringTable.GetString2(908883169));
            int linkedNameOrdinal = reader.GetOrdinal(StringTable.GetString2(908904573));
            int slotOrdinal = reader.GetOrdinal(StringTable.GetString2(908883199));
            int slotNameOrdinal = reader.GetOrdinal(StringTable.GetString2(908883087));

            while (reader.Read())
            {
                int id = reader.GetInt32(idOrdinal);
                string name = !reader.IsDBNull(nameOrdinal) ? reader.GetString(nameOrdinal) : string.Empty;
                int slot = reader.GetInt32(slotOrdinal);
                string slotName = !reader.IsDBNull(slotNameOrdinal) ? reader.GetString(slotNameOrdinal) : string.Empty;
                bool isLinked = !reader.IsDBNull(linkedIdOrdinal);
                int linkedId = isLinked ? reader.GetInt32(linkedIdOrdinal) : 0;

                string linkedName;
                if (isLinked && !reader.IsDBNull(linkedNameOrdinal))
                {
                    linkedName = reader.GetString(linkedNameOrdinal);
                }
                else
                {
                    // Only unlinked rows get a generated text from id, slot and slot name. A
                    // linked row with a null linked name gets null, which leads to the plain-name
                    // label.
                    linkedName = !isLinked ? string.Format(Resources2.GetPower_icon_ImgLocation(), id, slot, slotName) : null;
                }

                string description;
                // For example, name "Pump" with linked name " pump " counts as equal, so the label
                // is just "Pump".
                if (isLinked && !string.IsNullOrWhiteSpace(linkedName)
                    && !StringComparer.OrdinalIgnoreCase.Equals(name.Trim(), linkedName.Trim()))
                {
                    description = string.Format(StringTable.GetString2(908883088), name, linkedId, linkedName);
                }
                else
                {
                    description = !isLinked
                        ? name + StringTable.GetString2(908916123) + linkedName + StringTable.GetString2(908903759)
                        : name;
                }

                list.Add(id, description);
            }
        }
    }

    /// <summary>
    /// Loads the stored notes and subtype for the selected item in mode 3. With no row it falls
    /// back to ResetOptions.
    /// </summary>
    private void LoadExtendedOptions()
    {
        // With both flags set, PrepareCommand also binds the number from the text box.
        PrepareCommand(ParameterFlags.Owner | ParameterFlags.Item, StringTable.GetString2(908883115));
        using (IDataReader reader = command.ExecuteReader())
        {
            if (!reader.Read())
            {
                ResetOptions();
                return;
            }

            int noteOrdinal = reader.GetOrdinal(StringTable.GetString2(908872318));
            int detailOrdinal = reader.GetOrdinal(StringTable.GetString2(908898030));
            int subtypeOrdinal = reader.GetOrdinal(StringTable.GetString2(908875750));
            string note = !reader.IsDBNull(noteOrdinal) ? reader.GetString(noteOrdinal) : string.Empty;
            int detailIndex = !reader.IsDBNull(detailOrdinal) ? reader.GetInt32(detailOrdinal) : -1;
            int subtypeValue = !reader.IsDBNull(subtypeOrdinal) ? reader.GetInt32(subtypeOrdinal) : -1;

            tbxNotes.Text = note;
            // The combined checks amount to detail index 0 with a non-empty detail combo; only
            // then is the subtype editable and selected.
            if (detailIndex >= 0 && detailIndex < detailComboBox.Items.Count && detailIndex == 0)
            {
                subtypeComboBox.Enabled = true;
                // An undefined subtype value selects the last subtype item. A defined one is
                // searched by name, and FindStringExact gives -1 when no item shows that exact
                // text.
                string subtypeName = Enum.GetName(typeOutput, subtypeValue);
                subtypeComboBox.SelectedIndex = subtypeName != null
                    ? subtypeComboBox.FindStringExact(subtypeName)
                    : subtypeComboBox.Items.Count - 1;
                return;
            }

            subtypeComboBox.Enabled = false;
            subtypeComboBox.SelectedIndex = -1;
            subtypeComboBox.ResetText();
        }
    }

    /// <summary>
    /// Mode 2 counterpart of LoadExtendedOptions: it reads notes and a code for the selected item
    /// and maps the code to a detail index, or calls ResetOptions when no row exists.
    /// </summary>
    private void LoadDetailOptions()
    {
        PrepareCommand(ParameterFlags.Owner | ParameterFlags.Item, StringTable.GetString2(908882995));
        using (IDataReader reader = command.ExecuteReader())
        {
            if (!reader.Read())
            {
                ResetOptions();
                return;
            }

            int noteOrdinal = reader.GetOrdinal(StringTable.GetString2(908872416));
            int codeOrdinal = reader.GetOrdinal(StringTable.GetString2(908883381));
            string note = !reader.IsDBNull(noteOrdinal) ? reader.GetString(noteOrdinal) : string.Empty;
            int code = !reader.IsDBNull(codeOrdinal) ? reader.GetInt32(codeOrdinal) : -1;

            tbxNotes.Text = note;
            // A valid code is 65535 or one from 0 up to the item count plus 8. Code 8 and invalid
            // codes select index 0, otherwise the index is code - 9, e.g. code 11 gives index 2.
            // Code 65535 gives index 6.
            bool isValid = code == 65535 || (code >= 0 && code < detailComboBox.Items.Count + 9);
            if (!isValid || code == 8)
            {
                detailComboBox.SelectedIndex = 0;
            }
            else
            {
                detailComboBox.SelectedIndex = code == 65535 ? 6 : code - 9;
            }
        }
    }

    /// <summary>
    /// Binds the owner id, the given item value and the notes; blank or whitespace-only notes are
    /// stored as DBNull.
    /// </summary>
    private void AddOptionParameters(object itemValue)
    {
        command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = ultPortId;
        command.AddParameter(StringTable.GetString2(908913337), DbType.Int32).Value = itemValue;
        command.AddParameter(StringTable.GetString2(908883258), DbType.String).Value =
            string.IsNullOrWhiteSpace(tbxNotes.Text) ? (object)DBNull.Value : tbxNotes.Text;
    }

    /// <summary>
    /// Writes the chosen values. Modes 2 and 3 first write an option row, then every mode updates
    /// the record's three named columns with mode, item and number, and the result is a message
    /// built from the same three values.
    /// </summary>
    private string SaveData()
    {
        int deviceType = GetComboValue(modeComboBox);
        int item = itemComboBox.SelectedIndex != -1 ? GetSelectedManufacturer() : 0;
        int number = GetSelectedDeviceName();

        switch (deviceType)
        {
            case 2:
            {
                int code;
                // Inverse of the mapping in LoadDetailOptions: index 0 gives code 8, index 6 gives
                // 65535, and any other index gives index + 9, so index 3 gives 12.
                if (detailComboBox.SelectedIndex == 0)
                {
                    code = 8;
                }
                else
                {
                    code = detailComboBox.SelectedIndex == 6 ? 65535 : detailComboBox.SelectedIndex + 9;
                }

                object itemValue = item != -1 ? (object)item : DBNull.Value;
                object codeValue = code != -1 ? (object)code : DBNull.Value;

                command.CommandText = StringTable.GetString2(908883271);
                command.Parameters.Clear();
                AddOptionParameters(itemValue);
                command.AddParameter(StringTable.GetString2(908917282), DbType.Int32).Value = codeValue;
                command.AddParameter(StringTable.GetString2(908883662), DbType.Int32).Value = 1;
                // When the first statement affects no rows, a second statement runs with the same
                // parameters.
                if (command.ExecuteNonQuery() == 0)
                {
                    command.CommandText = StringTable.GetString2(908883666);
                    command.Parameters.Clear();
                    AddOptionParameters(itemValue);
                    command.AddParameter(StringTable.GetString2(908917282), DbType.Int32).Value = codeValue;
                    command.AddParameter(StringTable.GetString2(908883662), DbType.Int32).Value = 1;
                    command.ExecuteNonQuery();
                }
                break;
            }
            case 3:
            {
                // Mode 3 always stores number 1, whatever the text box shows.
                number = 1;
                int detailValue = detailComboBox.SelectedIndex != -1 ? GetComboValue(detailComboBox) : -1;
                // With no subtype selected the value is 65535, or 20017 when the detail is at
                // index 2. With no detail selected, DBNull is stored.
                int subtypeValue = subtypeComboBox.SelectedIndex != -1 ? GetComboValue(subtypeComboBox) : 65535;
                if (detailComboBox.SelectedIndex == 2 && subtypeComboBox.SelectedIndex == -1)
                {
                    subtypeValue = 20017;
                }

                object detailParameter = detailValue != -1 ? (object)detailValue : DBNull.Value;
                object subtypeParameter = subtypeValue != -1 ? (object)subtypeValue : DBNull.Value;

                command.CommandText = StringTable.GetString2(908883545);
                command.Parameters.Clear();
                AddOptionParameters(item);
                command.AddParameter(StringTable.GetString2(908917282), DbType.Int32).Value = detailParameter;
                command.AddParameter(StringTable.GetString2(908883945), DbType.Int32).Value = subtypeParameter;
                command.AddParameter(StringTable.GetString2(908883662), DbType.Int32).Value = 1;
                if (command.ExecuteNonQuery() == 0)
                {
                    command.CommandText = StringTable.GetString2(908883964);
                    command.Parameters.Clear();
                    AddOptionParameters(item);
                    command.AddParameter(StringTable.GetString2(908917282), DbType.Int32).Value = detailParameter;
                    command.AddParameter(StringTable.GetString2(908883945), DbType.Int32).Value = subtypeParameter;
                    command.AddParameter(StringTable.GetString2(908883662), DbType.Int32).Value = 1;
                    command.ExecuteNonQuery();
                }
                break;
            }
        }

        // Runs for every mode, including those without option rows, and updates the row whose key
        // equals keyValuesList[0].
        command.CommandText = StringTable.GetString2(908883729) + tableInfo.tableName
                              + StringTable.GetString2(908883747) + namePropOut
                              + StringTable.GetString2(908883767) + nameEUnitOut
                              + StringTable.GetString2(908882119) + namePropInp
                              + StringTable.GetString2(908882131) + tableInfo.keyFieldName
                              + StringTable.GetString2(908882155);
        command.Parameters.Clear();
        command.AddParameter(StringTable.GetString2(908873416), DbType.Int32).Value = deviceType;
        command.AddParameter(StringTable.GetString2(908873437), DbType.Int32).Value = item;
        command.AddParameter(StringTable.GetString2(908873454), DbType.Int32).Value = number;
        command.AddParameter(StringTable.GetString2(908873064), DbType.Int32).Value = tableInfo.keyValuesList[0];
        command.ExecuteNonQuery();

        saveButton.Enabled = true;
        // Uses the same values just written, so the stored message matches the saved record.
        return DeviceDataAccess.FormatMessage(deviceType, item, number);
    }

    private void OnKeyPressPressed(object sender, KeyPressEventArgs e)
    {
    }

    /// <summary>
    /// Sets the text and rebinds the parameters in a fixed order: owner, item, key, then the
    /// number, which is bound only when both Owner and Item are requested.
    /// </summary>
    private void PrepareCommand(ParameterFlags flags, string commandText)
    {
        command.CommandText = commandText;
        command.Parameters.Clear();
        if ((flags & ParameterFlags.Owner) == ParameterFlags.Owner)
        {
            command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = ultPortId;
        }
        if ((flags & ParameterFlags.Item) == ParameterFlags.Item)
        {
            command.AddParameter(StringTable.GetString2(908882173), DbType.Int32).Value = GetSelectedManufacturer();
        }
        if ((flags & ParameterFlags.Key) == ParameterFlags.Key)
        {
            command.AddParameter(StringTable.GetString2(908873064), DbType.Int32).Value = tableInfo.keyValuesList[0];
        }
        if ((flags & (ParameterFlags.Owner | ParameterFlags.Item)) == (ParameterFlags.Owner | ParameterFlags.Item))
        {
            command.AddParameter(StringTable.GetString2(908882070), DbType.Int32).Value = GetSelectedDeviceName();
        }
    }

    /// <summary>
    /// Runs the command as currently prepared and returns the distinct integers of one column.
    /// </summary>
    private IEnumerable<int> ReadIntegers(string columnName)
    {
        HashSet<int> values = new HashSet<int>();
        using (IDataReader reader = command.ExecuteReader())
        {
            int ordinal = reader.GetOrdinal(columnName);
            while (reader.Read())
            {
                values.Add(reader.GetInt32(ordinal));
            }
        }
        return values;
    }

    /// <summary>
    /// Falls back to a formatted text with the value when the id is missing or its label is blank.
    /// </summary>
    private string GetChannelValue(int value)
    {
        string name;
        if (!channelvisiblepropList.TryGetValue(value, out name) || string.IsNullOrWhiteSpace(name))
        {
            return string.Format(Resources2.GetDisConnOutFailure_ImgLocation(), value);
        }
        return name;
    }

    private string GetTranslationWithDefault(int value)
    {
        string name;
        if (!channelvisiblepropList.TryGetValue(value, out name) || string.IsNullOrWhiteSpace(name))
        {
            return string.Format(Resources2.GetDisconnectedOutput_ImgLocation(), value);
        }
        return name;
    }

    /// <summary>
    /// Describes both halves of a pair's key through GetUsedOutputDescription and joins them into
    /// one text for ConfirmSave.
    /// </summary>
    private string DescribeUsedOutput(KeyValuePair<Tuple<string, int, string, int>, Tuple<int, int, int>> pair)
    {
        var propertyTuple = pair.Key;
        string firstDescription = GetUsedOutputDescription(propertyTuple.Item1, propertyTuple.Item2);
        string secondDescription = GetUsedOutputDescription(propertyTuple.Item3, propertyTuple.Item4);
        return string.Format(Resources2.GetArduinoPinout(), firstDescription, secondDescription);
    }

    /// <summary>
    /// Disposes the designer component container before the base form cleans up its controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Nested Types

    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Single shared instance whose selector delegates FillItems passes to LINQ.
        /// </summary>
        public static readonly DelegateCache Instance = new DelegateCache();
    }

    private sealed partial class NameHolder
    {
        /// <summary>
        /// Set by FillItems to the dictionary for the current mode before CreateItem is used.
        /// </summary>
        public IDictionary<int, string> NameLookup;
    }

    private sealed partial class ComboItem
    {
        private readonly int value;
        private readonly string text;

        internal ComboItem(int value, string text)
        {
            this.value = value;
            this.text = text;
        }

        /// <summary>
        /// Shows just the value when the text is blank, and the value followed by the text
        /// otherwise.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrWhiteSpace(GetText()))
            {
                return string.Format(StringTable.GetString2(908908240), GetValue());
            }
            return string.Format(StringTable.GetString2(908870506), GetValue(), GetText());
        }
    }

    #endregion
}

#endregion
