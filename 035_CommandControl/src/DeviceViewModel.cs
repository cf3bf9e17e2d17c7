// Written from its callers (the command and control view's IDeviceOperationSource.CreateProvider; the
// range test reads its cameras through it) after EvteTix 011's DeviceViewModel, the same lookup over a
// status device: here a device's records, looked up by their index.
using System.Linq;
using ZENBEZA.Utilities;

internal sealed class DeviceViewModel : IDeviceInfoProvider
{
    private readonly ZENBEZADevices device;
    private readonly StatusDeviceData data;

    internal DeviceViewModel(ZENBEZADevices device, StatusDeviceData data)
    {
        this.device = device;
        this.data = data;
    }

    /// <summary>
    /// The record with the index, or null when the status device has none.
    /// </summary>
    public IDeviceInfo GetDeviceInfo(int index)
    {
        if (data == null || data.DeviceList == null)
            return null;
        RecordData record = data.DeviceList.FirstOrDefault(r => r.Index == index);
        return record == null ? null : new RecordInfo(device, record, data);
    }

    private sealed class RecordInfo : IDeviceInfo
    {
        private readonly ZENBEZADevices device;
        private readonly RecordData record;
        private readonly StatusDeviceData data;

        internal RecordInfo(ZENBEZADevices device, RecordData record, StatusDeviceData data)
        {
            this.device = device;
            this.record = record;
            this.data = data;
        }

        public int GetDeviceId() => record.Index;

        public string GetName() => record.Name;

        public string GetDescription() => data.Name;

        public string GetAddress() => device + " " + record.Index;
    }
}
