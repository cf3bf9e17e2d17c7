using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Plugin;

/// <summary>
/// The service's start, which Complete marks as done.
/// </summary>
internal sealed class ServiceStartSession : ServiceSession
{
    private bool completed;

    void ServiceSession.Complete()
    {
        completed = true;
    }

    void IDisposable.Dispose()
    {
    }
}

/// <summary>
/// Applies the user interface culture: the one the service was started with, else the one its
/// settings name.
/// </summary>
internal sealed class CultureSettings : ApplicationSettings
{
    private readonly IUiLanguageSettings languageSettings;

    internal CultureSettings(IUiLanguageSettings languageSettings)
    {
        this.languageSettings = languageSettings;
    }

    void ApplicationSettings.LogMessage(string culture)
    {
        string name = string.IsNullOrEmpty(culture) ? languageSettings.UserCulture() : culture;
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        CultureInfo cultureInfo = new CultureInfo(name);
        CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
        CommunicationManager.Properties.Resources.Culture = cultureInfo;
    }
}

/// <summary>
/// A change of a physical device (bound to or released from a device) is sent to the clients as the
/// device's information.
/// </summary>
internal sealed class PhysicalDeviceNotifier : PhysicalDeviceEvents
{
    private readonly DeviceInfoSender deviceNotifier;

    internal PhysicalDeviceNotifier(DeviceInfoSender deviceNotifier)
    {
        this.deviceNotifier = deviceNotifier;
    }

    void PhysicalDeviceEvents.OnPhysicalDeviceChanged(object sender, PhysicalDeviceChangeEventArgs args)
    {
        if (args.DeviceIdentifier.HasValue)
        {
            deviceNotifier.SendDeviceInfo(args.DeviceIdentifier.Value);
        }
    }
}

/// <summary>
/// Keeps the physical devices and devices that have been activated since the service started.
/// </summary>
internal sealed class ActivationTracker : DeviceActivationTracker
{
    private readonly ConcurrentDictionary<Guid, bool> physicalDevices = new ConcurrentDictionary<Guid, bool>();
    private readonly ConcurrentDictionary<int, bool> devices = new ConcurrentDictionary<int, bool>();

    void DeviceActivationTracker.Track(Guid physicalIdentifier)
    {
        physicalDevices[physicalIdentifier] = true;
    }

    void DeviceActivationTracker.Activate(Guid physicalIdentifier)
    {
        physicalDevices[physicalIdentifier] = true;
    }

    void DeviceActivationTracker.Activate(int deviceIdentifier)
    {
        devices[deviceIdentifier] = true;
    }
}

/// <summary>
/// Device selection of the clients: a client gives a device up, or the device is released.
/// </summary>
internal sealed class ClientDeviceSelector : DeviceSelector
{
    private readonly ClientRegistry clientRegistry;
    private readonly ConnectionReleaser connectionReleaser;

    internal ClientDeviceSelector(ClientRegistry clientRegistry, ConnectionReleaser connectionReleaser)
    {
        this.clientRegistry = clientRegistry;
        this.connectionReleaser = connectionReleaser;
    }

    /// <summary>
    /// Releases the device's connection.
    /// </summary>
    void DeviceSelector.ReleaseConnection(int deviceIdentifier)
    {
        connectionReleaser.ReportProgress(deviceIdentifier);
    }

    /// <summary>
    /// The client gives the device up; once no client holds it, its connection is released.
    /// </summary>
    void DeviceSelector.GiveUpDevice(int clientIdentifier, int deviceIdentifier)
    {
        if (clientRegistry.TryGetClient(clientIdentifier, out IClientSession client))
        {
            client.GetAccess().Revoke(deviceIdentifier);
        }
        if (!clientRegistry.GetClients().Any(other => other.GetAccess().HasDevice(deviceIdentifier)))
        {
            connectionReleaser.ReportProgress(deviceIdentifier);
        }
    }
}

