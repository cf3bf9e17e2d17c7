/*
 * Starts a device discovery from a plugin entry and picks the communication service that carries
 * it. DiscoveryAsyncEvent checks permission and offline mode, builds default parameters from the
 * plugin or its whole probe family, shows a connection editor and sends the chosen connection
 * string to a service. Dial connections go to the service found for their modem network. All
 * others go through GetCommunicationServiceAsync, which reuses a panel's stored service id or asks
 * the service manager for its preferred service.
 */
using ConfigurationConfig.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using GUIClient.Connections.Client;

namespace GUIClient {
    partial class PanelExplorer {

        /// <summary>
        /// The handler is async void, so nothing awaits it and the catch blocks below are where its
        /// failures end.
        /// </summary>
        private async void DiscoveryAsyncEvent(PluginData plugin) {
            new Dbg($"{plugin.GetDisplayName()}");

            // Without the DiscoveryCreate permission the handler returns with no message and no
            // log entry.
            if (!this.authorizationManager.IsAuthorized(UdPermissionType.DiscoveryCreate)) return;

            if (this.commandLineArgs.OfflineMode) {
                this.log.Add(new LogEvent(40140301, this.log.DefaultComponent, UdLogSeverity.Error, Properties.Resources.cmdOfflineUnavailable));
                return;
            }

            try {
                // With an empty ProbeFamily only this plugin's defaults are used, or null if it
                // has none. Otherwise the defaults of every loaded plugin sharing the family are
                // collected and nulls dropped, e.g. three plugins of one family where one has no
                // defaults yield an array of two.
                var parameters = plugin.ProbeFamily == Guid.Empty ? new DefaultParameters(plugin.TryResolve<IUdDefaultParameters>(out var pluginDefaults) ? pluginDefaults : null) : new DefaultParameters((from p in plugins
                                                                                                                                                             where p.ProbeFamily == plugin.ProbeFamily
                                                                                                                                                             select p.TryResolve<IUdDefaultParameters>(out var familyDefaults) ? familyDefaults : null).Where(p => p != null).ToArray());
                using (var client = new ClientConnectionEditor(this.helpFile, this.failureLog, parameters, plugin.Resolve<IUdPluginInfo>().GetDisplayName(), true)) {
                    // Modem groups are loaded before the dialog opens so that a dial connection
                    // can choose a network.
                    client.SetupModemGroups(await this.serviceManager.GetAvailableModemNetworkIdentifiersAsync());
                    if (client.ShowDialog() == DialogResult.OK) {
                        // The scheme check ignores case, so an upper-case dial scheme also takes
                        // the modem path.
                        if (client.ConnectionString.Scheme.Equals("ud.dial", StringComparison.InvariantCultureIgnoreCase)) {
                            var modemNetworkId = new RalroLin.Connection.Data.ModemClientConnectionData(client.ConnectionString).NetworkId;
                            // If no PSTN-capable service comes back, nothing is discovered, yet
                            // the second information event below is still logged.
                            var service = await this.GetCommunicationServiceWithPSTNAsync(modemNetworkId, async: true);

                            if(service?.Item1 != null)
                            {
                                await service.Item1.DiscoverDeviceAsync(this.appSession.SessionIdentifier, client.ConnectionString, plugin.PluginType);
                                log.Add(new LogEvent(11929600, log.DefaultComponent, UdLogSeverity.Information, $"CreateDiscoveryConnection activator {client.ConnectionString}"));
                            }
 
                        }
                        else {
                            // No panel id is passed, so this uses the preferred service or the
                            // first one the manager enumerates.
                            await (await this.GetCommunicationServiceAsync()).DiscoverDeviceAsync(this.appSession.SessionIdentifier, client.ConnectionString, plugin.PluginType);
                        }
                        log.Add(new LogEvent(11929601, log.DefaultComponent, UdLogSeverity.Information, $"CreateDiscoveryConnection activator {client.ConnectionString}"));
                    }
                }
            }
            catch (AggregateException ae) {
                // Flatten merges nested aggregates; InnerException is then the first inner
                // exception, and FirstOrDefault is the fallback.
                var firstInnerException = ae.Flatten();
                var ex = firstInnerException.InnerException ?? firstInnerException.InnerExceptions.FirstOrDefault();
                // Communication failures show a dialog saying the service was not found; any other
                // exception is only written to the logs.
                if (ex is CommunicationException cex) {
                    if (this.failureLog.LogOn) {
                        this.failureLog.Write($"GUIClient.PanelExplorer.Discovery( {plugin} ) FAILED. CommunicationException: {cex}");
                    }
                    MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else {
                    if (this.failureLog.LogOn) {
                        this.failureLog.Write($"GUIClient.PanelExplorer.Discovery( {plugin} ) FAILED. Exception: {ex}");
                    }
                    this.log.Add(new LogEvent(11927808, this.log.DefaultComponent, UdLogSeverity.Error, ex));
                }
            }
            catch (CommunicationException cex) {
                if (this.failureLog.LogOn) {
                    this.failureLog.Write($"GUIClient.PanelExplorer.Discovery( {plugin} ) FAILED. CommunicationException: {cex}");
                }
                MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex) {
                if (this.failureLog.LogOn) {
                    this.failureLog.Write($"GUIClient.PanelExplorer.Discovery( {plugin} ) FAILED. Exception: {ex}");
                }
                this.log.Add(new LogEvent(11927808, this.log.DefaultComponent, UdLogSeverity.Error, ex));
            }
        }

        // picks the communication service of a panel and falls back to the first available one
        private async Task<ICommunicationService> GetCommunicationServiceAsync(int panelId = 0) {
            ICommunicationService service = null;
            // Ids of zero or less skip the panel lookup and go straight to the preferred service.
            var data = panelId > 0 ? this.panelList[panelId] : null;
            if (data == null) {
                var defaultService = await this.serviceManager.GetPreferedServiceAsync();
                service = defaultService?.Item1;
            }
            else if (data.CommServiceId == 0) {
                // A panel with no stored service id gets the preferred service's id saved on its
                // data, so later calls for that panel use GetCommunicationServiceById. If no
                // preferred service is returned, the id stays 0 and the next call asks again.
                var t = await this.serviceManager.GetPreferedServiceAsync();
                data.CommServiceId = t?.Item2 ?? 0;
                service = t?.Item1;
            }
            else {
                service = this.serviceManager.GetCommunicationServiceById(data.CommServiceId);
            }
            // The last fallback is the first entry the service manager enumerates, which may be
            // null. The result can therefore still be null.
            if (service == null) {
                foreach (var item in this.serviceManager) {
                    service = item;
                    break;
                }
            }
            return service;
        }

    }
}
