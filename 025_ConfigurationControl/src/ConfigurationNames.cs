// The name tables of the configuration editor: the menu action names, device type names, property ids, table and
// column names and SQL texts its code reads by name. The class that held them is not in the tree; the values follow
// the names, the SQL follows the format arguments its callers pass (tables of the Classic schema and of the module
// devices the shared editor code names).

/// <summary>
/// Menu action names (from the device tree's context menus), module device types and the editor's SQL texts.
/// </summary>
internal static class Tools
{
    // Context menu actions, bound to handlers by ConfigService.AttachMenuActions.
    public const string cGenerateReport = "GenerateReport";
    public const string cDeviceEditExport = "DeleteItems";
    public const string cAddNew = "AddNew";
    public const string cExport = "Export";
    public const string cImport = "Import";
    public const string cRestore = "Restore";
    public const string cCopyTo = "CopyTo";

    // Device types of the module devices.
    public const string cModule4InOut = "Module4InOut";
    public const string cModule8Zones = "Module8Zones";
    public const string cModuleDIM = "DIM";
    public const string cModuleBACObjects = "ModuleBACObjects";
    public const string cFirmwareDevice = "FirmwareDevice";

    // Captions: {0} dialog caption, {1} device caption, {2}/{3} range.
    public const string cAddDeviceTitle = "{0} - {1} ({2} - {3})";
    public const string cAlarmOnCaptionFmt = "AlarmOn{0}";

    // {0} index field, {1} table, {2} key field, {3} key.
    public const string cModuleIndex = "SELECT [{0}] FROM [{1}] WHERE [{2}] = {3}";
    // {0} module address, {1} panel.
    public const string cUpdateStateQuerry = "SELECT [ID] FROM [Modules] WHERE [Address] = {0} AND [PanelID] = {1}";
    public const string cUpdateFromToQuerry = "SELECT [FromZone], [ToZone] FROM [Modules] WHERE [Address] = {0} AND [PanelID] = {1}";
    // {0} module row, {1} new record.
    public const string cUpdateZonesTable = "UPDATE [Zones] SET [ModuleID] = {0} WHERE [ID] = {1}";
    public const string cUpdateZonesTable8_17 = "UPDATE [Outputs] SET [ModuleID] = {0} WHERE [ID] = {1}";
    // {0} from, {1} to, {2} position in the band, {3} new record.
    public const string cUpdateFromToTable = "UPDATE [DIM] SET [FromZone] = {0}, [ToZone] = {1}, [Position] = {2} WHERE [ID] = {3}";
    // {0} module row, {1} new record, {2} module address.
    public const string cUpdateCalendarScheduleTable = "UPDATE [BACObjects] SET [ModuleID] = {0}, [Address] = {2} WHERE [ID] = {1}";
    // {0}..{6} firmware version parts, {7} panel, {8} location.
    public const string cUpdateFirmwareScheduleTable = "UPDATE [FirmwareSchedule] SET [V1] = {0}, [V2] = {1}, [V3] = {2}, [V4] = {3}, [V5] = {4}, [V6] = {5}, [V7] = {6} WHERE [PanelID] = {7} AND [ID] = {8}";
    // {0} panel. The panel's row of the family's PNLDATA (058's script) holds its firmware (027's PanelManager stores it
    // in defined_model), by which the firmware helper (AtsFwHelper.xml) names its tables.
    public const string cPanelRelatedModelQuerry = "SELECT [defined_model] FROM [PNLDATA] WHERE [ID] = {0}";
    public const string cReadSelectedAddress = "SELECT [defined_model] FROM [PNLDATA] WHERE [ID] = {0}";
    // {0} location.
    public const string cExtraModeUsageQuery = "SELECT [ID] FROM [Zones] WHERE [ExtraMode] = {0}";
    public const string cSegmentDisplayQuery = "SELECT [SegmentDisplay] FROM [Zones] WHERE [ID] = {0}";
}