/// <summary>
/// Asks the device's plug-in for a document; the plug-in sends it back as a file event.
/// </summary>
internal sealed class DeviceDocumentReporter : IDeviceReporter
{
    private readonly DeviceHandleRegistry devices;

    internal DeviceDocumentReporter(DeviceHandleRegistry devices)
    {
        this.devices = devices;
    }

    void IDeviceReporter.SendDocument(int deviceIdentifier, DocumentType documentType, object[] args)
    {
        if (devices.TryGetDevice(deviceIdentifier, out ConnectionHandle device))
        {
            ((IUdCommandAndControl)device.GetDeviceEvents()).PerformCommandReport(documentType, args);
        }
    }
}

/// <summary>
/// Online state of the devices the service holds.
/// </summary>
internal sealed class DeviceOnlineMonitor : ClientMonitor
{
    private readonly DeviceHandleRegistry devices;
    private readonly DeviceRegistry connections;

    internal DeviceOnlineMonitor(DeviceHandleRegistry devices, DeviceRegistry connections)
    {
        this.devices = devices;
        this.connections = connections;
    }

    bool ClientMonitor.IsDeviceOnline(int deviceIdentifier)
    {
        return devices.TryGetDevice(deviceIdentifier, out ConnectionHandle device) && device.IsConnected();
    }

    /// <summary>
    /// The physical device no longer stands for any device.
    /// </summary>
    void ClientMonitor.SetDeviceOffline(Guid physicalIdentifier)
    {
        ((ConnectionService)connections).IsDeviceAvailable(physicalIdentifier);
    }
}

/// <summary>
/// A selected device that is already held has its state sent again.
/// </summary>
internal sealed class DeviceSelectionNotifier : IDeviceStateNotifier
{
    private readonly DeviceStateTracker stateTracker;

    internal DeviceSelectionNotifier(DeviceStateTracker stateTracker)
    {
        this.stateTracker = stateTracker;
    }

    void IDeviceStateNotifier.ApplySelection(int deviceIdentifier)
    {
        stateTracker.ResendConnectionState(deviceIdentifier);
    }
}

/// <summary>
/// Ends a discovery: the physical device found at the address is dropped with its connection.
/// </summary>
internal sealed class DiscoveryCanceller : IDiscoveryCallback
{
    private readonly DeviceRegistry connections;

    internal DiscoveryCanceller(DeviceRegistry connections)
    {
        this.connections = connections;
    }

    void IDiscoveryCallback.CancelDiscoverDevice(int clientIdentifier, Guid physicalIdentifier, Uri connectionString)
    {
        ((ConnectionService)connections).IsDeviceRegistered(physicalIdentifier, null);
    }
}

/// <summary>
/// Requests to an OH server. The service knows the OH servers of its settings but the protocol
/// to them is not in the sources, so a request is answered by whether any server is defined.
/// </summary>
internal sealed class OhRequestSender : IOhRequestSender
{
    private readonly OhServerCollectionBase ohServers;

    internal OhRequestSender(OhServerCollectionBase ohServers)
    {
        this.ohServers = ohServers;
    }

    OHRequestResult IOhRequestSender.SendOHRequest(int clientIdentifier, int deviceIdentifier, string request)
    {
        return new OHRequestResult
        {
            OHRequestState = ohServers.Any() ? OHRequestStatus.OHCallbackNotsupported : OHRequestStatus.NoOHDefined,
        };
    }
}

/// <summary>
/// A client is done with a device: it gives it up, and the device's connection is closed.
/// </summary>
internal sealed class DeviceCloser : IDeviceCloser
{
    private readonly DeviceSelector selector;

    internal DeviceCloser(DeviceSelector selector)
    {
        this.selector = selector;
    }

    void IDeviceCloser.GiveUpDevice(int clientIdentifier, int deviceIdentifier)
    {
        selector.GiveUpDevice(clientIdentifier, deviceIdentifier);
    }
}
