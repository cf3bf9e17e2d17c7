using IXRIREL.Utilities;

/// <summary>
/// One wireless sensor of the RSSI report and the drop-in sensor list: its index, its caption and
/// its signal. Joined from EvteTix's WirelessSensorInfo (011) with the members IXRIREL's callers
/// use.
/// </summary>
internal sealed class WirelessSensorInfo
{
    private readonly int index;
    private readonly WirelessSensorData data;

    internal WirelessSensorInfo(int index, WirelessSensorData data)
    {
        this.index = index;
        this.data = data;
    }

    internal int GetSensorIndex()
    {
        return index;
    }

    internal string GetCaption()
    {
        return data == null || data.Caption == null ? string.Empty : data.Caption;
    }

    /// <summary>
    /// The signal read (dBm), or empty when the sensor gave none.
    /// </summary>
    internal string GetSignalText()
    {
        return data == null || !data.RSSI.HasValue ? string.Empty : data.RSSI.Value + " dBm";
    }

    /// <summary>
    /// The signal as a strength of 0 to 4 bars, or empty when the sensor gave none.
    /// </summary>
    internal string GetStrengthLabel()
    {
        return data == null || !data.RSSI.HasValue ? string.Empty : GetStrength(data.RSSI.Value) + "/4";
    }

    internal string AvailabilityString => data == null || !data.RSSI.HasValue ? string.Empty : GetStrengthLabel();

    internal string StatusString => GetSignalText();

    internal int EstimateLife => 0;

    private static int GetStrength(int rssi)
    {
        if (rssi >= -60) return 4;
        if (rssi >= -70) return 3;
        if (rssi >= -80) return 2;
        if (rssi >= -90) return 1;
        return 0;
    }
}
