/*
 * Holds the service settings read from the service settings location and exposes their server
 * lists through IServiceSettings. Load reads the file; when the returned key is false, it adds one
 * TCP server entry per running plugin with a usable port and then writes the result back. Store
 * writes the current settings. Every property reads through the settings field, so Load must run
 * before any of them.
 */
using GUIClient.Api;
using System.Collections.Generic;
using RalroLin.Api;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;
using ZalvaRel.Settings;
using UdPluginApi.Utilities;

namespace GUIClient.Services
{
    internal sealed class ServiceSettingsManager : IServiceSettings
    {
        private readonly IUdFailureLog failureLog;
        private readonly string settingsLocation;
        private readonly IRunningPlugins plugins;

        /// <summary>
        /// Null until Load runs.
        /// </summary>
        private ServiceSettings settings = null!;

        internal ServiceSettingsManager(IUdFailureLog failureLog, ISettingsLocations settingsLocations, IRunningPlugins plugins)
        {
            this.failureLog = failureLog;
            this.settingsLocation = settingsLocations.Service;
            this.plugins = plugins;
        }

        List<ModemServerSettings> IServiceSettings.ModemServers { get => settings.ModemServers; set => settings.ModemServers = value; }
        List<OHServerSettings> IServiceSettings.OHServers { get => settings.OHServers; set => settings.OHServers = value; }
        List<TcpServerSettings> IServiceSettings.TcpServers { get => settings.TcpServers; set => settings.TcpServers = value; }
        SafetelSettings IServiceSettings.TDA75xx => settings.TDA75xx;

        void IServiceSettings.Load()
        {
            var loaded = BaseSettings<ServiceSettings>.LoadFromFile(failureLog, settingsLocation);
            this.settings = loaded.Value;

            // A true key keeps the loaded settings unchanged and skips the seeding and saving.
            if (loaded.Key)
                return;

            // load initial
            foreach (var plugin in plugins)
            {
                var parameters = plugin.Resolve<IUdDefaultParameters>();
                // A missing or non-numeric value, or "0", adds nothing; if two plugins both give
                // "5000", only the first is added.
                var success = int.TryParse(parameters["server-tcp-port"], out var port);
                if (success && port != 0 && !settings.TcpServers.Exists(item => item.Port == port))
                    settings.TcpServers.Add(new TcpServerSettings
                    {
                        Description = plugin.Resolve<IUdPluginInfo>().GetDisplayName(),
                        PluginType = plugin.PluginType,
                        PluginParameters = plugin.Resolve<IUdProbe>().Configure(null!, null!),
                        Port = port
                    });
            }
            // Saved even when no plugin added an entry.
            this.settings.SaveToFile(settingsLocation);
        }

        void IServiceSettings.Store()
        {
            settings.SaveToFile(settingsLocation);
        }
    }
}
