// Device description of a probed panel (the BraleNix DeviceInfoAdapter, joined into the plug-in).
using EvteTix.Panel.Connection;

using System;
using UdPluginApi.Plugin;
using System.Text;
using System.Net.NetworkInformation;

internal sealed class DeviceInfoAdapter : IUdDeviceInfo, IDisposable, IUdCustomDeviceInfo
{
    private readonly DeviceDiscoveryData mDevice;

    internal DeviceInfoAdapter(DeviceDiscoveryData _device)
    {
        mDevice = _device;
    }

    String IUdDeviceInfo.SystemIdentifier
    {
        get
        {
            // MODEL #SERIAL@MAC
            var _idb = new StringBuilder(mDevice.Model);
            _idb.Append('#');
            _idb.Append(mDevice.SerialNumber);
            if (!IsNoOrEmptyAddress(mDevice.RawMacAddress))
            {
                _idb.Append('@');
                _idb.Append(mDevice.MacAddress);
            }
            return _idb.ToString();
        }
    }

    String IUdDeviceInfo.DisplayIdentifier => mDevice.Name;

    String IUdDeviceInfo.Model => mDevice.Model;

    String IUdDeviceInfo.Version => mDevice.Version;

    /// <summary>
    /// There is no unmanaged state; Dispose only suppresses finalization.
    /// </summary>
    void IDisposable.Dispose()
    {
        GC.SuppressFinalize(this);
    }

    String IUdCustomDeviceInfo.CustomIdentifier => mDevice.CustomIdentifier;

    /// <summary>
    /// Null, None, all-zero and all-FF addresses all count as no address. An empty byte array also
    /// counts as none, because TrueForAll is true on empty.
    /// </summary>
    private static bool IsNoOrEmptyAddress(PhysicalAddress value)
    {
        if (value != null && value != PhysicalAddress.None)
        {
            var vl = value.GetAddressBytes();
            if (!Array.TrueForAll(vl, x => x == 0x00))
                return Array.TrueForAll(vl, x => x == 0xFF);
            return true;
        }
        return true;
    }
}
