/*
 * Configures and validates panel devices for a property-grid editor. It checks and rewrites edited
 * property values, fills in defaults, cascades deletions through dependent rows, builds location
 * lists and adds extra property pages and reports. The context-setting Process overload, or
 * LoadPanelModel, must run first: it stores the shared database command, panel id, type maker and
 * parsers that almost every other member reads. Most database work reuses that one _command and
 * replaces its CommandText and Parameters each time, so no caller can rely on what it held before.
 * Helpers that must not disturb it open their own command on the same connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZENBEZA.Utilities.common;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

internal sealed partial class DeviceConfigurator : IConfigurationProcessor
{
    #region Fields

    /// <summary>
    /// Services resolved once in the constructor and never reassigned; the failure log is checked
    /// through LogOn before every write so disabled logging skips formatting the message.
    /// </summary>
    private readonly IUdFailureLog   _failureLog;
    private readonly IDeviceResolver _resolver;
    private readonly TypeEditorClass _types;
    private readonly IZenbezaSettings    _settings;
    /// <summary>
    /// Enum type used only to turn _settings.CardPresentationFormat into a display name for the
    /// card-format confirmation prompt in the property-edit Process.
    /// </summary>
    private readonly Type            _cardFormatType;
    private readonly IUdPocketCipher _cipher;

    /// <summary>
    /// Panel context stored by Process(IDbCommand, TypeMaker, int, XmlPropertyParser,
    /// XmlLocationParser); these stay null or zero until that call, and every database helper below
    /// dereferences _command directly.
    /// </summary>
    private IDbCommand           _command;
    private TypeMaker            _typeMaker;
    private int                  _panelId;
    private XmlPropertyParser    _propertyParser;
    private XmlLocationParser    _locationParser;
    /// <summary>
    /// Set only by LoadPanelModel, never by the context-setting Process, and read by
    /// GetTerminalLocations to find the DGP tree node.
    /// </summary>
    private ATS1000DeviceTreeDef _treeDef;
    /// <summary>
    /// Optional text formatter handed to the assigned-outputs and region-configuration property
    /// grids; it stays null if Process(Func&lt;string, string&gt;) was never called.
    /// </summary>
    private Func<string, string> _formatter;
    /// <summary>
    /// Optional callback invoked with ?. when a DGP type change finds a linked item; null means
    /// that notification is simply skipped.
    /// </summary>
    private Action<int, Action>  _deviceCallback;

    #endregion

    #region Constructors
    /// <summary>
    /// Only resolves services; no database work happens until the context-setting Process supplies
    /// a command.
    /// </summary>
    internal DeviceConfigurator(IServiceProvider services)
    {
        _failureLog     = services.Resolve<IUdFailureLog>();
        _resolver       = services.Resolve<IDeviceResolver>();
        _types          = services.Resolve<TypeEditorClass>();
        _settings       = services.Resolve<IZenbezaSettings>();
        // The card-format enum type comes from a TypeMaker resolved just for this lookup, which is
        // separate from the TypeMaker stored later in _typeMaker.
        _cardFormatType = services.Resolve<TypeMaker>().GetDefType(StringTable.GetString2(908915991));
        _cipher         = services.Resolve<IUdPocketCipher>();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Stores the formatter for later property pages; nothing is computed here and a later call
    /// replaces the earlier value.
    /// </summary>
    public void Process(Func<string, string> formatter)
    {
        _formatter = formatter;
    }

    /// <summary>
    /// Stores the callback used when a DGP type changes from 5 to 8 or 10; a later call replaces
    /// the earlier one.
    /// </summary>
    public void Process(Action<int, Action> deviceCallback)
    {
        _deviceCallback = deviceCallback;
    }

    /// <summary>
    /// Applies bulk updates after the tree creates or edits devices: User devices get a field
    /// updated within a limit and Terminal devices get their defaults rebuilt, while every other
    /// type is ignored.
    /// </summary>
    public void Process(TTreeDeviceData device, List<int> ids, int value, int limit)
    {
        ZENBEZADevices type;
        try
        {
            // Enum.Parse without ignoreCase needs the exact enum name; unknown or null names
            // throw, are logged and end the call without any database change.
            type = (ZENBEZADevices)Enum.Parse(typeof(ZENBEZADevices), device.DevType);
        }
        catch (Exception ex)
        {
            if (_failureLog.LogOn)
            {
                _failureLog.Write(string.Format(StringTable.GetString2(908916010), device, ids, value, limit, ex));
            }
            return;
        }

        // Only User and Terminal have work here; any other parsed type falls through and returns
        // without touching the database.
        switch (type)
        {
        case ZENBEZADevices.User:
            UpdateDevicesUpTo(device, ids, value, limit);
            break;

        case ZENBEZADevices.Terminal:
            ApplyTerminalDefaults(device, ids);
            break;
        }
    }

    /// <summary>
    /// Stores the database command, panel id, type maker and parsers that the other members rely
    /// on, and returns the shared type-editor object so the caller can use the same editors.
    /// </summary>
    public TypeEditorClass Process(IDbCommand command, TypeMaker typeMaker, int panelId, XmlPropertyParser propertyParser, XmlLocationParser locationParser)
    {
        _command        = command;
        _typeMaker      = typeMaker;
        _panelId        = panelId;
        _propertyParser = propertyParser;
        _locationParser = locationParser;
        return _types;
    }

    /// <summary>
    /// A new provider is created on every call; nothing is cached between calls.
    /// </summary>
    public IUdCustomReportsProvider Process(IUdContext context)
    {
        return new CustomReportsProvider(context);
    }

    /// <summary>
    /// Returns ten to the power digits minus one: 4 gives 1000 and 7 gives 1000000. Any digit count
    /// outside 4 to 10 throws ArgumentException, which reaches the property-edit Process uncaught
    /// because it passes the panel's code length straight in.
    /// </summary>
    private static int GetCodeLimit(int digits)
    {
        switch (digits)
        {
        case 4:
            return 1000;

        case 5:
            return 10000;

        case 6:
            return 100000;

        case 7:
            return 1000000;

        case 8:
            return 10000000;

        case 9:
            return 100000000;

        case 10:
            return 1000000000;

        default:
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Reads one integer setting for a device on a separate command from the same connection, so
    /// _command's text and parameters stay untouched; no row yields 0.
    /// </summary>
    private int GetDeviceSetting(long uid)
    {
        using (IDbCommand command = _command.Connection.CreateCommand())
        {
            command.CommandText = StringTable.GetString2(908916378);
            command.AddParameter(StringTable.GetString2(908916696), DbType.Int32).Value = uid;
            using (IDataReader reader = command.ExecuteReader())
            {
                // Only the first row is read; an empty result falls through to the 0 return below.
                if (reader.Read())
                {
                    int ordinal = reader.GetOrdinal(StringTable.GetString2(908904359));
                    return reader.GetInt32(ordinal);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Validates one edited property before it is stored. It returns false to refuse the edit and
    /// may replace newValue through ref so the caller stores a normalised value. CommPath,
    /// OutputModule, Terminal and Dgp are checked independently; User and Schedule form one
    /// if/else-if pair. Any device type or property id not handled below reaches the final return
    /// and is accepted unchanged.
    /// </summary>
    public bool Process(PropertySpecDescriptor descriptor, object oldValue, ref object newValue, IList<long> ids, string deviceType, ConfigPropertyState state)
    {
        if (deviceType.Equals(ZENBEZADevices.CommPath.ToString(), StringComparison.InvariantCultureIgnoreCase)
            && descriptor.GetPropId.Equals(StringTable.GetString2(908916715), StringComparison.InvariantCultureIgnoreCase))
        {
            // Convert.ToInt32 turns a null newValue into 0, which lands in the default branch and
            // needs no check.
            int pathType = Convert.ToInt32(newValue);
            bool needsCheck;
            switch (pathType)
            {
            case 4:
            case 5:
            case 6:
            case 15:
            case 16:
            case 17:
                needsCheck = true;
                break;

            // For path types 13 and 20 the check depends on the stored setting of the first
            // selected id equalling 4, so ids must hold at least one entry.
            case 13:
            case 20:
                needsCheck = GetDeviceSetting(ids[0]) == 4;
                break;

            default:
                needsCheck = false;
                break;
            }

            if (needsCheck)
            {
                // GetPanelValue yields the first value or null; only a bool false shows the
                // warning, and the edit is still accepted because this block never returns.
                object supported = GetPanelValue(_command, _panelId, StringTable.GetString2(908916732));
                if (supported is bool)
                {
                    if (!(bool)supported)
                    {
                        MessageBox.Show(null, CultureResources.GetString(StringTable.GetString2(908916631)), CultureResources.GetString(StringTable.GetString2(908916664)), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        // The User branch handles three property ids: a numeric code, card data and a third text
        // value, each with its own clearing and duplicate rules.
        if (deviceType.Equals(ZENBEZADevices.User.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
            if (descriptor.GetPropId.Equals(StringTable.GetString2(908916583), StringComparison.OrdinalIgnoreCase))
            {
                // A null or empty code is stored as DBNull in both newValue and the descriptor and
                // accepted at once, skipping the length, uniqueness and limit checks.
                string code = newValue != null ? newValue.ToString() : string.Empty;
                if (string.IsNullOrEmpty(code))
                {
                    newValue = DBNull.Value;
                    descriptor.SetValue(null, DBNull.Value);
                    return true;
                }

                // A non-empty code is refused for multi-selection because the checks below only
                // consider ids[0].
                if (ids.Count > 1)
                {
                    MessageBox.Show(null, CultureResources.GetString(StringTable.GetString2(908916584)), CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                // Both panel values are unboxed with (int), so the panel row must exist and hold
                // Int32 values; the offset goes to the uniqueness check and the length drives the
                // exact-length and limit checks.
                int codeOffset = (int)GetPanelValue(_command, _panelId, StringTable.GetString2(908916482));
                int codeLength = (int)GetPanelValue(_command, _panelId, StringTable.GetString2(908916497));
                // The code must match the panel's length exactly: with codeLength 6, "12345" is
                // refused and the message is formatted with 6.
                if (code.Length != codeLength)
                {
                    string message = string.Format(CultureResources.GetString(StringTable.GetString2(908916525)), codeLength);
                    MessageBox.Show(null, message, CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                // The uniqueness check receives the cipher, panel, code offset, the edited id and
                // the connection; a false result refuses the edit with a message.
                if (!DuressCodeValidator.IsCodeUnique(_cipher, code, _panelId, codeOffset, ids[0], _command.Connection, null))
                {
                    MessageBox.Show(null, CultureResources.GetString(StringTable.GetString2(908914884)), CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                // The integer returned by InsertEncryptedRecord is compared against
                // GetCodeLimit(codeLength): with a 4-digit code the limit is 1000, so 1000 or more
                // refuses the edit.
                if (DuressCodeValidator.InsertEncryptedRecord(_cipher, _panelId, _command.Connection) >= GetCodeLimit(codeLength))
                {
                    MessageBox.Show(null, Resources2.GetPower_icon(), CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            else if (descriptor.GetPropId.Equals(StringTable.GetString2(908914899), StringComparison.InvariantCultureIgnoreCase))
            {
                // Card text is parsed into bytes; the stored form and the displayed form below are
                // both rebuilt from these bytes rather than from the typed text.
                string cardText = newValue != null ? newValue.ToString() : string.Empty;
                byte[] cardData = CardDataConverter.Parse(cardText);

                // The byte predicate is created on first use and cached in a static field.
                // Array.TrueForAll returns true for an empty array, so text that parses to no
                // bytes also clears the card to an empty string.
                if (Array.TrueForAll(cardData, DelegateCache.ByteMatcher ?? (DelegateCache.ByteMatcher = new Predicate<byte>(DelegateCache.Instance.CheckByte))))
                {
                    newValue = string.Empty;
                    descriptor.SetValue(null, newValue);
                    return true;
                }

                if (ids.Count > 1)
                {
                    MessageBox.Show(null, CultureResources.GetString(StringTable.GetString2(908914915)), CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                // The duplicate check uses the format-0 string, which is also the form finally
                // stored in newValue.
                string storedCard = CardDataConverter.ToString(0, cardData);
                if (IdExistenceChecker.ExistsFor(storedCard, _panelId, _command.Connection))
                {
                    MessageBox.Show(null, CultureResources.GetString(StringTable.GetString2(908914940)), CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                string displayedCard = CardDataConverter.ToString(_settings.CardPresentationFormat, cardData);
                // If the typed text differs from how the bytes would show in the user's
                // presentation format, the user sees both forms and the format name; Cancel
                // refuses the edit and OK continues.
                if (cardText != displayedCard)
                {
                    string formatName = Enum.GetName(_cardFormatType, _settings.CardPresentationFormat);
                    if (MessageBox.Show(string.Format(Resources2.GetPower_icon_ImgSize(), cardText, displayedCard, formatName), Resources2.GetDravofen_logo_black_noBg(),
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
                    {
                        return false;
                    }
                }

                // Whatever form was typed, the value passed back for storage is the format-0
                // string.
                newValue = storedCard;
            }
            else if (descriptor.GetPropId.Equals(StringTable.GetString2(908914837), StringComparison.InvariantCultureIgnoreCase))
            {
                // The third User value follows the same empty, multi-selection and duplicate rules
                // as the code, but it is stored unchanged when accepted.
                string text = newValue != null ? newValue.ToString() : string.Empty;
                if (string.IsNullOrEmpty(text))
                {
                    newValue = DBNull.Value;
                    descriptor.SetValue(null, DBNull.Value);
                    return true;
                }

                if (ids.Count > 1)
                {
                    MessageBox.Show(null, Resources2.GetCBit_SwTh3_ImgLocation(), CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                if (ExistenceChecker.Exists(text, _panelId, _command.Connection))
                {
                    MessageBox.Show(null, Resources2.GetCBit_SwTh3_ImgSize(), CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
        }
        else if (deviceType.Equals(ZENBEZADevices.Schedule.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
            // The schedule row key comes from the first key value in the descriptor's property bag
            // and is unboxed with (int), so it must be a boxed Int32.
            int scheduleRow = (int)descriptor.pBag.AdditionlData.keyValuesList[0];
            var schedule = ScheduleRepository2.GetSchedule(_failureLog, _command, scheduleRow);

            // Each constraint query below uses the edited property id as its select text and the
            // first selected id, not _panelId, as its panel id.
            var dateQuery = new QueryParameters();
            dateQuery.SetCommand(_command);
            dateQuery.SetSelectText(descriptor.GetPropId);
            dateQuery.SetKeyField(StringTable.GetString2(908914851));
            dateQuery.SetValueField(StringTable.GetString2(908914867));
            dateQuery.SetPanelId((int)ids[0]);
            dateQuery.SetTableName(StringTable.GetString2(908914753));
            dateQuery.SetSortField(StringTable.GetString2(908914771));
            dateQuery.SetTableData(LookupTableData.Date);
            dateQuery.SetReadOnly(false);

            using (var dateConstraint = new ValueConstraint<DateTime>(dateQuery))
            {
                // Validate returning false refuses the edit; the constraint is disposed before the
                // next check is built.
                if (!dateConstraint.Validate(newValue, StringTable.GetString2(908914791)))
                {
                    return false;
                }
            }

            // The three Triple selectors are created once and cached in static fields, then reused
            // for both the day and month constraints.
            Func<Triple<int>, int> firstSelector = DelegateCache.CountGetterOne ?? (DelegateCache.CountGetterOne = new Func<Triple<int>, int>(DelegateCache.Instance.FirstValue));
            Func<Triple<int>, int> secondSelector = DelegateCache.CountGetterTwo ?? (DelegateCache.CountGetterTwo = new Func<Triple<int>, int>(DelegateCache.Instance.SecondValue));
            Func<Triple<int>, int> thirdSelector = DelegateCache.CountGetterThree ?? (DelegateCache.CountGetterThree = new Func<Triple<int>, int>(DelegateCache.Instance.ThirdValue));

            var dayQuery = new QueryParameters();
            dayQuery.SetCommand(_command);
            dayQuery.SetSelectText(descriptor.GetPropId);
            dayQuery.SetKeyField(StringTable.GetString2(908914851));
            dayQuery.SetValueField(StringTable.GetString2(908914867));
            dayQuery.SetPanelId((int)ids[0]);
            dayQuery.SetTableName(StringTable.GetString2(908914693));
            dayQuery.SetSortField(StringTable.GetString2(908914709));
            dayQuery.SetTableData(LookupTableData.Number);
            dayQuery.SetReadOnly(true);

            using (var dayConstraint = new ValueConstraint<int>(dayQuery))
            {
                // The day value is refused only when all three checks fail; || short-circuiting
                // means the second TryCompute and Validate run only if the earlier attempts fail.
                if (!dayConstraint.TryCompute(newValue, firstSelector, thirdSelector) && !dayConstraint.TryCompute(newValue, secondSelector, null) && !dayConstraint.Validate(newValue, StringTable.GetString2(908914791)))
                {
                    return false;
                }
            }

            var monthQuery = new QueryParameters();
            monthQuery.SetCommand(_command);
            monthQuery.SetSelectText(descriptor.GetPropId);
            monthQuery.SetKeyField(StringTable.GetString2(908914851));
            monthQuery.SetValueField(StringTable.GetString2(908914867));
            monthQuery.SetPanelId((int)ids[0]);
            monthQuery.SetTableName(StringTable.GetString2(908914727));
            monthQuery.SetSortField(StringTable.GetString2(908914740));
            monthQuery.SetTableData(LookupTableData.Number);
            monthQuery.SetReadOnly(true);

            // Same three-step acceptance as the day check, against a different table and sort
            // field.
            using (var monthConstraint = new ValueConstraint<int>(monthQuery))
            {
                if (!monthConstraint.TryCompute(newValue, firstSelector, thirdSelector) && !monthConstraint.TryCompute(newValue, secondSelector, null) && !monthConstraint.Validate(newValue, StringTable.GetString2(908914791)))
                {
                    return false;
                }
            }

            // Runs the schedule-wide validator after the date, day and month constraints have all
            // passed; false refuses the edit.
            using (var scheduleValidator = new ScheduleValidator(_command, descriptor, _panelId, schedule))
            {
                if (!scheduleValidator.Validate(newValue))
                {
                    return false;
                }
            }

            // The function validator checks the date change and then the indexed change;
            // SaveOrClearIndexedValue runs only after both pass, and ahead of the day checks
            // below.
            var functionValidator = new FunctionValidator(_failureLog, _command, descriptor, _typeMaker, _panelId);

            if (!functionValidator.ValidateDateChange(schedule.IdSchedule, newValue))
            {
                return false;
            }

            if (!functionValidator.ValidateIndexedChange(schedule.IdSchedule, newValue))
            {
                return false;
            }

            functionValidator.SaveOrClearIndexedValue(schedule.IdSchedule, newValue);

            // Hard validation failures below return false at once, while confirmation prompts are
            // collected in accepted; && skips every later prompt once one has been declined.
            bool accepted = true;

            using (var dayValidator = new ScheduleValidator2(_command, descriptor, _panelId, schedule))
            {
                if (!dayValidator.ValidateDayOverlap(newValue))
                {
                    return false;
                }

                if (!dayValidator.ValidateDayTimeFrame(newValue))
                {
                    return false;
                }

                if (!dayValidator.ValidateDayRange(newValue))
                {
                    return false;
                }

                accepted = accepted && dayValidator.ConfirmTimeFrameRemoval(newValue);
                accepted = accepted && dayValidator.ConfirmDayRemoval(newValue);
            }

            // The time-frame prompt runs only while accepted is still true, so a user who declined
            // earlier is not asked again.
            using (var timeFrames = new TimeFrameDb(_command, descriptor, ids, schedule))
            {
                accepted = accepted && timeFrames.ConfirmOneDayChange(newValue);
            }

            if (!accepted)
            {
                return false;
            }
        }

        // When an OutputModule gets a value the resolver cannot resolve, the links of the output
        // found for ids[0] are deleted, looking up the output id first; the edit itself is still
        // accepted.
        if (deviceType.Equals(ZENBEZADevices.OutputModule.ToString(), StringComparison.InvariantCultureIgnoreCase)
            && descriptor.GetPropId.Equals(StringTable.GetString2(908906485), StringComparison.OrdinalIgnoreCase)
            && !_resolver.TryResolve(newValue.ToString()))
        {
            DeleteOutputLinks((int)ids[0], true);
        }

        // Terminal edits are handled per selected id and write straight to the database, so the
        // changes happen here rather than after the edit is stored.
        if (deviceType.Equals(ZENBEZADevices.Terminal.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
            if (descriptor.GetPropId.Equals(StringTable.GetString2(908915139), StringComparison.InvariantCultureIgnoreCase))
            {
                // Both values are unboxed with (int); any change to or from mode 1 is refused with
                // a message before anything is deleted.
                if ((int)oldValue == 1 || (int)newValue == 1)
                {
                    MessageBox.Show(Resources2.GetGnFld(), Resources2.GetDravofen_logo_black_noBg(), MessageBoxButtons.OK);
                    return false;
                }

                foreach (long id in ids)
                {
                    int terminalId = (int)id;
                    // Leaving mode 2 removes the terminal's links but keeps its readers, and
                    // leaving mode 3 removes its records but keeps the door entry; the
                    // tree-deletion Process uses the opposite flags.
                    if ((int)oldValue == 2)
                    {
                        RemoveDevice(terminalId, _panelId, true, false);
                    }

                    if ((int)oldValue == 3)
                    {
                        RemoveDeviceRecords(terminalId, _panelId, false);
                    }

                    try
                    {
                        // Looks up two integers for the terminal; errors in this block are logged
                        // and the loop continues with the next block and the next id.
                        string sql = string.Format(StringTable.GetString2(908915156), terminalId);
                        List<object[]> rows = DBMgr.GetArray(_command, sql);

                        if (rows.Count > 0 && rows[0] != null)
                        {
                            object[] row = rows[0];
                            int first = Convert.ToInt32(row[0]);
                            int second = Convert.ToInt32(row[1]);
                            // The new mode picks the flag: 2 gives 0 and 3 gives 1, which is
                            // written into the row found above.
                            int flag = (int)newValue == 2 ? 0 : 1;

                            sql = string.Format(StringTable.GetString2(908915053), flag, first, second);
                            DBMgr.ModifyData(_command, sql);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (_failureLog.LogOn)
                        {
                            _failureLog.Write(string.Format(StringTable.GetString2(908915403), ex));
                        }
                    }

                    try
                    {
                        // A non-null DGP number for the terminal has its DGP device row passed to
                        // DeleteDeviceRow; DBNull and empty results skip it.
                        string sql = string.Format(StringTable.GetString2(908915351), terminalId);
                        ArrayList values = DBMgr.GetSingleValuesArray(_command, sql);

                        if (values.Count > 0 && values[0] != null && values[0] != DBNull.Value)
                        {
                            int dgpNumber = Convert.ToInt32(values[0]);
                            // Enum.IsDefined compares names case-sensitively, so this runs only
                            // when deviceType has the enum's exact casing, even though it matched
                            // Terminal case-insensitively above.
                            if (Enum.IsDefined(typeof(ZENBEZADevices), deviceType))
                            {
                                DeviceSqlHelper.DeleteDeviceRow(_panelId, ZENBEZADevices.Dgp, dgpNumber, _command);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (_failureLog.LogOn)
                        {
                            _failureLog.Write(string.Format(StringTable.GetString2(908915403), ex));
                        }
                    }
                }
            }

            // The second terminal property writes newValue itself, through its ToString in the
            // formatted SQL, into the same row located by the lookup above.
            if (descriptor.GetPropId.Equals(StringTable.GetString2(908915272), StringComparison.InvariantCultureIgnoreCase))
            {
                foreach (long id in ids)
                {
                    int terminalId = (int)id;
                    try
                    {
                        string sql = string.Format(StringTable.GetString2(908915156), terminalId);
                        List<object[]> rows = DBMgr.GetArray(_command, sql);

                        if (rows.Count > 0 && rows[0] != null)
                        {
                            object[] row = rows[0];
                            int first = Convert.ToInt32(row[0]);
                            int second = Convert.ToInt32(row[1]);

                            sql = string.Format(StringTable.GetString2(908915288), newValue, first, second);
                            DBMgr.ModifyData(_command, sql);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (_failureLog.LogOn)
                        {
                            _failureLog.Write(string.Format(StringTable.GetString2(908915403), ex));
                        }
                    }

                    try
                    {
                        string sql = string.Format(StringTable.GetString2(908915351), terminalId);
                        ArrayList values = DBMgr.GetSingleValuesArray(_command, sql);

                        if (values.Count > 0 && values[0] != null && values[0] != DBNull.Value)
                        {
                            int dgpNumber = Convert.ToInt32(values[0]);
                            if (Enum.IsDefined(typeof(ZENBEZADevices), deviceType))
                            {
                                DeviceSqlHelper.DeleteDeviceRow(_panelId, ZENBEZADevices.Dgp, dgpNumber, _command);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (_failureLog.LogOn)
                        {
                            _failureLog.Write(string.Format(StringTable.GetString2(908915403), ex));
                        }
                    }
                }
            }
        }

        // For a DGP type change away from 5 to 8 or 10, any linked item is reported through the
        // callback, then the DGP's entry is reset.
        if (deviceType.Equals(ZENBEZADevices.Dgp.ToString(), StringComparison.InvariantCultureIgnoreCase)
            && descriptor.GetPropId.Equals(StringTable.GetString2(908906447), StringComparison.InvariantCultureIgnoreCase))
        {
            int oldType = Convert.ToInt32(oldValue);
            int newType = Convert.ToInt32(newValue);
            if (descriptor.GetPropId == StringTable.GetString2(908906447) && oldType == 5)
            {
                if (newType == 8 || newType == 10)
                {
                    int dgpId = Convert.ToInt32(ids[0]);
                    // RowContext carries this instance and the linked index; TryGetLinkedId fills
                    // itemIndex directly through out, and context.Apply is handed to the callback
                    // as its action.
                    var context = new RowContext { owner = this };
                    if (TryGetLinkedId(dgpId, out context.itemIndex))
                    {
                        _deviceCallback?.Invoke(context.itemIndex, new Action(context.Apply));
                    }

                    // The reset runs whether or not a linked id was found.
                    ResetDeviceEntry(dgpId);
                }
            }
        }

        // Every path that reaches here accepts the edit, including device types no branch above
        // handles.
        return true;
    }

    /// <summary>
    /// Runs one statement with the id on a fresh command from the same connection, so _command's
    /// state is not altered.
    /// </summary>
    private void ResetDeviceEntry(int id)
    {
        using (IDbCommand command = _command.Connection.CreateCommand())
        {
            command.CommandText = StringTable.GetString2(908915654);
            command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = id;
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Reads a single linked id on a fresh command; null or DBNull gives false with linkedId set to
    /// 0.
    /// </summary>
    private bool TryGetLinkedId(int id, out int linkedId)
    {
        using (IDbCommand command = _command.Connection.CreateCommand())
        {
            command.CommandText = StringTable.GetString2(908915585);
            command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = id;
            object result = command.ExecuteScalar();
            if (result != null && result != DBNull.Value)
            {
                linkedId = Convert.ToInt32(result);
                return true;
            }
        }

        linkedId = 0;
        return false;
    }

    /// <summary>
    /// Runs six statements on the shared _command, each keyed by _panelId and the id.
    /// </summary>
    private void ResetDeviceTables(int id)
    {
        _command.CommandText = StringTable.GetString2(908915642);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908917952), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917969), DbType.Int32).Value = id;
        _command.ExecuteNonQuery();

        _command.CommandText = StringTable.GetString2(908917997);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908917952), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917969), DbType.Int32).Value = id;
        _command.ExecuteNonQuery();

        string sql = StringTable.GetString2(908917874);
        _command.CommandText = sql;
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908917952), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917969), DbType.Int32).Value = id;
        _command.ExecuteNonQuery();

        // The fourth statement clears no parameters, so it runs with the panel and id parameters
        // left from the previous statement.
        sql = StringTable.GetString2(908918265);
        _command.CommandText = sql;
        _command.ExecuteNonQuery();

        sql = StringTable.GetString2(908918031);
        _command.CommandText = sql;
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908917952), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917969), DbType.Int32).Value = id;
        _command.ExecuteNonQuery();

        sql = StringTable.GetString2(908918492);
        _command.CommandText = sql;
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908917952), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917969), DbType.Int32).Value = id;
        _command.ExecuteNonQuery();
    }

    /// <summary>
    /// Checks every device table of the panel against the rules from the property parser and
    /// returns the first failure message, or null when all rows pass. The Panel type checks only
    /// the panel id itself; other types check each row's first column, and the second column
    /// supplies the device number for the message.
    /// </summary>
    public string ValidateDevices()
    {
        foreach (string typeName in Enum.GetNames(typeof(ZENBEZADevices)))
        {
            string keyName = _propertyParser.GetKeyName(typeName);
            // Types without a key name in the parser have no table to check.
            if (keyName == null || keyName.Length == 0)
            {
                continue;
            }

            string tableName = string.Empty;
            int deviceCount;
            _propertyParser.GetDeviceData(typeName, out tableName, out deviceCount);
            List<ValidationRule> rules = _propertyParser.GetDeviceValidationRules(typeName);

            // Types with no rules or no table name are skipped; GetDeviceData overwrites the empty
            // default through out.
            if (rules == null || tableName.Length == 0)
            {
                continue;
            }

            var rows = new List<object[]>();
            if (typeName.Equals(ZENBEZADevices.Panel.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // The Panel row holds only the panel id, which is why a Panel failure below
                // returns the raw message without a device number.
                rows.Add(new object[] { _panelId });
            }
            else
            {
                string sql = string.Format(StringTable.GetString2(908918366), keyName, tableName, _panelId);
                rows = DBMgr.GetArray(_command, sql);
            }

            foreach (object[] row in rows)
            {
                string error = CheckRules(rules, row[0]);
                if (error == null)
                {
                    continue;
                }

                if (typeName.Equals(ZENBEZADevices.Panel.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return error;
                }

                // The result of the first format is itself used as a format string and receives
                // the row's second column, converted to int, as its argument.
                return string.Format(string.Format(StringTable.GetString2(908918293), error, CultureResources.GetString(StringTable.GetString2(908918309))), Convert.ToInt32(row[1]));
            }
        }

        return null;
    }

    /// <summary>
    /// Adds extra property grids to a device page. The page name picks which DGP feature grids are
    /// built and with which page kind, and some grids get a context menu after they are added. The
    /// panel and door pages choose their type maker from the stored panel model, falling back to
    /// _typeMaker.
    /// </summary>
    public void Process(string page, AddPropertyEditorDelegate addEditor, int deviceId)
    {
        if (page.Equals(StringTable.GetString2(908918321), StringComparison.InvariantCultureIgnoreCase)
            || page.Equals(StringTable.GetString2(908918735), StringComparison.InvariantCultureIgnoreCase))
        {
            // Both standard pages get a zone grid and a fob grid built with the stored type maker.
            PropertyBuilder builder = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.Standard, DgpFeature.DGPZone, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908918744), builder, Resources2.GetBatteryVolt_ImgLocation());

            builder = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.Standard, DgpFeature.DGPFob, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908918771), builder, Resources2.GetBatteryUndercharged_ImgLocation());
        }

        if (page.Equals(StringTable.GetString2(908918671), StringComparison.InvariantCultureIgnoreCase))
        {
            DgpPropertyGridController controller = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.Wireless, DgpFeature.DGPZone, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types);
            addEditor.Invoke(StringTable.GetString2(908918744), controller.GetPropertyBuilder(), Resources2.GetBatteryVolt_ImgLocation());

            controller = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.Wireless, DgpFeature.DGPFob, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types);
            // The grid returned by addEditor is needed so the controller can attach its context
            // menu to it after the grid exists.
            PropertyGrid grid = addEditor.Invoke(StringTable.GetString2(908918771), controller.GetPropertyBuilder(), Resources2.GetBatteryUndercharged_ImgLocation());
            controller.BuildContextMenu(grid);
        }

        if (page.Equals(StringTable.GetString2(908918680), StringComparison.InvariantCultureIgnoreCase))
        {
            DgpPropertyGridController controller = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.Repeater, DgpFeature.DGPZone, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types);
            addEditor.Invoke(StringTable.GetString2(908918744), controller.GetPropertyBuilder(), CultureResources.GetString(StringTable.GetString2(908918705)));

            controller = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.Repeater, DgpFeature.DGPFob, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types);
            PropertyGrid grid = addEditor.Invoke(StringTable.GetString2(908918771), controller.GetPropertyBuilder(), CultureResources.GetString(StringTable.GetString2(908918592)));
            controller.BuildContextMenu(grid);
        }

        if (page.Equals(StringTable.GetString2(908918608), StringComparison.InvariantCultureIgnoreCase))
        {
            DgpPropertyGridController controller = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.Extended, DgpFeature.DGPZone, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types);
            addEditor.Invoke(StringTable.GetString2(908918744), controller.GetPropertyBuilder(), CultureResources.GetString(StringTable.GetString2(908918705)));

            controller = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.Extended, DgpFeature.DGPFob, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types);
            PropertyGrid grid = addEditor.Invoke(StringTable.GetString2(908918771), controller.GetPropertyBuilder(), CultureResources.GetString(StringTable.GetString2(908918592)));
            controller.BuildContextMenu(grid);
        }

        if (page.Equals(StringTable.GetString2(908918633), StringComparison.InvariantCultureIgnoreCase))
        {
            PropertyBuilder builder = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.DoorController, DgpFeature.DGPMacroLogic, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908918650), builder, Resources2.GetBuzzer());
        }

        if (page.Equals(StringTable.GetString2(908918544), StringComparison.InvariantCultureIgnoreCase))
        {
            // The page kind comes from the stored model of deviceId, and a kind-specific TypeMaker
            // replaces _typeMaker when one is available.
            DgpPageKind kind = DeviceDataAccess.GetPanelModel(_command.Connection, deviceId);
            TypeMaker typeMaker = DeviceDataAccess.GetTypeMaker2(_command.Connection, _failureLog, _panelId, kind) ?? _typeMaker;

            PropertyBuilder builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPAssignedRAS, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908916099), builder, Resources2.GetCBit_SwTh2());

            builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPAssignedDGP, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908916203), builder, Resources2.GetCBit_SwTh1_ImgSize());

            builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPAssignedInputs, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908918561), builder, Resources2.GetCBit_SwTh2_ImgSize());

            // Only the assigned-outputs and region-configuration grids receive _formatter, which
            // may be null.
            builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPAssignedOutputs, deviceId, _command, _propertyParser, typeMaker, _panelId, _types, _formatter).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908918590), builder, Resources2.GetCbit_SwTh3());

            builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPCommPaths, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908916938), builder, Resources2.GetBatteryOvercharged_ImgLocation());

            builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPDoorControllerMacroLogic, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908916967), builder, Resources2.GetBuzzer());

            builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPScheduledAction, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908916985), builder, Resources2.GetCBit_SwTh1_ImgLocation());

            builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPRegionConfiguration, deviceId, _command, _propertyParser, typeMaker, _panelId, _types, _formatter).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908916895), builder, Resources2.GetBzDisOut_ImgSize());

            builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPAlarmControlLevel, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908916914), builder, Resources2.GetDirectSocketIPAddress_Label_ImgLocation());

            builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPLiftsControlLevel, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
            addEditor.Invoke(StringTable.GetString2(908916821), builder, Resources2.GetDisConnOutFailure());
        }

        if (page.Equals(StringTable.GetString2(908916841), StringComparison.InvariantCultureIgnoreCase))
        {
            // The door page works on the DGP that owns deviceId, and the door number selects which
            // rows the door editors load.
            int dgpId = DeviceDataAccess.GetScalarByIdPair(_command, deviceId, _panelId);
            DgpPageKind kind = DeviceDataAccess.GetPanelModel(_command.Connection, dgpId);
            TypeMaker typeMaker = DeviceDataAccess.GetTypeMaker2(_command.Connection, _failureLog, _panelId, kind) ?? _typeMaker;
            int doorNumber = DeviceDataAccess.GetScalarById(_command, deviceId);

            // A count of 3 builds the floor layout: outputs and inputs grids, two door editors and
            // the reader grid; any other count builds three door editors, the reader grid and one
            // more door editor.
            if (DeviceDataAccess.GetCountByPanelId(_command, deviceId) == 3)
            {
                PropertyBuilder builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPFloorOutputs, deviceId, _command, _propertyParser, typeMaker, _panelId, _types, doorNumber).GetPropertyBuilder();
                addEditor.Invoke(StringTable.GetString2(908916737), builder, Resources2.GetDisconnOut_Orientation());

                builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPFloorInputs, deviceId, _command, _propertyParser, typeMaker, _panelId, _types, doorNumber).GetPropertyBuilder();
                addEditor.Invoke(StringTable.GetString2(908916761), builder, Resources2.GetDisconnOut_Offset());

                AddDoorEditor(StringTable.GetString2(908916786), typeMaker, addEditor, dgpId, doorNumber, StringTable.GetString2(908917184), StringTable.GetString2(908917216), Resources2.GetCurrent_Offset());

                builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPDoorReades, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
                addEditor.Invoke(StringTable.GetString2(908917123), builder, Resources2.GetDisconnOut());

                AddDoorEditor(StringTable.GetString2(908917136), typeMaker, addEditor, dgpId, doorNumber, StringTable.GetString2(908917167), StringTable.GetString2(908917060), Resources2.GetDisConnOutFailure_ImgLocation());
            }
            else
            {
                AddDoorEditor(StringTable.GetString2(908917075), typeMaker, addEditor, dgpId, doorNumber, StringTable.GetString2(908917088), StringTable.GetString2(908916841), Resources2.GetDisconnectedOutput_ImgSize());
                AddDoorEditor(StringTable.GetString2(908916786), typeMaker, addEditor, dgpId, doorNumber, StringTable.GetString2(908917184), StringTable.GetString2(908917006), Resources2.GetCurrent_Offset());
                AddDoorEditor(StringTable.GetString2(908917030), typeMaker, addEditor, dgpId, doorNumber, StringTable.GetString2(908917045), StringTable.GetString2(908917450), Resources2.GetDisconnOut_ImgLocation());

                PropertyBuilder builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPDoorReades, deviceId, _command, _propertyParser, typeMaker, _panelId, _types).GetPropertyBuilder();
                addEditor.Invoke(StringTable.GetString2(908917123), builder, Resources2.GetDisconnOut());

                AddDoorEditor(StringTable.GetString2(908917477), typeMaker, addEditor, dgpId, doorNumber, StringTable.GetString2(908917501), StringTable.GetString2(908917403), Resources2.GetDevices());
            }
        }

        if (page.Equals(StringTable.GetString2(908917427), StringComparison.InvariantCultureIgnoreCase))
        {
            // string.Format receives a single already-concatenated string with deviceId appended;
            // the network zone grid is added only when that query returns at least one row.
            string sql = string.Format(StringTable.GetString2(908915724) + deviceId.ToString());
            if (DBMgr.GetArray(_command, sql).Count > 0)
            {
                PropertyBuilder builder = DgpPropertyGridFactory.Create(_failureLog, DgpPageKind.Network, DgpFeature.DGPZone, deviceId, _command, _propertyParser, _typeMaker, _panelId, _types).GetPropertyBuilder();
                addEditor.Invoke(StringTable.GetString2(908918744), builder, Resources2.GetBatteryVolt_ImgLocation());
            }
        }
    }

    /// <summary>
    /// Builds one door-related grid from a table row: the row id is looked up in tableName and, if
    /// missing, in a fallback table; rowId.Value throws InvalidOperationException when neither
    /// lookup finds a row.
    /// </summary>
    private void AddDoorEditor(string editorKey, TypeMaker typeMaker, AddPropertyEditorDelegate addEditor, int dgpId, int doorNumber, string tableName, string section, string caption)
    {
        var context = new EditorContext { panelIndex = dgpId, owner = this };
        int? rowId = DeviceDataAccess.GetNullableValueByName(_command, tableName, context.panelIndex, doorNumber);
        if (!rowId.HasValue)
        {
            rowId = DeviceDataAccess.GetNullableValueByName(_command, StringTable.GetString2(908917088), context.panelIndex, doorNumber);
        }

        // The builder is created for the found row, filled with data, limited to the section's
        // access rules and given type modifiers before it is shown.
        var builder = new PropertyBuilder(_failureLog, _propertyParser, typeMaker, _command, rowId.Value, new GetTextDelegate(CultureResources.GetString), _types, new AfterDBDataChanged(DeviceSqlHelper.DeleteDeviceEntries));
        builder.PropertyCreator(section);
        builder.FillPropertiesWithData(StringTable.GetString2(908917317), rowId.Value);
        builder.ApplyAccessLimits(section, rowId.Value, false);
        builder.ApplyTypesModifiers();
        PropertyGrid grid = addEditor.Invoke(editorKey, builder, caption);
        // The refresh action is bound to an EditorContext holding the DGP id and this instance.
        Action<IDbCommand> refresh = new Action<IDbCommand>(context.Apply);
        // Tag stores section, table, builder, key field name, row id and refresh action in that
        // order; code reading the Tag depends on these positions.
        grid.Tag = new object[] { section, tableName, builder, StringTable.GetString2(908917317), rowId.Value, refresh };
    }

    /// <summary>
    /// Maps the five door-section names used by the door editors and EnsureRecord to device codes
    /// 14, 13, 16, 12 and 18; any other name gives 0. Code 18 matches the kind RemoveDoorEntry
    /// records.
    /// </summary>
    protected int GetDeviceCodeByName(string name)
    {
        if (name == StringTable.GetString2(908916841))
        {
            return 14;
        }

        if (name == StringTable.GetString2(908917006))
        {
            return 13;
        }

        if (name == StringTable.GetString2(908917450))
        {
            return 16;
        }

        if (name == StringTable.GetString2(908917403))
        {
            return 12;
        }

        if (name == StringTable.GetString2(908917060))
        {
            return 18;
        }

        return 0;
    }

    /// <summary>
    /// Inserts one deletion record for the DGP key, kind and number on _command, clearing
    /// parameters before and after so later users start clean.
    /// </summary>
    protected void RecordDeletion(int dgpKey, int kind, int number)
    {
        string sql = StringTable.GetString2(908917324);
        _command.Parameters.Clear();
        _command.CommandText = sql;
        _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
        _command.AddParameter(StringTable.GetString2(908917282), DbType.Int32).Value = kind;
        _command.AddParameter(StringTable.GetString2(908917302), DbType.Int32).Value = number;
        _command.ExecuteNonQuery();
        _command.Parameters.Clear();
    }

    /// <summary>
    /// Returns the fob report first and the zone report second; both return null for pages they do
    /// not handle.
    /// </summary>
    public List<ExtraReportDelegate> GetExtraReports()
    {
        return new List<ExtraReportDelegate> { new ExtraReportDelegate(GetFobReport), new ExtraReportDelegate(GetZoneReport) };
    }

    /// <summary>
    /// Deletes dependent data when devices are removed from the tree. For each id it runs the
    /// cleanup for the device type and keeps the first step result other than None. The shared
    /// askUser flag means the user is asked at most once per call, so Cancelled can only come from
    /// the first step that finds rows, and it stops all later ids.
    /// </summary>
    public DeviceTreeNode Process(ICollection<int> ids, TTreeDeviceData device, ATS1000DeviceTreeDef treeDef)
    {
        DeviceTreeNode result = DeviceTreeNode.None;
        DeviceTreeNode step;
        bool askUser = true;
        foreach (int id in ids)
        {
            if (device.DevType.Equals(ZENBEZADevices.Dgp.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                step = DeleteDgpZones(device, id, ref askUser, treeDef);
                if (result == DeviceTreeNode.None)
                {
                    result = step;
                }

                if (result == DeviceTreeNode.Cancelled)
                {
                    return result;
                }

                step = DeleteLocationDevices(device, ZENBEZADevices.Output, ELocation.Dgp, id, ref askUser, treeDef);
                if (result == DeviceTreeNode.None)
                {
                    result = step;
                }

                if (result == DeviceTreeNode.Cancelled)
                {
                    return result;
                }

                step = DeleteLocationDevices(device, ZENBEZADevices.Trigger, ELocation.Dgp, id, ref askUser, treeDef);
                if (result == DeviceTreeNode.None)
                {
                    result = step;
                }

                if (result == DeviceTreeNode.Cancelled)
                {
                    return result;
                }

                // Only DGPs whose stored type reads as 8 get the full per-table purge; other DGPs
                // stop after the zone, output and trigger cleanup.
                if (GetDgpType(id) != 8)
                {
                    continue;
                }

                step = Process(id);
                if (result == DeviceTreeNode.None)
                {
                    result = step;
                }

                if (result == DeviceTreeNode.Cancelled)
                {
                    return result;
                }

                continue;
            }

            if (device.DevType.Equals(ZENBEZADevices.OutputModule.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                step = DeleteLocationDevices(device, ZENBEZADevices.Output, ELocation.Expander, id, ref askUser, treeDef);
                if (result == DeviceTreeNode.None)
                {
                    result = step;
                }

                if (result == DeviceTreeNode.Cancelled)
                {
                    return result;
                }

                // The id is already the output id here, so the links are deleted without the
                // lookup the property-edit path uses.
                DeleteOutputLinks(id, false);
            }
            else if (device.DevType.Equals(ZENBEZADevices.Terminal.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // A terminal's stored mode chooses the cleanup: mode 2 removes readers but not
                // links, mode 3 removes records including the door, and any other mode does
                // nothing.
                int terminalId = GetTerminalUid(id);
                int mode = GetTerminalMode(terminalId);
                if (mode == 2)
                {
                    step = RemoveDevice(terminalId, _panelId, false, true);
                    if (result == DeviceTreeNode.None)
                    {
                        result = step;
                    }
                }
                else if (mode == 3)
                {
                    step = RemoveDeviceRecords(terminalId, _panelId, true);
                    if (result == DeviceTreeNode.None)
                    {
                        result = step;
                    }
                }
            }
            else if (device.DevType.Equals(ZENBEZADevices.AccessGroup.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                // Access groups are resolved to their unique id before their rows and references
                // are deleted.
                int groupId = GetGroupUid(id);
                step = DeleteDevice(groupId, device);
                if (result == DeviceTreeNode.None)
                {
                    result = step;
                }
            }
        }

        // None means no step removed anything, for example when no id matched a handled device
        // type.
        return result;
    }

    /// <summary>
    /// Removes a terminal's rows from its DGP. A failure in any lookup returns None with nothing
    /// changed. Otherwise the DGP row is passed to DeleteDeviceRow, readers and links are removed
    /// when asked, the terminal's own rows are deleted, and the method returns Removed.
    /// </summary>
    protected DeviceTreeNode RemoveDevice(int terminalId, int panelId, bool removeLinks, bool removeReaders)
    {
        int terminalNumber;
        int dgpNumber;
        int dgpKey;
        try
        {
            terminalNumber = GetTerminalNumber(terminalId);
            dgpNumber = GetTerminalDgp(terminalId);
            dgpKey = GetDgpUid(dgpNumber);
        }
        catch (Exception)
        {
            return DeviceTreeNode.None;
        }

        DeviceSqlHelper.DeleteDeviceRow(panelId, ZENBEZADevices.Dgp, dgpNumber, _command);
        int changed = 0;
        if (removeReaders)
        {
            _command.CommandText = StringTable.GetString2(908917305);
            _command.Parameters.Clear();
            _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
            _command.AddParameter(StringTable.GetString2(908917302), DbType.Int32).Value = terminalNumber;
            var numbers = new List<int>();
            using (IDataReader reader = _command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Reader numbers are stored offset by ten times the terminal number: terminal
                    // 2 with reader 3 records 23.
                    numbers.Add(reader.GetInt32(0) + 10 * terminalNumber);
                }
            }

            // This delete reuses the DGP key and terminal number parameters set for the select
            // above; the numbers were collected and the reader closed first so _command can run
            // again.
            _command.CommandText = StringTable.GetString2(908917667);
            changed = _command.ExecuteNonQuery();
            foreach (int number in numbers)
            {
                // Deletion records are written only after the delete, one per reader, with kind
                // 15.
                RecordDeletion(dgpKey, 15, number);
            }
        }

        if (removeLinks)
        {
            _command.CommandText = StringTable.GetString2(908917510);
            _command.Parameters.Clear();
            _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
            _command.AddParameter(StringTable.GetString2(908917302), DbType.Int32).Value = terminalNumber;
            // changed sums rows from the reader delete, the link delete and the final delete, but
            // not the panel-keyed statement in between.
            changed += _command.ExecuteNonQuery();

            _command.CommandText = StringTable.GetString2(908911632);
            _command.Parameters.Clear();
            _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
            _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = panelId;
            _command.ExecuteNonQuery();
        }

        _command.CommandText = StringTable.GetString2(908912288);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
        _command.AddParameter(StringTable.GetString2(908917302), DbType.Int32).Value = terminalNumber;
        changed += _command.ExecuteNonQuery();
        // A second DeleteDeviceRow, this time with the DGP key, runs only when at least one
        // counted statement changed rows.
        if (changed > 0)
        {
            DeviceSqlHelper.DeleteDeviceRow(_panelId, ZENBEZADevices.Dgp, dgpKey, _command);
        }

        return DeviceTreeNode.Removed;
    }

    /// <summary>
    /// Purges a DGP's data: two statements keyed by panel and DGP key, then one keyed delete per
    /// listed table. It returns Removed whether or not any rows existed.
    /// </summary>
    public DeviceTreeNode Process(int dgpKey)
    {
        _command.CommandText = StringTable.GetString2(908912528);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
        _command.ExecuteNonQuery();

        _command.CommandText = StringTable.GetString2(908912414);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
        _command.ExecuteNonQuery();

        DeleteFromTable(StringTable.GetString2(908917501), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910756), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910659), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910702), dgpKey);
        DeleteFromTable(StringTable.GetString2(908917184), dgpKey);
        DeleteFromTable(StringTable.GetString2(908917088), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910601), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910646), dgpKey);
        DeleteFromTable(StringTable.GetString2(908911060), dgpKey);
        DeleteFromTable(StringTable.GetString2(908911099), dgpKey);
        DeleteFromTable(StringTable.GetString2(908911001), dgpKey);
        DeleteFromTable(StringTable.GetString2(908917045), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910916), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910936), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910973), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910858), dgpKey);
        DeleteFromTable(StringTable.GetString2(908910889), dgpKey);
        DeleteFromTable(StringTable.GetString2(908911304), dgpKey);
        DeleteFromTable(StringTable.GetString2(908911001), dgpKey);
        return DeviceTreeNode.Removed;
    }

    /// <summary>
    /// Deletes an access group: a failed number lookup returns None. Otherwise two statements
    /// delete by group id, and door-group and floor-group references using the group number are
    /// removed from every DGP of the panel.
    /// </summary>
    public DeviceTreeNode DeleteDevice(int groupId, TTreeDeviceData device)
    {
        int groupNumber;
        try
        {
            groupNumber = GetGroupValue(groupId);
        }
        catch (Exception)
        {
            return DeviceTreeNode.None;
        }

        _command.CommandText = StringTable.GetString2(908911338);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908911274), DbType.Int32).Value = groupId;
        _command.ExecuteNonQuery();

        _command.CommandText = StringTable.GetString2(908911290);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908911274), DbType.Int32).Value = groupId;
        _command.ExecuteNonQuery();

        // GetDgpIds reads all keys into a list before the loop, so the loop body can reuse
        // _command freely.
        foreach (int dgpKey in GetDgpIds(_panelId))
        {
            // The non-short-circuit | makes both removals run even when the first already changed
            // rows; any change sends the DGP's index to DeleteDeviceRow.
            if (RemoveReferences(StringTable.GetString2(908911222), dgpKey, StringTable.GetString2(908911125), groupNumber, StringTable.GetString2(908911125), CDC4Devices.DoorGroup)
                | RemoveReferences(StringTable.GetString2(908911139), dgpKey, StringTable.GetString2(908911125), groupNumber, StringTable.GetString2(908911125), CDC4Devices.FloorGroup))
            {
                DeviceSqlHelper.DeleteDeviceRow(device.PanelId, ZENBEZADevices.Dgp, GetDgpIndex(dgpKey), _command);
            }
        }

        return DeviceTreeNode.Removed;
    }

    /// <summary>
    /// Removes a terminal's door-side records; lookup failures return None without changes. The
    /// door entry and group references are always removed, while the door rows and reader
    /// references go only when removeDoor is true.
    /// </summary>
    public DeviceTreeNode RemoveDeviceRecords(int terminalId, int panelId, bool removeDoor)
    {
        int terminalNumber;
        int dgpNumber;
        int dgpKey;
        try
        {
            terminalNumber = GetTerminalNumber(terminalId);
            dgpNumber = GetTerminalDgp(terminalId);
            dgpKey = GetDgpUid(dgpNumber);
        }
        catch (Exception)
        {
            return DeviceTreeNode.None;
        }

        DeviceSqlHelper.DeleteDeviceRow(panelId, ZENBEZADevices.Dgp, dgpNumber, _command);
        if (removeDoor)
        {
            _command.CommandText = StringTable.GetString2(908911553);
            _command.Parameters.Clear();
            _command.AddParameter(StringTable.GetString2(908911274), DbType.Int32).Value = terminalId;
            _command.ExecuteNonQuery();

            _command.CommandText = StringTable.GetString2(908911491);
            _command.Parameters.Clear();
            _command.AddParameter(StringTable.GetString2(908911274), DbType.Int32).Value = terminalId;
            _command.ExecuteNonQuery();

            RemoveReferences(StringTable.GetString2(908910702), dgpKey, StringTable.GetString2(908911537), terminalNumber, StringTable.GetString2(908904359), CDC4Devices.Reader);
        }

        RemoveDoorEntry(dgpKey, terminalNumber);
        RemoveReferences(StringTable.GetString2(908911222), dgpKey, StringTable.GetString2(908904359), terminalNumber, StringTable.GetString2(908911125), CDC4Devices.DoorGroup);
        RemoveReferences(StringTable.GetString2(908911139), dgpKey, StringTable.GetString2(908904359), terminalNumber, StringTable.GetString2(908911125), CDC4Devices.FloorGroup);
        return DeviceTreeNode.Removed;
    }

    /// <summary>
    /// Removes rows of tableName whose keyColumn equals number for one DGP, after recording a
    /// deletion for each idColumn value found; returns true when the delete affected at least one
    /// row.
    /// </summary>
    private bool RemoveReferences(string tableName, int dgpKey, string keyColumn, int number, string idColumn, CDC4Devices kind)
    {
        _command.CommandText = string.Format(StringTable.GetString2(908911424), idColumn, tableName, keyColumn);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
        _command.AddParameter(StringTable.GetString2(908911375), DbType.Int32).Value = number;
        var ids = new List<int>();
        // All ids are read and the reader closed before RecordDeletion reuses _command.
        using (IDataReader reader = _command.ExecuteReader())
        {
            while (reader.Read())
            {
                ids.Add(reader.GetInt32(0));
            }
        }

        foreach (int id in ids)
        {
            if (kind == CDC4Devices.Door)
            {
                // Door records combine the number and id as 10 × number + id: number 2 and id 3
                // give 23. Group records use 100 × number + id, so 2 and 5 give 205; all other
                // kinds record the id as is.
                RecordDeletion(dgpKey, (int)kind, 10 * number + id);
            }
            else if (kind == CDC4Devices.DoorGroup || kind == CDC4Devices.FloorGroup)
            {
                RecordDeletion(dgpKey, (int)kind, 100 * number + id);
            }
            else
            {
                RecordDeletion(dgpKey, (int)kind, id);
            }
        }

        _command.CommandText = string.Format(StringTable.GetString2(908911376), tableName, keyColumn);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
        _command.AddParameter(StringTable.GetString2(908911375), DbType.Int32).Value = number;
        return _command.ExecuteNonQuery() > 0;
    }

    /// <summary>
    /// Deletes the door entry for one terminal number and records it with kind 18, whether or not a
    /// row was deleted.
    /// </summary>
    private void RemoveDoorEntry(int dgpKey, int terminalNumber)
    {
        _command.CommandText = StringTable.GetString2(908913875);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
        _command.AddParameter(StringTable.GetString2(908911375), DbType.Int32).Value = terminalNumber;
        _command.ExecuteNonQuery();
        RecordDeletion(dgpKey, 18, terminalNumber);
    }

    /// <summary>
    /// Deletes every row of the named table for one DGP key; the table name is formatted into the
    /// SQL text.
    /// </summary>
    private void DeleteFromTable(string tableName, int dgpKey)
    {
        _command.CommandText = string.Format(StringTable.GetString2(908913707), tableName);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908903414), DbType.Int32).Value = dgpKey;
        _command.ExecuteNonQuery();
    }

    /// <summary>
    /// Builds the location dictionary using the DGP and expander nodes from the tree definition,
    /// and returns GetNewItemName so the caller can name items it creates there.
    /// </summary>
    public Dictionary<string, DeviceLocation> Process(TTreeDeviceData device, int panelId, bool showAll, ATS1000DeviceTreeDef treeDef, out GetNewItemNameDelegate getNewItemName)
    {
        Dictionary<string, DeviceLocation> locations = BuildLocations(device, panelId, showAll, treeDef.GetNodeByType(StringTable.GetString2(908906044)), treeDef.GetNodeByType(StringTable.GetString2(908906466)));
        getNewItemName = new GetNewItemNameDelegate(GetNewItemName);
        return locations;
    }

    /// <summary>
    /// Returns false when any item has a protected index for its type: 1 for Area, User and
    /// Schedule, and 1 or 256 for UserGroup. Other types, unparsable names and an empty item list
    /// return true.
    /// </summary>
    public bool Process(string deviceType, IEnumerable<DeviceItemData> items)
    {
        ZENBEZADevices type;
        try
        {
            type = (ZENBEZADevices)Enum.Parse(typeof(ZENBEZADevices), deviceType);
        }
        catch (Exception ex)
        {
            if (_failureLog.LogOn)
            {
                _failureLog.Write(string.Format(StringTable.GetString2(908914129), deviceType, items, ex));
            }
            return true;
        }

        var protectedIndexes = new HashSet<int>();
        switch (type)
        {
        case ZENBEZADevices.Area:
        case ZENBEZADevices.User:
            protectedIndexes.Add(1);
            break;

        case ZENBEZADevices.UserGroup:
            protectedIndexes.Add(1);
            protectedIndexes.Add(256);
            break;

        case ZENBEZADevices.Schedule:
            protectedIndexes.Add(1);
            break;

        default:
            return true;
        }

        foreach (DeviceItemData item in items)
        {
            if (protectedIndexes.Contains(item.Index))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Handles a stored change of one property: an empty value is treated as 2, then addresses are
    /// copied when the type changes as CopyAddresses requires. Any exception, including a null
    /// value, is logged and shown to the user instead of thrown.
    /// </summary>
    public void Process(PropertySpec spec, object value, IList<long> ids)
    {
        try
        {
            if (spec.Id.Equals(StringTable.GetString2(908916715), StringComparison.InvariantCultureIgnoreCase))
            {
                if (value.ToString().Length == 0)
                {
                    value = 2;
                }

                CopyAddresses(Convert.ToInt32(value), Convert.ToInt32(spec.Value), ids);
            }
        }
        catch (Exception ex)
        {
            if (_failureLog.LogOn)
            {
                _failureLog.Write(string.Format(StringTable.GetString2(908914109), spec, value, ids, ex));
            }

            MessageBox.Show(ex.Message);
        }
    }

    /// <summary>
    /// Lists the DGP locations for terminals with showAll true; _treeDef must already be set by
    /// LoadPanelModel. Without a resolver filter every DGP row counts as found.
    /// </summary>
    internal Dictionary<string, DeviceLocation> GetTerminalLocations()
    {
        ZENBEZADevices type = ZENBEZADevices.Terminal;
        DeviceLocation[] locations = GetLocations(type);
        var result = new Dictionary<string, DeviceLocation>();
        Func<int, bool> filter;
        if (!_resolver.TryResolve(type, out filter))
        {
            filter = null;
        }

        foreach (DeviceLocation location in locations)
        {
            AddDgpLocations(result, filter, location, true, _treeDef.GetNodeByType(StringTable.GetString2(908906044)), _panelId);
        }

        return result;
    }

    /// <summary>
    /// Loads the panel's model, picks the firmware-specific location parser, type maker, property
    /// parser and menu tree, then stores them as the active context through the context-setting
    /// Process. _treeDef is built first, so GetTerminalLocations is usable once this returns.
    /// </summary>
    internal void LoadPanelModel(int panelId, IDbCommand command)
    {
        DeviceItemData panel = PanelModelData.GetPanelData(command, panelId);
        PanelModelData model = PanelModelData.ValueOf((PanelModel)panel.Model);
        XmlLocationParser locationParser = model.GetLocationDevice(panel.FwVersion);
        TypeMaker typeMaker = model.GetTypeMaker(_failureLog, panel.FwVersion, null);
        XmlPropertyParser propertyParser = model.GetPropertyParser(_failureLog, panel.FwVersion, null);
        ImageList images = ImageResources.CreateImageList();
        using (var stream = new LoaderStream(model.GetMenuTreeDefinition(panel.FwVersion)))
        {
            // AcceptAll is passed as the tree definition's name filter, so every node name is
            // accepted.
            _treeDef = new ATS1000DeviceTreeDef(model.GetLoaderContext(panel.FwVersion, null), stream, images, new GetTextDelegate(CultureResources.GetString), new Func<string, bool>(AcceptAll));
        }

        Process(command, typeMaker, panelId, propertyParser, locationParser);
    }

    /// <summary>
    /// For each id, reads one scalar and updates a field to value only when that scalar is at or
    /// below limit: with limit 5, 5 is updated and 6 is skipped. A null scalar converts to 0 and is
    /// updated for any limit of 0 or more.
    /// </summary>
    private void UpdateDevicesUpTo(TTreeDeviceData device, IList<int> ids, int value, int limit)
    {
        var keys = new List<long>();
        foreach (int id in ids)
        {
            // The one-element key list is reused for every id, so it is cleared before each
            // update.
            keys.Clear();
            keys.Add(id);
            _command.CommandText = StringTable.GetString2(908913954);
            _command.Parameters.Clear();
            _command.AddParameter(StringTable.GetString2(908914403), DbType.Int32).Value = id;
            int current = Convert.ToInt32(_command.ExecuteScalar());
            _command.Parameters.Clear();
            if (current <= limit)
            {
                DbCommandExtensions.UpdateField(_command, device.TableName, device.KeyField, keys, StringTable.GetString2(908914423), value);
            }
        }
    }

    /// <summary>
    /// Rebuilds each terminal's configuration from its DGP's type. A DoorController gives mode 1, a
    /// four- or two-door controller gives mode 2, and no DGP or any other type gives mode 0. Modes
    /// other than 2 get property defaults, door and option indexes and a default mapping, while
    /// mode 2 gets the four door records and DGP-side statements.
    /// </summary>
    private void ApplyTerminalDefaults(TTreeDeviceData device, IList<int> ids)
    {
        foreach (int terminalId in ids)
        {
            _command.CommandText = StringTable.GetString2(908914307);
            _command.Parameters.Clear();
            _command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = terminalId;

            int dgpNumber;
            int terminalNumber;
            using (IDataReader reader = _command.ExecuteReader())
            {
                reader.Read();
                int dgpOrdinal = reader.GetOrdinal(StringTable.GetString2(908914256));
                int numberOrdinal = reader.GetOrdinal(StringTable.GetString2(908914285));
                int indexOrdinal = reader.GetOrdinal(StringTable.GetString2(908904359));
                // A DBNull DGP number becomes 0, which leaves the mode at 0 and makes both index
                // helpers below return 0.
                dgpNumber = reader.IsDBNull(dgpOrdinal) ? 0 : reader.GetInt32(dgpOrdinal);
                terminalNumber = reader.GetInt32(numberOrdinal);
                reader.GetInt32(indexOrdinal);
            }

            int mode = 0;
            if (dgpNumber != 0)
            {
                switch ((DgpPageKind)GetDgpType(dgpNumber))
                {
                case DgpPageKind.DoorController:
                    mode = 1;
                    break;

                case DgpPageKind.FourDoorController:
                case DgpPageKind.TwoDoorController:
                    mode = 2;
                    break;

                default:
                    mode = 0;
                    break;
                }
            }

            SetTerminalMode(mode, terminalId);
            if (mode != 2)
            {
                // Defaults from both property bags are written one field at a time; null defaults
                // are skipped so existing values stay.
                var keys = new List<long>();
                keys.Add(terminalId);
                var builder = new PropertyBuilder(_failureLog, _propertyParser, _typeMaker, _command, terminalId, new GetTextDelegate(CultureResources.GetString), _types, new AfterDBDataChanged(DeviceSqlHelper.DeleteDeviceEntries));
                PropBag firstBag = builder.PropertyBagCreator(StringTable.GetString2(908914296));
                PropBag secondBag = builder.PropertyBagCreator(StringTable.GetString2(908914194));
                IDictionary<string, object> firstDefaults = firstBag.GetDefaultsForDB();
                IDictionary<string, object> secondDefaults = secondBag.GetDefaultsForDB();
                try
                {
                    foreach (string key in firstDefaults.Keys)
                    {
                        if (firstDefaults[key] != null)
                        {
                            DbCommandExtensions.UpdateField(_command, device.TableName, device.KeyField, keys, key, firstDefaults[key]);
                        }
                    }

                    foreach (string key in secondDefaults.Keys)
                    {
                        if (secondDefaults[key] != null)
                        {
                            DbCommandExtensions.UpdateField(_command, device.TableName, device.KeyField, keys, key, secondDefaults[key]);
                        }
                    }
                }
                finally
                {
                    // Parameters are cleared even if an update throws, so the next statement does
                    // not inherit them.
                    _command.Parameters.Clear();
                }

                // Both indexes are derived from the DGP and terminal numbers and written only when
                // the matching converter reports the entry or option for this terminal.
                int doorIndex = ComputeDoorIndex(dgpNumber, terminalNumber);
                int optionIndex = ComputeOptionIndex(dgpNumber, terminalNumber);
                if (new ChoiceConverter.Door3Converter().HasEntry(device.PanelId, terminalId, doorIndex, _command.Connection))
                {
                    DbCommandExtensions.UpdateField(_command, device.TableName, device.KeyField, keys, StringTable.GetString2(908914217), doorIndex);
                }

                if (new OptionListConverter.DoorOptionConverter().IsOptionInUse(device.PanelId, terminalId, optionIndex, _command.Connection))
                {
                    DbCommandExtensions.UpdateField(_command, device.TableName, device.KeyField, keys, StringTable.GetString2(908914232), optionIndex);
                    DbCommandExtensions.UpdateField(_command, device.TableName, device.KeyField, keys, StringTable.GetString2(908914633), optionIndex);
                    DbCommandExtensions.UpdateField(_command, device.TableName, device.KeyField, keys, string.Format(StringTable.GetString2(908914650), optionIndex), true);
                }

                new DeviceFilterEditorBase.FirstFilterEditor().SaveDefaultMapping(_command.Connection, _panelId, terminalId);
                // The statement is assembled from five string-table parts and runs with the panel
                // id and terminal id parameters.
                string sql = StringTable.GetString2(908914679);
                sql += StringTable.GetString2(908914597);
                sql += StringTable.GetString2(908914514);
                sql += StringTable.GetString2(908914544);
                sql += StringTable.GetString2(908914453);
                _command.CommandText = sql;
                _command.Parameters.Clear();
                _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = _panelId;
                _command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = terminalId;
                _command.ExecuteNonQuery();
            }
            else
            {
                // Mode 2 ensures one record in each of the four door tables for this terminal
                // number before the DGP-side statements run.
                int dgpKey = GetDgpUid(dgpNumber);
                EnsureRecord(StringTable.GetString2(908916841), StringTable.GetString2(908917088), dgpKey, terminalNumber);
                EnsureRecord(StringTable.GetString2(908917006), StringTable.GetString2(908917184), dgpKey, terminalNumber);
                EnsureRecord(StringTable.GetString2(908917450), StringTable.GetString2(908917045), dgpKey, terminalNumber);
                EnsureRecord(StringTable.GetString2(908917403), StringTable.GetString2(908917501), dgpKey, terminalNumber);

                _command.CommandText = StringTable.GetString2(908912870);
                _command.Parameters.Clear();
                _command.AddParameter(StringTable.GetString2(908912721), DbType.Int32).Value = dgpKey;
                _command.AddParameter(StringTable.GetString2(908912740), DbType.Int32).Value = terminalNumber;
                _command.ExecuteNonQuery();

                _command.CommandText = StringTable.GetString2(908912757);
                _command.Parameters.Clear();
                _command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = terminalId;
                _command.ExecuteNonQuery();

                // The DGP row is passed to DeleteDeviceRow between the two DGP-key statements,
                // using the DGP number rather than its key.
                DeviceSqlHelper.DeleteDeviceRow(device.PanelId, ZENBEZADevices.Dgp, dgpNumber, _command);

                _command.CommandText = StringTable.GetString2(908912984);
                _command.Parameters.Clear();
                _command.AddParameter(StringTable.GetString2(908912721), DbType.Int32).Value = dgpKey;
                _command.AddParameter(StringTable.GetString2(908912740), DbType.Int32).Value = terminalNumber;
                _command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Creates a record through a PropertyBuilder only when DeviceExists finds none, so repeated
    /// calls do not duplicate rows.
    /// </summary>
    private void EnsureRecord(string section, string tableName, int dgpKey, int number)
    {
        if (!DeviceExists(tableName, dgpKey, number))
        {
            var device = new TTreeDeviceData(section, tableName, StringTable.GetString2(908915972), StringTable.GetString2(908917317), StringTable.GetString2(908904359)) { PanelId = dgpKey };
            var builder = new PropertyBuilder(_failureLog, _propertyParser, _typeMaker, _command, dgpKey, new GetTextDelegate(CultureResources.GetString), _types, new AfterDBDataChanged(DeviceSqlHelper.DeleteDeviceEntries));
            builder.PropertyCreator(section);
            builder.CreateNewRec(device, number, null, null);
        }
    }

    /// <summary>
    /// Any non-null scalar, DBNull included, counts as existing; an exception while querying counts
    /// as not existing.
    /// </summary>
    protected bool DeviceExists(string tableName, int dgpKey, int number)
    {
        string sql = string.Format(StringTable.GetString2(908913394), tableName);
        _command.Parameters.Clear();
        _command.CommandText = sql;
        _command.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = dgpKey;
        _command.AddParameter(StringTable.GetString2(908913337), DbType.Int32).Value = number;
        try
        {
            object result = _command.ExecuteScalar();
            _command.Parameters.Clear();
            if (result == null)
            {
                return false;
            }

            return true;
        }
        catch (Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// The following lookups each run one keyed scalar on _command and unbox it with (int); a
    /// missing row gives null and throws. RemoveDevice and RemoveDeviceRecords catch that and
    /// return None, other callers do not.
    /// </summary>
    private int GetDgpType(int dgpNumber)
    {
        _command.CommandText = StringTable.GetString2(908913225);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917302), DbType.Int32).Value = dgpNumber;
        return (int)_command.ExecuteScalar();
    }

    /// <summary>
    /// Returns the first column of every row for _panelId, read fully before the reader closes so
    /// callers can reuse _command while iterating.
    /// </summary>
    private List<int> GetDgpIds(int panelId)
    {
        _command.CommandText = StringTable.GetString2(908913179);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = _panelId;
        var ids = new List<int>();
        using (IDataReader reader = _command.ExecuteReader())
        {
            while (reader.Read())
            {
                ids.Add(reader.GetInt32(0));
            }
        }

        return ids;
    }

    private int GetDgpUid(int dgpNumber)
    {
        _command.CommandText = StringTable.GetString2(908913621);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917302), DbType.Int32).Value = dgpNumber;
        return (int)_command.ExecuteScalar();
    }

    private int GetDgpIndex(int dgpKey)
    {
        _command.CommandText = StringTable.GetString2(908913561);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917302), DbType.Int32).Value = dgpKey;
        return (int)_command.ExecuteScalar();
    }

    private int GetTerminalUid(int id)
    {
        _command.CommandText = StringTable.GetString2(908913517);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917302), DbType.Int32).Value = id;
        return (int)_command.ExecuteScalar();
    }

    private int GetGroupUid(int id)
    {
        _command.CommandText = StringTable.GetString2(908913471);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908912285), DbType.Int32).Value = _panelId;
        _command.AddParameter(StringTable.GetString2(908917302), DbType.Int32).Value = id;
        return (int)_command.ExecuteScalar();
    }

    private int GetTerminalNumber(int terminalId)
    {
        _command.CommandText = StringTable.GetString2(908891279);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = terminalId;
        return (int)_command.ExecuteScalar();
    }

    private int GetGroupValue(int groupId)
    {
        _command.CommandText = StringTable.GetString2(908891204);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = groupId;
        return (int)_command.ExecuteScalar();
    }

    private int GetTerminalDgp(int terminalId)
    {
        _command.CommandText = StringTable.GetString2(908891261);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = terminalId;
        return (int)_command.ExecuteScalar();
    }

    /// <summary>
    /// A DBNull or non-Int32 result makes the unboxing throw InvalidCastException, which is turned
    /// into mode 0.
    /// </summary>
    private int GetTerminalMode(int terminalId)
    {
        _command.CommandText = StringTable.GetString2(908891188);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = terminalId;
        try
        {
            return (int)_command.ExecuteScalar();
        }
        catch (InvalidCastException)
        {
            return 0;
        }
    }

    /// <summary>
    /// ExecuteScalar runs the update; its result is ignored.
    /// </summary>
    private void SetTerminalMode(int mode, int terminalId)
    {
        _command.CommandText = StringTable.GetString2(908891631);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908891567), DbType.Int32).Value = mode;
        _command.AddParameter(StringTable.GetString2(908906159), DbType.Int32).Value = terminalId;
        _command.ExecuteScalar();
    }

    /// <summary>
    /// DGP 2 with terminal 3 gives (2 − 1) × 32 + 16 + 3 = 51; a DGP number of 0 or less gives 0.
    /// </summary>
    private static int ComputeDoorIndex(int dgpNumber, int terminalNumber)
    {
        if (dgpNumber <= 0)
        {
            return 0;
        }

        return (dgpNumber - 1) * 32 + 16 + terminalNumber;
    }

    /// <summary>
    /// The option index depends only on the terminal number, 2 × terminal − 1 (terminal 3 gives 5);
    /// the DGP number only guards against 0 or less.
    /// </summary>
    private static int ComputeOptionIndex(int dgpNumber, int terminalNumber)
    {
        if (dgpNumber <= 0)
        {
            return 0;
        }

        return 2 * terminalNumber - 1;
    }

    /// <summary>
    /// Copies address values only when the old type passes the int predicate and the new one does
    /// not; each selected value that does not match the regex is inserted back for the same id.
    /// </summary>
    private void CopyAddresses(int newType, int oldType, IList<long> ids)
    {
        Predicate<int> check = DelegateCache.IntMatcher ?? (DelegateCache.IntMatcher = new Predicate<int>(DelegateCache.Instance.CheckInt));
        if (check(newType) || !check(oldType))
        {
            return;
        }

        var pattern = new Regex(StringTable.GetString2(908907611), RegexOptions.Singleline);
        using (IDbCommand select = _command.Connection.CreateCommand())
        using (IDbCommand insert = _command.Connection.CreateCommand())
        {
            select.CommandText = StringTable.GetString2(908891583);
            IDbDataParameter selectId = select.AddParameter(StringTable.GetString2(908891507), DbType.Int32);
            insert.CommandText = StringTable.GetString2(908891513);
            IDbDataParameter insertId = insert.AddParameter(StringTable.GetString2(908891507), DbType.Int32);
            // Inserted values are bound as strings with size 12.
            IDbDataParameter insertValue = insert.AddParameter(StringTable.GetString2(908891449), DbType.String, 12);
            foreach (long id in ids)
            {
                // Values are collected and the reader closed before any insert runs on the same
                // connection.
                var values = new List<string>(64);
                selectId.Value = id;
                using (IDataReader reader = select.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        values.Add(reader.GetString(0));
                    }
                }

                foreach (string value in values)
                {
                    if (!pattern.IsMatch(value))
                    {
                        insertId.Value = id;
                        insertValue.Value = value;
                        insert.ExecuteNonQuery();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Zone, Input and Terminal items are named by global number, index + start − 1, where start is
    /// StartGlobalNo while index is within ItemsCount and SecondGlobalNo beyond it. With ItemsCount
    /// 8, StartGlobalNo 17 and SecondGlobalNo 201, index 3 gives 19 and index 10 gives 210. Other
    /// types use a resolver format with the device number and index, or null when none exists.
    /// </summary>
    private string GetNewItemName(DeviceLocation location, int index, string deviceType)
    {
        try
        {
            var type = (ZENBEZADevices)Enum.Parse(typeof(ZENBEZADevices), deviceType);
            if (type == ZENBEZADevices.Zone || type == ZENBEZADevices.Input || type == ZENBEZADevices.Terminal)
            {
                return string.Format(StringTable.GetString2(908908240), index + (index <= location.ItemsCount ? location.StartGlobalNo : location.SecondGlobalNo) - 1);
            }
        }
        catch (Exception ex)
        {
            // A parse failure is logged and the name falls back to the resolver format below.
            if (_failureLog.LogOn)
            {
                _failureLog.Write(string.Format(StringTable.GetString2(908891850), location, index, deviceType, ex));
            }
        }

        string format;
        if (!_resolver.TryResolve(location.Location, out format))
        {
            return null;
        }

        return string.Format(format, location.DeviceNo, index);
    }

    /// <summary>
    /// Returns null when the resolver has no location name for the type.
    /// </summary>
    private DeviceLocation[] GetLocations(ZENBEZADevices type)
    {
        string name;
        if (!_resolver.TryResolve(type, out name))
        {
            return null;
        }

        return _locationParser.Get(name);
    }

    /// <summary>
    /// Deletes all zones on one DGP using a separate command: zone ids are read first, nothing
    /// happens when there are none, and the user is asked once through askUser. Two delete
    /// statements run with the same panel and DGP parameters, then each zone's Input and Zone rows
    /// are passed to DeleteDeviceRow.
    /// </summary>
    private DeviceTreeNode DeleteDgpZones(TTreeDeviceData device, int dgpId, ref bool askUser, ATS1000DeviceTreeDef treeDef)
    {
        var zoneIds = new List<int>();
        using (IDbCommand command = _command.Connection.CreateCommand())
        {
            command.CommandText = StringTable.GetString2(908891825);
            IDbDataParameter panelParameter = command.CreateParameter();
            panelParameter.ParameterName = StringTable.GetString2(908904148);
            panelParameter.DbType = DbType.Int32;
            panelParameter.Value = device.PanelId;
            command.Parameters.Add(panelParameter);
            IDbDataParameter dgpParameter = command.CreateParameter();
            dgpParameter.ParameterName = StringTable.GetString2(908905192);
            dgpParameter.DbType = DbType.Int32;
            dgpParameter.Value = dgpId;
            command.Parameters.Add(dgpParameter);
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    zoneIds.Add(reader.GetInt32(0));
                }
            }

            if (zoneIds.Count <= 0)
            {
                return DeviceTreeNode.None;
            }

            if (askUser)
            {
                askUser = false;
                if (MessageBox.Show(null, CultureResources.GetString(StringTable.GetString2(908891667)), CultureResources.GetString(StringTable.GetString2(908906405)), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                {
                    return DeviceTreeNode.Cancelled;
                }
            }

            command.CommandText = StringTable.GetString2(908891688);
            command.ExecuteNonQuery();
            command.CommandText = StringTable.GetString2(908891982);
            command.ExecuteNonQuery();
        }

        foreach (int zoneId in zoneIds)
        {
            DeviceSqlHelper.DeleteDeviceRow(_panelId, ZENBEZADevices.Input, zoneId, _command);
            DeviceSqlHelper.DeleteDeviceRow(_panelId, ZENBEZADevices.Zone, zoneId, _command);
        }

        return DeviceTreeNode.Removed;
    }

    /// <summary>
    /// Deletes the devices of one type that sit on DGP or expander number, after an optional single
    /// prompt. The range is first = StartGlobalNo + ItemsCount × (number − 1) and last = first +
    /// ItemsCount − 1, plus a second start when SecondGlobalNo is positive. With StartGlobalNo 17,
    /// ItemsCount 8 and number 3 the range is 33 to 40, and SecondGlobalNo 201 adds 217.
    /// </summary>
    private DeviceTreeNode DeleteLocationDevices(TTreeDeviceData device, ZENBEZADevices type, ELocation where, int number, ref bool askUser, ATS1000DeviceTreeDef treeDef)
    {
        DeviceLocation location;
        if (!TryGetLocation(type, where, out location))
        {
            return DeviceTreeNode.None;
        }

        int first = location.StartGlobalNo + location.ItemsCount * (number - 1);
        int last = first + location.ItemsCount - 1;
        int second = 0;
        if (location.SecondGlobalNo > 0)
        {
            second = location.SecondGlobalNo + location.ItemsCount * (number - 1);
        }

        TTreeDeviceData node = treeDef.GetNodeByType(type.ToString());
        // A type with no tree node, like one with no matching location, has nothing to delete.
        if (ReferenceEquals(node, null))
        {
            return DeviceTreeNode.None;
        }

        // The filter joins the node's panel field, _panelId and the range condition; the same
        // filter text drives both the select and the delete.
        var filter = new StringBuilder();
        string condition = SqlCommandBuilder.BuildINConditions(node.IndexField, first, last, second);
        filter.Append(node.PanelField);
        filter.Append(StringTable.GetString2(908905569));
        filter.Append(_panelId);
        filter.Append(StringTable.GetString2(908905591));
        filter.Append(condition);
        string sql = SqlCommandBuilder.BuildSelectSQLCommand(node.TableName, node.IndexField, filter.ToString(), node.IndexField);
        List<object[]> rows = DBMgr.GetArray(_command, sql);
        if (rows.Count <= 0)
        {
            return DeviceTreeNode.None;
        }

        if (askUser)
        {
            askUser = false;
            if (MessageBox.Show(null, CultureResources.GetString(StringTable.GetString2(908891667)), CultureResources.GetString(StringTable.GetString2(908906405)), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
            {
                return DeviceTreeNode.Cancelled;
            }
        }

        sql = SqlCommandBuilder.BuildDeleteSQLCommand(node.TableName, filter.ToString());
        DBMgr.ModifyData(_command, sql);
        foreach (object[] row in rows)
        {
            // Each deleted row's index, unboxed with (int), is passed to DeleteDeviceRow.
            DeviceSqlHelper.DeleteDeviceRow(_panelId, type, (int)row[0], _command);
        }

        return DeviceTreeNode.Removed;
    }

    /// <summary>
    /// Deletes the links of one output on a separate command; with lookup true the given id is
    /// first translated through a single-value table lookup, and that result is unboxed with (int).
    /// </summary>
    private void DeleteOutputLinks(int outputId, bool lookup)
    {
        if (lookup)
        {
            outputId = (int)DBMgr.GetSingleValueFromTable(_command, StringTable.GetString2(908904485), StringTable.GetString2(908891929), outputId, StringTable.GetString2(908904359));
        }

        using (IDbCommand command = _command.Connection.CreateCommand())
        {
            command.CommandText = StringTable.GetString2(908891948);
            IDbDataParameter panelParameter = command.CreateParameter();
            panelParameter.ParameterName = StringTable.GetString2(908904148);
            panelParameter.DbType        = DbType.Int32;
            panelParameter.Value         = _panelId;
            command.Parameters.Add(panelParameter);
            IDbDataParameter outputParameter = command.CreateParameter();
            outputParameter.ParameterName = StringTable.GetString2(908890266);
            outputParameter.DbType        = DbType.Int32;
            outputParameter.Value         = outputId;
            command.Parameters.Add(outputParameter);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Returns the first location of the requested kind; with no match, or no locations at all, it
    /// returns false with a zeroed location.
    /// </summary>
    private bool TryGetLocation(ZENBEZADevices type, ELocation where, out DeviceLocation location)
    {
        DeviceLocation[] locations = GetLocations(type);
        if (locations != null)
        {
            foreach (DeviceLocation candidate in locations)
            {
                if (candidate.Location == where)
                {
                    location = candidate;
                    return true;
                }
            }
        }

        location = new DeviceLocation(where, 0, 0, 0, 0);
        return false;
    }

    /// <summary>
    /// Maps the page name to a page kind for the fob report; this mapping is separate from the one
    /// in the page-building Process, so changes to page handling need both updated. Unhandled pages
    /// return null.
    /// </summary>
    private List<ReportItem> GetFobReport(string page, int panelId, int deviceId, XmlPropertyParser parser, TypeEditorClass types)
    {
        DgpPageKind kind;
        if (page == StringTable.GetString2(908918321) || page == StringTable.GetString2(908918735))
        {
            kind = DgpPageKind.Standard;
        }
        else if (page == StringTable.GetString2(908918671) || page == StringTable.GetString2(908918608))
        {
            kind = DgpPageKind.Wireless;
        }
        else if (page == StringTable.GetString2(908918680))
        {
            kind = DgpPageKind.Repeater;
        }
        else
        {
            return null;
        }

        PropertyBuilder builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPFob, deviceId, _command, parser, _typeMaker, panelId, types).GetPropertyBuilder();
        var items = new List<ReportItem>();
        builder.GetPropertyValues(items);
        return items;
    }

    /// <summary>
    /// Same page mapping as the fob report, producing zone property values instead.
    /// </summary>
    private List<ReportItem> GetZoneReport(string page, int panelId, int deviceId, XmlPropertyParser parser, TypeEditorClass types)
    {
        DgpPageKind kind;
        if (page == StringTable.GetString2(908918321) || page == StringTable.GetString2(908918735))
        {
            kind = DgpPageKind.Standard;
        }
        else if (page == StringTable.GetString2(908918671) || page == StringTable.GetString2(908918608))
        {
            kind = DgpPageKind.Wireless;
        }
        else if (page == StringTable.GetString2(908918680))
        {
            kind = DgpPageKind.Repeater;
        }
        else
        {
            return null;
        }

        PropertyBuilder builder = DgpPropertyGridFactory.Create(_failureLog, kind, DgpFeature.DGPZone, deviceId, _command, parser, _typeMaker, panelId, types).GetPropertyBuilder();
        var items = new List<ReportItem>();
        builder.GetPropertyValues(items);
        return items;
    }

    /// <summary>
    /// Reads one panel column by formatting its name and the panel id into SQL; it returns the
    /// first value, which may be DBNull, or null when there are no rows.
    /// </summary>
    private static object GetPanelValue(IDbCommand command, int panelId, string column)
    {
        string sql = string.Format(StringTable.GetString2(908890280), column, panelId);
        ArrayList values = DBMgr.GetSingleValuesArray(command, sql);
        if (values.Count > 0)
        {
            return values[0];
        }

        return null;
    }

    private static string NormalizeAddress(string address)
    {
        if (string.IsNullOrEmpty(address))
        {
            return string.Empty;
        }

        var builder = new StringBuilder();
        foreach (string part in address.Split('.'))
        {
            if (builder.Length > 0)
            {
                builder.Append('.');
            }

            byte number;
            if (byte.TryParse(part, out number))
            {
                builder.Append(number);
            }
            else
            {
                builder.Append(part);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Runs each rule's query with every parameter slot set to the same value, then compares the
    /// result with rule.result by the rule's relation. The first rule that matches returns its
    /// localized text as the error; null means every rule passed.
    /// </summary>
    private string CheckRules(List<ValidationRule> rules, object value)
    {
        if (rules == null)
        {
            return null;
        }

        foreach (ValidationRule rule in rules)
        {
            string sql = rule.sql;
            int count = SqlCommandBuilder.IsStrOfParamType(sql);
            if (count != 0)
            {
                var args = new object[count];
                for (int i = 0; i < args.Length; i++)
                {
                    args[i] = value;
                }

                SqlCommandBuilder.SetParams(ref sql, args);
            }

            ArrayList results = DBMgr.GetSingleValuesArray(_command, sql);

            switch (rule.relation)
            {
            // Equal, GreaterThan and LessThan compare the number of rows returned, not their
            // values: an Equal rule with result 0 and an empty query reports its text.
            case CompSign.Equal:
                if (results.Count == rule.result)
                {
                    return CultureResources.GetString(rule.text);
                }

                break;

            case CompSign.GreaterThan:
                if (results.Count > rule.result)
                {
                    return CultureResources.GetString(rule.text);
                }

                break;

            case CompSign.LessThan:
                if (results.Count < rule.result)
                {
                    return CultureResources.GetString(rule.text);
                }

                break;

            case CompSign.Text:
                // Text compares the first row's value with rule.result as strings, ignoring case.
                if (results[0].ToString().Equals(rule.result.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return CultureResources.GetString(rule.text);
                }

                break;

            case CompSign.Format:
                // Format reports the error when any returned value fails the check chosen by
                // rule.result; no returned values means the rule passes.
                foreach (object item in results)
                {
                    if (!GetRuleCheck(rule.result)(item))
                    {
                        return CultureResources.GetString(rule.text);
                    }
                }

                break;
            }
        }

        return null;
    }

    /// <summary>
    /// Expected value 0 checks for an IPv4 address; any other value, or null, picks Reject, which
    /// fails every value.
    /// </summary>
    private static Predicate<object> GetRuleCheck(int? expected)
    {
        if (expected.HasValue && expected.GetValueOrDefault() == 0)
        {
            return new Predicate<object>(IsIpAddress);
        }

        return new Predicate<object>(Reject);
    }

    private static bool Reject(object value)
    {
        return false;
    }

    private static bool IsIpAddress(object value)
    {
        string text = value.ToString();
        System.Net.IPAddress address;
        if (System.Net.IPAddress.TryParse(text.TrimEnd(), out address) && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
        {
            string normalized = address.ToString();
            return StringComparer.InvariantCultureIgnoreCase.Equals(text, normalized);
        }

        return false;
    }

    /// <summary>
    /// Builds the location choices for a device type, keyed by display text. Panel, onboard,
    /// wireless and virtual locations get one entry each, while DGP and expander locations get one
    /// entry per device number. Type names parse ignoring case; a failed parse is logged and
    /// returns null.
    /// </summary>
    private Dictionary<string, DeviceLocation> BuildLocations(TTreeDeviceData device, int panelId, bool showAll, TTreeDeviceData dgpNode, TTreeDeviceData expanderNode)
    {
        ZENBEZADevices type;
        // Onboard and wireless labels stay empty for types other than Zone, Input, Output and
        // Trigger.
        string onboardLabel = string.Empty;
        string wirelessLabel = string.Empty;
        try
        {
            type = (ZENBEZADevices)Enum.Parse(typeof(ZENBEZADevices), device.DevType, true);
            switch (type)
            {
            case ZENBEZADevices.Zone:
            case ZENBEZADevices.Input:
                onboardLabel = CultureResources.GetString(StringTable.GetString2(908904658));
                wirelessLabel = CultureResources.GetString(StringTable.GetString2(908904672));
                break;

            case ZENBEZADevices.Output:
            case ZENBEZADevices.Trigger:
                onboardLabel = CultureResources.GetString(StringTable.GetString2(908904576));
                wirelessLabel = CultureResources.GetString(StringTable.GetString2(908904606));
                break;
            }
        }
        catch (Exception ex)
        {
            if (_failureLog.LogOn)
            {
                _failureLog.Write(string.Format(StringTable.GetString2(908890214), device, panelId, showAll, dgpNode, expanderNode, ex));
            }

            return null;
        }

        DeviceLocation[] locations = GetLocations(type);
        Func<int, bool> filter;
        if (!_resolver.TryResolve(type, out filter))
        {
            filter = null;
        }

        var result = new Dictionary<string, DeviceLocation>();
        // Dictionary.Add throws when two entries end up with the same key, such as two locations
        // of one kind.
        foreach (DeviceLocation location in locations)
        {
            switch (location.Location)
            {
            case ELocation.Panel:
                result.Add(CultureResources.GetString(StringTable.GetString2(908904573)), new DeviceLocation(ELocation.Panel, 0, location.ItemsCount, location.StartGlobalNo, 0));
                break;

            case ELocation.Onboard:
                result.Add(onboardLabel, new DeviceLocation(ELocation.Onboard, 0, location.ItemsCount, location.StartGlobalNo, 0));
                break;

            case ELocation.Wireless:
                result.Add(wirelessLabel, new DeviceLocation(ELocation.Wireless, 0, location.ItemsCount, location.StartGlobalNo, 0));
                break;

            case ELocation.Dgp:
                AddDgpLocations(result, filter, location, showAll, dgpNode, panelId);
                break;

            case ELocation.Expander:
                AddExpanderLocations(result, location, showAll, expanderNode, panelId);
                break;

            case ELocation.Virtual:
                // Virtual locations are listed only when they hold at least one item.
                if (location.ItemsCount > 0)
                {
                    result.Add(Resources2.GetGroundFault(), new DeviceLocation(ELocation.Virtual, 0, location.ItemsCount, location.StartGlobalNo, 0));
                }

                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Adds one entry per DGP number from 1 to the location's DeviceNo, using each DGP's
    /// description when a row exists. With a filter, the query also reads a third column and rows
    /// the filter rejects count as missing. Missing numbers are still listed when showAll is true.
    /// </summary>
    private void AddDgpLocations(IDictionary<string, DeviceLocation> result, Func<int, bool> filter, DeviceLocation location, bool showAll, TTreeDeviceData node, int panelId)
    {
        var where = new StringBuilder();
        where.Append(node.PanelField);
        where.Append(StringTable.GetString2(908905569));
        where.Append(panelId.ToString());
        string columns = filter != null ?
            string.Format(StringTable.GetString2(908890593), node.IndexField, node.DescrField, StringTable.GetString2(908906447)) :
            string.Format(StringTable.GetString2(908890576), node.IndexField, node.DescrField);
        string sql = SqlCommandBuilder.BuildSelectSQLCommand(node.TableName, columns, where.ToString(), node.IndexField);
        List<object[]> rows = DBMgr.GetArray(_command, sql);
        for (int number = 1; number <= location.DeviceNo; number++)
        {
            bool found = false;
            string description = string.Empty;
            foreach (object[] row in rows)
            {
                int rowNumber = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
                if (number == rowNumber)
                {
                    if (filter == null || filter(Convert.ToInt32(row[2])))
                    {
                        found = true;
                        description = row[1].ToString();
                        break;
                    }
                }
            }

            if (found || showAll)
            {
                // Each entry's starting global number follows the deletion range formula: number 3
                // with ItemsCount 8 and StartGlobalNo 17 starts at 33.
                var item = new DeviceLocation(ELocation.Dgp, number, location.ItemsCount, location.StartGlobalNo + (number - 1) * location.ItemsCount, 0);
                string key = CultureResources.Format(StringTable.GetString2(908904465), number, description);
                result.Add(key, item);
            }
        }
    }

    /// <summary>
    /// Same numbering as AddDgpLocations for expanders, without a type filter.
    /// </summary>
    private void AddExpanderLocations(IDictionary<string, DeviceLocation> result, DeviceLocation location, bool showAll, TTreeDeviceData node, int panelId)
    {
        var where = new StringBuilder();
        where.Append(node.PanelField);
        where.Append(StringTable.GetString2(908905569));
        where.Append(panelId.ToString());
        string sql = SqlCommandBuilder.BuildSelectSQLCommand(node.TableName, node.IndexField + StringTable.GetString2(908890621) + node.DescrField, where.ToString(), node.IndexField);
        List<object[]> rows = DBMgr.GetArray(_command, sql);
        for (int number = 1; number <= location.DeviceNo; number++)
        {
            string description = string.Empty;
            bool found = false;
            foreach (object[] row in rows)
            {
                int rowNumber = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
                if (number == rowNumber)
                {
                    found = true;
                    description = row[1].ToString();
                    break;
                }
            }

            if (found || showAll)
            {
                var item = new DeviceLocation(ELocation.Expander, number, location.ItemsCount, location.StartGlobalNo + (number - 1) * location.ItemsCount, 0);
                string key = CultureResources.Format(StringTable.GetString2(908904489), number, description);
                result.Add(key, item);
            }
        }
    }

    /// <summary>
    /// Accepts every name; used as the tree definition's node filter.
    /// </summary>
    private bool AcceptAll(string name)
    {
        return true;
    }

    /// <summary>
    /// Runs one statement keyed by _panelId on the shared command.
    /// </summary>
    public void ClearCommandRecords()
    {
        _command.CommandText = StringTable.GetString2(908890500);
        _command.Parameters.Clear();
        _command.AddParameter(StringTable.GetString2(908890857), DbType.Int32).Value = _panelId;
        _command.ExecuteNonQuery();
    }
    #endregion

    [Serializable]
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Delegates created on first use by ?? in the callers and then reused; Instance supplies
        /// the methods they are bound to.
        /// </summary>
        public static Predicate<byte> ByteMatcher;
        public static Func<Triple<int>, int> CountGetterOne;
        public static Func<Triple<int>, int> CountGetterTwo;
        public static Func<Triple<int>, int> CountGetterThree;
        public static Predicate<int> IntMatcher;
        public static readonly DelegateCache Instance = new DelegateCache();
    }

    private sealed partial class RowContext
    {
        /// <summary>
        /// Filled by the DGP type-change path: itemIndex receives the linked id through out before
        /// Apply is handed to the device callback.
        /// </summary>
        public DeviceConfigurator owner;
        public int itemIndex;
    }

    private sealed partial class EditorContext
    {
        /// <summary>
        /// panelIndex holds the DGP id used for the door editor's row lookups and its refresh
        /// action.
        /// </summary>
        public int panelIndex;
        public DeviceConfigurator owner;
    }
}
