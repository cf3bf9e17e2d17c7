/*
 * Shared contracts for panel command and control: delegates and observer callbacks that carry
 * panel status, the IActiveSystemControl entry point, enums numbering functions, events, panel
 * models, protocol versions and zone schemes, and interfaces for discovery data, a status grid,
 * diagnostics and remote credentials. IActiveSystemControl.StartCommandAndControl takes an
 * IPanelStatusObserver, whose methods receive device flags, alarms, panel time and log events,
 * while Cancelled, Warn and Restarted report on the session itself. BeginControl hands out typed
 * IPanelControl sessions. Device state travels as IDictionary<string, bool> keyed by flag name,
 * the same shape IStatusControl.UpdateStatuses takes for a row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Xml;
using Newtonsoft.Json;
using System.Windows.Forms;
using ZENBEZA.Utilities.common;
using ZENBEZA.Config;
using System.Resources;


namespace ZENBEZA.Utilities
{
	public delegate void StartDelegate();

	/// <summary>
	/// The parameter list matches IPanelStatusObserver.LogEvent in order and types, with the fourth
	/// named category here and type there, so a handler can forward its arguments unchanged; area
	/// and details are nullable because an event need not carry them.
	/// </summary>
	public delegate void LogEventDelegate(DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details);
	
	public interface IPanelStatusObserver
	{
		void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags); //ZENBEZADevice,numer, lista na flagovi
		void UpdateAlarms(PanelStatusEvent[] alarms);
		void UpdateTime( TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc);
		/// <summary>
		/// Unlike LogEventDelegate this returns bool, so each event hands an answer back to the
		/// caller.
		/// </summary>
		bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details);
		void Cancelled(Exception reason);
		void Warn( Exception warning);
		void Restarted();
	}

	public interface IActiveSystemControl
	{
		bool IsActive { get; }

		void StartCommandAndControl(IPanelStatusObserver observer);
		void StopCommandAndControl();

		/// <summary>
		/// The two overloads differ only in the params element type, int areas or string
		/// privileges. A call with no arguments matches both and does not compile as ambiguous, so
		/// pass new int[0] or new string[0] to pick one. T must extend IPanelControl, which every
		/// IControl interface here does.
		/// </summary>
		T BeginControl<T>(params int[] areas) where T : IPanelControl;
		T BeginControl<T>(params string[] privileges) where T : IPanelControl;
		/// <summary>
		/// Returns void, unlike UpdateDeviceStatus, so the caller gets no flags back from this
		/// call.
		/// </summary>
		void RequestStatus(int deviceType, int[] indexes);
		IDictionary<string, bool> UpdateDeviceStatus(int deviceType, int index);
		/// <summary>
		/// Batch form taking int pairs and returning a list of flag dictionaries of the same shape
		/// UpdateDeviceStatus gives for one device.
		/// </summary>
		IList<IDictionary<string, bool>> UpdateDeviceStatuses(KeyValuePair<int, int>[] devices);
		DateTime GetPanelDateTime();
	}

	/// <summary>
	/// Several later members are aliases that share a number with an earlier one. A switch cannot
	/// have cases for both names of one number, because they are duplicate labels, and ToString or
	/// Enum.GetName on such a value may return either name. Members from 37 on run unbroken to 179,
	/// so a new distinct member needs 180 or above.
	/// </summary>
	public enum FunctionType
	{ 
		None = 0,
		Set = 1,
		Unset = 2,
		Trigger = 3,
		DoorBell = 4,
		UserGroupControl = 5,
		RasControl = 6,
		InhibitZone = 7,
		PerformTestCall = 8,
		PCConnection = 9,
		EnableServiceIn = 10,
		PanicAlarm = 11,
		DoorBellRAS = 12,
		Partset = 13,
		SecondPartset = 14,
		SetWithoutExitTimer = 15,
		FireReset = 16,
		OpenZones = 17,
		ZonesInAlarm = 18,
		Faults = 19,
		AlarmMemory = 20,
		ZonesToAck = 21,
		WalkTest = 22,
		OutputTest = 23,
		TakePicture = 24,
		FireAlarm = 25,
		MedicalAlarm = 26,
		ShowInhibited = 27,
		GsmCredit = 28,
		ProhibitUnset = 29,
		Shunt = 30,
		UGAreaAccess = 31,
		SensorReset = 32,
		DGAccess = 33,
		DoorRTE = 34,
		DoorLS = 35,
		DoorUnlocked = 36,
		// Named by 036's calendar and function code (FunctionScheduleBuilder, FunctionMapping, FunctionModes,
		// CalendarEnumMapper); their numbers are not in the tree. The calendar's names of the functions above
		// are aliases (CalendarEnumMapper and FunctionDeviceMap pair them by device); the others follow here.
		NONE = None,
		Chime = DoorBell,
		KeypadControl = RasControl,
		UsergroupControl = UserGroupControl,
		UserGroupAreaAccess = UGAreaAccess,
		DoorLowSecurity = DoorLS,
		/// <summary>
		/// DoorGrooupAccess and DoorGroup both equal DGAccess, so 33 has three names; NONE equals
		/// None, and Enum.Parse with ignoreCase gives 0 for either spelling.
		/// </summary>
		DoorGrooupAccess = DGAccess,
		DoorGroup = DGAccess,
		SetFirstPart = Partset,
		SetSecondPart = SecondPartset,
		/// <summary>
		/// Numbering resumes one past DoorUnlocked (36), so the distinct names below never collide
		/// with the aliased block above.
		/// </summary>
		ActivateGprs = 37,
		ActivationCardValidation = 38,
		ApplicationOvertakeAlarm = 39,
		AutoArmAreas = 40,
		AutoDisarmAreas = 41,
		DeactivateGprs = 42,
		EncryptedVoiceLogin = 43,
		EnterArmAreas = 44,
		EnterCodeInFunction = 45,
		EnterDisarmAreas = 46,
		EnterReset = 47,
		GPRSControl = 48,
		GPRSDataForcedLightDisplay = 49,
		IO_Link = 50,
		LiftsSetProfile = 51,
		LockDoor = 52,
		Lockdown = 53,
		OMM = 54,
		OpenDoor = 55,
		OpenDoorNotValidCard = 56,
		OptirexFan = 57,
		PanelControl = 58,
		PanelDoor = 59,
		PanelRelay = 60,
		PiControl = 61,
		PiDoor = 62,
		PiMonitorBPS = 63,
		PiMonitorBypass = 64,
		PiRelay = 65,
		PortBPS = 66,
		PortBypass = 67,
		ReleaseDoor = 68,
		ReleaseDoorNotValidCard = 69,
		SetArea = 70,
		SetArmed = 71,
		SetCounterParameter = 72,
		SetOutput = 73,
		SetScheduleParameter = 74,
		SetSystemMode = 75,
		SetTimerParameter = 76,
		SiteControl = 77,
		StationControl = 78,
		ToControlAccountingTime = 79,
		ToControlAlarmOutClientMode = 80,
		ToControlAlarmOutMaster = 81,
		ToControlAlarmOutSlave = 82,
		ToControlAlarmOutSlaveLineMaster = 83,
		ToControlAlarmOutSlaveMaster = 84,
		ToControlDoorByHandSlot = 85,
		ToControlDoorLock = 86,
		ToControlDoorLockByOperator = 87,
		ToControlDoorLockTimeLock = 88,
		ToControlDoorLockTimeUnlock = 89,
		ToControlDoorUnlock = 90,
		ToControlDoorUnlockByOperator = 91,
		ToControlDoorUnlockTimeLock = 92,
		ToControlDoorUnlockTimeUnlock = 93,
		ToControlEnterOutRelayGuard = 94,
		ToControlLockVideoByBrokenSensor = 95,
		ToControlMobilePushRtsp = 96,
		ToControlMonitor = 97,
		ToControlOpenStateOutput = 98,
		ToControlSensorR = 99,
		ToControlVirtualDoor = 100,
		ToControlWiegand = 101,
		UnlockDoor = 102,
		VoiceSystemBrowserForcedLogOut = 103,
		VoiceSystemBrowserLogOut = 104,
		// Named by 036's FunctionSettingsForm (door, reader and alarm functions); in no part and no sibling family,
		// so numbered on from the last.
		AlarmActOnOuput = 105,
		AlarmActOffOuput = 106,
		AlarmResetRelayOutput = 107,
		Reader_Input_Selection = 108,
		Exit_DoorAction = 109,
		AccessModeLadderSelection = 110,
		Door_Contact_Input = 111,
		Request_To_Exit_Input = 112,
		Door_Relay_Output = 113,
		Lock_Time_Selection = 114,
		FirstInUser = 115,
		DoubleSwipe = 116,
		DualSpeed = 117,
		Alarm_Input = 118,
		Area_Group_Access_Enable = 119,
		AlarmModuleEvents = 120,
		AlarmPanelEvents = 121,
		CommunicationModuleEvents = 122,
		ReaderEvents = 123,
		DoorModes = 124,
		Mantrap_Action = 125,
		// Named by 036's FunctionTypeEditor (its display of a stored function); in no part and no sibling family.
		ZENBEZA_PRM_SWITCHING_CAUSE_ALARM = 126,
		ZENBEZA_PRM_SWITCHING_CAUSE_PREALARM_B = 127,
		ZENBEZA_PRM_SWITCHING_CAUSE_FAULT = 128,
		ZENBEZA_PRM_SWITCHING_CAUSE_ROU_FAULT = 129,
		ZENBEZA_PRM_LOUDSPEAKER_SWITCHING_CAUSE_ALARM = 130,
		ZENBEZA_PRM_CONTACT_SWITCHING_CAUSE_ALARM = 131,
		ZENBEZA_PRM_CONTACT_SWITCHING_CAUSE_SECURITY = 132,
		ZENBEZA_PRM_LOUDSPEAKER_NON_ALARM_AREA_CUSTOMIZE_FOR_EVACUATION = 133,
		ZENBEZA_PRM_MULTI_LANGUAGE_EVACUATION_GUIDANCE = 134,
		ZENBEZA_PRM_MULTILANGUAGE_COMPUTER_EVACUATION_GUIDANCE = 135,
		ZENBEZA_PRM_CONTACT_RELAY_BLOCK_NO = 136,
		ZENBEZA_PRM_DEVICE_START_LOOP = 137,
		ZENBEZA_PRM_DEVICE_START_BLOCK = 138,
		ZENBEZA_PRM_DEVICE_START_ADDRESS = 139,
		ZENBEZA_PRM_DEVICE_END_ADDRESS = 140,
		ZENBEZA_PRM_DEVICE_END_LOOP = 141,
		ZENBEZA_PRM_DEVICE_END_BLOCK = 142,
		ZENBEZA_PRM_ADDITIONAL_SETTING_REGISTER_FOR_FIRE_CONTROL = 143,
		ZENBEZA_PRM_DELAY_TIME_BASE_SETTING_REGISTER = 144,
		ZENBEZA_PRM_LOUDSPEAKER_ALARM_CONTROLLED_OUTPUT_SWITCHING_CAUSE = 145,
		ZENBEZA_ENH_DELOUSE_WITH_LAMP_ALL_4_LEVEL = 146,
		ZENBEZA_PRM_Logic_Group = 147,
		ZENBEZA_PRM_RELAY_OPERATION_CAUSE_SETTING = 148,
		ZENBEZA_PRM_OPERATION_ATTRIBUTE = 149,
		ZENBEZA_PRM_R_OUTPUT_FUNCTION_SETTING = 150,
		ZENBEZA_PRM_GROUPING_SPECIFICATION_OF_OPERATION_CAUSE = 151,
		ZENBEZA_PRM_S7_ALARM_ELEMENT_SETTING_REGISTER = 152,
		ZENBEZA_PRM_FIRE_CONTROL_REGISTER_OF_FLOOR_INDICATION_PANEL_TO_CONTROL_AREA = 153,
		ZENBEZA_PRM_S2AREA_SETTING = 154,
		ZENBEZA_PRM_RELAY_MASK_CONDITION_FOR_FIRE_1 = 155,
		ZENBEZA_PRM_RELAY_MASK_CONDITION_FOR_FIRE_2 = 156,
		ZENBEZA_PRM_INTERFACE_DELOUSE_SETTING_REGISTER = 157,
		ZENBEZA_PRM_RELAY_MASK_CONDITION_FOR_NON_FIRE = 158,
		ZENBEZA_PRM_EMERGENCY_BROADCAST_TONE_MELODY_SPECIFICATION = 159,
		// Named by 036's FunctionValidator; in no part and no sibling family.
		FT_SyncINSelect = 160,
		FT_SyncOUTSelect = 161,
		FT_SyncPAct = 162,
		FT_GateInSelect = 163,
		FT_GateOutSelect = 164,
		FT_SyncExp = 165,
		FT_VirtualExp = 166,
		FT_VideoLevelSelect = 167,
		FT_VideoRework = 168,
		FT_Genlock = 169,
		FT_FreezeOut = 170,
		FT_FreezeIn = 171,
		FT_MBGOutput = 172,
		FT_WBOutput = 173,
		FT_ECPOutput = 174,
		FT_ICPOutput = 175,
		FT_ChannelSelect = 176,
		FT_LevelSelect = 177,
		FT_ChangeToUEM = 178,
		FT_ChangeToVirtualUEM = 179,
	}
	
	/// <summary>
	/// Values start at 1, so default(EventType), which is 0, has no name. ZoneInhibitedForced and
	/// ZoneInhibitedOnAB share 36 and no member takes 37, so the numbers step from 36 to 38, and
	/// Enum.IsDefined is false for 0 and 37.
	/// </summary>
	public enum EventType
	{
		AlarmAction = 1,
		TamperAlarmAction = 2,
		FireAlarmAction = 3,
		PanicAlarmAction = 4,
		MedicalAlarmAction = 5,
		FiredoorAlarmAction = 6,
		AMAlarmAction = 7,
		DeviceTamperAlarmAction = 8,
		SirenTamperAlarmAction = 9,
		DeviceOfflineAlarmAction = 10,
		RMJammingAlarmAction = 11,
		LongSupervisionAlarmAction = 12,
		SoakTestAlarmAction = 13,
		PendingAlarms = 14,
		ExitFault = 15,
		FaultGeneric = 16,
		MainsFault = 17,
		ZoneBatteryFault = 18,
		DeviceBatteryFault = 19,
		DeviceBatteryLow = 20,
		TransmissionPathFault = 21,
		EthernetTransmissionPathFault = 22,
		IPTransmisionPathFault = 23,
		TechnicalFault = 24,
		FuseFault = 25,
		SirenFault = 26,
		ReceiverFault = 27,
		MIDeviceFault = 28,
		FTC = 29,
		EngineerResetRequired = 30,
		ZoneActive = 31,
		ZoneFault = 32,
		ZoneAM = 33,
		ZoneTamper = 34,
		ZoneInhibited = 35,
		ZoneInhibitedForced = 36, //ZoneInhibitedOnAB
		ZoneInhibitedOnAB = 36,
		ZoneShortSupervision = 38,
		ZoneLongSupervision = 39,
		Isolated = 40,
		GprsLinkFault = 41,
		IpGprsLinkFault = 42,
		ZoneDirty = 43,
		BatteryFailExt = 44,
		PowerUnitFault = 45,
		DetectorTestFail = 46,
		ZoneShunt = 47,
		StartupRepFail = 48,
		IPConfigFault = 49, 
		WANLinkFault = 50,
		ZoneMainsFault = 51,
		ZoneRFJamm = 52,
		DoorOpenTooLong = 53,
		ForcedDoor = 54,
	}

	/// <summary>
	/// Index and Language are nullable, so a user may lack either one and callers check HasValue.
	/// </summary>
	public interface IUserInfo : IPanelControl, IDisposable
	{
		int? Index { get; }
		string Name { get; }
		int? Language { get; }
	}	
	
	public interface IZenbezaSettings
	{
		int CardPresentationFormat { get; }
		int GenerateCardMethod { get; }
		int GenerateCardType { get; }
		int MakeStandardDoors { get; }
	}

	/// <summary>
	/// The handler is a plain EventHandler, so a subscriber gets no new value and has to read the
	/// setting again.
	/// </summary>
	public interface IZenbezaSettingsChanged
	{
		event EventHandler OnCardPresentationFormatChanged;
	}

	/// <summary>
	/// Numbers do not follow declaration order: Axon2600 (735) and Axon4800 (745) fall between
	/// ATS3700 (730) and ATS4700 (750), so range checks on the number do not match the listed
	/// order. Spectral is Axon4800 + 1, which is 746.
	/// </summary>
	public enum PanelModel
	{
		ATS0700 = 700,
		ATS1700 = 710,
		ATS3700 = 730,
		ATS4700 = 750,
		Axon2600 = 735,
		Axon4800 = 745,
		// ZENBEZA 038 (ConfigDatabaseLoader): the model whose definitions hold the panel information
		// it imports; its number is in no part of the tree.
		Spectral = Axon4800 + 1
	};

	/// <summary>
	/// Numbered as major times 1000 plus minor. For example, V3_4 is 3 × 1000 + 4 = 3004 and V4_0
	/// is 4000, so comparisons such as version &gt;= ProtocolVersion.V3_1 order versions correctly.
	/// TheVeryFirstVersion and V1_0 are both 1000, and None (0) sorts below all.
	/// </summary>
	public enum ProtocolVersion
	{
		None = 0,
		TheVeryFirstVersion = 1000,
		V1_0 = 1000,
		V1_1 = 1001,
		V2_0 = 2000,
		V3_0 = 3000,
		V3_1 = 3001,
		V3_2 = 3002,
		V3_3 = 3003,
		V3_4 = 3004,
		V4_0 = 4000,
		V4_1 = 4001
	};

	/// <summary>
	/// None, Daily and Holiday reuse the 0, 1 and 2 of Classic, Flexible and Classic1000, so a
	/// stored Flexible and a stored Daily are the same value; ELECTRICAL, VIRTUAL and AREA continue
	/// at 3 to 5.
	/// </summary>
	public enum ZoneScheme
	{
		Classic = 0,
		Flexible = 1,
		Classic1000 = 2,
		// The names 038's probe sets the scheme by (its daily and holiday scheduling flags).
		None = Classic,
		Daily = Flexible,
		Holiday = Classic1000,
		// The schemes 036's OptionListConverter numbers its gate zones by; no tree numbers them (written here,
		// after the others).
		ELECTRICAL = 3,
		VIRTUAL = 4,
		AREA = 5
	};

	public interface IDeviceDiscoveryData
	{
		string Model { get; }
		string Version { get; }
		string SerialNumber { get; }
		int Language { get; }
		string Name { get; }
		EncryptionMode EncryptionMode { get; }
		string MacAddress { get; }
		string CustomIdentifier { get; }
		string Barcode { get; }
		bool Intrusion { get; }
		ZoneScheme ZoneScheme { get; }
		bool ExtendedMode { get; }
		bool OsdpSupport { get; }
		int HwVariant { get; }
	}

	public interface IValueTranslator
	{
		string FormatValue(string format, string value);
	}

	/// <summary>
	/// Columns are declared by header and string id. Rows are added and disabled by int ids but
	/// updated by rowIndex, and UpdateStatuses takes the same flag-dictionary shape the observer
	/// receives.
	/// </summary>
	public interface IStatusControl
	{
		void InitControl(bool verticalNames);

		void AddTextColumn(string header, string id);
		void AddStatusColumn(string header, string id);

		void UpdateStatuses(int rowIndex, IDictionary<string, bool> statuses);
		void SetStatusImages(Image positive, Image negative, Image neutral);
		void AddImageRow(string name, int id);

		void SetRowsToDisable(int[] ids);
		void SetContextMenu(ContextMenuStrip menu);
		void AddTextRow(int rowId, object[] texts);
		void AssignDataSource(IList dataSrc);
		int[] GetSelectedRows();

		void SetColumnsOrderList(List<ColumnOrder> order);
		List<ColumnOrder> GetColumnsOrder();

		void CleanUp();

		void SetEnabled(bool enable);
	}

	/// <summary>
	/// The report goes to the XmlWriter passed in, progress and completion arrive as ints, and the
	/// returned IDisposable is the only handle on the run.
	/// </summary>
	public interface IDiagnostics : IPanelControl, IDisposable
	{
		IDisposable StartDiagnostics(DiagnosticsReportType type, XmlWriter report, Action<int> progress, Action<int> completed);
	}

	public interface IRemoteCredentialsFactory
	{
		RemoteCredentials Compute(string login, string password);
	}

	/// <summary>
	/// Login is read-write while Password is read-only, so a caller can set the login before Edit
	/// but can only read the password afterwards.
	/// </summary>
	public interface IRemoteCredentialsForm : IDisposable
	{
		string Login { get; set; }
		string Password { get; }
		bool Edit();
	}
}