/// <summary>
/// File names, separators and property ids of the configuration editor.
/// </summary>
internal static class Constants
{
    public const string cApplTxtFileDialogFilter = "{0} (*{1})|*{1}";
    public const string cFileExtensionDotTxt = ".txt";
    public const string cFileExtensionTxt = "txt";
    public const string cFiledSepatator = " ";
    public const string cUnderString = "_";
    public const string cReportTitle = "Report";
    public const string cAddLocationDlgTitle = "{0} - {1}";
    public const string cFirmwareText_Needed_Longer_Text = "Firmware";
    public const string cPanelRelatedStandsForRixport = "RixPort";
    public const string cPropExtraModeId = "ExtraMode";
    public const string cPropFMFirstID = "FMFirst";
    public const string cPropRCSAlarmOn = "RCSAlarmOn";
    public const string cPropRCSSegmentOn = "RCSSegmentOn";
    public const string cPropRixPortSrcWhoAmI = "RixPortSrcWhoAmI";
    public const string cPropSeqiRippleOn = "SeqiRippleOn";
}

/// <summary>
/// Names of the editor's texts in Classic.Config.CultureResources and of its definition files (Classic.Config.LoaderStream).
/// </summary>
internal static class ResStrings
{
    public const string AtsFwHelperXml = "AtsFwHelper.xml";
    public const string FwVersionsToHwVersionsFile = "FwVersionsToHwVersions.xml";
    public const string AppTitle = "AppTitle";
    public const string ApplTitle = "ApplTitle";
    public const string cAppTitle = "cAppTitle";
    public const string DeleteItemMsg = "DeleteItemMsg";
    public const string DeviceName = "DeviceName";
    public const string EditorGridUnExpectedType = "EditorGridUnExpectedType {0} {1}";
    public const string MultipleSelected = "MultipleSelected";
    public const string RoomControlExceedsLimit = "RoomControlExceedsLimit";
    public const string RoomControlExhausted = "RoomControlExhausted";
    public const string TxtReportFileType = "TxtReportFileType";
    public const string cAddNewDevFails = "cAddNewDevFails {0}";
    public const string cAddNewLocationFails = "cAddNewLocationFails {0}";
    public const string cCheckIfActiveError = "cCheckIfActiveError {0} {1} {2} {3}";
    public const string cExtraValueInUse = "cExtraValueInUse";
    public const string cMaxDevices = "cMaxDevices";
    public const string cOtherPropertyNeedsReset = "cOtherPropertyNeedsReset";
    public const string cOutOfRange = "cOutOfRange";
    public const string cOutOfRangeHint = "cOutOfRangeHint";
    public const string cTypeModifierOversized = "cTypeModifierOversized";
}

/// <summary>
/// Table and column names of the macro-logic editor.
/// </summary>
internal static class CN
{
    public const string SpriteList_ID = "ID";
    public const string SpriteList_MapID = "MapID";
    public const string SpriteList_SpriteName = "SpriteName";
    public const string StateForMacroSet_ID = "ID";
    public const string StateForMacroSet_OtherProperty1 = "OtherProperty1";
    public const string StateForMacroSet_OtherProperty1_Not = "OtherProperty1_Not";
    public const string StateForMacroSet_OtherProperty2 = "OtherProperty2";
    public const string StateForMacroSet_OtherProperty2_Not = "OtherProperty2_Not";
    public const string StateForMacroSet_OtherProperty3 = "OtherProperty3";
    public const string StateForMacroSet_OtherProperty3_Not = "OtherProperty3_Not";
    public const string StateForMacroSet_OtherProperty4 = "OtherProperty4";
    public const string StateForMacroSet_OtherProperty4_Not = "OtherProperty4_Not";
    public const string StateForMacroSet_OtherProperty5 = "OtherProperty5";
    public const string StateForMacroSet_OtherProperty5_Not = "OtherProperty5_Not";
    public const string StateForMacroSet_OtherProperty6 = "OtherProperty6";
    public const string StateForMacroSet_OtherProperty6_Not = "OtherProperty6_Not";
    public const string StateForMacroSet_OtherPropertyValue1 = "OtherPropertyValue1";
    public const string StateForMacroSet_OtherPropertyValue2 = "OtherPropertyValue2";
    public const string StateForMacroSet_OtherPropertyValue3 = "OtherPropertyValue3";
    public const string StateForMacroSet_OtherPropertyValue4 = "OtherPropertyValue4";
    public const string StateForMacroSet_OtherPropertyValue5 = "OtherPropertyValue5";
    public const string StateForMacroSet_OtherPropertyValue6 = "OtherPropertyValue6";
    public const string StateForMacroSet_TableName = "StateForMacroSet";
    public const string TB_LineDesign = "LineDesign";
    public const string TB_SpriteList = "SpriteList";
    public const string TB_StateForMacroSet = "StateForMacroSet";
    public const string TypeLine_ID = "ID";
    public const string TypeLine_LineDesc = "LineDesc";
    public const string TypeLogic_Name_PropertyLogic = "PropertyLogic";
    public const string TypeLogic_Name_SpriteLogic = "SpriteLogic";
    public const string TypeWord_ID = "ID";
    public const string TypeWord_WordDesc = "WordDesc";
}

