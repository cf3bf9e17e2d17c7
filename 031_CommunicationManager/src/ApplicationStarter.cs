/*
 * Runs service start-up through IServiceStarter.Authenticate. With at least one connection string
 * configured, it prepares the application database, logs the settings path and checks the
 * communication-service limit in multi-user mode. It then loads plugins, subscribes device-change
 * handling, starts the primary watchers and completes the session. Any exception is written to up
 * to four logs, and start-up reports false.
 */
using ZalvaRel.IoC;

internal sealed class ApplicationStarter : IServiceStarter {
    private readonly ActivityLog ErrorLog;
    private readonly UdPluginApi.Utilities.IUdFailureLog ufLog;
    private readonly RalroLin.Api.ILog ServiceLog;
    internal ApplicationStarter(ActivityLog errorLog, UdPluginApi.Utilities.IUdFailureLog ufLog, RalroLin.Api.ILog serviceLog) {
        ErrorLog = errorLog;
        this.ufLog = ufLog;
        ServiceLog = serviceLog;
    }
    bool IServiceStarter.Authenticate(System.IServiceProvider serviceProvider, string ufPath, System.Action<System.Exception> infoMessage) {
        bool result;
        try {
            if (System.Configuration.ConfigurationManager.ConnectionStrings.Count > 0) {
                try {
                    // A version mismatch is rethrown with the current and expected versions in its
                    // message, and the outer catch then logs it like any other failure.
                    serviceProvider.Resolve<RalroLin.Api.IApplicationDatabaseInitializer>().EnsureInitialized(infoMessage);
                } catch (RalroLin.Errors.VersionMismatchException ex) {
                    throw new System.Exception(string.Format(CommunicationManager.Properties.Resources.SelectedDatabaseHasIncorrectVersion, ex.CurrentVersion, ex.ExpectedVersion), ex);
                }
                serviceProvider.Resolve<ApplicationSettings>().LogMessage(ufPath);
                if (serviceProvider.Resolve<UdPluginApi.Framework.IUdEnvironmentInfo>().IsMultiuser) {
                    int num = serviceProvider.Resolve<RalroLin.Api.IApplicationEnvironmentInfo>().GetCommServicesNumber();
                    int num2 = serviceProvider.Resolve<CommServiceLimits>().Width();
                    // Start-up fails when the service count exceeds the limit, for example 5
                    // against a width of 4; an equal count such as 4 against 4 passes.
                    if (num > num2) {
                        return false;
                    }
                }
                DeviceRegistry registry = serviceProvider.Resolve<DeviceRegistry>();
                // Plugins receive the same service provider and are loaded before the
                // device-change handler is subscribed and the watchers start.
                serviceProvider.Resolve<RalroLin.Api.IPluginLoader>().LoadPlugins(serviceProvider);
                PhysicalDeviceEvents deviceEvents = serviceProvider.Resolve<PhysicalDeviceEvents>();
                ((ConnectionService)registry).SubscribeDeviceChanged(new System.EventHandler<RalroLin.Api.PhysicalDeviceChangeEventArgs>(deviceEvents.OnPhysicalDeviceChanged));
                // The primary watchers start only after the physical device change handler has
                // been subscribed to the registry.
                serviceProvider.Resolve<DeviceCache>().StartPrimaryWatchers();
                serviceProvider.Resolve<ServiceSession>().Complete();
                ErrorLog.LogEvent(LogCategory.Request, StringLookup.GetString(282920072), System.Array.Empty<object>());
                return true;
            }
            // With no connection string configured, start-up reports false without touching the
            // database or writing to any log.
            result = false;
        } catch (System.Exception e) {
            // The failure log is written only when it is switched on, while the service log, the
            // system event log and the activity log are always written.
            if (ufLog.LogOn)
                ufLog.Write(string.Format(StringLookup.GetString(282920111), ufPath, e));
            LogExtensions.LogException(ServiceLog, 11798527, e);
            System.Diagnostics.EventLog.WriteEntry(StringLookup.GetString(282920162), e.Message.ToString(), System.Diagnostics.EventLogEntryType.Error);
            ErrorLog.LogException(e, CommunicationManager.Properties.Resources.ServiceInitializationFailed + " Message: " + e.Message);
            result = false;
        }
        return result;
    }
}
