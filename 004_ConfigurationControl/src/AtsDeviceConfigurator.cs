/*
 * Backs the configuration editor for one ATS panel. It maps editor keys to editor types, checks
 * and rewrites property edits per device type, and fills new user and door records. It builds
 * extra property pages, reports and location lists, and cascades deletes into dependent rows.
 * Initialize must run before the other instance methods, because it supplies the shared _dbCmd,
 * the parsers and the editor handler. Most helpers overwrite _dbCmd's CommandText and Parameters,
 * so calls on it must not overlap. Code that keeps a reader open while writing creates its own
 * command from _dbCmd.Connection. The panel id is resolved once in the constructor and filters
 * nearly every query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.ConfigurationControl.Schedules.Entities;
using BraleNix.ConfigurationControl.UIEditors;
using BraleNix.Utilities;
using BraleNix.Utilities.common;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using Action = System.Action;

internal sealed partial class AtsDeviceConfigurator : IDeviceConfigurator
{
  /// <summary>
  /// Fixed device-type values used as switch labels, dictionary keys and, through ToString, as the
  /// names compared with devType strings. Because these are const casts of enum values, ToString
  /// yields the ATSDevices member name for that value.
  /// </summary>
  private const ATSDevices ZoneDevice = (ATSDevices)0;
  private const ATSDevices AreaDevice = (ATSDevices)2;
  private const ATSDevices DgpDevice = (ATSDevices)3;
  private const ATSDevices PanelDevice = (ATSDevices)8;
  private const ATSDevices RasDevice = (ATSDevices)9;
  private const ATSDevices TimerDevice = (ATSDevices)10;
  private const ATSDevices OutputDevice = (ATSDevices)14;
  private const ATSDevices UserDevice = (ATSDevices)16;
  private const ATSDevices ExpanderDevice = (ATSDevices)25;
  private const ATSDevices WirelessDevice = (ATSDevices)26;
  private const ATSDevices GroupDevice = (ATSDevices)35;
  private const ATSDevices DoorDevice = (ATSDevices)36;
  private const ATSDevices ScheduleDevice = (ATSDevices)38;
  private const ATSDevices LiftDevice = (ATSDevices)41;
  private const ATSDevices RegionDevice = (ATSDevices)48;

  /// <summary>
  /// Location kinds of a DeviceLocation. BuildLocations switches on them, and LocationNameFormats
  /// keys its name patterns by them.
  /// </summary>
  private const ELocation PanelLocation = (ELocation)0;
  private const ELocation BusLocation = (ELocation)1;
  private const ELocation DgpLocation = (ELocation)2;
  private const ELocation RasLocation = (ELocation)3;

  /// <summary>
  /// Comparison modes of a ValidationRule. CheckRules switches on rule.relation against these to
  /// decide how the returned row count or values are tested against rule.result.
  /// </summary>
  private const CompSign RuleLess = (CompSign)0;
  private const CompSign RuleEqual = (CompSign)1;
  private const CompSign RuleGreater = (CompSign)2;
  private const CompSign RuleTextEqual = (CompSign)3;
  private const CompSign RuleEachMatches = (CompSign)4;

  /// <summary>
  /// Link kinds passed to DeleteLinkedRows. Each is also the kind recorded by RegisterDeletion, and
  /// the kind decides how the deleted item number is encoded.
  /// </summary>
  private const CDC4Devices DoorLinkKind = (CDC4Devices)2;
  private const CDC4Devices ReaderLinkKind = (CDC4Devices)15;
  private const CDC4Devices FirstOutputLinkKind = (CDC4Devices)21;
  private const CDC4Devices SecondOutputLinkKind = (CDC4Devices)22;

  /// <summary>
  /// Shared command set by Initialize. Helpers replace its CommandText and clear or add Parameters
  /// before each use, so a helper called while a reader from this command is open would disturb it.
  /// That is why several methods first copy reader results into a list.
  /// </summary>
  private IDbCommand _dbCmd;
  private TypeMaker _typeMaker;
  /// <summary>
  /// Comes from the context in the constructor. Initialize's panelId argument is not stored, so
  /// every query here filters by this value.
  /// </summary>
  private readonly int _panelId;
  private XmlPropertyParser _propertyParser;
  private TypeEditorClass _editorsHandler;
  private XmlLocationParser _locationParser;
  private ATS1000DeviceTreeDef _deviceTreeDef;
  /// <summary>
  /// Optional text resolver from SetTextResolver. It is passed only to the
  /// SensorEditorFactory.Create calls for assigned outputs and region configuration.
  /// </summary>
  private Func<string, string> _textResolver;
  /// <summary>
  /// Host callback set by SetDoorControllerHandler. ValidatePropertyChange invokes it with a door
  /// record id and a deferred action that deletes that door controller's data, so the host decides
  /// whether and when the deletion runs.
  /// </summary>
  private Action<int, Action> _doorControllerChanged;
  private readonly IServiceProvider _serviceProvider;
  private readonly IUdPocketCipher _pocketCipher;
  private readonly IUdFailureLog _failureLog;

  /// <summary>
  /// Resolves the failure log, cipher and device identifier once. Resolve failures surface here,
  /// before any other member can run.
  /// </summary>
  public AtsDeviceConfigurator(IServiceProvider serviceProvider)
  {
    _serviceProvider = serviceProvider;
    _failureLog = serviceProvider.Resolve<IUdFailureLog>();
    _pocketCipher = serviceProvider.Resolve<IUdPocketCipher>();
    _panelId = serviceProvider.Resolve<IUdContextInfo>().DeviceIdentifier;
  }

  /// <summary>
  /// Editor key to editor type table, handed to TypeEditorClass in Initialize. Two keys lead to
  /// HexValueEditor. Because a collection initializer calls Add, a duplicate key would throw while
  /// the type initializes, so every key must stay distinct.
  /// </summary>
  private static readonly Dictionary<string, Type> EditorClasses = new Dictionary<string, Type>
  {
    { StringTable.Get(-1942048773), typeof(EventRecordEditor) },
    { StringTable.Get(-1942048786), typeof(UIDropDownDeviceSelector) },
    { StringTable.Get(-1942048817), typeof(ScheduleEditor) },
    { StringTable.Get(-1942048855), typeof(NamedComponentBase) },
    { StringTable.Get(-1942048885), typeof(FunctionDisplayEditor) },
    { StringTable.Get(-1942048902), typeof(ComboListEditor) },
    { StringTable.Get(-1942048944), typeof(AreaListEditor) },
    { StringTable.Get(-1942048947), typeof(TrackBarTypeEditor) },
    { StringTable.Get(-1942048988), typeof(TrackBarTypeEditorClear) },
    { StringTable.Get(-1942049022), typeof(KeypadSelectorEditor) },
    { StringTable.Get(-1942049028), typeof(InputSelectorEditor) },
    { StringTable.Get(-1942049070), typeof(EventFilterEditor) },
    { StringTable.Get(-1942049099), typeof(SlotSelectorEditor) },
    { StringTable.Get(-1942049132), typeof(MinutesConverter) },
    { StringTable.Get(-1942049143), typeof(UserGroupEditor) },
    { StringTable.Get(-1942049179), typeof(UserSelectorEditor) },
    { StringTable.Get(-1942049188), typeof(NameListConverter) },
    { StringTable.Get(-1942049224), typeof(HexValueEditor) },
    { StringTable.Get(-1942049263), typeof(DurationConverter) },
    { StringTable.Get(-1942049268), typeof(HostNameValidator) },
    { StringTable.Get(-1942050335), typeof(BitMaskEditor) },
    { StringTable.Get(-1942050337), typeof(UpperCaseConverter) },
    { StringTable.Get(-1942050399), typeof(DeviceListEditor) },
    { StringTable.Get(-1942050403), typeof(BooleanListConverter) },
    { StringTable.Get(-1942050434), typeof(DefaultTitleProvider) },
    { StringTable.Get(-1942050465), typeof(BitFlagsEditor) },
    { StringTable.Get(-1942050499), typeof(DateConverter) },
    { StringTable.Get(-1942050539), typeof(DateEditor) },
    { StringTable.Get(-1942050552), typeof(InputModeEditor) },
    { StringTable.Get(-1942050582), typeof(SlotListEditor) },
    { StringTable.Get(-1942050613), typeof(AddressEditor) },
    { StringTable.Get(-1942050652), typeof(DefaultNameProvider) },
    { StringTable.Get(-1942050681), typeof(SlotMaskEditor) },
    { StringTable.Get(-1942050718), typeof(DeviceMaskEditor) },
    { StringTable.Get(-1942050722), typeof(FieldListEditor) },
    { StringTable.Get(-1942050761), typeof(PhoneNumberEditor) },
    { StringTable.Get(-1942050799), typeof(DeviceNameEditor) },
    { StringTable.Get(-1942050803), typeof(OutputEditors.PrimaryOutputEditor) },
    { StringTable.Get(-1942049817), typeof(OutputEditors.OutputListEditor) },
    { StringTable.Get(-1942049855), typeof(OutputEditors.SecondaryOutputEditor) },
    { StringTable.Get(-1942049864), typeof(OutputEditors.OutputGroupEditor) },
    { StringTable.Get(-1942049896), typeof(InputEditors.ZoneNumberEditor) },
    { StringTable.Get(-1942049932), typeof(InputEditors.ZoneListEditor) },
    { StringTable.Get(-1942049965), typeof(InputEditors.ZoneGroupEditor) },
    { StringTable.Get(-1942049969), typeof(InputEditors.ZoneTypeEditor) },
    { StringTable.Get(-1942050032), typeof(InputEditors.ZoneAreaEditor) },
    { StringTable.Get(-1942050062), typeof(InputEditors.ZoneModeEditor) },
    { StringTable.Get(-1942050091), typeof(InputEditors.ZoneFlagsEditor) },
    { StringTable.Get(-1942050121), typeof(DevicePairEditor) },
    { StringTable.Get(-1942050158), typeof(InputGroupEditor) },
    { StringTable.Get(-1942050168), typeof(UserRightsEditor) },
    { StringTable.Get(-1942050207), typeof(ReaderEditors.ReaderListEditor) },
    { StringTable.Get(-1942050209), typeof(ReaderEditors.ReaderSlotEditor) },
    { StringTable.Get(-1942050250), typeof(ReaderEditors.ReaderModeEditor) },
    { StringTable.Get(-1942050258), typeof(InputLinkEditor) },
    { StringTable.Get(-1942050291), typeof(EventTypeEditor) },
    { StringTable.Get(-1942051345), typeof(UIFourDoorSettingsEditor) },
    { StringTable.Get(-1942051380), typeof(UIFourDoorDgpSettingsEditor) },
    { StringTable.Get(-1942051410), typeof(LocationEditor) },
    { StringTable.Get(-1942051448), typeof(DeviceDataEditor) },
    { StringTable.Get(-1942051483), typeof(UIDCOnboardEthernet) },
    { StringTable.Get(-1942051489), typeof(TimeEditor) },
    { StringTable.Get(-1942051526), typeof(UIDCTimeZone) },
    { StringTable.Get(-1942051537), typeof(UIDCRegion) },
    { StringTable.Get(-1942051554), typeof(InputAreaEditor) },
    { StringTable.Get(-1942051587), typeof(UIDCNACLocationEditorWithOnboard) },
    { StringTable.Get(-1942051646), typeof(UIDCFloorGroup) },
    { StringTable.Get(-1942051655), typeof(UserCodeEditor) },
    { StringTable.Get(-1942051692), typeof(BitSelectionEditor) },
    { StringTable.Get(-1942051722), typeof(ZoneSelectorEditor) },
    { StringTable.Get(-1942051757), typeof(ScheduleListEditor) },
    { StringTable.Get(-1942051765), typeof(SlotNumberEditor) },
    { StringTable.Get(-1942051782), typeof(MinSecTypeEditor) },
    { StringTable.Get(-1942051821), typeof(HourMinSecTypeEditor) },
    { StringTable.Get(-1942051828), typeof(HourMinTypeEditor) },
    { StringTable.Get(-1942050844), typeof(HexValueEditor) },
    { StringTable.Get(-1942050879), typeof(MinSecTypeEditorTP) },
    { StringTable.Get(-1942050888), typeof(HourMinSecTypeEditorTP) },
    { StringTable.Get(-1942050921), typeof(HourMinTypeEditorTP) }
  };

  /// <summary>
  /// Name patterns per location kind, used by GetNewItemName with the location's DeviceNo and the
  /// item number as format arguments. A location kind missing here makes GetNewItemName return
  /// null.
  /// </summary>
  private static IDictionary<ELocation, string> LocationNameFormats = new Dictionary<ELocation, string>
  {
    { PanelLocation, StringTable.Get(-1942050959) },
    { BusLocation, StringTable.Get(-1942050948) },
    { DgpLocation, StringTable.Get(-1942050965) },
    { RasLocation, StringTable.Get(-1942050984) }
  };

  /// <summary>
  /// Key into _locationParser for each device type that has placement locations. GetLocations
  /// returns null for any type not listed, and TryGetLocation then reports no location.
  /// </summary>
  private static IDictionary<ATSDevices, string> DeviceLocationKeys = new Dictionary<ATSDevices, string>
  {
    { ZoneDevice, StringTable.Get(-1942056481) },
    { OutputDevice, StringTable.Get(-1942056504) },
    { ExpanderDevice, StringTable.Get(-1942056572) },
    { WirelessDevice, StringTable.Get(-1942056521) },
    { DoorDevice, StringTable.Get(-1942056559) },
    { RasDevice, StringTable.Get(-1942056550) },
    { LiftDevice, StringTable.Get(-1942056542) }
  };

  /// <summary>
  /// Controller class filters per device type. When a type has a filter, AddControllerLocations
  /// also selects the class column and lists only controllers whose class passes; other types list
  /// every controller row.
  /// </summary>
  private static IDictionary<ATSDevices, Func<int, bool>> DeviceTypeFilters = new Dictionary<ATSDevices, Func<int, bool>>
  {
    { ExpanderDevice, IsExpanderClass },
    { WirelessDevice, IsWirelessClass },
    { DoorDevice, IsDoorClass },
    { LiftDevice, IsLiftClass }
  };

  /// <summary>
  /// New values of the RAS property that must not clear the device reference. Only values outside
  /// this list trigger ClearDeviceReference in ValidatePropertyChange.
  /// </summary>
  private static readonly List<string> ReservedValues = new List<string>
  {
    StringTable.Get(-1942050999),
    StringTable.Get(-1942051017),
    StringTable.Get(-1942051035),
    StringTable.Get(-1942051053),
    StringTable.Get(-1942051071),
    StringTable.Get(-1942051057)
  };

  public void SetTextResolver(Func<string, string> textResolver)
  {
    _textResolver = textResolver;
  }

  public void SetDoorControllerHandler(Action<int, Action> handler)
  {
    // The stored handler is only read in the DGP class branch of ValidatePropertyChange, through a
    // null-conditional call, so an unset handler simply skips the notification.
    _doorControllerChanged = handler;
  }

  private IUdFailureLog GetFailureLog()
  {
    return _failureLog;
  }

  /// <summary>
  /// Modal error box with a localized caption and no owner window. The validation methods call it
  /// just before returning false.
  /// </summary>
  private static void ShowError(string message)
  {
    MessageBox.Show(null, message, CultureResources.GetString(StringTable.Get(-1942058599)),
      MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
  }

  /// <summary>
  /// Post-creation hook for freshly added devices. The type string is parsed into ATSDevices; a
  /// name that does not parse is logged when logging is on and then ignored. Only user and door
  /// devices get follow-up work, and other types fall through the switch untouched.
  /// </summary>
  public void AfterDevicesAdded(TTreeDeviceData device, List<int> ids, int areaValue, int limit)
  {
    ATSDevices deviceType;
    try
    {
      deviceType = (ATSDevices)Enum.Parse(typeof(ATSDevices), device.DevType);
    }
    catch (Exception ex)
    {
      if (GetFailureLog().LogOn)
        GetFailureLog().Write(string.Format(StringTable.Get(-1942051075), device, ids, areaValue, limit, ex));
      return;
    }

    switch (deviceType)
    {
      case UserDevice:
        InitializeUserCodes(device, ids, areaValue, limit);
        return;
      case DoorDevice:
        InitializeDoorControllers(device, ids);
        return;
    }
  }

  /// <summary>
  /// Stores the collaborators every other method relies on and creates a fresh TypeEditorClass from
  /// EditorClasses. The same handler is returned to the caller and kept for the PropertyBuilders
  /// and sensor editors built later, so both sides share one editor registry.
  /// </summary>
  public TypeEditorClass Initialize(IDbCommand dbCmd, TypeMaker typeMaker, int panelId, XmlPropertyParser propertyParser, XmlLocationParser locationParser)
  {
    _dbCmd = dbCmd;
    _typeMaker = typeMaker;
    _propertyParser = propertyParser;
    _locationParser = locationParser;
    _editorsHandler = new TypeEditorClass(EditorClasses, _serviceProvider);
    return _editorsHandler;
  }

  public IUdCustomReportsProvider CreateCustomReportsProvider(IUdContext context)
  {
    return new CustomReportsProvider(context);
  }

  /// <summary>
  /// Maps a code length in digits to the capacity that ValidatePropertyChange compares the stored
  /// code count against. For example, 6 digits gives 100000. Lengths outside 4 to 10 throw
  /// ArgumentException, which ValidatePropertyChange does not catch.
  /// </summary>
  private static int GetCodeCapacity(int digits)
  {
    switch (digits)
    {
      case 4: return 1000;
      case 5: return 10000;
      case 6: return 100000;
      case 7: return 1000000;
      case 8: return 10000000;
      case 9: return 100000000;
      case 10: return 1000000000;
      default: throw new ArgumentException();
    }
  }

  /// <summary>
  /// Gatekeeper for a grid edit. It returns false to refuse the change and may replace newValue
  /// with the form to store (DBNull, an empty string or the stored card text). The user and
  /// schedule branches exclude each other. The RAS, door, DGP and timer checks that follow run
  /// independently, and some of them write to the database before returning true.
  /// </summary>
  public bool ValidatePropertyChange(PropertySpecDescriptor descriptor, object oldValue, ref object newValue, IList<long> ids, string devType, EditOrigin origin)
  {
    if (devType.Equals(UserDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
    {
      if (descriptor.GetPropId.Equals(StringTable.Get(-1942051215), StringComparison.OrdinalIgnoreCase))
      {
        // A null edit is treated as an empty code, so the empty-code rule below handles it.
        string code = newValue != null ? newValue.ToString() : string.Empty;
        // On panels whose protocol is 3000 or higher, an empty code clears the field: DBNull is
        // written through the descriptor and accepted at once. On legacy panels an empty code
        // falls through to the length check, which refuses it unless the panel code length is 0.
        if (string.IsNullOrEmpty(code) && !IsLegacyProtocol())
        {
          newValue = DBNull.Value;
          ((System.ComponentModel.PropertyDescriptor)descriptor).SetValue(null, DBNull.Value);
          return true;
        }
        // Codes must be unique per user, so an edit applied to several selected users at once is
        // refused before any lookup.
        if (ids.Count > 1)
        {
          ShowError(CultureResources.GetString(StringTable.Get(-1942051202)));
          return false;
        }
        // Both panel settings are unboxed straight to int. GetPanelValue returns null when no
        // panel row exists, so a missing panel row ends the check with an exception.
        int codeField = (int)GetPanelValue(_dbCmd, _panelId, StringTable.Get(-1942051244));
        int codeLength = (int)GetPanelValue(_dbCmd, _panelId, StringTable.Get(-1942051257));
        if (code.Length != codeLength)
        {
          ShowError(string.Format(CultureResources.GetString(StringTable.Get(-1942051269)), codeLength));
          return false;
        }
        // The uniqueness test passes ids[0] as the record being edited, so the user's own current
        // code does not count as a clash.
        if (!FieldWriter.IsUserCodeFree(_pocketCipher, code, _panelId, codeField, ids[0], _dbCmd.Connection, null))
        {
          ShowError(CultureResources.GetString(StringTable.Get(-1942051310)));
          return false;
        }
        // Capacity check against the number of codes already stored. With codeLength 5,
        // GetCodeCapacity gives 10000, so once 10000 codes exist any further code change is
        // refused.
        if (FieldWriter.CountUserCodes(_pocketCipher, _panelId, _dbCmd.Connection) >= GetCodeCapacity(codeLength))
        {
          ShowError(Defaults.CodeCapacityExceededMessage());
          return false;
        }
      }
      else if (descriptor.GetPropId.Equals(StringTable.Get(-1942051323), StringComparison.OrdinalIgnoreCase))
      {
        if (ids.Count > 1)
        {
          ShowError(CultureResources.GetString(StringTable.Get(-1942051202)));
          return false;
        }
        int codeField = (int)GetPanelValue(_dbCmd, _panelId, StringTable.Get(-1942051244));
        int codeLength = (int)GetPanelValue(_dbCmd, _panelId, StringTable.Get(-1942051257));
        if (newValue.ToString().Length != codeLength)
        {
          ShowError(string.Format(CultureResources.GetString(StringTable.Get(-1942051269)), codeLength));
          return false;
        }
        if (!FieldWriter.IsDuressCodeFree(_pocketCipher, newValue.ToString(), _panelId, codeField, ids[0], _dbCmd.Connection, null))
        {
          ShowError(CultureResources.GetString(StringTable.Get(-1942051310)));
          return false;
        }
      }
      else if (descriptor.GetPropId.Equals(StringTable.Get(-1942052364), StringComparison.InvariantCultureIgnoreCase))
      {
        // The card text is parsed into bytes. If every byte passes IsEmptyCardByte, the card is
        // cleared by storing an empty string, and this is accepted even for a multi-user
        // selection.
        string cardText = newValue != null ? newValue.ToString() : string.Empty;
        byte[] card = CardDataConverter.Parse(cardText);
        if (Array.TrueForAll(card, IsEmptyCardByte))
        {
          newValue = string.Empty;
          ((System.ComponentModel.PropertyDescriptor)descriptor).SetValue(null, newValue);
          return true;
        }
        if (ids.Count > 1)
        {
          ShowError(CultureResources.GetString(StringTable.Get(-1942052380)));
          return false;
        }
        // Cards are checked and stored in format 0, while the user sees PresentationFormat. When
        // the typed text differs from the presentation rendering of the same bytes, the user
        // confirms the reinterpretation, shown with the format's enum name, and Cancel refuses the
        // edit. On acceptance newValue becomes the stored form.
        string storedCard = CardDataConverter.ToString(0, card);
        if (SlotChecker.IsCardInUse(storedCard, _panelId, _dbCmd.Connection))
        {
          ShowError(CultureResources.GetString(StringTable.Get(-1942052387)));
          return false;
        }
        string shownCard = CardDataConverter.ToString(CardDataConverter.PresentationFormat, card);
        if (cardText != shownCard)
        {
          string formatName = Enum.GetName(_serviceProvider.Resolve<TypeMaker>().GetDefType(StringTable.Get(-1942052430)), CardDataConverter.PresentationFormat);
          if (MessageBox.Show(string.Format(Defaults.CardFormatConfirmationFormat(), cardText, shownCard, formatName),
                Defaults.WarningCaption(), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
            return false;
        }
        newValue = storedCard;
      }
    }
    else if (devType.Equals(ScheduleDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
    {
      // Schedule branch: the schedule id comes from the first key in the descriptor's property
      // bag, and the loaded schedule feeds the overlap, consistency and usage validators below.
      int scheduleId = (int)descriptor.pBag.AdditionlData.keyValuesList[0];
      Schedule schedule = ScheduleRepository.LoadSchedule(GetFailureLog(), _dbCmd, scheduleId);

      // Date range check, built with IsEnabled false. Its Validate result alone decides rejection,
      // and each validator is disposed by its using block.
      EditRequest dateRequest = new EditRequest();
      dateRequest.SetCommand(_dbCmd);
      dateRequest.SetName(descriptor.GetPropId);
      dateRequest.SetTitle(StringTable.Get(-1942052463));
      dateRequest.SetCaption(StringTable.Get(-1942052479));
      dateRequest.SetRecordId((int)ids[0]);
      dateRequest.SetDescription(StringTable.Get(-1942052493));
      dateRequest.SetNote(StringTable.Get(-1942052511));
      dateRequest.SetSource(CompareOperator.DateRange);
      dateRequest.SetIsEnabled(false);
      using (RangeValidator<DateTime> dateValidator = new RangeValidator<DateTime>(dateRequest))
      {
        if (!dateValidator.Validate(newValue, StringTable.Get(-1942052499)))
          return false;
      }

      // Method groups captured once so that both numeric validators below get the same start, end
      // and limit selectors.
      Func<RangeState<int>, int> rangeStart = GetRangeStart;
      Func<RangeState<int>, int> rangeEnd = GetRangeEnd;
      Func<RangeState<int>, int> rangeLimit = GetRangeLimit;

      EditRequest firstRequest = new EditRequest();
      firstRequest.SetCommand(_dbCmd);
      firstRequest.SetName(descriptor.GetPropId);
      firstRequest.SetTitle(StringTable.Get(-1942052463));
      firstRequest.SetCaption(StringTable.Get(-1942052479));
      firstRequest.SetRecordId((int)ids[0]);
      firstRequest.SetDescription(StringTable.Get(-1942052529));
      firstRequest.SetNote(StringTable.Get(-1942052545));
      firstRequest.SetSource(CompareOperator.NumericRange);
      firstRequest.SetIsEnabled(true);
      using (RangeValidator<int> firstValidator = new RangeValidator<int>(firstRequest))
      {
        // Each numeric range validator passes if it can update the range start within the limit,
        // otherwise if it can update the range end, otherwise if plain validation succeeds. Only
        // when all three fail is the edit refused, and short-circuit evaluation stops at the first
        // success.
        if (!firstValidator.TryUpdate(newValue, rangeStart, rangeLimit)
            && !firstValidator.TryUpdate(newValue, rangeEnd, null)
            && !firstValidator.Validate(newValue, StringTable.Get(-1942052499)))
          return false;
      }

      EditRequest secondRequest = new EditRequest();
      secondRequest.SetCommand(_dbCmd);
      secondRequest.SetName(descriptor.GetPropId);
      secondRequest.SetTitle(StringTable.Get(-1942052463));
      secondRequest.SetCaption(StringTable.Get(-1942052479));
      secondRequest.SetRecordId((int)ids[0]);
      secondRequest.SetDescription(StringTable.Get(-1942052563));
      secondRequest.SetNote(StringTable.Get(-1942052578));
      secondRequest.SetSource(CompareOperator.NumericRange);
      secondRequest.SetIsEnabled(true);
      using (RangeValidator<int> secondValidator = new RangeValidator<int>(secondRequest))
      {
        if (!secondValidator.TryUpdate(newValue, rangeStart, rangeLimit)
            && !secondValidator.TryUpdate(newValue, rangeEnd, null)
            && !secondValidator.Validate(newValue, StringTable.Get(-1942052499)))
          return false;
      }

      // Overlap check against the other schedule slots of this panel, run only after both numeric
      // ranges passed.
      using (ScheduleOverlapValidator overlapValidator = new ScheduleOverlapValidator(_dbCmd, descriptor, _panelId, schedule))
      {
        if (!overlapValidator.Validate(newValue))
          return false;
      }

      // The slot updater must accept both applying and storing the value before the remaining
      // checks run. Its Apply call is held back until the end of this branch.
      ScheduleSlotUpdater slotUpdater = new ScheduleSlotUpdater(GetFailureLog(), _dbCmd, descriptor, _typeMaker, _panelId);
      if (!slotUpdater.CanApply(schedule.IdSchedule, newValue))
        return false;
      if (!slotUpdater.CanStore(schedule.IdSchedule, newValue))
        return false;
      // Apply runs only after the consistency checks below have all passed.

      bool valid = true;
      // Start, end and days checks refuse immediately. Holidays, exceptions and usage fold into
      // valid with short-circuit &&, so once one fails the later ones are not evaluated.
      using (ScheduleConsistencyValidator consistency = new ScheduleConsistencyValidator(_dbCmd, descriptor, _panelId, schedule))
      {
        if (!consistency.CheckStart(newValue))
          return false;
        if (!consistency.CheckEnd(newValue))
          return false;
        if (!consistency.CheckDays(newValue))
          return false;
        valid = valid && consistency.CheckHolidays(newValue);
        valid = valid && consistency.CheckExceptions(newValue);
      }
      using (ScheduleUsageValidator usageValidator = new ScheduleUsageValidator(_dbCmd, descriptor, ids, schedule))
      {
        valid = valid && usageValidator.Validate(newValue);
      }
      if (!valid)
        return false;
      slotUpdater.Apply(schedule.IdSchedule, newValue);
    }

    // For a matching RAS property whose new value is not reserved, the reference to the device is
    // cleared after the record id is resolved from ids[0]. A null newValue fails at ToString here.
    if (devType.Equals(RasDevice.ToString(), StringComparison.InvariantCultureIgnoreCase)
        && descriptor.GetPropId.Equals(StringTable.Get(-1942055257), StringComparison.OrdinalIgnoreCase)
        && !ReservedValues.Contains(newValue.ToString()))
    {
      ClearDeviceReference((int)ids[0], true);
    }

    // Door branch. The mode property casts both old and new values to int, so it expects boxed
    // ints. A value of 1 on either side is refused with a warning before anything is written.
    if (devType.Equals(DoorDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
    {
      if (descriptor.GetPropId.Equals(StringTable.Get(-1942052623), StringComparison.InvariantCultureIgnoreCase))
      {
        if ((int)oldValue == 1 || (int)newValue == 1)
        {
          MessageBox.Show(Defaults.DoorModeChangeNotAllowedMessage(), Defaults.WarningCaption(), MessageBoxButtons.OK);
          return false;
        }
        // Each selected door is first detached according to its old mode. Mode 2 goes through
        // DetachDoorController with links removed and readers kept; mode 3 goes through
        // DetachController without the full cleanup.
        foreach (long id in ids)
        {
          int doorId = (int)id;
          if ((int)oldValue == 2)
            DetachDoorController(doorId, _panelId, true, false);
          if ((int)oldValue == 3)
            DetachController(doorId, _panelId, false);
          try
          {
            // The door's controller id and door number are read back, and a flag is written on
            // that controller door row: 0 when the new mode is 2, otherwise 1. Failures are
            // logged, not rethrown, so one bad door does not stop the others.
            string query = string.Format(StringTable.Get(-1942052610), doorId);
            List<object[]> rows = DBMgr.GetArray(_dbCmd, query);
            if (rows.Count > 0 && rows[0] != null)
            {
              object[] row = rows[0];
              int controllerId = Convert.ToInt32(row[0]);
              int doorNumber = Convert.ToInt32(row[1]);
              int flag = (int)newValue == 2 ? 0 : 1;
              query = string.Format(StringTable.Get(-1942052777), flag, controllerId, doorNumber);
              DBMgr.ModifyData(_dbCmd, query);
            }
          }
          catch (Exception ex)
          {
            if (GetFailureLog().LogOn)
              GetFailureLog().Write(string.Format(StringTable.Get(-1942051847), ex));
          }
          try
          {
            // A second lookup yields the controller record, whose DGP device records are then
            // cleared. The Enum.IsDefined guard tests devType as an ATSDevices member name.
            string query = string.Format(StringTable.Get(-1942051935), doorId);
            ArrayList values = DBMgr.GetSingleValuesArray(_dbCmd, query);
            if (values.Count > 0 && values[0] != null && values[0] != DBNull.Value)
            {
              int controllerRecord = Convert.ToInt32(values[0]);
              if (Enum.IsDefined(typeof(ATSDevices), devType))
                DeviceDataCleaner.DeleteDeviceRecords(_panelId, DgpDevice, controllerRecord, _dbCmd);
            }
          }
          catch (Exception ex)
          {
            if (GetFailureLog().LogOn)
              GetFailureLog().Write(string.Format(StringTable.Get(-1942051847), ex));
          }
        }
      }
      // Name property: the new name is copied onto each door's controller row. Single quotes are
      // doubled by EscapeTextLiteral because the value is formatted into the SQL text. The same
      // controller record cleanup follows, with the same log-and-continue handling.
      if (descriptor.GetPropId.Equals(StringTable.Get(-1942051970), StringComparison.InvariantCultureIgnoreCase))
      {
        foreach (long id in ids)
        {
          int doorId = (int)id;
          try
          {
            string query = string.Format(StringTable.Get(-1942052610), doorId);
            List<object[]> rows = DBMgr.GetArray(_dbCmd, query);
            if (rows.Count > 0 && rows[0] != null)
            {
              object[] row = rows[0];
              int controllerId = Convert.ToInt32(row[0]);
              int doorNumber = Convert.ToInt32(row[1]);
              query = string.Format(StringTable.Get(-1942051986), EscapeTextLiteral(newValue), controllerId, doorNumber);
              DBMgr.ModifyData(_dbCmd, query);
            }
          }
          catch (Exception ex)
          {
            if (GetFailureLog().LogOn)
              GetFailureLog().Write(string.Format(StringTable.Get(-1942051847), ex));
          }
          try
          {
            string query = string.Format(StringTable.Get(-1942051935), doorId);
            ArrayList values = DBMgr.GetSingleValuesArray(_dbCmd, query);
            if (values.Count > 0 && values[0] != null && values[0] != DBNull.Value)
            {
              int controllerRecord = Convert.ToInt32(values[0]);
              if (Enum.IsDefined(typeof(ATSDevices), devType))
                DeviceDataCleaner.DeleteDeviceRecords(_panelId, DgpDevice, controllerRecord, _dbCmd);
            }
          }
          catch (Exception ex)
          {
            if (GetFailureLog().LogOn)
              GetFailureLog().Write(string.Format(StringTable.Get(-1942051847), ex));
          }
        }
      }
    }

    // DGP class change. A controller moving from class 5 to class 8 or 10 that has a door record
    // triggers the host callback with a deferred DeleteDoorControllerData for that door.
    // UpdateControllerRecord runs for ids[0] on every class change that reaches this point.
    if (devType.Equals(DgpDevice.ToString(), StringComparison.InvariantCultureIgnoreCase)
        && descriptor.GetPropId.Equals(StringTable.Get(-1942055203), StringComparison.InvariantCultureIgnoreCase))
    {
      int oldClass = Convert.ToInt32(oldValue);
      int newClass = Convert.ToInt32(newValue);
      if (descriptor.GetPropId == StringTable.Get(-1942055203))
      {
        int controllerId = Convert.ToInt32(ids[0]);
        if (oldClass == 5 && (newClass == 8 || newClass == 10))
        {
          if (TryGetDoorController(controllerId, out int doorRecordId))
            _doorControllerChanged?.Invoke(doorRecordId, () => DeleteDoorControllerData(doorRecordId));
        }
        UpdateControllerRecord(controllerId);
      }
    }

    // Timer property set to 0: a parameterized statement runs for this panel and ids[0] on its own
    // command, so the shared _dbCmd state is left untouched.
    if (devType.Equals(TimerDevice.ToString(), StringComparison.InvariantCultureIgnoreCase)
        && descriptor.GetPropId.Equals(StringTable.Get(-1942052112), StringComparison.OrdinalIgnoreCase)
        && (int)newValue == 0)
    {
      using (IDbCommand command = _dbCmd.Connection.CreateCommand())
      {
        command.CommandText = StringTable.Get(-1942052117);
        IDbDataParameter panelParam = command.CreateParameter();
        panelParam.ParameterName = StringTable.Get(-1942052938);
        panelParam.DbType = DbType.Int32;
        panelParam.Value = _panelId;
        command.Parameters.Add(panelParam);
        IDbDataParameter idParam = command.CreateParameter();
        idParam.ParameterName = StringTable.Get(-1942052256);
        idParam.DbType = DbType.Int32;
        idParam.Value = (int)ids[0];
        command.Parameters.Add(idParam);
        command.ExecuteNonQuery();
      }
    }
    // Reaching here means accepted. newValue may have been rewritten above, and database side
    // effects from the door or DGP branches have already happened.
    return true;
  }

  /// <summary>
  /// Doubles single quotes in string values for literal SQL text, so "a'b" becomes "a''b".
  /// Non-string values, including null, are returned unchanged.
  /// </summary>
  private static object EscapeTextLiteral(object value)
  {
    string text = value as string;
    return text != null ? text.Replace("'", "''") : value;
  }

  /// <summary>
  /// Runs one parameterized statement for the controller on a fresh command from the same
  /// connection. The AddParameter extension returns the parameter so its value can be set inline.
  /// </summary>
  private void UpdateControllerRecord(int controllerId)
  {
    using (IDbCommand command = _dbCmd.Connection.CreateCommand())
    {
      command.CommandText = StringTable.Get(-1942052241);
      command.AddParameter(StringTable.Get(-1942052316), DbType.Int32).Value = controllerId;
      command.ExecuteNonQuery();
    }
  }

  /// <summary>
  /// Looks up the door record tied to a controller. A null or DBNull scalar yields false with
  /// doorRecordId 0; any other scalar is converted to int.
  /// </summary>
  private bool TryGetDoorController(int controllerId, out int doorRecordId)
  {
    using (IDbCommand command = _dbCmd.Connection.CreateCommand())
    {
      command.CommandText = StringTable.Get(-1942052334);
      command.AddParameter(StringTable.Get(-1942052316), DbType.Int32).Value = controllerId;
      object result = command.ExecuteScalar();
      if (result != null && result != DBNull.Value)
      {
        doorRecordId = Convert.ToInt32(result);
        return true;
      }
    }
    doorRecordId = 0;
    return false;
  }

  /// <summary>
  /// Six statements on the shared command, each bound to this panel and door record. The fourth
  /// reuses the parameters left by the third, because it neither clears nor adds any. This runs
  /// only when the host invokes the action passed through _doorControllerChanged.
  /// </summary>
  private void DeleteDoorControllerData(int doorRecordId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942045205);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942045355), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942045374), DbType.Int32).Value = doorRecordId;
    _dbCmd.ExecuteNonQuery();

    _dbCmd.CommandText = StringTable.Get(-1942045386);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942045355), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942045374), DbType.Int32).Value = doorRecordId;
    _dbCmd.ExecuteNonQuery();

    string query = StringTable.Get(-1942045533);
    _dbCmd.CommandText = query;
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942045355), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942045374), DbType.Int32).Value = doorRecordId;
    _dbCmd.ExecuteNonQuery();

    query = StringTable.Get(-1942045654);
    _dbCmd.CommandText = query;
    _dbCmd.ExecuteNonQuery();

    query = StringTable.Get(-1942044780);
    _dbCmd.CommandText = query;
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942045355), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942045374), DbType.Int32).Value = doorRecordId;
    _dbCmd.ExecuteNonQuery();

    query = StringTable.Get(-1942044855);
    _dbCmd.CommandText = query;
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942045355), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942045374), DbType.Int32).Value = doorRecordId;
    _dbCmd.ExecuteNonQuery();
  }

  /// <summary>
  /// Runs the parser's validation rules over every device table. Types without a key name, table
  /// name or rule list are skipped. The panel type checks only the panel id; other types query
  /// their key column and a second column that is used in the message. The first failing row
  /// returns its error text, and null means every rule passed.
  /// </summary>
  public string GetValidationError()
  {
    foreach (string typeName in Enum.GetNames(typeof(ATSDevices)))
    {
      string keyName = _propertyParser.GetKeyName(typeName);
      if (keyName == null || keyName.Length == 0)
        continue;

      string tableName = string.Empty;
      int deviceCount;
      _propertyParser.GetDeviceData(typeName, out tableName, out deviceCount);
      List<ValidationRule> rules = _propertyParser.GetDeviceValidationRules(typeName);
      if (rules == null || tableName.Length == 0)
        continue;

      List<object[]> rows = new List<object[]>();
      if (typeName.Equals(PanelDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
        rows.Add(new object[] { _panelId });
      }
      else
      {
        string query = string.Format(StringTable.Get(-1942044985), keyName, tableName, _panelId);
        rows = DBMgr.GetArray(_dbCmd, query);
      }

      foreach (object[] row in rows)
      {
        string error = CheckRules(rules, row[0]);
        if (error == null)
          continue;
        if (typeName.Equals(PanelDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
          return error;
        // The inner Format builds a template from the rule text and a localized label. The outer
        // Format then fills that template with row[1] as a number, so the message names the
        // failing device.
        return string.Format(
          string.Format(StringTable.Get(-1942045026), error, CultureResources.GetString(StringTable.Get(-1942045042))),
          Convert.ToInt32(row[1]));
      }
    }
    return null;
  }

  /// <summary>
  /// Adds extra property pages for the device type. The type string is compared against several
  /// names, and each match builds SensorPropertyEditors for a class code and item kind and
  /// registers their properties under a page key and title. Matching branches are independent, so
  /// every branch whose name matches contributes its pages.
  /// </summary>
  public void AddExtraPropertyPages(string devType, AddPropertyEditorDelegate addEditor, int id)
  {
    if (devType.Equals(StringTable.Get(-1942045086), StringComparison.InvariantCultureIgnoreCase)
        || devType.Equals(StringTable.Get(-1942045100), StringComparison.InvariantCultureIgnoreCase))
    {
      PropertyBuilder builder = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.InputExpander, DgpItemKind.DGPZone, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942045107), builder, Defaults.ZonesTitle());
      builder = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.InputExpander, DgpItemKind.DGPFob, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942045152), builder, Defaults.FobsTitle());
    }

    if (devType.Equals(StringTable.Get(-1942045164), StringComparison.InvariantCultureIgnoreCase))
    {
      // For this expander kind the fob editor is kept, and the grid returned by addEditor is
      // attached to it so the editor can work with its own page.
      SensorPropertyEditor editor = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.InputOutputExpander, DgpItemKind.DGPZone, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler);
      addEditor(StringTable.Get(-1942045107), editor.BuildProperties(), Defaults.ZonesTitle());
      editor = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.InputOutputExpander, DgpItemKind.DGPFob, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler);
      PropertyGrid fobGrid = addEditor(StringTable.Get(-1942045152), editor.BuildProperties(), Defaults.FobsTitle());
      editor.AttachGrid(fobGrid);
    }

    if (devType.Equals(StringTable.Get(-1942045171), StringComparison.InvariantCultureIgnoreCase))
    {
      SensorPropertyEditor editor = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.WirelessExpander, DgpItemKind.DGPZone, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler);
      addEditor(StringTable.Get(-1942045107), editor.BuildProperties(), CultureResources.GetString(StringTable.Get(-1942046238)));
      editor = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.WirelessExpander, DgpItemKind.DGPFob, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler);
      PropertyGrid fobGrid = addEditor(StringTable.Get(-1942045152), editor.BuildProperties(), CultureResources.GetString(StringTable.Get(-1942046251)));
      editor.AttachGrid(fobGrid);
    }

    if (devType.Equals(StringTable.Get(-1942046267), StringComparison.InvariantCultureIgnoreCase))
    {
      SensorPropertyEditor editor = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.OutputExpander, DgpItemKind.DGPZone, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler);
      addEditor(StringTable.Get(-1942045107), editor.BuildProperties(), CultureResources.GetString(StringTable.Get(-1942046238)));
      editor = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.OutputExpander, DgpItemKind.DGPFob, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler);
      PropertyGrid fobGrid = addEditor(StringTable.Get(-1942045152), editor.BuildProperties(), CultureResources.GetString(StringTable.Get(-1942046251)));
      editor.AttachGrid(fobGrid);
    }

    if (devType.Equals(StringTable.Get(-1942046278), StringComparison.InvariantCultureIgnoreCase))
    {
      PropertyBuilder builder = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.IntelligentDgp, DgpItemKind.DGPMacroLogic, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942046293), builder, Defaults.MacroLogicTitle());
    }

    if (devType.Equals(StringTable.Get(-1942046331), StringComparison.InvariantCultureIgnoreCase))
    {
      // Controller pages: the class code is read from the database, and the type maker comes from
      // that class, falling back to the shared one when none is found. The lifts control page is
      // added only for protocol 4005 and above.
      DgpClassCode classCode = DeviceDataAccess.GetClassCode(_dbCmd.Connection, id);
      TypeMaker typeMaker = DeviceDataAccess.GetTypeMaker(_dbCmd.Connection, GetFailureLog(), _panelId, classCode) ?? _typeMaker;

      PropertyBuilder builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPAssignedRAS, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942049628), builder, Defaults.AssignedRasTitle());
      builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPAssignedDGP, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942049588), builder, Defaults.AssignedDgpTitle());
      builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPAssignedInputs, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942046350), builder, Defaults.AssignedInputsTitle());
      builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPAssignedOutputs, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler, _textResolver).BuildProperties();
      addEditor(StringTable.Get(-1942046361), builder, Defaults.AssignedOutputsTitle());
      builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPCommPaths, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942046373), builder, Defaults.CommPathsTitle());
      builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPDoorControllerMacroLogic, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942046388), builder, Defaults.MacroLogicTitle());
      builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPScheduledAction, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942046422), builder, Defaults.ScheduledActionsTitle());
      builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPRegionConfiguration, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler, _textResolver).BuildProperties();
      addEditor(StringTable.Get(-1942046460), builder, Defaults.RegionConfigurationTitle());
      builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPAlarmControlLevel, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
      addEditor(StringTable.Get(-1942046493), builder, Defaults.AlarmControlLevelTitle());
      if ((int)GetProtocol() >= 4005)
      {
        builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPLiftsControlLevel, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
        addEditor(StringTable.Get(-1942046498), builder, Defaults.LiftsControlLevelTitle());
      }
    }

    if (devType.Equals(StringTable.Get(-1942046534), StringComparison.InvariantCultureIgnoreCase))
    {
      // Door pages: the controller, its class, type maker and this door's number are resolved
      // first. Devices whose kind is 3 get floor pages (protocol 4005 and above), doors, readers
      // and, from 4005, lifts. Other devices get inputs, doors, outputs, door readers and readers.
      int controllerId = DeviceDataAccess.GetControllerId(_dbCmd, id, _panelId);
      DgpClassCode classCode = DeviceDataAccess.GetClassCode(_dbCmd.Connection, controllerId);
      TypeMaker typeMaker = DeviceDataAccess.GetTypeMaker(_dbCmd.Connection, GetFailureLog(), _panelId, classCode) ?? _typeMaker;
      int deviceNumber = DeviceDataAccess.GetDeviceNumber(_dbCmd, id);
      if (DeviceDataAccess.GetDeviceKind(_dbCmd, id) == 3)
      {
        PropertyBuilder builder;
        if ((int)GetProtocol() >= 4005)
        {
          builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPFloorOutputs, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler, deviceNumber).BuildProperties();
          addEditor(StringTable.Get(-1942046574), builder, Defaults.FloorOutputsTitle());
          builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPFloorInputs, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler, deviceNumber).BuildProperties();
          addEditor(StringTable.Get(-1942046582), builder, Defaults.FloorInputsTitle());
        }
        AddSubDevicePage(StringTable.Get(-1942046621), typeMaker, addEditor, controllerId, deviceNumber, StringTable.Get(-1942046635), StringTable.Get(-1942046667), Defaults.DoorsTitle());
        builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPDoorReades, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
        addEditor(StringTable.Get(-1942046704), builder, Defaults.DoorReadersTitle());
        if ((int)GetProtocol() >= 4005)
          AddSubDevicePage(StringTable.Get(-1942046715), typeMaker, addEditor, controllerId, deviceNumber, StringTable.Get(-1942045708), StringTable.Get(-1942045743), Defaults.LiftsTitle());
      }
      else
      {
        AddSubDevicePage(StringTable.Get(-1942045760), typeMaker, addEditor, controllerId, deviceNumber, StringTable.Get(-1942045771), StringTable.Get(-1942046534), Defaults.InputsTitle());
        AddSubDevicePage(StringTable.Get(-1942046621), typeMaker, addEditor, controllerId, deviceNumber, StringTable.Get(-1942046635), StringTable.Get(-1942045801), Defaults.DoorsTitle());
        AddSubDevicePage(StringTable.Get(-1942045809), typeMaker, addEditor, controllerId, deviceNumber, StringTable.Get(-1942045826), StringTable.Get(-1942045861), Defaults.OutputsTitle());
        PropertyBuilder builder = SensorEditorFactory.Create(GetFailureLog(), classCode, DgpItemKind.DGPDoorReades, id, _dbCmd, _propertyParser, typeMaker, _panelId, _editorsHandler).BuildProperties();
        addEditor(StringTable.Get(-1942046704), builder, Defaults.DoorReadersTitle());
        AddSubDevicePage(StringTable.Get(-1942045874), typeMaker, addEditor, controllerId, deviceNumber, StringTable.Get(-1942045914), StringTable.Get(-1942045944), Defaults.ReadersTitle());
      }
    }

    if (devType.Equals(StringTable.Get(-1942045984), StringComparison.InvariantCultureIgnoreCase))
    {
      // The zone page appears only when the lookup, built by appending the id to the query text,
      // returns at least one row.
      string query = string.Format(StringTable.Get(-1942049472) + id.ToString());
      if (DBMgr.GetArray(_dbCmd, query).Count > 0)
      {
        PropertyBuilder builder = SensorEditorFactory.Create(GetFailureLog(), DgpClassCode.ZoneExpander, DgpItemKind.DGPZone, id, _dbCmd, _propertyParser, _typeMaker, _panelId, _editorsHandler).BuildProperties();
        addEditor(StringTable.Get(-1942045107), builder, Defaults.ZonesTitle());
      }
    }
  }

  /// <summary>
  /// Adds a grid page for one sub-record of a controller. The record is looked up in the given
  /// table, then in a fallback table. recordId.Value throws InvalidOperationException when neither
  /// holds it. The grid Tag array holds section, table, builder, key field, record id and a refresh
  /// action, in that order, for code that reads it by position.
  /// </summary>
  private void AddSubDevicePage(string key, TypeMaker typeMaker, AddPropertyEditorDelegate addEditor, int controllerId, int deviceNumber, string table, string section, string title)
  {
    int? recordId = DeviceDataAccess.FindRecordId(_dbCmd, table, controllerId, deviceNumber);
    if (!recordId.HasValue)
      recordId = DeviceDataAccess.FindRecordId(_dbCmd, StringTable.Get(-1942045771), controllerId, deviceNumber);

    PropertyBuilder builder = new PropertyBuilder(GetFailureLog(), _propertyParser, typeMaker, _dbCmd, recordId.Value,
      new GetTextDelegate(CultureResources.GetString), _editorsHandler, new AfterDBDataChanged(DeviceDataCleaner.DeleteDeviceSchedule));
    builder.PropertyCreator(section);
    builder.FillPropertiesWithData(StringTable.Get(-1942045970), recordId);
    builder.ApplyAccessLimits(section, recordId.Value, false);
    builder.ApplyTypesModifiers();

    PropertyGrid grid = addEditor(key, builder, title);
    Action<IDbCommand> refresh = command => RefreshSubDevice(command, controllerId);
    grid.Tag = new object[] { section, table, builder, StringTable.Get(-1942045970), recordId.Value, refresh };
  }

  /// <summary>
  /// Maps a sub-device section name to a numeric kind; any other section gives 0. The section names
  /// are the same StringTable keys used by AddExtraPropertyPages and InitializeDoorControllers.
  /// </summary>
  protected int GetSubDeviceKind(string section)
  {
    if (section == StringTable.Get(-1942046534))
      return 14;
    if (section == StringTable.Get(-1942045801))
      return 13;
    if (section == StringTable.Get(-1942045861))
      return 16;
    if (section == StringTable.Get(-1942045944))
      return 12;
    if (section == StringTable.Get(-1942045743))
      return 18;
    return 0;
  }

  /// <summary>
  /// Records a deletion for the controller, kind and number with one statement on the shared
  /// command. Parameters are cleared before and after, so the command is left with this CommandText
  /// and no parameters.
  /// </summary>
  protected void RegisterDeletion(int controllerId, int kind, int number)
  {
    string query = StringTable.Get(-1942045991);
    _dbCmd.Parameters.Clear();
    _dbCmd.CommandText = query;
    _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
    _dbCmd.AddParameter(StringTable.Get(-1942046093), DbType.Int32).Value = kind;
    _dbCmd.AddParameter(StringTable.Get(-1942046081), DbType.Int32).Value = number;
    _dbCmd.ExecuteNonQuery();
    _dbCmd.Parameters.Clear();
  }

  /// <summary>
  /// Two report providers. Each returns null for device types that GetReportClassCode does not map.
  /// </summary>
  public List<ExtraReportDelegate> GetExtraReports()
  {
    return new List<ExtraReportDelegate>
    {
      new ExtraReportDelegate(GetFobReport),
      new ExtraReportDelegate(GetZoneReport)
    };
  }

  /// <summary>
  /// Cascades deletion of dependents for each id. The result keeps the first value other than None,
  /// and the loop returns as soon as that kept value is Cancelled. askUser is passed by ref through
  /// every helper, so the user is asked at most once for the whole call.
  /// </summary>
  public DeviceDeleteResult DeleteDependentDevices(ICollection<int> ids, TTreeDeviceData device, ATS1000DeviceTreeDef treeDef, params ATSDevices[] deletedTypes)
  {
    DeviceDeleteResult result = DeviceDeleteResult.None;
    DeviceDeleteResult current;
    bool askUser = true;
    foreach (int id in ids)
    {
      if (device.DevType.Equals(DgpDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
        // If any deleted type counts as a linked type (by IsLinkedDeviceType), the linked devices
        // are removed. Otherwise zones and wireless devices placed at this controller's DGP
        // location go. Outputs and expanders at that location are removed in both cases.
        if (Array.Exists(deletedTypes, IsLinkedDeviceType))
        {
          current = DeleteLinkedDevices(device, id, ref askUser, treeDef);
          if (result == DeviceDeleteResult.None)
            result = current;
          if (result == DeviceDeleteResult.Cancelled)
            return result;
        }
        else
        {
          current = DeleteDevicesAtLocation(device, ZoneDevice, DgpLocation, id, ref askUser, treeDef);
          if (result == DeviceDeleteResult.None)
            result = current;
          if (result == DeviceDeleteResult.Cancelled)
            return result;

          current = DeleteDevicesAtLocation(device, WirelessDevice, DgpLocation, id, ref askUser, treeDef);
          if (result == DeviceDeleteResult.None)
            result = current;
          if (result == DeviceDeleteResult.Cancelled)
            return result;
        }

        current = DeleteDevicesAtLocation(device, OutputDevice, DgpLocation, id, ref askUser, treeDef);
        if (result == DeviceDeleteResult.None)
          result = current;
        if (result == DeviceDeleteResult.Cancelled)
          return result;

        current = DeleteDevicesAtLocation(device, ExpanderDevice, DgpLocation, id, ref askUser, treeDef);
        if (result == DeviceDeleteResult.None)
          result = current;
        if (result == DeviceDeleteResult.Cancelled)
          return result;

        // The id is passed to GetControllerClass as a controller number. Only class 8 controllers
        // also get their child tables cleared.
        if (GetControllerClass(id) != 8)
          continue;

        current = DeleteControllerChildren(id);
        if (result == DeviceDeleteResult.None)
          result = current;
        if (result == DeviceDeleteResult.Cancelled)
          return result;
      }
      else if (device.DevType.Equals(RasDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
        // RAS: outputs placed at this RAS location are removed, then references to the RAS id are
        // cleared without resolving a record id first.
        current = DeleteDevicesAtLocation(device, OutputDevice, RasLocation, id, ref askUser, treeDef);
        if (result == DeviceDeleteResult.None)
          result = current;
        if (result == DeviceDeleteResult.Cancelled)
          return result;
        ClearDeviceReference(id, false);
      }
      else if (device.DevType.Equals(DoorDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
        // Doors are detached according to their mode. Mode 2 keeps links but removes readers; mode
        // 3 does the full detach. Other modes leave the result unchanged.
        int doorRecordId = GetDoorRecordId(id);
        int doorMode = GetDoorMode(doorRecordId);
        if (doorMode == 2)
        {
          current = DetachDoorController(doorRecordId, _panelId, false, true);
          if (result == DeviceDeleteResult.None)
            result = current;
        }
        else if (doorMode == 3)
        {
          current = DetachController(doorRecordId, _panelId, true);
          if (result == DeviceDeleteResult.None)
            result = current;
        }
      }
      else if (device.DevType.Equals(RegionDevice.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
        // Regions: the record id is resolved and its group and output links are removed.
        int regionRecordId = GetRegionRecordId(id);
        current = DeleteGroupLinks(regionRecordId, device);
        if (result == DeviceDeleteResult.None)
          result = current;
      }
    }
    return result;
  }

  /// <summary>
  /// Detaches a door from its controller. The door number, controller number and controller record
  /// id are resolved first, and any failure there returns None with nothing changed. The result is
  /// Deleted once those lookups succeed, whether or not rows were removed.
  /// </summary>
  protected DeviceDeleteResult DetachDoorController(int doorRecordId, int panelId, bool removeLinks, bool removeReaders)
  {
    int controllerId, removed, doorNumber;
    int controllerNumber;
    try
    {
      doorNumber = GetDoorNumber(doorRecordId);
      controllerNumber = GetDoorControllerNumber(doorRecordId);
      controllerId = GetControllerRecordId(controllerNumber);
    }
    catch (Exception)
    {
      return DeviceDeleteResult.None;
    }
    // Records are deleted by controller number first. Further down, a second delete by controller
    // number runs only if rows were removed.
    DeviceDataCleaner.DeleteDeviceRecords(panelId, DgpDevice, controllerNumber, _dbCmd);

    removed = 0;
    if (removeReaders)
    {
      // Reader numbers are read before the delete because the rows are gone afterwards. Each is
      // encoded as reader + 10 × door, so reader 2 on door 3 is recorded as 32. The delete reuses
      // the select's parameters, and every encoded number is then registered with kind 15.
      _dbCmd.CommandText = StringTable.Get(-1942046102);
      _dbCmd.Parameters.Clear();
      _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
      _dbCmd.AddParameter(StringTable.Get(-1942046081), DbType.Int32).Value = doorNumber;
      List<int> readerNumbers = new List<int>();
      using (IDataReader reader = _dbCmd.ExecuteReader())
      {
        while (reader.Read())
          readerNumbers.Add(reader.GetInt32(0) + 10 * doorNumber);
      }
      _dbCmd.CommandText = StringTable.Get(-1942047248);
      removed = _dbCmd.ExecuteNonQuery();
      foreach (int readerNumber in readerNumbers)
        RegisterDeletion(controllerId, 15, readerNumber);
    }

    // Link removal adds its row count to removed, then runs a second statement keyed by controller
    // and panel whose count is not added.
    if (removeLinks)
    {
      _dbCmd.CommandText = StringTable.Get(-1942047313);
      _dbCmd.Parameters.Clear();
      _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
      _dbCmd.AddParameter(StringTable.Get(-1942046081), DbType.Int32).Value = doorNumber;
      removed += _dbCmd.ExecuteNonQuery();

      _dbCmd.CommandText = StringTable.Get(-1942047611);
      _dbCmd.Parameters.Clear();
      _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
      _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = panelId;
      _dbCmd.ExecuteNonQuery();
    }

    // The final door-row delete also adds to removed. Any removed rows trigger the second DGP
    // device record cleanup by controller number.
    _dbCmd.CommandText = StringTable.Get(-1942046987);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
    _dbCmd.AddParameter(StringTable.Get(-1942046081), DbType.Int32).Value = doorNumber;
    removed += _dbCmd.ExecuteNonQuery();
    if (removed > 0)
      DeviceDataCleaner.DeleteDeviceRecords(_panelId, DgpDevice, controllerNumber, _dbCmd);
    return DeviceDeleteResult.Deleted;
  }

  /// <summary>
  /// Clears everything that belongs to a controller: two statements keyed by panel and controller,
  /// then a delete by controller id in each listed table, in the order shown. The result is Deleted
  /// with no prompt and no row-count check.
  /// </summary>
  public DeviceDeleteResult DeleteControllerChildren(int controllerId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942047227);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
    _dbCmd.ExecuteNonQuery();

    _dbCmd.CommandText = StringTable.Get(-1942048377);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
    _dbCmd.ExecuteNonQuery();

    DeleteByController(StringTable.Get(-1942045914), controllerId);
    DeleteByController(StringTable.Get(-1942048527), controllerId);
    DeleteByController(StringTable.Get(-1942048560), controllerId);
    DeleteByController(StringTable.Get(-1942048585), controllerId);
    DeleteByController(StringTable.Get(-1942046635), controllerId);
    DeleteByController(StringTable.Get(-1942045771), controllerId);
    DeleteByController(StringTable.Get(-1942048614), controllerId);
    DeleteByController(StringTable.Get(-1942048641), controllerId);
    DeleteByController(StringTable.Get(-1942048703), controllerId);
    DeleteByController(StringTable.Get(-1942048728), controllerId);
    DeleteByController(StringTable.Get(-1942048758), controllerId);
    DeleteByController(StringTable.Get(-1942045826), controllerId);
    DeleteByController(StringTable.Get(-1942047791), controllerId);
    DeleteByController(StringTable.Get(-1942047795), controllerId);
    DeleteByController(StringTable.Get(-1942047834), controllerId);
    DeleteByController(StringTable.Get(-1942047845), controllerId);
    DeleteByController(StringTable.Get(-1942047878), controllerId);
    DeleteByController(StringTable.Get(-1942047907), controllerId);
    DeleteByController(StringTable.Get(-1942048758), controllerId);
    return DeviceDeleteResult.Deleted;
  }

  /// <summary>
  /// Removes a region's links. If the region number cannot be read, None is returned and nothing
  /// changes. Two statements by region record id run first, then output link rows that point at
  /// this region number are removed on every controller of the panel.
  /// </summary>
  public DeviceDeleteResult DeleteGroupLinks(int regionRecordId, TTreeDeviceData device)
  {
    int regionNumber;
    try
    {
      regionNumber = GetRegionNumber(regionRecordId);
    }
    catch (Exception)
    {
      return DeviceDeleteResult.None;
    }

    _dbCmd.CommandText = StringTable.Get(-1942047941);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942048005), DbType.Int32).Value = regionRecordId;
    _dbCmd.ExecuteNonQuery();

    _dbCmd.CommandText = StringTable.Get(-1942048021);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942048005), DbType.Int32).Value = regionRecordId;
    _dbCmd.ExecuteNonQuery();

    // The controller ids are fully read into a list first, so the shared command can be reused
    // inside the loop. The non-short-circuit | makes both link tables run; if either removed rows,
    // that controller's device records are cleared.
    foreach (int controllerId in GetControllerIds(_panelId))
    {
      if (DeleteLinkedRows(StringTable.Get(-1942048065), controllerId, StringTable.Get(-1942048098), regionNumber, StringTable.Get(-1942048098), FirstOutputLinkKind)
          | DeleteLinkedRows(StringTable.Get(-1942048144), controllerId, StringTable.Get(-1942048098), regionNumber, StringTable.Get(-1942048098), SecondOutputLinkKind))
      {
        DeviceDataCleaner.DeleteDeviceRecords(device.PanelId, DgpDevice, GetControllerNumber(controllerId), _dbCmd);
      }
    }
    return DeviceDeleteResult.Deleted;
  }

  /// <summary>
  /// Detaches a door whose mode is 3. Lookups run first, and any failure returns None. Records are
  /// cleared by controller number. When full is set, door-record rows and door links are removed
  /// too. The reader assignment and both output link tables are cleared in every case, and the
  /// result is Deleted.
  /// </summary>
  public DeviceDeleteResult DetachController(int doorRecordId, int panelId, bool full)
  {
    int doorNumber, controllerNumber, controllerId;
    try
    {
      doorNumber = GetDoorNumber(doorRecordId);
      controllerNumber = GetDoorControllerNumber(doorRecordId);
      controllerId = GetControllerRecordId(controllerNumber);
    }
    catch (Exception)
    {
      return DeviceDeleteResult.None;
    }
    DeviceDataCleaner.DeleteDeviceRecords(panelId, DgpDevice, controllerNumber, _dbCmd);

    if (full)
    {
      _dbCmd.CommandText = StringTable.Get(-1942048174);
      _dbCmd.Parameters.Clear();
      _dbCmd.AddParameter(StringTable.Get(-1942048005), DbType.Int32).Value = doorRecordId;
      _dbCmd.ExecuteNonQuery();

      _dbCmd.CommandText = StringTable.Get(-1942048240);
      _dbCmd.Parameters.Clear();
      _dbCmd.AddParameter(StringTable.Get(-1942048005), DbType.Int32).Value = doorRecordId;
      _dbCmd.ExecuteNonQuery();

      DeleteLinkedRows(StringTable.Get(-1942048585), controllerId, StringTable.Get(-1942041118), doorNumber, StringTable.Get(-1942053275), DoorLinkKind);
    }

    DeleteReaderAssignment(controllerId, doorNumber);
    DeleteLinkedRows(StringTable.Get(-1942048065), controllerId, StringTable.Get(-1942053275), doorNumber, StringTable.Get(-1942048098), FirstOutputLinkKind);
    DeleteLinkedRows(StringTable.Get(-1942048144), controllerId, StringTable.Get(-1942053275), doorNumber, StringTable.Get(-1942048098), SecondOutputLinkKind);
    return DeviceDeleteResult.Deleted;
  }

  /// <summary>
  /// Registers, then deletes, rows of a link table for a controller whose field matches number.
  /// Items are read into a list first because RegisterDeletion reuses the shared command. The
  /// encoded number depends on kind: reader links give 10 × number + item, output links give 100 ×
  /// number + item (door 4, item 2 gives 402), and others give the item alone. Table and field
  /// names are formatted into the SQL; only the values are parameters. The return is true when the
  /// delete removed any row.
  /// </summary>
  private bool DeleteLinkedRows(string table, int controllerId, string field, int number, string selectField, CDC4Devices kind)
  {
    _dbCmd.CommandText = string.Format(StringTable.Get(-1942041131), selectField, table, field);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
    _dbCmd.AddParameter(StringTable.Get(-1942041196), DbType.Int32).Value = number;
    List<int> itemNumbers = new List<int>();
    using (IDataReader reader = _dbCmd.ExecuteReader())
    {
      while (reader.Read())
        itemNumbers.Add(reader.GetInt32(0));
    }

    foreach (int itemNumber in itemNumbers)
    {
      if (kind == ReaderLinkKind)
        RegisterDeletion(controllerId, (int)kind, 10 * number + itemNumber);
      else if (kind == FirstOutputLinkKind || kind == SecondOutputLinkKind)
        RegisterDeletion(controllerId, (int)kind, 100 * number + itemNumber);
      else
        RegisterDeletion(controllerId, (int)kind, itemNumber);
    }

    _dbCmd.CommandText = string.Format(StringTable.Get(-1942041211), table, field);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
    _dbCmd.AddParameter(StringTable.Get(-1942041196), DbType.Int32).Value = number;
    return _dbCmd.ExecuteNonQuery() > 0;
  }

  /// <summary>
  /// Removes the reader assignment of one door and records a kind 18 deletion for that door number,
  /// even if no row was affected.
  /// </summary>
  private void DeleteReaderAssignment(int controllerId, int doorNumber)
  {
    _dbCmd.CommandText = StringTable.Get(-1942041280);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
    _dbCmd.AddParameter(StringTable.Get(-1942041196), DbType.Int32).Value = doorNumber;
    _dbCmd.ExecuteNonQuery();
    RegisterDeletion(controllerId, 18, doorNumber);
  }

  /// <summary>
  /// Deletes every row of the named table for a controller. The table name is formatted into the
  /// statement text.
  /// </summary>
  private void DeleteByController(string table, int controllerId)
  {
    _dbCmd.CommandText = string.Format(StringTable.Get(-1942041480), table);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942054286), DbType.Int32).Value = controllerId;
    _dbCmd.ExecuteNonQuery();
  }

  /// <summary>
  /// Builds the location list using the controller and expander tree nodes. The returned delegate
  /// lets the caller name new items from a chosen location and number.
  /// </summary>
  public Dictionary<string, DeviceLocation> GetDeviceLocations(TTreeDeviceData device, int panelId, bool showAll, ATS1000DeviceTreeDef treeDef, out GetNewItemNameDelegate getNewItemName)
  {
    Dictionary<string, DeviceLocation> locations = BuildLocations(device, panelId, showAll,
      treeDef.GetNodeByType(StringTable.Get(-1942055186)), treeDef.GetNodeByType(StringTable.Get(-1942055240)));
    getNewItemName = new GetNewItemNameDelegate(GetNewItemName);
    return locations;
  }

  /// <summary>
  /// Refuses deletion when any item's Index is protected for its type: 1 for areas and users, 1 and
  /// 256 for groups, and 1 plus every linked index for schedules. Unparsable type names are logged
  /// and allowed, and types outside the switch are always allowed.
  /// </summary>
  public bool CanDeleteItems(string devType, IEnumerable<DeviceItemData> items)
  {
    ATSDevices deviceType;
    try
    {
      deviceType = (ATSDevices)Enum.Parse(typeof(ATSDevices), devType);
    }
    catch (Exception ex)
    {
      if (GetFailureLog().LogOn)
        GetFailureLog().Write(string.Format(StringTable.Get(-1942041534), devType, items, ex));
      return true;
    }

    HashSet<int> protectedIndexes = new HashSet<int>();
    switch (deviceType)
    {
      case AreaDevice:
      case UserDevice:
        protectedIndexes.Add(1);
        break;
      case GroupDevice:
        protectedIndexes.Add(1);
        protectedIndexes.Add(256);
        break;
      case ScheduleDevice:
        protectedIndexes.Add(1);
        AddLinkedIndexes(protectedIndexes);
        break;
      default:
        return true;
    }

    foreach (DeviceItemData item in items)
    {
      if (protectedIndexes.Contains(item.Index))
        return false;
    }
    return true;
  }

  /// <summary>
  /// Adds the index column of each row returned for this panel, reading it by column name.
  /// Duplicates are absorbed by the HashSet passed in from CanDeleteItems.
  /// </summary>
  private void AddLinkedIndexes(ICollection<int> indexes)
  {
    using (IDbCommand command = _dbCmd.Connection.CreateCommand())
    {
      command.CommandText = StringTable.Get(-1942040598);
      command.AddParameter(StringTable.Get(-1942052938), DbType.Int32).Value = _panelId;
      using (IDataReader reader = command.ExecuteReader())
      {
        int indexOrdinal = reader.GetOrdinal(StringTable.Get(-1942053275));
        while (reader.Read())
          indexes.Add(reader.GetInt32(indexOrdinal));
      }
    }
  }

  /// <summary>
  /// Reacts to one property only. An empty value is treated as mode 2, and spec.Value is passed as
  /// the previous mode to NormalizeAddresses. Any exception is logged and shown in a message box
  /// rather than rethrown.
  /// </summary>
  public void AfterPropertyChanged(PropertySpec spec, object value, IList<long> ids)
  {
    try
    {
      if (spec.Id.Equals(StringTable.Get(-1942040751), StringComparison.InvariantCultureIgnoreCase))
      {
        if (value.ToString().Length == 0)
          value = 2;
        NormalizeAddresses(Convert.ToInt32(value), Convert.ToInt32(spec.Value), ids);
      }
    }
    catch (Exception ex)
    {
      if (GetFailureLog().LogOn)
        GetFailureLog().Write(string.Format(StringTable.Get(-1942040738), spec, value, ids, ex));
      MessageBox.Show(ex.Message);
    }
  }

  /// <summary>
  /// Lists controller locations for doors using the door class filter. showAll is true, so every
  /// controller number is listed even when no controller row exists. The node comes from
  /// _deviceTreeDef.
  /// </summary>
  internal Dictionary<string, DeviceLocation> GetDoorControllerLocations()
  {
    ATSDevices deviceType = DoorDevice;
    DeviceLocation[] locations = GetLocations(deviceType);
    Dictionary<string, DeviceLocation> result = new Dictionary<string, DeviceLocation>();
    Func<int, bool> filter;
    if (!DeviceTypeFilters.TryGetValue(deviceType, out filter))
      filter = null;
    foreach (DeviceLocation location in locations)
      AddControllerLocations(result, filter, location, true, _deviceTreeDef.GetNodeByType(StringTable.Get(-1942055186)), _panelId);
    return result;
  }

  /// <summary>
  /// For each new user, a generated code (produced only on legacy protocols) is encrypted and
  /// written. Then a count query bound to the id decides the area: the area value is written only
  /// when the count is at or below limit. The keys list is reused, holding one id at a time.
  /// </summary>
  private void InitializeUserCodes(TTreeDeviceData device, IList<int> ids, int areaValue, int limit)
  {
    List<long> keys = new List<long>();
    foreach (int id in ids)
    {
      keys.Clear();
      keys.Add(id);
      string code = GenerateUserCode();
      if (!string.IsNullOrEmpty(code))
        PropertyWriter.WriteSecureValue(_dbCmd, device.TableName, device.KeyField, keys, StringTable.Get(-1942051215),
          _serviceProvider.Resolve<IUdPocketCipher>().EncryptData(code));

      _dbCmd.CommandText = StringTable.Get(-1942040849);
      _dbCmd.Parameters.Clear();
      _dbCmd.AddParameter(StringTable.Get(-1942040916), DbType.Int32).Value = id;
      int count = Convert.ToInt32(_dbCmd.ExecuteScalar());
      _dbCmd.Parameters.Clear();
      if (count <= limit)
        PropertyWriter.WriteValue(_dbCmd, device.TableName, device.KeyField, keys, StringTable.Get(-1942040936), areaValue);
    }
  }

  /// <summary>
  /// Fills new door records. For each id, the controller number (0 when null), door number and name
  /// are read. The result of reader.Read is not checked, so a missing row fails at the first Get
  /// call. The door kind comes from the controller class: IntelligentDgp gives 1, door controllers
  /// give 2, and anything else or no controller gives 0.
  /// </summary>
  private void InitializeDoorControllers(TTreeDeviceData device, IList<int> ids)
  {
    foreach (int id in ids)
    {
      _dbCmd.CommandText = StringTable.Get(-1942040962);
      _dbCmd.Parameters.Clear();
      _dbCmd.AddParameter(StringTable.Get(-1942055043), DbType.Int32).Value = id;

      int controllerNumber;
      int doorNumber;
      string doorName;
      using (IDataReader reader = _dbCmd.ExecuteReader())
      {
        reader.Read();
        int controllerOrdinal = reader.GetOrdinal(StringTable.Get(-1942041060));
        int doorOrdinal = reader.GetOrdinal(StringTable.Get(-1942042127));
        int nameOrdinal = reader.GetOrdinal(StringTable.Get(-1942051970));
        controllerNumber = reader.IsDBNull(controllerOrdinal) ? 0 : reader.GetInt32(controllerOrdinal);
        doorNumber = reader.GetInt32(doorOrdinal);
        doorName = reader.GetString(nameOrdinal);
      }

      int doorKind = 0;
      if (controllerNumber != 0)
      {
        switch ((DgpClassCode)GetControllerClass(controllerNumber))
        {
          case DgpClassCode.IntelligentDgp:
            doorKind = 1;
            break;
          case DgpClassCode.DoorController:
          case DgpClassCode.FourDoorController:
            doorKind = 2;
            break;
          default:
            doorKind = 0;
            break;
        }
      }
      SetDoorKind(doorKind, id);

      // Kinds other than 2 write the non-null defaults of two property bags into the door record.
      // Parameters are always cleared afterwards, so the next write starts clean.
      if (doorKind != 2)
      {
        List<long> keys = new List<long>();
        keys.Add(id);
        PropertyBuilder builder = new PropertyBuilder(GetFailureLog(), _propertyParser, _typeMaker, _dbCmd, id,
          new GetTextDelegate(CultureResources.GetString), _editorsHandler, new AfterDBDataChanged(DeviceDataCleaner.DeleteDeviceSchedule));
        PropBag firstBag = builder.PropertyBagCreator(StringTable.Get(-1942042140));
        PropBag secondBag = builder.PropertyBagCreator(StringTable.Get(-1942042150));
        IDictionary<string, object> firstDefaults = firstBag.GetDefaultsForDB();
        IDictionary<string, object> secondDefaults = secondBag.GetDefaultsForDB();
        try
        {
          foreach (string field in firstDefaults.Keys)
          {
            if (firstDefaults[field] != null)
              PropertyWriter.WriteValue(_dbCmd, device.TableName, device.KeyField, keys, field, firstDefaults[field]);
          }
          foreach (string field in secondDefaults.Keys)
          {
            if (secondDefaults[field] != null)
              PropertyWriter.WriteValue(_dbCmd, device.TableName, device.KeyField, keys, field, secondDefaults[field]);
          }
        }
        finally
        {
          _dbCmd.Parameters.Clear();
        }

        // Zone and output numbers come from the controller and door: controller 2, door 3 gives
        // zone (2−1)×32+16+3 = 51, output 2×3−1 = 5 and secondary output 6. Each is written only
        // if its editor reports it as free.
        int zoneNumber = GetZoneNumber(controllerNumber, doorNumber);
        int outputNumber = GetOutputNumber(controllerNumber, doorNumber);
        if (new InputEditors.ZoneNumberEditor().IsAvailable(device.PanelId, id, zoneNumber, _dbCmd.Connection))
          PropertyWriter.WriteValue(_dbCmd, device.TableName, device.KeyField, keys, StringTable.Get(-1942042187), zoneNumber);
        if (new OutputEditors.PrimaryOutputEditor().IsAvailable(device.PanelId, id, outputNumber, _dbCmd.Connection))
        {
          PropertyWriter.WriteValue(_dbCmd, device.TableName, device.KeyField, keys, StringTable.Get(-1942042204), outputNumber);
          PropertyWriter.WriteValue(_dbCmd, device.TableName, device.KeyField, keys, StringTable.Get(-1942042219), outputNumber);
          PropertyWriter.WriteValue(_dbCmd, device.TableName, device.KeyField, keys, string.Format(StringTable.Get(-1942042238), outputNumber), true);
        }
        if (new OutputEditors.SecondaryOutputEditor().IsAvailable(device.PanelId, id, outputNumber + 1, _dbCmd.Connection))
          PropertyWriter.WriteValue(_dbCmd, device.TableName, device.KeyField, keys, StringTable.Get(-1942042249), outputNumber + 1);
        // Reader slot assignments are cleared, then a statement assembled from five fragments runs
        // for this panel and door record.
        new ReaderEditors.ReaderSlotEditor().ClearAssignments(_dbCmd.Connection, _panelId, id);

        string query = StringTable.Get(-1942042267);
        query += StringTable.Get(-1942042313);
        query += StringTable.Get(-1942042360);
        query += StringTable.Get(-1942042390);
        query += StringTable.Get(-1942042425);
        _dbCmd.CommandText = query;
        _dbCmd.Parameters.Clear();
        _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = _panelId;
        _dbCmd.AddParameter(StringTable.Get(-1942055043), DbType.Int32).Value = id;
        _dbCmd.ExecuteNonQuery();
      }
      else
      {
        // Kind 2 doors live on the controller itself. The four sub-device records are ensured, the
        // door name (parameter size 16) is written for the controller and door number, a statement
        // runs for the door record, records are cleared by controller number, and a last statement
        // runs for controller and door.
        int controllerId = GetControllerRecordId(controllerNumber);
        EnsureSubDeviceRecord(StringTable.Get(-1942046534), StringTable.Get(-1942045771), controllerId, doorNumber);
        EnsureSubDeviceRecord(StringTable.Get(-1942045801), StringTable.Get(-1942046635), controllerId, doorNumber);
        EnsureSubDeviceRecord(StringTable.Get(-1942045861), StringTable.Get(-1942045826), controllerId, doorNumber);
        EnsureSubDeviceRecord(StringTable.Get(-1942045944), StringTable.Get(-1942045914), controllerId, doorNumber);

        _dbCmd.CommandText = StringTable.Get(-1942042508);
        _dbCmd.Parameters.Clear();
        _dbCmd.AddParameter(StringTable.Get(-1942041607), DbType.Int32).Value = controllerId;
        _dbCmd.AddParameter(StringTable.Get(-1942041628), DbType.Int32).Value = doorNumber;
        _dbCmd.AddParameter(StringTable.Get(-1942041643), DbType.String, 16).Value = doorName;
        _dbCmd.ExecuteNonQuery();

        _dbCmd.CommandText = StringTable.Get(-1942041663);
        _dbCmd.Parameters.Clear();
        _dbCmd.AddParameter(StringTable.Get(-1942055043), DbType.Int32).Value = id;
        _dbCmd.ExecuteNonQuery();

        DeviceDataCleaner.DeleteDeviceRecords(device.PanelId, DgpDevice, controllerNumber, _dbCmd);

        _dbCmd.CommandText = StringTable.Get(-1942041876);
        _dbCmd.Parameters.Clear();
        _dbCmd.AddParameter(StringTable.Get(-1942041607), DbType.Int32).Value = controllerId;
        _dbCmd.AddParameter(StringTable.Get(-1942041628), DbType.Int32).Value = doorNumber;
        _dbCmd.ExecuteNonQuery();
      }
    }
  }

  /// <summary>
  /// Creates a sub-device record only when none exists. The temporary device descriptor sets
  /// PanelId to the controller id, so CreateNewRec files the new record under that controller with
  /// the given number.
  /// </summary>
  private void EnsureSubDeviceRecord(string section, string table, int controllerId, int number)
  {
    if (RecordExists(table, controllerId, number))
      return;

    TTreeDeviceData device = new TTreeDeviceData(section, table, StringTable.Get(-1942049549), StringTable.Get(-1942045970), StringTable.Get(-1942053275))
    {
      PanelId = controllerId
    };
    PropertyBuilder builder = new PropertyBuilder(GetFailureLog(), _propertyParser, _typeMaker, _dbCmd, controllerId,
      new GetTextDelegate(CultureResources.GetString), _editorsHandler, new AfterDBDataChanged(DeviceDataCleaner.DeleteDeviceSchedule));
    builder.PropertyCreator(section);
    builder.CreateNewRec(device, number, (string)null, (IDictionary<string, object>)null);
  }

  /// <summary>
  /// Existence check for a row with this controller and number in the named table. Any query error,
  /// such as an unknown table, is swallowed and reported as false.
  /// </summary>
  protected bool RecordExists(string table, int controllerId, int number)
  {
    string query = StringTable.Get(-1942042046) + table + StringTable.Get(-1942042050);
    _dbCmd.Parameters.Clear();
    _dbCmd.CommandText = query;
    _dbCmd.AddParameter(StringTable.Get(-1942052316), DbType.Int32).Value = controllerId;
    _dbCmd.AddParameter(StringTable.Get(-1942043145), DbType.Int32).Value = number;
    try
    {
      using (IDataReader reader = _dbCmd.ExecuteReader())
      {
        return reader.Read();
      }
    }
    catch (Exception)
    {
    }
    return false;
  }

  /// <summary>
  /// Unboxes the scalar to int. A missing row gives null, which throws here, and callers such as
  /// InitializeDoorControllers do not catch it.
  /// </summary>
  private int GetControllerClass(int controllerNumber)
  {
    _dbCmd.CommandText = StringTable.Get(-1942043161);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942046081), DbType.Int32).Value = controllerNumber;
    return (int)_dbCmd.ExecuteScalar();
  }

  private List<int> GetControllerIds(int panelId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942043243);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = _panelId;
    List<int> controllerIds = new List<int>();
    using (IDataReader reader = _dbCmd.ExecuteReader())
    {
      while (reader.Read())
        controllerIds.Add(reader.GetInt32(0));
    }
    return controllerIds;
  }

  /// <summary>
  /// Resolves a controller number to its record id for this panel. Like the other scalar getters,
  /// it relies on the unboxing cast and so throws when no row matches.
  /// </summary>
  private int GetControllerRecordId(int controllerNumber)
  {
    _dbCmd.CommandText = StringTable.Get(-1942043285);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942046081), DbType.Int32).Value = controllerNumber;
    return (int)_dbCmd.ExecuteScalar();
  }

  private int GetControllerNumber(int controllerId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942043369);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942046081), DbType.Int32).Value = controllerId;
    return (int)_dbCmd.ExecuteScalar();
  }

  /// <summary>
  /// Resolves a door number on this panel to its record id. DeleteDependentDevices relies on this
  /// before reading the door mode.
  /// </summary>
  private int GetDoorRecordId(int doorId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942043453);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942046081), DbType.Int32).Value = doorId;
    return (int)_dbCmd.ExecuteScalar();
  }

  private int GetRegionRecordId(int regionId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942043535);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942046970), DbType.Int32).Value = _panelId;
    _dbCmd.AddParameter(StringTable.Get(-1942046081), DbType.Int32).Value = regionId;
    return (int)_dbCmd.ExecuteScalar();
  }

  private int GetDoorNumber(int doorRecordId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942043615);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942055043), DbType.Int32).Value = doorRecordId;
    return (int)_dbCmd.ExecuteScalar();
  }

  private int GetRegionNumber(int regionRecordId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942042630);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942055043), DbType.Int32).Value = regionRecordId;
    return (int)_dbCmd.ExecuteScalar();
  }

  private int GetDoorControllerNumber(int doorRecordId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942042701);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942055043), DbType.Int32).Value = doorRecordId;
    return (int)_dbCmd.ExecuteScalar();
  }

  /// <summary>
  /// Reads the door mode. A DBNull scalar cannot be unboxed and raises InvalidCastException, which
  /// is mapped to 0. A null scalar raises a different exception and is not caught here.
  /// </summary>
  private int GetDoorMode(int doorRecordId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942042742);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942055043), DbType.Int32).Value = doorRecordId;
    try
    {
      return (int)_dbCmd.ExecuteScalar();
    }
    catch (InvalidCastException)
    {
      return 0;
    }
  }

  /// <summary>
  /// Writes the door kind. ExecuteScalar is used only to run the statement, and its result is
  /// discarded.
  /// </summary>
  private void SetDoorKind(int doorKind, int doorRecordId)
  {
    _dbCmd.CommandText = StringTable.Get(-1942042815);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942042879), DbType.Int32).Value = doorKind;
    _dbCmd.AddParameter(StringTable.Get(-1942055043), DbType.Int32).Value = doorRecordId;
    _dbCmd.ExecuteScalar();
  }

  /// <summary>
  /// Zones are numbered in blocks of 32 per controller, with doors offset by 16 inside the block.
  /// Controller 1, door 1 gives 17. A controller number of 0 or less gives 0.
  /// </summary>
  private static int GetZoneNumber(int controllerNumber, int doorNumber)
  {
    if (controllerNumber <= 0)
      return 0;
    return (controllerNumber - 1) * 32 + 16 + doorNumber;
  }

  /// <summary>
  /// Output numbers depend only on the door, two per door: door 1 gives 1, door 2 gives 3. The
  /// controller number only decides whether 0 is returned.
  /// </summary>
  private static int GetOutputNumber(int controllerNumber, int doorNumber)
  {
    if (controllerNumber <= 0)
      return 0;
    return 2 * doorNumber - 1;
  }

  /// <summary>
  /// Runs only when the mode changes from one that UsesFixedAddress accepts to one it rejects. For
  /// each id, all address values are read into a list, then each value that fails the pattern is
  /// passed to the update statement with its id. Two separate commands keep the reader and the
  /// updates apart.
  /// </summary>
  private void NormalizeAddresses(int newMode, int oldMode, IList<long> ids)
  {
    Predicate<int> usesFixedAddress = UsesFixedAddress;
    if (usesFixedAddress(newMode) || !usesFixedAddress(oldMode))
      return;

    Regex pattern = new Regex(StringTable.Get(-1942057619), RegexOptions.Singleline);
    using (IDbCommand selectCommand = _dbCmd.Connection.CreateCommand())
    using (IDbCommand updateCommand = _dbCmd.Connection.CreateCommand())
    {
      selectCommand.CommandText = StringTable.Get(-1942042895);
      IDbDataParameter selectId = selectCommand.AddParameter(StringTable.Get(-1942042931), DbType.Int32);
      updateCommand.CommandText = StringTable.Get(-1942042953);
      IDbDataParameter updateId = updateCommand.AddParameter(StringTable.Get(-1942042931), DbType.Int32);
      IDbDataParameter updateValue = updateCommand.AddParameter(StringTable.Get(-1942043017), DbType.String, 12);
      foreach (long id in ids)
      {
        List<string> values = new List<string>(64);
        selectId.Value = id;
        using (IDataReader reader = selectCommand.ExecuteReader())
        {
          while (reader.Read())
            values.Add(reader.GetString(0));
        }
        foreach (string value in values)
        {
          if (!pattern.IsMatch(value))
          {
            updateId.Value = id;
            updateValue.Value = value;
            updateCommand.ExecuteNonQuery();
          }
        }
      }
    }
  }

  /// <summary>
  /// Panels whose protocol version, parsed from the panel's version field, is below 3000 count as
  /// legacy.
  /// </summary>
  private bool IsLegacyProtocol()
  {
    return (int)new PanelVersion((string)GetPanelValue(_dbCmd, _panelId, StringTable.Get(-1942040948))).Protocol < 3000;
  }

  private ProtocolVersion GetProtocol()
  {
    return new PanelVersion((string)GetPanelValue(_dbCmd, _panelId, StringTable.Get(-1942040948))).Protocol;
  }

  /// <summary>
  /// Picks a free user code, but only on legacy panels; otherwise it returns null and nothing is
  /// written. A cryptographic random 64-bit value is formatted with a zero-mask pattern, and if the
  /// text is longer than codeLength only the leading digits are kept and parsed back. Taken codes
  /// are probed upward one by one, wrapping to 0 past the all-nines maximum, until IsUserCodeFree
  /// accepts one.
  /// </summary>
  private string GenerateUserCode()
  {
    if (!IsLegacyProtocol())
      return null;

    bool found = false;
    int codeLength = (int)GetPanelValue(_dbCmd, _panelId, StringTable.Get(-1942051257));
    int codeField = (int)GetPanelValue(_dbCmd, _panelId, StringTable.Get(-1942051244));
    string maxCode = new string('9', codeLength);
    string zeroMask = new string('0', codeLength);
    ulong candidate = NextRandomUInt64();
    string code = string.Format(StringTable.Get(-1942043036) + zeroMask + StringTable.Get(-1942043026), candidate);
    // For example, with codeLength 4 and a formatted text longer than 4 characters, only the first
    // 4 characters are kept, and candidate restarts from them so the probing continues from the
    // shortened value.
    if (code.Length > codeLength)
    {
      char[] chars = new char[codeLength];
      code.CopyTo(0, chars, 0, codeLength);
      code = new string(chars);
      candidate = Convert.ToUInt64(code);
    }

    do
    {
      if (FieldWriter.IsUserCodeFree(_pocketCipher, code, _panelId, codeField, DBNull.Value, _dbCmd.Connection, null))
      {
        found = true;
      }
      else
      {
        candidate++;
        if (candidate > Convert.ToUInt64(maxCode))
          candidate = 0;
        code = string.Format(StringTable.Get(-1942043036) + zeroMask + StringTable.Get(-1942043026), candidate);
      }
    } while (!found);

    return code;
  }

  /// <summary>
  /// Fills 8 bytes from the platform's cryptographic generator and reads them as an unsigned 64-bit
  /// integer. The generator is disposed before returning.
  /// </summary>
  private static ulong NextRandomUInt64()
  {
    byte[] bytes = new byte[8];
    using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
    {
      generator.GetBytes(bytes);
    }
    return BitConverter.ToUInt64(bytes, 0);
  }

  /// <summary>
  /// Zones, wireless devices and doors are named by global number. A number up to ItemsCount is
  /// offset from StartGlobalNo, and a larger one from SecondGlobalNo. With start 17, number 3 gives
  /// 19. If parsing fails or the type differs, the location pattern is used, and null is returned
  /// when the location kind has no pattern.
  /// </summary>
  private static string GetNewItemName(DeviceLocation location, int number, string devType)
  {
    try
    {
      ATSDevices deviceType = (ATSDevices)Enum.Parse(typeof(ATSDevices), devType);
      if (deviceType == ZoneDevice || deviceType == WirelessDevice || deviceType == DoorDevice)
        return string.Format(StringTable.Get(-1942056986),
          number + (number <= location.ItemsCount ? location.StartGlobalNo : location.SecondGlobalNo) - 1);
    }
    catch (Exception)
    {
    }

    string format;
    if (LocationNameFormats.TryGetValue(location.Location, out format))
      return string.Format(format, location.DeviceNo, number);
    return null;
  }

  /// <summary>
  /// Returns the parser's locations for mapped device types, or null for unmapped ones.
  /// </summary>
  private DeviceLocation[] GetLocations(ATSDevices deviceType)
  {
    string key;
    if (!DeviceLocationKeys.TryGetValue(deviceType, out key))
      return null;
    return _locationParser.Get(key);
  }

  /// <summary>
  /// Deletes devices linked to a controller. The linked ids are read first; none means None with no
  /// prompt. The first caller to find rows asks once, and Cancel returns Cancelled. Two delete
  /// statements reuse the same bound parameters, then zone and wireless device records are cleared
  /// for each linked id.
  /// </summary>
  private DeviceDeleteResult DeleteLinkedDevices(TTreeDeviceData device, int controllerId, ref bool askUser, ATS1000DeviceTreeDef treeDef)
  {
    List<int> linkedIds = new List<int>();
    using (IDbCommand command = _dbCmd.Connection.CreateCommand())
    {
      command.CommandText = StringTable.Get(-1942043050);
      IDbDataParameter panelParam = command.CreateParameter();
      panelParam.ParameterName = StringTable.Get(-1942052938);
      panelParam.DbType = DbType.Int32;
      panelParam.Value = device.PanelId;
      command.Parameters.Add(panelParam);
      IDbDataParameter controllerParam = command.CreateParameter();
      controllerParam.ParameterName = StringTable.Get(-1942055979);
      controllerParam.DbType = DbType.Int32;
      controllerParam.Value = controllerId;
      command.Parameters.Add(controllerParam);
      using (IDataReader reader = command.ExecuteReader())
      {
        while (reader.Read())
          linkedIds.Add(reader.GetInt32(0));
      }

      if (linkedIds.Count <= 0)
        return DeviceDeleteResult.None;

      if (askUser)
      {
        askUser = false;
        if (MessageBox.Show(null, CultureResources.GetString(StringTable.Get(-1942044172)), CultureResources.GetString(StringTable.Get(-1942055305)),
              MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
          return DeviceDeleteResult.Cancelled;
      }

      command.CommandText = StringTable.Get(-1942044207);
      command.ExecuteNonQuery();
      command.CommandText = StringTable.Get(-1942044341);
      command.ExecuteNonQuery();
    }

    foreach (int linkedId in linkedIds)
    {
      DeviceDataCleaner.DeleteDeviceRecords(_panelId, WirelessDevice, linkedId, _dbCmd);
      DeviceDataCleaner.DeleteDeviceRecords(_panelId, ZoneDevice, linkedId, _dbCmd);
    }
    return DeviceDeleteResult.Deleted;
  }

  /// <summary>
  /// Deletes devices of one type placed at a given controller or RAS number. The block is
  /// StartGlobalNo + ItemsCount × (number − 1) up to ItemsCount items, so start 17, 16 items,
  /// number 2 covers 33 to 48. A second block applies only when SecondGlobalNo is positive. No
  /// location, tree node or matching row means None.
  /// </summary>
  private DeviceDeleteResult DeleteDevicesAtLocation(TTreeDeviceData device, ATSDevices deviceType, ELocation location, int number, ref bool askUser, ATS1000DeviceTreeDef treeDef)
  {
    DeviceLocation deviceLocation;
    if (!TryGetLocation(deviceType, location, out deviceLocation))
      return DeviceDeleteResult.None;

    int first = deviceLocation.StartGlobalNo + deviceLocation.ItemsCount * (number - 1);
    int last = first + deviceLocation.ItemsCount - 1;
    int second = 0;
    if (deviceLocation.SecondGlobalNo > 0)
      second = deviceLocation.SecondGlobalNo + deviceLocation.ItemsCount * (number - 1);

    TTreeDeviceData node = treeDef.GetNodeByType(deviceType.ToString());
    if (node is null)
      return DeviceDeleteResult.None;

    StringBuilder condition = new StringBuilder();
    string range = SqlCommandBuilder.BuildINConditions(node.IndexField, first, last, second);
    condition.Append(node.PanelField);
    condition.Append(StringTable.Get(-1942055671));
    condition.Append(_panelId);
    condition.Append(StringTable.Get(-1942055693));
    condition.Append(range);
    string query = SqlCommandBuilder.BuildSelectSQLCommand(node.TableName, node.IndexField, condition.ToString(), node.IndexField);
    List<object[]> rows = DBMgr.GetArray(_dbCmd, query);
    if (rows.Count <= 0)
      return DeviceDeleteResult.None;

    // The prompt appears only if rows exist and no earlier step asked. Rows are selected before
    // the delete so each removed index can have its device records cleared afterwards.
    if (askUser)
    {
      askUser = false;
      if (MessageBox.Show(null, CultureResources.GetString(StringTable.Get(-1942044172)), CultureResources.GetString(StringTable.Get(-1942055305)),
            MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
        return DeviceDeleteResult.Cancelled;
    }

    query = SqlCommandBuilder.BuildDeleteSQLCommand(node.TableName, condition.ToString());
    DBMgr.ModifyData(_dbCmd, query);
    foreach (object[] row in rows)
      DeviceDataCleaner.DeleteDeviceRecords(_panelId, deviceType, (int)row[0], _dbCmd);
    return DeviceDeleteResult.Deleted;
  }

  /// <summary>
  /// Clears references to a device on this panel. With resolveRecord set, the id is first mapped to
  /// a record id by a single-value lookup, and that value is unboxed to int.
  /// </summary>
  private void ClearDeviceReference(int id, bool resolveRecord)
  {
    if (resolveRecord)
      id = (int)DBMgr.GetSingleValueFromTable(_dbCmd, StringTable.Get(-1942056666), StringTable.Get(-1942044418), id, StringTable.Get(-1942053275));

    using (IDbCommand command = _dbCmd.Connection.CreateCommand())
    {
      command.CommandText = StringTable.Get(-1942044435);
      IDbDataParameter panelParam = command.CreateParameter();
      panelParam.ParameterName = StringTable.Get(-1942052938);
      panelParam.DbType = DbType.Int32;
      panelParam.Value = _panelId;
      command.Parameters.Add(panelParam);
      IDbDataParameter idParam = command.CreateParameter();
      idParam.ParameterName = StringTable.Get(-1942044545);
      idParam.DbType = DbType.Int32;
      idParam.Value = id;
      command.Parameters.Add(idParam);
      command.ExecuteNonQuery();
    }
  }

  /// <summary>
  /// Returns the first location of the requested kind for the type. When none exists it returns an
  /// empty location of that kind with zero counts and false, so callers can test the result without
  /// null checks.
  /// </summary>
  private bool TryGetLocation(ATSDevices deviceType, ELocation location, out DeviceLocation result)
  {
    DeviceLocation[] locations = GetLocations(deviceType);
    if (locations != null)
    {
      foreach (DeviceLocation candidate in locations)
      {
        if (candidate.Location == location)
        {
          result = candidate;
          return true;
        }
      }
    }
    result = new DeviceLocation(location, 0, 0, 0, 0);
    return false;
  }

  /// <summary>
  /// Report class code for a device type name. Type names it does not recognize yield null, and the
  /// report methods then return null.
  /// </summary>
  private DgpClassCode? GetReportClassCode(string devType)
  {
    if (devType == StringTable.Get(-1942045086) || devType == StringTable.Get(-1942045100))
      return DgpClassCode.InputExpander;
    if (devType == StringTable.Get(-1942045164) || devType == StringTable.Get(-1942046267))
      return DgpClassCode.InputOutputExpander;
    if (devType == StringTable.Get(-1942045171))
      return DgpClassCode.WirelessExpander;
    return null;
  }

  /// <summary>
  /// Builds the fob editor for the mapped class and collects its property values as report items.
  /// </summary>
  private List<ReportItem> GetFobReport(string devType, int panelId, int id, XmlPropertyParser propertyParser, TypeEditorClass editorsHandler)
  {
    DgpClassCode? classCode = GetReportClassCode(devType);
    if (!classCode.HasValue)
      return null;

    PropertyBuilder builder = SensorEditorFactory.Create(GetFailureLog(), classCode.Value, DgpItemKind.DGPFob, id, _dbCmd, propertyParser, _typeMaker, panelId, editorsHandler).BuildProperties();
    List<ReportItem> items = new List<ReportItem>();
    builder.GetPropertyValues(items);
    return items;
  }

  /// <summary>
  /// Same as the fob report, but for the zone item kind.
  /// </summary>
  private List<ReportItem> GetZoneReport(string devType, int panelId, int id, XmlPropertyParser propertyParser, TypeEditorClass editorsHandler)
  {
    DgpClassCode? classCode = GetReportClassCode(devType);
    if (!classCode.HasValue)
      return null;

    PropertyBuilder builder = SensorEditorFactory.Create(GetFailureLog(), classCode.Value, DgpItemKind.DGPZone, id, _dbCmd, propertyParser, _typeMaker, panelId, editorsHandler).BuildProperties();
    List<ReportItem> items = new List<ReportItem>();
    builder.GetPropertyValues(items);
    return items;
  }

  /// <summary>
  /// Reads one field of the panel row. The field name and panel id are formatted into the query
  /// text. The first value is returned, or null when no row came back.
  /// </summary>
  private static object GetPanelValue(IDbCommand command, int panelId, string field)
  {
    string query = string.Format(StringTable.Get(-1942044591), field, panelId);
    ArrayList values = DBMgr.GetSingleValuesArray(command, query);
    if (values.Count > 0)
      return values[0];
    return null;
  }

  /// <summary>
  /// Runs each rule query with every parameter slot filled by the same key. The row count or values
  /// are compared per relation, and the first rule that fires returns its localized text. Example:
  /// a Greater rule with result 0 fires as soon as the query returns any row. TextEqual reads
  /// values[0], so it needs at least one row. Null means no rule fired.
  /// </summary>
  private string CheckRules(List<ValidationRule> rules, object key)
  {
    if (rules == null)
      return null;

    foreach (ValidationRule rule in rules)
    {
      string query = rule.sql;
      int paramCount = SqlCommandBuilder.IsStrOfParamType(query);
      if (paramCount != 0)
      {
        object[] args = new object[paramCount];
        for (int i = 0; i < args.Length; i++)
          args[i] = key;
        SqlCommandBuilder.SetParams(ref query, args);
      }
      ArrayList values = DBMgr.GetSingleValuesArray(_dbCmd, query);

      switch (rule.relation)
      {
        case RuleEqual:
          if (values.Count == rule.result)
            return CultureResources.GetString(rule.text);
          break;
        case RuleGreater:
          if (values.Count > rule.result)
            return CultureResources.GetString(rule.text);
          break;
        case RuleLess:
          if (values.Count < rule.result)
            return CultureResources.GetString(rule.text);
          break;
        case RuleTextEqual:
          if (values[0].ToString().Equals(rule.result.ToString(), StringComparison.InvariantCultureIgnoreCase))
            return CultureResources.GetString(rule.text);
          break;
        case RuleEachMatches:
          foreach (object value in values)
          {
            if (!GetRulePredicate(rule.result)(value))
              return CultureResources.GetString(rule.text);
          }
          break;
      }
    }
    return null;
  }

  /// <summary>
  /// A rule result of 0 selects the IPv4 check. Any other result, including null, selects a
  /// predicate that rejects every value, so an EachMatches rule then fires on any returned row.
  /// </summary>
  private static Predicate<object> GetRulePredicate(int? result)
  {
    if (result == 0)
      return IsValidIpv4Address;
    return NeverValid;
  }

  private static bool NeverValid(object value)
  {
    return false;
  }

  private static bool IsValidIpv4Address(object value)
  {
    string text = value.ToString();
    IPAddress address;
    if (IPAddress.TryParse(text.TrimEnd(), out address) && address.AddressFamily == AddressFamily.InterNetwork)
    {
      string normalized = address.ToString();
      return StringComparer.InvariantCultureIgnoreCase.Equals(text, normalized);
    }
    return false;
  }

  /// <summary>
  /// Expander filter: classes 3, 7 and 4. Wireless uses 4 alone, door uses 5, 8 and 10, and lift
  /// uses 5 alone.
  /// </summary>
  private static bool IsExpanderClass(int classCode)
  {
    return classCode == 3 || classCode == 7 || classCode == 4;
  }

  private static bool IsWirelessClass(int classCode)
  {
    return classCode == 4;
  }

  private static bool IsDoorClass(int classCode)
  {
    return classCode == 5 || classCode == 8 || classCode == 10;
  }

  private static bool IsLiftClass(int classCode)
  {
    return classCode == 5;
  }

  /// <summary>
  /// Builds a title-to-location map for placing a new device. The type name is parsed
  /// case-insensitively, and failure is logged and returns null. Panel and bus locations each give
  /// one entry, while DGP and RAS locations expand to one entry per controller or expander. An
  /// unmapped type leaves locations null and the loop throws.
  /// </summary>
  private Dictionary<string, DeviceLocation> BuildLocations(TTreeDeviceData device, int panelId, bool showAll, TTreeDeviceData controllerNode, TTreeDeviceData expanderNode)
  {
    ATSDevices deviceType;
    try
    {
      deviceType = (ATSDevices)Enum.Parse(typeof(ATSDevices), device.DevType, true);
    }
    catch (Exception ex)
    {
      if (GetFailureLog().LogOn)
        GetFailureLog().Write(string.Format(StringTable.Get(-1942044637), device, panelId, showAll, controllerNode, expanderNode, ex));
      return null;
    }

    DeviceLocation[] locations = GetLocations(deviceType);
    Func<int, bool> filter;
    if (!DeviceTypeFilters.TryGetValue(deviceType, out filter))
      filter = null;

    Dictionary<string, DeviceLocation> result = new Dictionary<string, DeviceLocation>();
    foreach (DeviceLocation location in locations)
    {
      switch (location.Location)
      {
        case PanelLocation:
          result.Add(CultureResources.GetString(StringTable.Get(-1942056593)),
            new DeviceLocation(PanelLocation, 0, location.ItemsCount, location.StartGlobalNo, 0));
          break;
        case BusLocation:
          result.Add(CultureResources.GetString(StringTable.Get(-1942056610)),
            new DeviceLocation(BusLocation, 0, location.ItemsCount, location.StartGlobalNo, 0));
          break;
        case DgpLocation:
          AddControllerLocations(result, filter, location, showAll, controllerNode, panelId);
          break;
        case RasLocation:
          AddExpanderLocations(result, location, showAll, expanderNode, panelId);
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Lists controller slots 1 to DeviceNo from one query over the panel's controller rows. A slot
  /// counts as found when a row has its number and, with a filter, its class passes. Missing slots
  /// are listed with an empty name only when showAll is set. Each slot starts at StartGlobalNo +
  /// (number − 1) × ItemsCount, so start 17, 16 items, slot 3 gives 49. A duplicate title would
  /// make Add throw.
  /// </summary>
  private void AddControllerLocations(IDictionary<string, DeviceLocation> result, Func<int, bool> filter, DeviceLocation location, bool showAll, TTreeDeviceData node, int panelId)
  {
    StringBuilder condition = new StringBuilder();
    condition.Append(node.PanelField);
    condition.Append(StringTable.Get(-1942055671));
    condition.Append(panelId.ToString());
    string fields = filter != null
      ? string.Format(StringTable.Get(-1942043734), node.IndexField, node.DescrField, StringTable.Get(-1942055203))
      : string.Format(StringTable.Get(-1942043715), node.IndexField, node.DescrField);
    string query = SqlCommandBuilder.BuildSelectSQLCommand(node.TableName, fields, condition.ToString(), node.IndexField);
    List<object[]> rows = DBMgr.GetArray(_dbCmd, query);

    for (int number = 1; number <= location.DeviceNo; number++)
    {
      bool found = false;
      string name = string.Empty;
      foreach (object[] row in rows)
      {
        int rowNumber = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
        if (number == rowNumber && (filter == null || filter(Convert.ToInt32(row[2]))))
        {
          found = true;
          name = row[1].ToString();
          break;
        }
      }
      if (found | showAll)
      {
        DeviceLocation entry = new DeviceLocation(DgpLocation, number, location.ItemsCount, location.StartGlobalNo + (number - 1) * location.ItemsCount, 0);
        string title = CultureResources.Format(StringTable.Get(-1942056646), new object[] { number, name });
        result.Add(title, entry);
      }
    }
  }

  /// <summary>
  /// Same slot listing for expanders, with no class filter: only the index and description columns
  /// are selected, and each entry starts at StartGlobalNo + (number − 1) × ItemsCount.
  /// </summary>
  private void AddExpanderLocations(IDictionary<string, DeviceLocation> result, DeviceLocation location, bool showAll, TTreeDeviceData node, int panelId)
  {
    StringBuilder condition = new StringBuilder();
    condition.Append(node.PanelField);
    condition.Append(StringTable.Get(-1942055671));
    condition.Append(panelId.ToString());
    string query = SqlCommandBuilder.BuildSelectSQLCommand(node.TableName, node.IndexField + StringTable.Get(-1942043746) + node.DescrField, condition.ToString(), node.IndexField);
    List<object[]> rows = DBMgr.GetArray(_dbCmd, query);

    for (int number = 1; number <= location.DeviceNo; number++)
    {
      string name = string.Empty;
      bool found = false;
      foreach (object[] row in rows)
      {
        int rowNumber = Convert.ToInt32(row[0], CultureInfo.InvariantCulture);
        if (number == rowNumber)
        {
          found = true;
          name = row[1].ToString();
          break;
        }
      }
      if (found | showAll)
      {
        DeviceLocation entry = new DeviceLocation(RasLocation, number, location.ItemsCount, location.StartGlobalNo + (number - 1) * location.ItemsCount, 0);
        string title = CultureResources.Format(StringTable.Get(-1942056686), new object[] { number, name });
        result.Add(title, entry);
      }
    }
  }

  /// <summary>
  /// One statement bound to this panel on the shared command. Its parameters are left in place
  /// afterwards.
  /// </summary>
  public void ResetPanelState()
  {
    _dbCmd.CommandText = StringTable.Get(-1942043767);
    _dbCmd.Parameters.Clear();
    _dbCmd.AddParameter(StringTable.Get(-1942044006), DbType.Int32).Value = _panelId;
    _dbCmd.ExecuteNonQuery();
  }
}
