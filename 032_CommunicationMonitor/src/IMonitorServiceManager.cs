/*
 * Contract the monitor uses to enumerate communication service clients and act on them: look up
 * services and display names, refresh or unregister them, cancel or disconnect a device session,
 * and restart a service or its modems. MonitorServiceManager implements it over a ServiceManager.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ServicesManager;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.Dbg;

namespace CommunicationMonitor
{
    internal interface IMonitorServiceManager : IEnumerable<ICommunicationServiceClientData>
    {
        ICommunicationService GetCommunicationServiceById(int serviceId);
        void UpdateServices();
        Task UnregisterAsync();
        string GetServiceDisplayName(int id);
        Task CancelAsync(ServiceDeviceInfo info);
        void Disconnect(ServiceDeviceInfo info);
        Task RestartServiceAsync(ICommunicationServiceClientData service);
        Task RestartModemsAsync(ICommunicationServiceClientData service);
    }
}
