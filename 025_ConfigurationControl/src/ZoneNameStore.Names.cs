// The names the partial classes of ZoneNameStore.cs read: XML element and attribute names, definition
// file names, text names, and the zone table's SQL with its parameters. Their half of these classes is not in the tree;
// the values follow the names and the callers (GETZONE's column order is the one ZoneNameStore.GetZoneConfig reads).

sealed partial class AtsSettings
{
	private const string ATS_NODE = "AtsNode";
	private const string VESDA_NODE = "VesdaNode";
}

sealed partial class ZoneNameStore
{
	private const string ZONENAME = "ZoneName";
	private const string ID_ZONE = "@ID_ZONE";
	private const string ADDRESS = "@ADDRESS";
	private const string LOOP_ID = "@LOOP_ID";
	private const string ZONE_NUM = "@ZONE_NUM";
	private const string NLOCTEXT = "@NLOCTEXT";
	private const string ACTIVE = "@ACTIVE";
	private const string UPD = "@UPD";
	private const string DEFAULT = "@DEFAULT";
	private const string EXTRA = "@EXTRA";
	private const string GETZONE = "SELECT z.ID, z.ADDRESS, z.LOOP_ID, z.ZONE_NUM, z.NLOCTEXT, z.ACTIVE, z.UPD, z.[DEFAULT], z.EXTRA, p.LANGUAGE " +
		"FROM ZONES z JOIN PNLDATA p ON p.ID = z.PANEL_ID WHERE z.ID = @ID_ZONE";
	private const string UPDATEZONE = "UPDATE ZONES SET ADDRESS = @ADDRESS, LOOP_ID = @LOOP_ID, ZONE_NUM = @ZONE_NUM, NLOCTEXT = @NLOCTEXT, " +
		"ACTIVE = @ACTIVE, UPD = @UPD, [DEFAULT] = @DEFAULT, EXTRA = @EXTRA WHERE ID = @ID_ZONE";
}

partial class StandardItemTemplate
{
	protected const string DESCRIPTIONCONFIGURATIONEN54 = "DescriptionConfigurationEN54";
	protected const string DESCRIPTIONALTCONFIGURATIONEN54 = "DescriptionAltConfigurationEN54";
	protected const string DESCRIPTIONSTEPCONFIGURATIONEN54 = "DescriptionStepConfigurationEN54";
	protected const string CONFSOUNDER = " (EN54)";
}

sealed partial class AlternateItemTemplate
{
	private const string DESCRIPTIONALTCONFIGURATIONEN54 = "DescriptionAltConfigurationEN54";
	private const string DESCRIPTIONSTEPCONFIGURATIONEN54 = "DescriptionStepConfigurationEN54";
	private const string CONFSOUNDER = " (EN54)";
}

sealed partial class ZoneNameEditor
{
	private const string CONFRPCC = "CONFRPCC";
}

sealed partial class SensorNameList
{
	// {0} table, {1} key field, {2} key value, {3} selected field, {4} device: name, sensor type, sensor text.
	private const string SELECTSENSOR = "SELECT [Input Name], PID_Type, SensorText FROM {0} WHERE {1} = {2} AND {3} = {4}";
	private const string SENSORTEXT = "SensorText";
	private const string USERTEXT = "UserText";
	// {0} name, {1} sensor type, {2} caption, {3} sensor text.
	private const string INDICATORNAME = "{0} ({1}) {2}: {3}";
}

sealed partial class ItemCatalog
{
	private const string DEFINEDALGOCONFIG = "AlgoConfig.xml";
	private const string LOOPLIMITS = "LoopLimits";
	private const string NODELIMITS = "NodeLimits";
	private const string ISOLATORID = "IsolatorId";
	private const string RECORDEDRANGE = "RecordedRange";
	private const string ALGOKFACTOR = "AlgoKFactor";
	private const string ENABLED = "Enabled";
}

sealed partial class SensorLayoutBinder
{
	private const string SENSORLABEL1 = "SensorLabel1";
	private const string SENSORLABEL2 = "SensorLabel2";
	private const string SENSORTYPENAME = "SensorType";
	private const string LOOKUPLABEL1 = "LookupLabel1";
	private const string LOOKUPLABEL2 = "LookupLabel2";
}
