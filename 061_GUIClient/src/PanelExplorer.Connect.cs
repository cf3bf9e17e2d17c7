using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GUIClient.Connections.Client;
using ZalvaRel.Extensions;
using RalroLin.Api;
using RalroLin.Connection.Data;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;

namespace GUIClient
{
    // Connecting a panel through the communication services, and finding the service for a panel
    // or for a modem network.
    internal partial class PanelExplorer
    {
        /// <summary>
        /// Connects a panel. Without a connection string, the panel's default connection is used
        /// when useDefault is set (the connection list opens when it has none), otherwise the
        /// connection list opens. An OH callback connection asks the panel, through the panel's
        /// current OH service, to call back; any other connection is opened by the panel's service
        /// (the modem network's service for a dial-up connection), which verifies the account
        /// code. With asyncCallback the service call runs on the thread pool and is not awaited.
        /// Returns false when nothing was requested.
        /// </summary>
        private async Task<bool> DeviceConnectAsync(int deviceIdentifier, bool useDefault, bool asyncCallback, Uri connectionString = null)
        {
            new ZalvaRel.Dbg($"{deviceIdentifier}, {useDefault}, {asyncCallback}, {connectionString}");

            var panelData = panelList[deviceIdentifier];
            if (panelData == null)
                return false;

            if (connectionString == null)
            {
                connectionString = useDefault
                    ? ClientConnections.GetDefaultUri(helpFile, appDbFactory, plugins, environmentInfo, failureLog, log, serviceManager, deviceIdentifier)
                    : ClientConnections.Manage(helpFile, appDbFactory, plugins, environmentInfo, failureLog, log, serviceManager, deviceIdentifier);
                if (connectionString == null)
                    return false;
            }

            try
            {
                panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.InProgress);
                UpdateToolStripState(panelList[deviceIdentifier]);

                if (connectionString.OriginalString == ClientConnections.OHCallbackUri)
                {
                    oHServices.AddSession(deviceIdentifier);
                    ICommunicationService ohService = oHServices.GetService(deviceIdentifier);
                    if (ohService == null)
                    {
                        oHServices.RemoveSession(deviceIdentifier);
                        log.Add(new LogEvent(983149, Program.ApplicationPlugin, UdLogSeverity.Warning, Properties.Resources.NoOHDefined));
                        panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.None);
                        return false;
                    }

                    await OHRequestAsync(deviceIdentifier, ohService, useDefault, connectionString);
                    return true;
                }

                ICommunicationService service;
                if (ModemClientConnectionData.IsSupported(connectionString))
                {
                    var pstnService = await GetCommunicationServiceWithPSTNAsync(new ModemClientConnectionData(connectionString).NetworkId, false);
                    service = pstnService?.Item1;
                }
                else
                {
                    service = await GetCommunicationServiceAsync(deviceIdentifier);
                }

                if (service == null)
                {
                    panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.None);
                    MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                panelData.ConnectionActivator = connectionString;
                Task verify = VerifyAccountCodeAsync(service, deviceIdentifier, connectionString);
                if (asyncCallback)
                    ThreadPool.QueueUserWorkItem(async _ => await verify);
                else
                    await verify;
                return true;
            }
            catch (CommunicationException cex)
            {
                panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.None);
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.PanelExplorer.DeviceConnectAsync( {deviceIdentifier}, {useDefault}, {asyncCallback}, {connectionString} ) FAILED. CommunicationException: {cex}");
                if (!commServiceInFault)
                    MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception ex)
            {
                panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.None);
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.PanelExplorer.DeviceConnectAsync( {deviceIdentifier}, {useDefault}, {asyncCallback}, {connectionString} ) FAILED. Exception: {ex}");
                ExceptionMessageBox(ex);
                return false;
            }
        }

        /// <summary>
        /// Has the service open the connection and verify the panel's account code. A panel whose
        /// account code can't be verified is logged.
        /// </summary>
        private async Task VerifyAccountCodeAsync(ICommunicationService service, int deviceIdentifier, Uri connectionString)
        {
            try
            {
                var info = await service.VerifyAccountCodeAsync(appSession.SessionIdentifier, deviceIdentifier, connectionString);
                if (info == null)
                {
                    log.Add(new LogEvent(983144, Program.ApplicationPlugin, UdLogSeverity.Error, Properties.Resources.AccountCodeValidationError)
                    {
                        ObjectIndex = deviceIdentifier,
                        ObjectName = FindPanelDescription(deviceIdentifier)
                    });
                }
            }
            finally
            {
                panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.None);
                this.InvokeIfRequired(() => UpdateToolStripState(panelList[deviceIdentifier]));
            }
        }

        private async void DeviceConnectAsyncEvent(int deviceIdentifier, bool useDefault, bool asyncCallback, Uri connectionString)
        {
            await DeviceConnectAsync(deviceIdentifier, useDefault, asyncCallback, connectionString);
        }

        private async void DeviceConnectionsReportAsyncEvent(int deviceIdentifier)
        {
            await DeviceConnectionsReportAsync(deviceIdentifier);
        }

        /// <summary>
        /// Selects (or, with AccessType.None, releases) the device on every communication service.
        /// </summary>
        private async Task SelectDeviceForAllServicesAsync(int deviceIdentifier, AccessType accessType)
        {
            foreach (var service in serviceManager)
            {
                await SelectDeviceOnServiceAsync(deviceIdentifier, accessType, service);
            }
        }

        /// <summary>
        /// Records which communication service a panel is connected through (0: none). False when
        /// the panel is not in the working set.
        /// </summary>
        private Task<bool> SetCommunicationService(int deviceIdentifier, int serviceIdentifier)
        {
            var panelData = panelList[deviceIdentifier];
            if (panelData == null)
                return Task.FromResult(false);

            panelData.CommServiceId = serviceIdentifier;
            return Task.FromResult(true);
        }

        /// <summary>
        /// The service with a PSTN (modem) channel on the given network, with its identifier; null
        /// when there is none. With async the look-up runs on the thread pool.
        /// </summary>
        private async Task<Tuple<ICommunicationService, int>> GetCommunicationServiceWithPSTNAsync(string networkId, bool async)
        {
            int serviceId = async
                ? await Task.Run(() => serviceManager.GetServiceWithPSTNDefinedAsync(networkId))
                : await serviceManager.GetServiceWithPSTNDefinedAsync(networkId);
            return ServiceById(serviceId);
        }

        /// <summary>
        /// The service with a Safetel TDA75 channel, with its identifier; null when there is none.
        /// With async the look-up runs on the thread pool.
        /// </summary>
        private async Task<Tuple<ICommunicationService, int>> GetCommunicationServiceWithTDA75Async(bool async)
        {
            int serviceId = async
                ? await Task.Run(() => serviceManager.GetServiceWithTDA75DefinedAsync())
                : await serviceManager.GetServiceWithTDA75DefinedAsync();
            return ServiceById(serviceId);
        }

        private Tuple<ICommunicationService, int> ServiceById(int serviceId)
        {
            if (serviceId == 0)
                return null;

            var service = serviceManager.GetCommunicationServiceById(serviceId);
            return service == null ? null : Tuple.Create(service, serviceId);
        }
    }
}
