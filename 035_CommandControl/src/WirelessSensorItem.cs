// Written from its callers (the sensor list dialog ItemGridForm and CommandControlReporter's RSSI report)
// after EvteTix 011's WirelessSensorInfo: one wireless sensor, its caption and its signal as the family's
// SignalHelper words it.
using ZENBEZA.Utilities;

internal sealed class WirelessSensorItem
{
    private readonly int sensorId;
    private readonly WirelessSensorData data;

    internal WirelessSensorItem(int sensorId, WirelessSensorData data)
    {
        this.sensorId = sensorId;
        this.data = data;
    }

    internal int GetSensorId() => sensorId;

    internal string GetCaption() => data == null || data.Caption == null ? string.Empty : data.Caption;

    /// <summary>
    /// The signal read, or empty when the sensor gave none.
    /// </summary>
    internal string GetRssiText() => data == null || !data.RSSI.HasValue ? string.Empty : SignalHelper.FormatSignalText(data.RSSI, true);

    internal string GetSignalLevelText() => data == null || !data.RSSI.HasValue ? string.Empty : SignalHelper.GetSignalLevelName(data.RSSI);
}
