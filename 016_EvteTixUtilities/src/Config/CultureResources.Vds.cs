// The VdS compatibility report's culture resources (010 VdsCompatibilityReport and its checks),
// which no part holds. Its texts are the family's culture resources, looked up by name as the
// others above (the table is not in the tree, so a text is its name); its SQL, kept in the same table,
// is written here in its plainest form on the tables of 050's script (VdsZones, VdsAreas, VdsSip,
// VdsLocks, VdsLockFunctions and the configuration tables the report names).
namespace EvteTix.Config
{
    public static partial class CultureResources
    {
        public const string InfoAreaParams = "SELECT Name, 1, HasParams FROM VdsAreas WHERE PanelId = {0} AND AreaType = {1}";
        public const string SipAutomaticTest = "SELECT Value FROM VdsSip WHERE PanelId = {0} AND Kind = 'AutomaticTest'";
        public const string SipFireAutomaticTest = "SELECT Value FROM VdsSip WHERE PanelId = {0} AND Kind = 'FireAutomaticTest'";
        public const string SipFireEventSource = "SELECT Value FROM VdsSip WHERE PanelId = {0} AND Kind = 'FireEventSource'";
        public const string SipFireManualTest = "SELECT Value FROM VdsSip WHERE PanelId = {0} AND Kind = 'FireManualTest'";
        public const string SipLock0AutoLockingCurrent = "SELECT Value FROM VdsSip WHERE SipKey = {0} AND PanelId = {1} AND Kind = 'AutoLockingCurrent'";
        public const string SipLock0AutomaticTest = "SELECT Value FROM VdsSip WHERE SipKey = {0} AND PanelId = {1} AND Kind = 'AutomaticTest'";
        public const string SipLock0InitialReminderTime = "SELECT Value FROM VdsSip WHERE SipKey = {0} AND PanelId = {1} AND Kind = 'InitialReminderTime'";
        public const string SipLock0ManualTest = "SELECT Value FROM VdsSip WHERE SipKey = {0} AND PanelId = {1} AND Kind = 'ManualTest'";
        public const string SipLock0OpeningCurrent = "SELECT Value FROM VdsSip WHERE SipKey = {0} AND PanelId = {1} AND Kind = 'OpeningCurrent'";
        public const string SipLock0OpeningTime = "SELECT Value FROM VdsSip WHERE SipKey = {0} AND PanelId = {1} AND Kind = 'OpeningTime'";
        public const string SipLock0TimeReminder = "SELECT Value FROM VdsSip WHERE SipKey = {0} AND PanelId = {1} AND Kind = 'TimeReminder'";
        public const string SipManualTest = "SELECT Value FROM VdsSip WHERE PanelId = {0} AND Kind = 'ManualTest'";
        public const string SipNOTEEventSource = "SELECT Value FROM VdsSip WHERE PanelId = {0} AND Kind = 'EventSource'";
        public const string SqlAreaErroringCalcBBDD = "SELECT Name, CalculatedZones, Zones FROM VdsAreas WHERE PanelId = {0} AND CalculatedZones <> Zones";
        public const string SqlAreaWithZones = "SELECT Name, 1, CASE WHEN Zones > 0 THEN 1 ELSE 0 END FROM VdsAreas WHERE PanelId = {0}";
        public const string SqlAutomaticLock0 = "SELECT Code, Name FROM VdsLockFunctions WHERE LockId = {0} AND Kind = 'Automatic'";
        public const string SqlColumnSeparator = ", ";
        public const string SqlDevicesConfig = " FROM [{0}] WHERE PanelId = {1}";
        public const string SqlErronousAreaWithVdsParamema = "SELECT Name, 1, HasParams FROM VdsAreas WHERE PanelId = {0} AND Zones > 0 AND HasParams = 0";
        public const string SqlErroringAreaCalcWithoutParamema = "SELECT Name, 1, HasParams FROM VdsAreas WHERE PanelId = {0} AND CalculatedZones > 0 AND HasParams = 0";
        public const string SqlErroringAreaWithoutParamema = "SELECT Name, 1, HasParams FROM VdsAreas WHERE PanelId = {0} AND HasParams = 0";
        public const string SqlManualInputDevicesLocks = "SELECT LockId, Name, SipKey, Code FROM VdsLocks WHERE PanelId = {0}";
        public const string SqlManualLock0 = "SELECT Code, Name FROM VdsLockFunctions WHERE LockId = {0} AND Kind = 'Manual'";
        public const string SqlSelectColumnSeparator = ", ";
        public const string SqlVdsAvdEnabled = "SELECT Name, 1, AvdEnabled FROM VdsZones WHERE PanelId = {0}";
        public const string SqlWhereEnd = " ";
        public const string SqlWhereManualInput = " AND InputType = ";
        public const string SqlWhereOnBoardGsm = " AND GsmType = ";
        public const string VdsSelectDevicesConfig = "SELECT ";
        public static string ActionValueDoesNotMatchSafety { get { return GetString("ActionValueDoesNotMatchSafety"); } }
        public static string AreaParameters { get { return GetString("AreaParameters"); } }
        public static string AreaWithZonesExceptionInfo { get { return GetString("AreaWithZonesExceptionInfo"); } }
        public static string Areas { get { return GetString("Areas"); } }
        public static string AutomaticOpening { get { return GetString("AutomaticOpening"); } }
        public static string BBDDAreaWithZones { get { return GetString("BBDDAreaWithZones"); } }
        public static string CheckCalculatedAreaZonesBBDD { get { return GetString("CheckCalculatedAreaZonesBBDD"); } }
        public static string CheckLockAutomaticTest { get { return GetString("CheckLockAutomaticTest"); } }
        public static string CheckNOTEAutoLockingCurrent { get { return GetString("CheckNOTEAutoLockingCurrent"); } }
        public static string CheckNOTEEvent { get { return GetString("CheckNOTEEvent"); } }
        public static string CheckNOTEInitialReminder { get { return GetString("CheckNOTEInitialReminder"); } }
        public static string CheckNOTELock { get { return GetString("CheckNOTELock"); } }
        public static string CheckNOTELockManualTest { get { return GetString("CheckNOTELockManualTest"); } }
        public static string CheckNOTEManualEvent { get { return GetString("CheckNOTEManualEvent"); } }
        public static string CheckNOTEOpeningCurrent { get { return GetString("CheckNOTEOpeningCurrent"); } }
        public static string CheckNOTEOpeningTime { get { return GetString("CheckNOTEOpeningTime"); } }
        public static string CheckNOTETimeReminder { get { return GetString("CheckNOTETimeReminder"); } }
        public static string CheckTestEventsSource { get { return GetString("CheckTestEventsSource"); } }
        public static string CheckZoutAreaWithERMBBDD { get { return GetString("CheckZoutAreaWithERMBBDD"); } }
        public static string CorrectValues { get { return GetString("CorrectValues"); } }
        public static string DictionaryBattery60mA { get { return GetString("DictionaryBattery60mA"); } }
        public static string DictionaryDefaultAccountCode { get { return GetString("DictionaryDefaultAccountCode"); } }
        public static string DictionaryDefaultReporting { get { return GetString("DictionaryDefaultReporting"); } }
        public static string DictionaryFANAddress { get { return GetString("DictionaryFANAddress"); } }
        public static string DictionaryFANDefinition { get { return GetString("DictionaryFANDefinition"); } }
        public static string DictionaryFANNCables { get { return GetString("DictionaryFANNCables"); } }
        public static string DictionaryOnOff { get { return GetString("DictionaryOnOff"); } }
        public static string DictionaryPowerSupply { get { return GetString("DictionaryPowerSupply"); } }
        public static string DictionaryResult { get { return GetString("DictionaryResult"); } }
        public static string DictionarySuperEventOptions { get { return GetString("DictionarySuperEventOptions"); } }
        public static string DictionaryZoneEntryExit { get { return GetString("DictionaryZoneEntryExit"); } }
        public static string EncryptionValues { get { return GetString("EncryptionValues"); } }
        public static string Error { get { return GetString("Error"); } }
        public static string ErrorsLabel { get { return GetString("ErrorsLabel"); } }
        public static string FANNDevices { get { return GetString("FANNDevices"); } }
        public static string FANNSystems { get { return GetString("FANNSystems"); } }
        public static string FannConfigurationExpected { get { return GetString("FannConfigurationExpected"); } }
        public static string FileAreaWithZones { get { return GetString("FileAreaWithZones"); } }
        public static string Fire { get { return GetString("Fire"); } }
        public static string FireStr { get { return GetString("FireStr"); } }
        public static string FireSystemValues { get { return GetString("FireSystemValues"); } }
        public static string FriendlyNOTELock { get { return GetString("FriendlyNOTELock"); } }
        public static string General { get { return GetString("General"); } }
        public static string IdNOTLock0 { get { return GetString("IdNOTLock0"); } }
        public static string IdNOTLock0AutoLockingCurrent { get { return GetString("IdNOTLock0AutoLockingCurrent"); } }
        public static string IdNOTLock0AutomaticTest { get { return GetString("IdNOTLock0AutomaticTest"); } }
        public static string IdNOTLock0InitialReminder { get { return GetString("IdNOTLock0InitialReminder"); } }
        public static string IdNOTLock0ManualTest { get { return GetString("IdNOTLock0ManualTest"); } }
        public static string IdNOTLock0OpeningCurrent { get { return GetString("IdNOTLock0OpeningCurrent"); } }
        public static string IdNOTLock0OpeningTime { get { return GetString("IdNOTLock0OpeningTime"); } }
        public static string IdNOTLock0TimeReminder { get { return GetString("IdNOTLock0TimeReminder"); } }
        public static string InfoAreaWithoutParams { get { return GetString("InfoAreaWithoutParams"); } }
        public static string InformationBattery60mA { get { return GetString("InformationBattery60mA"); } }
        public static string InformationDefaultAccountCode { get { return GetString("InformationDefaultAccountCode"); } }
        public static string InformationDefaultReporting { get { return GetString("InformationDefaultReporting"); } }
        public static string InformationEncryptionType { get { return GetString("InformationEncryptionType"); } }
        public static string InformationExtendedSupervision { get { return GetString("InformationExtendedSupervision"); } }
        public static string InformationFANAddress { get { return GetString("InformationFANAddress"); } }
        public static string InformationFANDefinition { get { return GetString("InformationFANDefinition"); } }
        public static string InformationFANLocation { get { return GetString("InformationFANLocation"); } }
        public static string InformationFANNCables { get { return GetString("InformationFANNCables"); } }
        public static string InformationFANNCablesRange { get { return GetString("InformationFANNCablesRange"); } }
        public static string InformationFANNCablesToHeater { get { return GetString("InformationFANNCablesToHeater"); } }
        public static string InformationFANNConfiguration { get { return GetString("InformationFANNConfiguration"); } }
        public static string InformationFANNDeviceTypes { get { return GetString("InformationFANNDeviceTypes"); } }
        public static string InformationFANNReference { get { return GetString("InformationFANNReference"); } }
        public static string InformationFANNUser { get { return GetString("InformationFANNUser"); } }
        public static string InformationFireBattery60mA { get { return GetString("InformationFireBattery60mA"); } }
        public static string InformationLocalTechnicalDifficulties { get { return GetString("InformationLocalTechnicalDifficulties"); } }
        public static string InformationNOTEBattery60mA { get { return GetString("InformationNOTEBattery60mA"); } }
        public static string InformationNOTEFailOpenTime { get { return GetString("InformationNOTEFailOpenTime"); } }
        public static string InformationNOTEGraceTime { get { return GetString("InformationNOTEGraceTime"); } }
        public static string InformationNOTESupervisionTime { get { return GetString("InformationNOTESupervisionTime"); } }
        public static string InformationNormalReportTime { get { return GetString("InformationNormalReportTime"); } }
        public static string InformationResult { get { return GetString("InformationResult"); } }
        public static string InformationSilenceAlarm { get { return GetString("InformationSilenceAlarm"); } }
        public static string InformationSuperEvent01 { get { return GetString("InformationSuperEvent01"); } }
        public static string InformationSuperEvent02 { get { return GetString("InformationSuperEvent02"); } }
        public static string InformationSuperEvent03 { get { return GetString("InformationSuperEvent03"); } }
        public static string InformationSuperEvent04 { get { return GetString("InformationSuperEvent04"); } }
        public static string InformationSuperEvent05 { get { return GetString("InformationSuperEvent05"); } }
        public static string InformationSuperEvent06 { get { return GetString("InformationSuperEvent06"); } }
        public static string InformationSuperEvent07 { get { return GetString("InformationSuperEvent07"); } }
        public static string InformationSuperEvent08 { get { return GetString("InformationSuperEvent08"); } }
        public static string InformationSuperEvent09 { get { return GetString("InformationSuperEvent09"); } }
        public static string InformationSuperEvent10 { get { return GetString("InformationSuperEvent10"); } }
        public static string InformationSuperEvent11 { get { return GetString("InformationSuperEvent11"); } }
        public static string InformationSuperEvent12 { get { return GetString("InformationSuperEvent12"); } }
        public static string InformationSuperEvent13 { get { return GetString("InformationSuperEvent13"); } }
        public static string InformationSuperEvent14 { get { return GetString("InformationSuperEvent14"); } }
        public static string InformationSuperEvent15 { get { return GetString("InformationSuperEvent15"); } }
        public static string InformationSuperEvent16 { get { return GetString("InformationSuperEvent16"); } }
        public static string InformationSuperEvent17 { get { return GetString("InformationSuperEvent17"); } }
        public static string InformationSuperEvent18 { get { return GetString("InformationSuperEvent18"); } }
        public static string InformationSuperEvent19 { get { return GetString("InformationSuperEvent19"); } }
        public static string InformationSupervisionTime { get { return GetString("InformationSupervisionTime"); } }
        public static string InformationTransformer { get { return GetString("InformationTransformer"); } }
        public static string InformationUrSL1Active { get { return GetString("InformationUrSL1Active"); } }
        public static string InformationUrSL1NormalTime { get { return GetString("InformationUrSL1NormalTime"); } }
        public static string InformationZoneEntryExitDepending { get { return GetString("InformationZoneEntryExitDepending"); } }
        public static string Lock0SIP0Error { get { return GetString("Lock0SIP0Error"); } }
        public static string ManualOpening { get { return GetString("ManualOpening"); } }
        public static string NOTEcuritySystem { get { return GetString("NOTEcuritySystem"); } }
        public static string NOTEcuritySystemValues { get { return GetString("NOTEcuritySystemValues"); } }
        public static string NOTWarningEventSource { get { return GetString("NOTWarningEventSource"); } }
        public static string Okay { get { return GetString("Okay"); } }
        public static string ReportEmpty { get { return GetString("ReportEmpty"); } }
        public static string ResultExpected0OtherFile { get { return GetString("ResultExpected0OtherFile"); } }
        public static string ResultOkFireUpper { get { return GetString("ResultOkFireUpper"); } }
        public static string ResultOkUpper { get { return GetString("ResultOkUpper"); } }
        public static string SipTests { get { return GetString("SipTests"); } }
        public static string SuperEvent0Values { get { return GetString("SuperEvent0Values"); } }
        public static string SuperEvent1Values { get { return GetString("SuperEvent1Values"); } }
        public static string SuperEventOption160 { get { return GetString("SuperEventOption160"); } }
        public static string SuperEventOption256 { get { return GetString("SuperEventOption256"); } }
        public static string SystemValues { get { return GetString("SystemValues"); } }
        public static string TextResult { get { return GetString("TextResult"); } }
        public static string Timings { get { return GetString("Timings"); } }
        public static string TotalChecks { get { return GetString("TotalChecks"); } }
        public static string ValueOff { get { return GetString("ValueOff"); } }
        public static string ValueOn { get { return GetString("ValueOn"); } }
        public static string ValueResult { get { return GetString("ValueResult"); } }
        public static string VdsParamZone1302Desc { get { return GetString("VdsParamZone1302Desc"); } }
        public static string VdsZoneInputSev2TechDiffTypeASevError { get { return GetString("VdsZoneInputSev2TechDiffTypeASevError"); } }
        public static string VdsZoneInputSev2TechDiffTypeASevWarning { get { return GetString("VdsZoneInputSev2TechDiffTypeASevWarning"); } }
        public static string VdsZoneInputSev3TechDiffTypeASevWarning { get { return GetString("VdsZoneInputSev3TechDiffTypeASevWarning"); } }
        public static string VdsZoneSev1 { get { return GetString("VdsZoneSev1"); } }
        public static string VdsZoneSev2 { get { return GetString("VdsZoneSev2"); } }
        public static string VdsZoneSev2Expected { get { return GetString("VdsZoneSev2Expected"); } }
        public static string WarningFANNHeaderName { get { return GetString("WarningFANNHeaderName"); } }
        public static string WarningGlobalDeviceCount { get { return GetString("WarningGlobalDeviceCount"); } }
        public static string WarningNOTELocksRestriction { get { return GetString("WarningNOTELocksRestriction"); } }
        public static string WarningNOTSip { get { return GetString("WarningNOTSip"); } }
        public static string WarningVdsAvdEnabled { get { return GetString("WarningVdsAvdEnabled"); } }
        public static string ZonesAVDs { get { return GetString("ZonesAVDs"); } }
    }
}
