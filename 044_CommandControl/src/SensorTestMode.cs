/// <summary>
/// Sensor test modes.
/// </summary>
internal enum SensorTestMode
{
    /// <summary>
    /// Zero means no test is running.
    /// </summary>
    None = 0,
    SensorTest = 1,
}
