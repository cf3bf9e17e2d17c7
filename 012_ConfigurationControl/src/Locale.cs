/// <summary>
/// Field names of the DGP sensor records, as DGPSensor keys its field data.
/// </summary>
internal static class Locale
{
    internal const string KEY_SENSOR_ID = "SensorId";
}
