using EvteTix.Utilities;

/// <summary>
/// One line of the RSSI report: the sensor's address, its location and its signal.
/// </summary>
internal sealed class WirelessSensorInfo
{
    private readonly int address;
    private readonly WirelessSensorData data;

    internal WirelessSensorInfo(int address, WirelessSensorData data)
    {
        this.address = address;
        this.data = data;
    }

    internal int Address()
    {
        return address;
    }

    internal string Result()
    {
        return data == null || data.Caption == null ? string.Empty : data.Caption;
    }

    /// <summary>
    /// The signal read, or empty when the sensor gave none.
    /// </summary>
    internal string Status()
    {
        return data == null || !data.RSSI.HasValue ? string.Empty : FormatUtilities.GetSignalInfo(data.RSSI, true);
    }

    internal string Details()
    {
        return data == null || !data.RSSI.HasValue ? string.Empty : FormatUtilities.GetStatusInfo(data.RSSI);
    }
}
