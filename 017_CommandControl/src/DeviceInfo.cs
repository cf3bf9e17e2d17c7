using System.Linq;
using SYTELOR.Utilities.Configuration;
using ZalvaRel.Configuration;

/// <summary>
/// The device tables of one panel, read once from its model's field-name definition: for each
/// device type its table name and the most records the panel holds.
/// </summary>
internal sealed class DeviceInfo
{
    private readonly TDeviceData[] _devices;

    internal DeviceInfo(DeviceItemData panelData)
    {
        _devices = PanelModelData.ReadAllDevices(panelData).ToArray();
    }

    /// <summary>
    /// Finds the table and record limit of a device type by its name; with duplicate names the
    /// first entry wins. An unknown device yields an empty name and a limit of -1.
    /// </summary>
    internal void GetDeviceRange(string deviceName, out string tableName, out int maximum)
    {
        var entry = _devices.FirstOrDefault(t => t.DeviceName == deviceName);
        if (entry != null)
        {
            tableName = entry.TableName;
            maximum = entry.MaxRecordsLimit;
            return;
        }

        tableName = string.Empty;
        maximum = -1;
    }
}
