/*
 * Builds the compatibility checks for one device and writes them into an HTML report. WriteChecks
 * declares the checks: single column values, numeric ranges and SQL queries, plus one added
 * according to the report type. It hands the list to FillCheckResult, which queries the database
 * and rewrites the list in place. Column checks that share a group, table, instance column and
 * extra WHERE are read by a single SELECT. Results from several rows are replaced by one item per
 * row, and lock checks are appended. The summary counters and a table of results sorted by group
 * are then written to the Html document. AreasWithZonesOnly is read only inside WriteChecks, so it
 * must be set before that call to have any effect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BraleNixAVDSPlugin.CheckCompatibility;
using EvteTix.Config;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Html;

namespace BraleNixAVDSPlugin
{
	public partial class VdsCompatibilityReport : CompatibilityReport
	{
		/// <summary>
		/// Passed to every value, SQL and manual check item created in this class, including the
		/// per-row and per-lock items built in FillCheckResult.
		/// </summary>
		private readonly ZalvaRel.Configuration.TypeMaker fullTypeMaker;
		/// <summary>
		/// State labels for the result column: index 0 is the default, 1 is for Warning and 2 is
		/// for Error.
		/// </summary>
		private string[] resultTextList;
		/// <summary>
		/// Set only through AreasWithZonesOnly. It is read once in WriteChecks to build the extra
		/// SQL text for the two loop checks.
		/// </summary>
		private bool areasWithZonesOnly;

		/// <summary>
		/// Keeps the type maker for the check items and builds the list of state labels. The
		/// remaining arguments go to the base report, which exposes them as DeviceIdentifier and
		/// DbConnection.
		/// </summary>
		public VdsCompatibilityReport( IUdFailureLog failureLog, TypeMaker fullTypeMaker, IUdAccountCodeHelper accountCodeHelper, int deviceIdentifier, string login, IDbConnection dbConnection )
			: base( failureLog, accountCodeHelper, deviceIdentifier, login, dbConnection )
		{
			this.fullTypeMaker = fullTypeMaker;

			// Eight extra separators are appended before splitting, so the array always has at
			// least nine entries. A resource such as "A|B" splits into "A", "B" and eight empty
			// strings, so resultTextList[2] can be read without an index error.
			string resultText = CultureResources.GetString( CultureResources.TextResult ) + "||||||||";
			resultTextList = resultText.Split( new char[] { '|' } );
		}

		/// <summary>
		/// Write-only switch. It affects the report only if set before WriteChecks runs, because
		/// that is the only place the backing field is read.
		/// </summary>
		public bool AreasWithZonesOnly
		{
			set
			{
				areasWithZonesOnly = value;
			}
		}

		/// <summary>
		/// Adds nothing of its own; the base class writes the header.
		/// </summary>
		protected override void WriteHeader( Html doc )
		{
			base.WriteHeader( doc );
		}

		/// <summary>
		/// Creates every check for this report in a fixed list, appends the checks that depend on
		/// the report type and the test-event SQL checks, and then calls FillCheckResult to run
		/// them and render them.
		/// </summary>
		protected override void WriteChecks( Html doc )
		{
			// These localized labels become group texts. Group text is part of the grouping key in
			// FillCheckResult, so items with different labels are queried separately even when
			// they read the same table.
			string textSuperEvent0 = CultureResources.GetString( CultureResources.SuperEvent0Values );
			string textSuperEvent1 = CultureResources.GetString( CultureResources.SuperEvent1Values );
			string textSystem = CultureResources.GetString( CultureResources.NOTEcuritySystemValues );
			string textTest = CultureResources.GetString( CultureResources.SipTests );
			string textAreas = CultureResources.GetString( CultureResources.Areas );
			// Formatting with an empty string fills the warning's placeholder with nothing, so the
			// text can serve as a fixed group label.
			string textGlobalDeviceCount = String.Format( CultureResources.GetString( CultureResources.WarningGlobalDeviceCount ), string.Empty );
			// Used as the AdditionalWhere of the two loop checks. When it is not empty,
			// FillCheckResult appends it after the FROM/WHERE text of their shared SELECT. Both
			// loop items get the same value, so they always stay in one group.
			string value = areasWithZonesOnly ? "," : string.Empty;
			// Used as the AdditionalWhere of the fire battery check, so it is appended as it
			// stands to that check's SELECT.
			string port = "1";
			// Placed between the manual-input and on-board GSM WHERE fragments, and formatted into
			// the area parameter query together with the device identifier.
			string areaWithZonesOnlyValue = "17";

			// Items are queried together only when they share Group, Table, InstanceNameCol and
			// AdditionalWhere. FillCheckResult takes those from the first item of each such set.
			List<BaseItemToCheckCompatibility> itemsToCheck =
				new List<BaseItemToCheckCompatibility>
				{
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.SystemValues, DevicesConfigTable, DevicesConfigInstanceColumn, "GetAccountCode", CultureResources.InformationDefaultAccountCode, CultureResources.ValueOff, CultureResources.DictionaryDefaultAccountCode, false, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.SystemValues, DevicesConfigTable, DevicesConfigInstanceColumn, "GetReporting", CultureResources.InformationDefaultReporting, CultureResources.ValueOff, CultureResources.DictionaryDefaultReporting, false, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.SystemValues, DevicesConfigTable, DevicesConfigInstanceColumn, "Battery60mA", CultureResources.InformationBattery60mA, CultureResources.ValueOff, CultureResources.DictionaryBattery60mA, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.SystemValues, ManualInputConfigTable, DevicesConfigInstanceColumn, "GraceTime", CultureResources.InformationNOTEGraceTime, CultureResources.ValueOn, CultureResources.DictionaryOnOff, false, CultureResources.SqlWhereManualInput + areaWithZonesOnlyValue + CultureResources.SqlWhereEnd ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.SystemValues, OnBoardGsmConfigTable, DevicesConfigInstanceColumn, "GraceTime", CultureResources.InformationNOTEGraceTime, CultureResources.ValueOff, CultureResources.DictionaryOnOff, false, CultureResources.SqlWhereOnBoardGsm + areaWithZonesOnlyValue + CultureResources.SqlWhereEnd ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.SystemValues, DevicesConfigTable, DevicesConfigInstanceColumn, NOTEBattery60mAColumn, CultureResources.InformationNOTEBattery60mA, CultureResources.ValueOn, CultureResources.DictionaryPowerSupply, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.FireSystemValues, FireConfigTable, FireConfigInstanceColumn, TransformerColumn, CultureResources.InformationTransformer, CultureResources.ValueOff, CultureResources.DictionaryPowerSupply, false, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.FireSystemValues, FireBatteryConfigTable, FireConfigInstanceColumn, FireBattery60mAColumn, CultureResources.InformationFireBattery60mA, CultureResources.ValueOn, CultureResources.DictionaryOnOff, false, port ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.EncryptionValues, EncryptionConfigTable, EncryptionConfigInstanceColumn, "EncryptionType", CultureResources.InformationEncryptionType, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),

					new RangeItemToCheckCompatibility( CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "SupervisionTime", CultureResources.InformationSupervisionTime, 20, 180, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, NOTESupervisionColumn, CultureResources.InformationNOTESupervisionTime, CultureResources.ValueOff, string.Empty, true, string.Empty ),
					new RangeItemToCheckCompatibility( CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "Ursl1NormalTime", CultureResources.InformationUrSL1NormalTime, 20, 180, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, Ursl1ActiveColumn, CultureResources.InformationUrSL1Active, CultureResources.ValueOff, string.Empty, true, string.Empty ),
					new RangeItemToCheckCompatibility( CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "FailOpenTime", CultureResources.InformationNOTEFailOpenTime, 20, 180, false, string.Empty ),
					new RangeItemToCheckCompatibility( CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "NormalReportTime", CultureResources.InformationNormalReportTime, 20, 180, false, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "FannConfiguration", CultureResources.InformationFANNConfiguration, CultureResources.FannConfigurationExpected, string.Empty, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "User", CultureResources.InformationFANNUser, CultureResources.WarningFANNHeaderName, string.Empty, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "DeviceType", CultureResources.InformationFANNDeviceTypes, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, SilenceAlarmColumn, CultureResources.InformationSilenceAlarm, CultureResources.ResultOkUpper, CultureResources.DictionaryResult, true, string.Empty ),

					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column01, CultureResources.InformationSuperEvent01, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column02, CultureResources.InformationSuperEvent02, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column03, CultureResources.InformationSuperEvent03, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column04, CultureResources.InformationSuperEvent04, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column05, CultureResources.InformationSuperEvent05, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column06, CultureResources.InformationSuperEvent06, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column07, CultureResources.InformationSuperEvent07, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column08, CultureResources.InformationSuperEvent08, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column09, CultureResources.InformationSuperEvent09, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column10, CultureResources.InformationSuperEvent10, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column11, CultureResources.InformationSuperEvent11, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column12, CultureResources.InformationSuperEvent12, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column13, CultureResources.InformationSuperEvent13, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column14, CultureResources.InformationSuperEvent14, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column15, CultureResources.InformationSuperEvent15, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column16, CultureResources.InformationSuperEvent16, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column17, CultureResources.InformationSuperEvent17, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent0, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent0Column18, CultureResources.InformationSuperEvent18, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),

					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column01, CultureResources.InformationSuperEvent02, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column02, CultureResources.InformationSuperEvent03, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column03, CultureResources.InformationSuperEvent04, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column04, CultureResources.InformationSuperEvent05, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column05, CultureResources.InformationSuperEvent06, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column06, CultureResources.InformationSuperEvent07, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column07, CultureResources.InformationSuperEvent08, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column08, CultureResources.InformationSuperEvent09, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column09, CultureResources.InformationSuperEvent10, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column10, CultureResources.InformationSuperEvent11, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column11, CultureResources.InformationSuperEvent12, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column12, CultureResources.InformationSuperEvent13, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column13, CultureResources.InformationSuperEvent14, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column14, CultureResources.InformationSuperEvent15, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column15, CultureResources.InformationSuperEvent17, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textSuperEvent1, FannPanelConfigTable, FannPanelInstanceColumn, SuperEvent1Column16, CultureResources.InformationSuperEvent19, CultureResources.ValueOff, CultureResources.DictionarySuperEventOptions, true, string.Empty ),

					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "ExtendedSupervision", CultureResources.InformationExtendedSupervision, CultureResources.ValueOn, string.Empty, false, string.Empty ),

					new SqlManyValuesItemToCheckCompatibility( fullTypeMaker, CultureResources.ZonesAVDs, String.Format( CultureResources.SqlVdsAvdEnabled, DeviceIdentifier ), CultureResources.WarningVdsAvdEnabled, CultureResources.ActionValueDoesNotMatchSafety, false ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, CultureResources.VdsZoneSev1, CultureResources.VdsZoneInputSev2TechDiffTypeASevWarning, CultureResources.VdsZoneInputSev3TechDiffTypeASevWarning, string.Empty, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, CultureResources.VdsZoneSev2, CultureResources.VdsZoneInputSev2TechDiffTypeASevError, CultureResources.VdsZoneSev2Expected, string.Empty, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.SystemValues, DevicesConfigTable, DevicesConfigInstanceColumn, CultureResources.VdsParamZone1302Desc, CultureResources.InformationZoneEntryExitDepending, CultureResources.ValueOff, CultureResources.DictionaryZoneEntryExit, true, string.Empty ),
					new SqlManyValuesItemToCheckCompatibility( fullTypeMaker, CultureResources.SystemValues, String.Format( CultureResources.InfoAreaParams, DeviceIdentifier, areaWithZonesOnlyValue ), CultureResources.InfoAreaWithoutParams, string.Empty, true ),

					new SqlManyValuesItemToCheckCompatibility( fullTypeMaker, textAreas + Constants.GroupSubgroupSeparatorCustomGroup, String.Format( CultureResources.SqlAreaErroringCalcBBDD, DeviceIdentifier ), CultureResources.CheckCalculatedAreaZonesBBDD, CultureResources.DictionaryOnOff, true ),
					new SqlManyValuesItemToCheckCompatibility( fullTypeMaker, textAreas + Constants.GroupSubgroupSeparatorCustomGroup, String.Format( CultureResources.SqlErronousAreaWithVdsParamema, DeviceIdentifier ), CultureResources.CheckZoutAreaWithERMBBDD, CultureResources.DictionaryOnOff, true ),
					new ValueItemToCheckCompatibility( fullTypeMaker, textGlobalDeviceCount, AreaConfigTable, AreaInstanceColumn, AreaWithZonesColumn, CultureResources.FileAreaWithZones, CultureResources.BBDDAreaWithZones, string.Empty, true, string.Empty ),
					new SqlManyValuesItemToCheckCompatibility( fullTypeMaker, CultureResources.Areas + CultureResources.AreaParameters, String.Format( CultureResources.SqlAreaWithZones, DeviceIdentifier ), CultureResources.AreaWithZonesExceptionInfo, CultureResources.DictionaryOnOff, true ),
					new SqlManyValuesItemToCheckCompatibility( fullTypeMaker, CultureResources.Areas + CultureResources.AreaParameters, String.Format( CultureResources.SqlErroringAreaWithoutParamema, DeviceIdentifier ), CultureResources.InformationExtendedSupervision, CultureResources.DictionaryOnOff, true ),
					new SqlManyValuesItemToCheckCompatibility( fullTypeMaker, CultureResources.Areas + CultureResources.AreaParameters, String.Format( CultureResources.SqlErroringAreaCalcWithoutParamema, DeviceIdentifier ), CultureResources.InfoAreaWithoutParams, CultureResources.DictionaryOnOff, true ),

					new RangeItemToCheckCompatibility( CultureResources.FANNSystems, FannDeviceConfigTable, FannDeviceInstanceColumn, "Loop", CultureResources.InformationFANNCablesRange, 0, 45, true, value ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.FANNSystems, FannDeviceConfigTable, FannDeviceInstanceColumn, LoopCablesColumn, CultureResources.InformationFANNCables, CultureResources.ValueOn, CultureResources.DictionaryFANNCables, false, value ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.FANNDevices, FannHeaterConfigTable, FannHeaterInstanceColumn, CablesToHeaterColumn, CultureResources.InformationFANNCablesToHeater, CultureResources.ValueOn, CultureResources.DictionaryOnOff, true, string.Empty ),

					new RangeItemToCheckCompatibility( CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "Attribute4", CultureResources.InformationFANNReference, 0, 3600, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, FANDefinitionColumn, CultureResources.InformationFANDefinition, CultureResources.ValueOff, CultureResources.DictionaryFANDefinition, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "Id", CultureResources.InformationFANAddress, CultureResources.ValueOff, CultureResources.DictionaryFANAddress, true, string.Empty ),
					new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "Location", CultureResources.InformationFANLocation, CultureResources.ValueOff, CultureResources.DictionaryOnOff, true, string.Empty )
				};

			// Only the two VdS types add a TechnicalDifficulties check, each with a different
			// expected super-event option. Any other report type adds none.
			if( ReportType == CompatibilityCheckReportElement.VdSTypeA )
			{
				// Same group, table, instance column and empty extra WHERE as the other Timings
				// panel checks, so this column joins their shared SELECT.
				itemsToCheck.Add( new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "TechnicalDifficulties", CultureResources.InformationLocalTechnicalDifficulties, CultureResources.SuperEventOption256, CultureResources.DictionarySuperEventOptions, true, string.Empty ) );
			}
			else if( ReportType == CompatibilityCheckReportElement.VdSTypeBc )
			{
				// Joins the same shared Timings SELECT as the VdSTypeA variant, but with the other
				// expected option.
				itemsToCheck.Add( new ValueItemToCheckCompatibility( fullTypeMaker, CultureResources.Timings, FannPanelConfigTable, FannPanelInstanceColumn, "TechnicalDifficulties", CultureResources.InformationLocalTechnicalDifficulties, CultureResources.SuperEventOption160, CultureResources.DictionarySuperEventOptions, true, string.Empty ) );
			}

			// Each SQL check carries its own complete query, formatted with the device identifier.
			// FillCheckResult runs it separately and reads the first column of the first row.
			string query = String.Format( CultureResources.SipNOTEEventSource, DeviceIdentifier );
			itemsToCheck.Add( new SqlValueItemToCheckCompatibility( fullTypeMaker, textSystem + CultureResources.NOTEcuritySystem, query, CultureResources.CheckTestEventsSource, CultureResources.ResultExpected0OtherFile, CultureResources.NOTWarningEventSource, false ) );
			query = String.Format( CultureResources.SipFireEventSource, DeviceIdentifier );
			// The group text is the system label plus a subsystem label, so the security and fire
			// event-source checks appear as separate groups in the table.
			itemsToCheck.Add( new SqlValueItemToCheckCompatibility( fullTypeMaker, textSystem + CultureResources.Fire, query, CultureResources.CheckTestEventsSource, CultureResources.ResultExpected0OtherFile, CultureResources.NOTWarningEventSource, false ) );

			query = String.Format(CultureResources.SipAutomaticTest, DeviceIdentifier);
			// The group path is made by joining the system label, the separator and the test
			// label, so tests are listed beneath the system group.
			itemsToCheck.Add(new SqlValueItemToCheckCompatibility( fullTypeMaker, textSystem + Constants.GroupSubgroupSeparatorCustomGroup + textTest + CultureResources.General, query, CultureResources.CheckNOTEEvent, CultureResources.ResultOkUpper, CultureResources.WarningNOTSip, true, true ) );

			query = String.Format(CultureResources.SipFireAutomaticTest, DeviceIdentifier);
			itemsToCheck.Add(new SqlValueItemToCheckCompatibility( fullTypeMaker, textSystem + Constants.GroupSubgroupSeparatorCustomGroup + textTest + CultureResources.FireStr, query, CultureResources.CheckNOTEEvent, CultureResources.ResultOkFireUpper, CultureResources.WarningNOTSip, true, true ) );

			query = String.Format(CultureResources.SipManualTest, DeviceIdentifier);
			// Manual-test checks expect ValueOff and have no warning text, unlike the
			// automatic-test checks above.
			itemsToCheck.Add(new SqlValueItemToCheckCompatibility( fullTypeMaker, textSystem + Constants.GroupSubgroupSeparatorCustomGroup + textTest + CultureResources.General, query, CultureResources.CheckNOTEManualEvent, CultureResources.ValueOff, string.Empty, true, true ) );

			query = String.Format(CultureResources.SipFireManualTest, DeviceIdentifier);
			itemsToCheck.Add(new SqlValueItemToCheckCompatibility( fullTypeMaker, textSystem + Constants.GroupSubgroupSeparatorCustomGroup + textTest + CultureResources.FireStr, query, CultureResources.CheckNOTEManualEvent, CultureResources.ValueOff, string.Empty, true, true ) );

			// FillCheckResult adds items to this list and removes items from it, so after this
			// call the list holds only what is counted and printed.
			FillCheckResult( doc, itemsToCheck );
		}

		/// <summary>
		/// Runs every check and renders the report. It executes in four stages in this order:
		/// grouped column SELECTs, separate SQL checks, lock checks, and then validation of manual
		/// items. After that it writes the counters and the result rows. The stages must run in
		/// this order because the counters and rows read the itemsToCheck list as the earlier
		/// stages left it.
		/// </summary>
		private void FillCheckResult( Html doc, List<BaseItemToCheckCompatibility> itemsToCheck )
		{
			// Column and range checks are queried by group. SQL checks are set aside for the
			// second stage, because each of them runs its own query.
			List<BaseItemToCheckCompatibility> lstItemsPerInstance = itemsToCheck.Where( or => !( or is SqlValueItemToCheckCompatibility || or is SqlManyValuesItemToCheckCompatibility ) ).ToList();
			List<BaseItemToCheckCompatibility> lstSqlValueItemsToChecks = itemsToCheck.Where( or => or is SqlValueItemToCheckCompatibility || or is SqlManyValuesItemToCheckCompatibility ).ToList();

			// Grouping is by the Group text as set in WriteChecks, together with table, instance
			// column and extra WHERE. Items are later renamed with an instance suffix, but grouping
			// has already been done on a copy of the list, so renaming does not regroup them.
			foreach( var gorupcheckresult in lstItemsPerInstance.GroupBy( or => new { or.Group, or.Table, or.InstanceNameCol, or.AdditionalWhere } ) )
			{
				// A new builder for each group, so the columns of one group never leak into the
				// SQL of the next group.
				StringBuilder sql = new StringBuilder();
				string checkkey = gorupcheckresult.Key.Group;
				using( IDbCommand dbCommand = DbConnection.CreateCommand() )
				{
					List<BaseItemToCheckCompatibility> groupItems = gorupcheckresult.ToList();
					// The table, instance column and extra WHERE come from this first item.
					// Because these values are part of the grouping key, they are the same for
					// every item in the group.
					BaseItemToCheckCompatibility confignode = ItemHelpers.GetFirstItem( groupItems );

					// When the helper returns no item, the group is skipped: no SQL runs and its
					// items stay in itemsToCheck as they were.
					if( confignode == null )
					{
						continue;
					}

					foreach( BaseItemToCheckCompatibility checkresult in groupItems )
					{
						if( sql.Length > 0 )
						{
							sql.Append( CultureResources.SqlColumnSeparator + checkresult.ColumnName );
						}
						else
						{
							// The instance name column comes first, so column 0 of each row is the
							// instance and item i reads column i+1. For three items the row is
							// instance, value1, value2, value3.
							sql.Append( CultureResources.VdsSelectDevicesConfig + confignode.InstanceNameCol + CultureResources.SqlSelectColumnSeparator + checkresult.ColumnName );
						}
					}

					// The FROM/WHERE fragment is formatted with the group's table and the device
					// identifier. Any AdditionalWhere is then appended as it stands, with no
					// separator added.
					sql.Append( String.Format( CultureResources.SqlDevicesConfig, confignode.Table, DeviceIdentifier ) );
					if( !String.IsNullOrEmpty( confignode.AdditionalWhere ) )
					{
						sql.Append( confignode.AdditionalWhere );
					}

					// Each row is returned as an object array, in the column order built above.
					List<object[]> resultset = DBMgr.GetArray( dbCommand, sql.ToString() );

					// A single row updates the original items in place: each item is tagged with
					// its instance and validated against its own column.
					if( resultset.Count == 1 )
					{
						for( int i = 0; i < groupItems.Count; i++ )
						{
							BaseItemToCheckCompatibility fragment = groupItems[i];
							// The instance text is suffixed to the group, so for group G and
							// instance 3 the row is shown under G, the separator and the formatted
							// 3.
							fragment.AdditionalRecordInfo = String.Format( CultureResources.ValueResult, resultset[0][0] );
							fragment.Group = fragment.Group + Constants.GroupSubgroupSeparatorCustomGroup + fragment.AdditionalRecordInfo;
							fragment.Validate( resultset[0][i + 1] );
						}
					}
					else if( resultset.Count > 1 )
					{
						for( int i = 0; i <  resultset.Count; i++ )
						{
							for( int j = 0; j < groupItems.Count; j++ )
							{
								BaseItemToCheckCompatibility checkresult1 = groupItems[j];
								// The original item is reused as scratch space for each row. Its
								// AdditionalRecordInfo is overwritten and read back at once when
								// the new item's group is built.
								checkresult1.AdditionalRecordInfo = String.Format( CultureResources.ValueResult, resultset[i][0] );
								object oj = resultset[i][j + 1];
								// Booleans become the ValueOn/ValueOff texts, so they can be
								// compared with the expected values, which use the same resources.
								// Other values are formatted with ValueResult.
								string input = String.Format( CultureResources.ValueResult, oj );
								if( oj is bool )
								{
									input = (bool)oj ? CultureResources.ValueOn : CultureResources.ValueOff;
								}

								if( checkresult1 is ValueItemToCheckCompatibility )
								{
									ValueItemToCheckCompatibility valct = (ValueItemToCheckCompatibility)checkresult1;
									// A value check becomes a manual item holding the formatted
									// actual value. It is validated later, together with all other
									// manual items.
									itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, valct.Group + Constants.GroupSubgroupSeparatorCustomGroup + valct.AdditionalRecordInfo, valct.ResourceFriendlyName, valct.ExpectedVal, input, valct.ValuesDictionary, valct.IsError ) );
								}
								else if( checkresult1 is RangeItemToCheckCompatibility )
								{
									RangeItemToCheckCompatibility range_ct = (RangeItemToCheckCompatibility)checkresult1;
									// A range check is copied with an empty AdditionalWhere and
									// validated at once against the raw cell, so its numeric
									// comparison does not use the formatted text.
									RangeItemToCheckCompatibility range_check = new RangeItemToCheckCompatibility( range_ct.Group + Constants.GroupSubgroupSeparatorCustomGroup + range_ct.AdditionalRecordInfo, range_ct.Table, range_ct.InstanceNameCol, 
										range_ct.ColumnName, range_ct.ResourceFriendlyName, range_ct.ExpectedMin, range_ct.ExpectedMax, range_ct.IsError, string.Empty );
									range_check.Validate( oj );
									itemsToCheck.Add( range_check );
								}
								else
								{
									// Any other kind of check also becomes a manual item, with its
									// expected info as the expected value and no value dictionary.
									itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, checkresult1.Group + Constants.GroupSubgroupSeparatorCustomGroup + checkresult1.AdditionalRecordInfo, checkresult1.ResourceFriendlyName, checkresult1.ResultExpectedInfo, input, string.Empty, checkresult1.IsError ) );
								}
							}
						}

						foreach( BaseItemToCheckCompatibility lstValueItemsToCheck in groupItems )
						{
							// The originals are removed so that only the per-row items are counted
							// and listed.
							itemsToCheck.Remove( lstValueItemsToCheck );
						}
					}
					else if( resultset.Count == 0 )
					{
						foreach( BaseItemToCheckCompatibility lstValueItemsToCheck in groupItems )
						{
							itemsToCheck.Remove( lstValueItemsToCheck );
						}
					}
				}
			}

			// The second stage runs each SQL check's own query through the same command object,
			// clearing the builder before each query.
			if( lstSqlValueItemsToChecks.Count > 0 )
			{
				StringBuilder sql = new StringBuilder();
				List<object[]> resultset = null;
				using( IDbCommand dbCommand = DbConnection.CreateCommand() )
				{
					foreach( SqlValueItemToCheckCompatibility checkresult in lstSqlValueItemsToChecks.OfType<SqlValueItemToCheckCompatibility>().ToList() )
					{
						sql.Clear();
						sql.Append( checkresult.Sql );
						resultset = DBMgr.GetArray( dbCommand, sql.ToString() );

						// An empty result set leaves the actual value null.
						object actualVal = null;
						if( resultset.Count > 0 )
						{
							actualVal = resultset[0][0];
						}

						// A null value is still validated unless the item asks to skip it. With no
						// rows and SkipIfNull set, Validate is not called for the item.
						if( actualVal != null || !checkresult.SkipIfNull )
						{
							checkresult.Validate( actualVal );
						}
					}

					List<SqlManyValuesItemToCheckCompatibility> lstSqlManyValuesItemsToChecks = lstSqlValueItemsToChecks.OfType<SqlManyValuesItemToCheckCompatibility>().ToList();
					foreach( SqlManyValuesItemToCheckCompatibility checkresult in lstSqlManyValuesItemsToChecks )
					{
						sql.Clear();
						sql.Append( checkresult.Sql );
						resultset = DBMgr.GetArray( dbCommand, sql.ToString() );

						// The whole result set is passed to the item, which fills Descriptions,
						// ExpectedValues and ActualValues. These three arrays are read by the same
						// index below.
						checkresult.Validate( resultset );

						if( checkresult.Descriptions != null && checkresult.Descriptions.Length > 0 )
						{
							for( int i=0; i < checkresult.Descriptions.Length; i++ )
							{
								// One manual item is created for each description. Its group is
								// the original group plus the separator and the description, and
								// it holds the expected and actual values at the same index.
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, checkresult.Group + Constants.GroupSubgroupSeparatorCustomGroup + checkresult.Descriptions[i], checkresult.ResourceFriendlyName, checkresult.ExpectedValues[i], checkresult.ActualValues[i], string.Empty, checkresult.IsError ) );
							}
						}
					}

					// The many-value originals are removed so that only their per-description
					// items remain. Single-value SQL items stay in the list.
					lstSqlManyValuesItemsToChecks.ForEach( a => itemsToCheck.Remove( a ) );
				}
			}

			// Starts true and is ANDed with "value equals 0" for every lock SIP query below. Any
			// non-zero value turns on the lock warning line in the summary.
			bool ResultOKCerraduraAutomatica = true;

			using( IDbCommand dbCommand = DbConnection.CreateCommand() )
			{
				// Lock rows are read by column: [0] keys the lock parameter queries, [1] labels
				// the items, [2] keys the SIP queries and [3] is the code used in the switch
				// below.
				List<object[]> locks = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SqlManualInputDevicesLocks, DeviceIdentifier ) );
				if( locks != null && locks.Count > 0 )
				{
					foreach( object[] xnmaRow in locks)
					{
						// The two queries return rows of a code and a text. Both lambdas below add
						// to the same two strings, automatic rows first.
						List<object[]> autoLock = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SqlAutomaticLock0, xnmaRow[0] ) );
						List<object[]> manualLock = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SqlManualLock0, xnmaRow[0] ) );

						string expectedParams = string.Empty;
						string actualParam = string.Empty;

						// For each row, the actual text is the ValueOff text when the code is 0,
						// and the row's text otherwise. The expected text depends only on the
						// code: 1000 gives "Activo en" plus the automatic-opening text, and any
						// other code gives "No activo en".
						autoLock.ForEach( delegate ( object[] r )
						{
							// The cast unboxes the first column, so it must hold a boxed int. Any
							// other numeric type throws InvalidCastException.
							if( (int)r[0] == 0)
							{
								actualParam = actualParam + CultureResources.ValueOff + "; ";
							}
							else
							{
								actualParam = actualParam + r[1] + "; ";
							}

							switch( (int)r[0] )
							{
								case 1000:
									expectedParams = expectedParams + "Activo en " + CultureResources.AutomaticOpening + "; ";
									break;
								default:
									expectedParams = expectedParams + "No activo en " + CultureResources.AutomaticOpening + "; ";
									break;
							}

						} );

						// The four listed codes add nothing to the expected text, and every other
						// code, including 0, adds "No activo en" plus the manual-opening text. For
						// example, automatic rows (1000, X) and manual rows (0, Y) give actual "X;
						// " followed by the ValueOff text and "; ", and expected "Activo en …; No
						// activo en …; ".
						manualLock.ForEach( delegate ( object[] r )
						{
							if( (int)r[0] == 0)
							{
								actualParam = actualParam + CultureResources.ValueOff + "; ";
							}
							else
							{
								actualParam = actualParam + r[1] + "; ";
							}

							switch( (int)r[0] )
							{
								case 1110000:
								case 1111000:
								case 1116000:
								case 1115000:	
									break;
								default:
									expectedParams = expectedParams + "No activo en " + CultureResources.ManualOpening + "; ";
									break;
							}

						} );

						// One summary item per lock compares the strings built above. It has no
						// value dictionary and is always marked IsError.
						itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0, xnmaRow[1] ), CultureResources.FriendlyNOTELock, expectedParams, actualParam, string.Empty, true ) );

						// The code decides which SIP parameters are checked. Codes ending in 9 get
						// four queries, the listed codes ending in 000 get eight, and any other
						// code gets only the summary item above.
						switch( (int)xnmaRow[3] )
						{
							case 1110009:
							case 1111009:
							case 1116009:
							case 1115009:	
								// Each SIP query must return at least one row whose first cell is
								// a boxed int. Otherwise the [0][0] index or the cast throws.
								List<object[]> automaticTest = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0AutomaticTest, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0AutomaticTest, xnmaRow[1] ), CultureResources.CheckNOTELock, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, automaticTest[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								// The expected value is ValueOff while the flag tests the raw
								// value against 0, so a zero result keeps the flag true.
								ResultOKCerraduraAutomatica &= (int)automaticTest[0][0] == 0;

								List<object[]> manualTest = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0ManualTest, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0ManualTest, xnmaRow[1] ), CultureResources.CheckNOTELockManualTest, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, manualTest[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)manualTest[0][0] == 0;

								List<object[]> autoLockingCurrent = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0AutoLockingCurrent, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0AutoLockingCurrent, xnmaRow[1] ), CultureResources.CheckNOTEAutoLockingCurrent, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, autoLockingCurrent[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)autoLockingCurrent[0][0] == 0;

								List<object[]> openingCurrent = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0OpeningCurrent, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0OpeningCurrent, xnmaRow[1] ), CultureResources.CheckNOTEOpeningCurrent, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, openingCurrent[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)openingCurrent[0][0] == 0;

								break;
							case 1110000:
							case 1111000:
							case 1116000:
							case 1115000:
							case 1151000:
							case 1156000:
							case 1170000:
							case 1160000:
							case 1161000:
							case 1180000:
							case 1181000:
							case 1182000:
							case 1183000:
							case 1184000:
							case 1190000:
							case 1192000:
							case 1197000:
								// These codes check the reminder and opening times as well as the
								// same test and current parameters used by the codes ending in 9,
								// with the same labels.
								List<object[]> timeReminder = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0TimeReminder, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0TimeReminder, xnmaRow[1] ), CultureResources.CheckNOTETimeReminder, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, timeReminder[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)timeReminder[0][0] == 0;

								List<object[]> openingTime = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0OpeningTime, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0OpeningTime, xnmaRow[1] ), CultureResources.CheckNOTEOpeningTime, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, openingTime[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)openingTime[0][0] == 0;

								List<object[]> initialReminderTime = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0InitialReminderTime, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0InitialReminder, xnmaRow[1] ), CultureResources.CheckNOTEInitialReminder, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, initialReminderTime[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)initialReminderTime[0][0] == 0;

								List<object[]> automaticTestTime = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0AutomaticTest, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0AutomaticTest, xnmaRow[1] ), CultureResources.CheckNOTELock, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, automaticTestTime[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)automaticTestTime[0][0] == 0;

								List<object[]> manualTestTime = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0ManualTest, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0ManualTest, xnmaRow[1] ), CultureResources.CheckNOTELockManualTest, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, manualTestTime[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)manualTestTime[0][0] == 0;

								List<object[]> autoLockingCurrentTime = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0AutoLockingCurrent, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0AutoLockingCurrent, xnmaRow[1] ), CultureResources.CheckNOTEAutoLockingCurrent, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, autoLockingCurrentTime[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)autoLockingCurrentTime[0][0] == 0;

								List<object[]> openingCurrentTime = DBMgr.GetArray( dbCommand, string.Format( CultureResources.SipLock0OpeningCurrent, xnmaRow[2], DeviceIdentifier ) );
								itemsToCheck.Add( new ManualItemToCheckCompatibility( fullTypeMaker, string.Format( CultureResources.IdNOTLock0OpeningCurrent, xnmaRow[1] ), CultureResources.CheckNOTEOpeningCurrent, CultureResources.ValueOff, string.Format( CultureResources.ValueResult, openingCurrentTime[0][0] ), CultureResources.Lock0SIP0Error, true ) );
								ResultOKCerraduraAutomatica &= (int)openingCurrentTime[0][0] == 0;

								break;
						}
					}
				}
			}

			// Manual items already hold their actual value from construction, so null is passed
			// here. This covers the per-row, per-description and lock items created above.
			foreach( ManualItemToCheckCompatibility checkresult in itemsToCheck.OfType<ManualItemToCheckCompatibility>() )
			{
				checkresult.Validate( null );
			}

			// Counts passing items in the final list. countErrores below counts failing ones.
			int countTodos = itemsToCheck.Count(or => (or as BaseItemToCheckCompatibility).ResultOk == true);
			int countErrores = itemsToCheck.Count( or => or.ResultOk == false );

			doc.AddTag<Div>( string.Empty, string.Empty, Constants.GroupSubgroupSeparatorCustomGroup );
			doc.AddTag<Span>( string.Empty, Css.BulletNormalPrint, CultureResources.GetString( CultureResources.TotalChecks ) );
			if( countErrores > 0 )
				doc.AddTag<Span>( string.Empty, Css.CounterNormalPrint, itemsToCheck.Count.ToString() );

			doc.AddTag<Div>( string.Empty, string.Empty, Constants.GroupSubgroupSeparatorCustomGroup );
			doc.AddTag<Span>( string.Empty, Css.BulletNormalPrint, CultureResources.GetString( CultureResources.ErrorsLabel ) );
			if( countErrores > 0 )
				doc.AddTag<Span>( string.Empty, Css.CounterRedPrint, countErrores.ToString() );

			doc.AddTag<Div>( string.Empty, string.Empty, Constants.GroupSubgroupSeparatorCustomGroup );
			doc.AddTag<Span>( string.Empty, Css.BulletNormalPrint, CultureResources.GetString( CultureResources.CorrectValues ) );
			if( countErrores > 0 )
				doc.AddTag<Span>( string.Empty, Css.CounterGreenPrint, countTodos.ToString() );

			doc.AddTag<Div>( string.Empty, string.Empty, Constants.GroupSubgroupSeparatorCustomGroup );
			// The overall verdict is Error if any item failed, Okay if at least one passed and
			// none failed, and ReportEmpty when both counts are zero. That happens, for example,
			// when every group returned no rows and was removed.
			doc.AddTag<Span>( string.Empty, Css.BulletNormalPrint, CultureResources.GetString( CultureResources.InformationResult ) );
			if( countErrores > 0 )
			{
				doc.AddTag<Span>( string.Empty, Css.CounterRedPrint, CultureResources.GetString( CultureResources.Error ) );
			}
			else if(countTodos > 0)
			{
				doc.AddTag<Span>( string.Empty, Css.CounterGreenPrint, CultureResources.GetString( CultureResources.Okay ) );
			}
			else
			{
				doc.AddTag<Span>( string.Empty, Css.CounterNormalPrint, CultureResources.GetString( CultureResources.ReportEmpty ) );
			}

			doc.AddTag<Div>( string.Empty, string.Empty, Constants.GroupSubgroupSeparatorCustomGroup );

			// Shown only when at least one lock SIP query returned a non-zero value.
			if( !ResultOKCerraduraAutomatica )
			{
				doc.AddTag<Span>( string.Empty, Css.BulletNormalPrint, CultureResources.GetString( CultureResources.WarningNOTELocksRestriction ) );
				doc.AddTag<Span>( string.Empty, Css.CounterGreenPrint, CultureResources.GetString( CultureResources.CheckLockAutomaticTest ) );
				doc.AddTag<Div>( string.Empty, string.Empty, Constants.GroupSubgroupSeparatorCustomGroup );
			}

			doc.AddTag<Div>( string.Empty, "Capa_0", Constants.GroupSubgroupSeparatorCustomGroup );
			doc.AddTag<Div>( string.Empty, "Capa_0", Constants.GroupSubgroupSeparatorCustomGroup );

			// These column headers come from the same resource as resultTextList, but here the
			// text is split without padding.
			string[] ResultTextArray = CultureResources.GetString( CultureResources.TextResult ).Split( new char[] { '|' } );
			doc.AddTag<Span>( string.Empty, Css.HeaderGroupPrint, ResultTextArray[0] ); // Group header
			doc.AddTag<Span>( string.Empty, Css.HeaderDescriptionPrint, ResultTextArray[1] ); // Description header
			doc.AddTag<Span>( string.Empty, Css.HeaderValuePrint, ResultTextArray[2] ); // Expected header
			doc.AddTag<Span>( string.Empty, Css.HeaderValuePrint, ResultTextArray[3] ); // Value header
			doc.AddTag<Span>( string.Empty, Css.HeaderStatePrint, ResultTextArray[4] ); // Actual result header

			// Rows are sorted by group and then by resource name, so items tagged with an instance
			// or description suffix sort next to the other items of their group.
			foreach( BaseItemToCheckCompatibility check in itemsToCheck.OrderBy( or => or.Group ).ThenBy( or => or.ResourceFriendlyName ).ToList().Where( or => or.IsError ) )
			{
				// Passing rows keep the green bullet. A failed row is red or orange depending on
				// its IsError flag.
				string typeclass = Css.BulletGreenPrint;
				doc.AddTag<Div>( string.Empty, Css.RowPrint, string.Empty );
				if( !check.ResultOk )
				{
					if( check.IsError == true )
					{
						typeclass = Css.BulletRedPrint;
					}
					else
					{
						typeclass = Css.BulletOrangePrint;
					}
				}

				doc.AddTag<Span>( string.Empty, Css.BoldClass, check.Group ); // Group

				// ResourceFriendlyName is a resource key, so the description column shows its
				// localized text.
				string resource = CultureResources.GetString( check.ResourceFriendlyName );
				doc.AddTag<Span>( string.Empty, Css.ItalicClass, resource ); // Resource

				string cge_title = check.ResultExpectedInfo;
				string has_title = check.ResultActualVal;
				// In dictionary mode the expected and actual values are themselves resource keys.
				// They are looked up, and the dictionary separator is removed from the text.
				if( check.PrintValuesUsingDictionary )
				{
					if( !string.IsNullOrEmpty( check.ResultExpectedInfo ) && Regex.IsMatch( check.ResultExpectedInfo, @"[\{\[\(]Int=[\d,-]*[\}\]\)]" ) )
					{
						cge_title = CultureResources.GetString( check.ResultExpectedInfo ).Replace( Constants.ValuesDictionarySeparator, string.Empty );
					}
					else
					{
						cge_title = CultureResources.GetString( check.ResultExpectedInfo ).Replace( Constants.ValuesDictionarySeparator, string.Empty );
					}

					has_title = CultureResources.GetString( check.ResultActualVal ).Replace( Constants.ValuesDictionarySeparator, string.Empty );
				}

				// Two passes: the first replaces null or empty values so that Trim in the next
				// pass cannot throw on null. The second also turns whitespace-only text into a
				// non-breaking space, so that no cell is rendered empty.
				cge_title = string.IsNullOrEmpty( cge_title ) ? Constants.NonBreakingSpace : cge_title;
				has_title = string.IsNullOrEmpty( has_title ) ? Constants.NonBreakingSpace : has_title;
				cge_title = string.IsNullOrEmpty( cge_title.Trim( ) ) ? Constants.NonBreakingSpace : cge_title;
				has_title = string.IsNullOrEmpty( has_title.Trim( ) ) ? Constants.NonBreakingSpace : has_title;

				doc.AddTag<Span>( string.Empty, Css.BulletGrayPrint, cge_title ); // Expected result
				doc.AddTag<Span>( string.Empty, Css.BulletGrayPrint, has_title ); // Actual result

				// The state label follows ResultText: Warning uses entry 1, Error uses entry 2,
				// and any other state uses entry 0.
				string text = resultTextList[0];
				if( check.ResultText == BaseItemToCheckCompatibility.State.Warning )
				{
					text = resultTextList[1];
				}
				else if( check.ResultText == BaseItemToCheckCompatibility.State.Error )
				{
					text = resultTextList[2];
				}

				doc.AddTag<Span>( string.Empty, typeclass, text ); // State result
			}
		}
	}
}
