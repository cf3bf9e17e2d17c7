// Joined from EvteTix 012 (ConfigurationControl/DGP/ALS_Types.cs) with DGPSensor.cs, which formats these statements.
/// <summary>
/// SQL of the DGP sensor forms (DGPSensor), formatted by their callers with the table name, the DGP id
/// and sensor values (numbers). The original statements are missing; these use the columns the forms
/// read (SensorId, SensorType, keyed by DGP_ID) and return the panel id and device index of a DGP.
/// </summary>
internal static class ALS_Types
{
    internal const string SQL_DELETE_SENSOR = "DELETE FROM {0} WHERE DGP_ID = {1} AND SensorId = {2} AND SensorType = {3}";
    internal const string SQL_DELETE_SENSOR_SINGLE = "DELETE FROM {0} WHERE DGP_ID = {1} AND DGP_ZoneOrdinal = {2}";
    internal const string SQL_DGP_ZONES = "SELECT PANEL_ID, DGP_INDEX FROM DGP WHERE DGP_ID = {0}";
    internal const string SQL_SENSOR_ALREADY_EXISTS = "SELECT SensorId FROM {0} WHERE SensorId = {1} AND DGP_ID = {2} AND SensorType = {3}";
}
