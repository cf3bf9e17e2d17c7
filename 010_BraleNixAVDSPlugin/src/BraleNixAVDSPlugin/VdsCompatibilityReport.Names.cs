// The names VdsCompatibilityReport reads its checks by, which no part holds: the configuration tables
// and columns of 050's script, written in their plainest form (a table or column is named after its
// member, an instance's name is its Name column).
namespace BraleNixAVDSPlugin
{
	public partial class VdsCompatibilityReport
	{
		private const string FannPanelInstanceColumn = "Name";
		private const string FannPanelConfigTable = "FannPanelConfig";
		private const string DevicesConfigInstanceColumn = "Name";
		private const string DevicesConfigTable = "DevicesConfig";
		private const string FireConfigInstanceColumn = "Name";
		private const string FannDeviceInstanceColumn = "Name";
		private const string FannDeviceConfigTable = "FannDeviceConfig";
		private const string Ursl1ActiveColumn = "Ursl1Active";
		private const string TransformerColumn = "Transformer";
		private const string SilenceAlarmColumn = "SilenceAlarm";
		private const string OnBoardGsmConfigTable = "OnBoardGsmConfig";
		private const string NOTESupervisionColumn = "NOTESupervision";
		private const string NOTEBattery60mAColumn = "NOTEBattery60mA";
		private const string ManualInputConfigTable = "ManualInputConfig";
		private const string LoopCablesColumn = "LoopCables";
		private const string FireConfigTable = "FireConfig";
		private const string FireBatteryConfigTable = "FireBatteryConfig";
		private const string FireBattery60mAColumn = "FireBattery60mA";
		private const string FannHeaterInstanceColumn = "Name";
		private const string FannHeaterConfigTable = "FannHeaterConfig";
		private const string FANDefinitionColumn = "FANDefinition";
		private const string EncryptionConfigTable = "EncryptionConfig";
		private const string EncryptionConfigInstanceColumn = "Name";
		private const string CablesToHeaterColumn = "CablesToHeater";
		private const string AreaWithZonesColumn = "AreaWithZones";
		private const string AreaInstanceColumn = "Name";
		private const string AreaConfigTable = "AreaConfig";
		private const string SuperEvent0Column01 = "SuperEvent001";
		private const string SuperEvent0Column02 = "SuperEvent002";
		private const string SuperEvent0Column03 = "SuperEvent003";
		private const string SuperEvent0Column04 = "SuperEvent004";
		private const string SuperEvent0Column05 = "SuperEvent005";
		private const string SuperEvent0Column06 = "SuperEvent006";
		private const string SuperEvent0Column07 = "SuperEvent007";
		private const string SuperEvent0Column08 = "SuperEvent008";
		private const string SuperEvent0Column09 = "SuperEvent009";
		private const string SuperEvent0Column10 = "SuperEvent010";
		private const string SuperEvent0Column11 = "SuperEvent011";
		private const string SuperEvent0Column12 = "SuperEvent012";
		private const string SuperEvent0Column13 = "SuperEvent013";
		private const string SuperEvent0Column14 = "SuperEvent014";
		private const string SuperEvent0Column15 = "SuperEvent015";
		private const string SuperEvent0Column16 = "SuperEvent016";
		private const string SuperEvent0Column17 = "SuperEvent017";
		private const string SuperEvent0Column18 = "SuperEvent018";
		private const string SuperEvent1Column01 = "SuperEvent101";
		private const string SuperEvent1Column02 = "SuperEvent102";
		private const string SuperEvent1Column03 = "SuperEvent103";
		private const string SuperEvent1Column04 = "SuperEvent104";
		private const string SuperEvent1Column05 = "SuperEvent105";
		private const string SuperEvent1Column06 = "SuperEvent106";
		private const string SuperEvent1Column07 = "SuperEvent107";
		private const string SuperEvent1Column08 = "SuperEvent108";
		private const string SuperEvent1Column09 = "SuperEvent109";
		private const string SuperEvent1Column10 = "SuperEvent110";
		private const string SuperEvent1Column11 = "SuperEvent111";
		private const string SuperEvent1Column12 = "SuperEvent112";
		private const string SuperEvent1Column13 = "SuperEvent113";
		private const string SuperEvent1Column14 = "SuperEvent114";
		private const string SuperEvent1Column15 = "SuperEvent115";
		private const string SuperEvent1Column16 = "SuperEvent116";
	}
}
