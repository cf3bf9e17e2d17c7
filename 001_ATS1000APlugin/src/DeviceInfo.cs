// The device description of a probed panel (PanelProbe, AsyncProbe and PanelDevicePlugin return it
// for a DeviceDiscoveryData). Joined from EvteTix's DeviceInfoAdapter (010, itself BraleNix's).
using System;
using System.Net.NetworkInformation;
using System.Text;
using IXRIREL.Panel.Connection;
using UdPluginApi.Plugin;

internal sealed class DeviceInfo : IUdDeviceInfo, IDisposable, IUdCustomDeviceInfo
{
    private readonly DeviceDiscoveryData mDevice;

    internal DeviceInfo(DeviceDiscoveryData device)
    {
        mDevice = device;
    }

    /// <summary>
    /// MODEL#SERIAL, with @MAC when the panel reports an address.
    /// </summary>
    string IUdDeviceInfo.SystemIdentifier
    {
        get
        {
            var id = new StringBuilder(mDevice.Model);
            id.Append('#');
            id.Append(mDevice.SerialNumber);
            if (!IsNoOrEmptyAddress(mDevice.RawMacAddress))
            {
                id.Append('@');
                id.Append(mDevice.MacAddress);
            }
            return id.ToString();
        }
    }

    string IUdDeviceInfo.DisplayIdentifier => mDevice.Name;

    string IUdDeviceInfo.Model => mDevice.Model;

    string IUdDeviceInfo.Version => mDevice.Version;

    void IDisposable.Dispose()
    {
        GC.SuppressFinalize(this);
    }

    string IUdCustomDeviceInfo.CustomIdentifier => mDevice.CustomIdentifier;

    private static bool IsNoOrEmptyAddress(PhysicalAddress value)
    {
        if (value != null && value != PhysicalAddress.None)
        {
            var bytes = value.GetAddressBytes();
            if (!Array.TrueForAll(bytes, x => x == 0x00))
                return Array.TrueForAll(bytes, x => x == 0xFF);
        }
        return true;
    }
}