namespace ZalvaRel.Configuration
{
    /// <summary>
    /// Table and column names and SQL fragments of the DGP (data-gathering panel) editors; the PID sensor columns follow
    /// DGPSensor_PID's own SELECT and UPDATE texts, in their order.
    /// </summary>
    internal static class TypesTableEntryNames
    {
        public const string DGPSensorsTable = "DGPSensors";
        public const string DGPZonesTable = "DGPZones";
        public const string DGPMacrosTable = "DGPMacros";
        public const string DGPCardsTableName = "DGPCards";

        public const string FieldNameSerial = "Serial";
        public const string FieldNameSensorNo = "SensorNo";
        public const string FieldNameSelectedSensor = "PanelID";
        public const string FieldNamesubtype = "Slot";
        public const string FieldNameLocation = "[Input Name]";
        public const string FieldNamePrimaryType = "PID_Type";
        public const string FieldNameSecondType = "MMR_active_MAC_addr";
        public const string FieldNameInputName = "Alarm_Delay";
        public const string FieldNameSmokeSens = "HUSH_Alarm_Delay";
        public const string FieldNameSmokeAccDelay = "MMR_Abnormal_Delay";
        public const string FieldNameSmokeR11 = "MMR_Smoke_Range";
        public const string FieldNameHeatSens = "MMR_Smoke_Accum_delay";
        public const string FieldNameHeatTacDiff = "MMR_Smoke_Sensitivity";
        public const string FieldNameHeatR11 = "MMR_Temp_Range";
        public const string FieldNameMMRAccAbnDelay = "MMR_Temp_Accum_Delay";
        public const string FieldNameMMRAbnAckOutput = "MMR_Temp_Sensitivity";
        public const string FieldNameOutput = "Output";

        // SELECT PanelID,SensorNo[,Slot] FROM DGPSensors WHERE SensorNo = <id>; no braces, as the callers format it with no arguments.
        public const string SelectActiveStatment = "SELECT ";
        public const string WhereSensorNoExpr = " FROM DGPSensors WHERE SensorNo = ";
        // {0} DGP id.
        public const string WirelessTypeExpr = "SELECT Model FROM DGPSensors WHERE SensorNo = {0}";
        public const string WirelessutilTypeExpr = "SELECT UtilityType FROM DGPSensors WHERE SensorNo = {0}";
        // {0} serial, {1} sensor number.
        public const string CriterionExpSensorNo = "Serial = {0} AND SensorNo = {1}";
        // {0} table, {1} serial, {2} sensor number.
        public const string DeleteSensorExpr = "DELETE FROM {0} WHERE Serial = {1} AND SensorNo = {2}";
        public const string NullExpr = "NULL";
        public const string QuotationMark = "'{0}'";
        public const string EmptyTextField = "";
        public const string HodWireless = "HodWireless";
        public const string Channel = "Channel";
        public const string SensorType = "SensorType";
        public const string SensorSubtype = "SensorSubtype";
        public const string PanelDoesnotExistMsg = "Panel does not exist";
    }
}
