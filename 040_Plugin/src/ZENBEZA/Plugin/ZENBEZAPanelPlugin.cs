/*
 * Serves as the plugin's entry point. It builds an IoC container on top of the host's service
 * provider, registering a factory for each host-facing interface and for its internal modules. The
 * class exposes that container through IServiceProvider, so every host lookup goes through it.
 * Dispose releases the container.
 */
using System;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.ConfigurationControl.Helpers.CommonUsers;
using ZENBEZA.Log;
using ZENBEZA.Panel.Connection;
using ZENBEZA.PanelManager;
using ZENBEZA.Utilities;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace ZENBEZA.Plugin
{
    [UdPlugin("1739A7BD-4A8E-4D51-9202-818E54696662", "4.0.9990", "ZENBEZA.Plugin.DbBackupManifest", CommunicationType = UdCommunicationType.Probe)]
    [UdProbe("00BA7A7E-8E20-4bba-BD3F-2A54CEFCB958")]
    public sealed partial class ZENBEZAPanelPlugin : IServiceProvider, IDisposable
    {
        /// <summary>
        /// Container that wraps the host provider. All GetService calls are delegated to it.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        public ZENBEZAPanelPlugin(IServiceProvider serviceProvider)
        {
            // Factories that take s receive the built container, so they can resolve other
            // registrations. For example, UdManagerAdapter is given the container and later
            // resolves SettingsAdapter and TypeMaker from it. SettingsAdapter is created at once
            // from the host's IUdEnvironmentInfo, so the host provider must supply that service
            // when this constructor runs. The chained Register… extensions add each module's own
            // registrations before ToServiceProvider builds the container.
            _serviceProvider = IocBuilder.Create(serviceProvider)
                .Register<IUdPluginInfo>(() => CreatePluginInfo())
                .Register<IUdActivator>(s => CreateActivator(s))
                .Register<IUdManager>(s => new UdManagerAdapter(s))
                .Register<IUdSchedulerInfo>(() => CreateSchedulerInfo())
                .Register<IUdResourceDataProvider>(() => CreateResourceDataProvider())
                .Register<IUdGuiProvider>(() => CreateGuiProvider())
                .Register<IUdDefaultParameters>(s => CreateDefaultParameters(s))
                .Register<IUdExportManager>(s => CreateExportManager(s))
                .Register<IUdImportManager>(s => CreateImportManager(s))
                .Register<IUdProbe>(s => CreateProbe(s))
                .Register<IUdAsyncProbe>(s => CreateAsyncProbe(s))
                .Register<IUdUsb>(() => CreateUsb())
                .Register<IUdCommonUsers>(s => CreateCommonUsers(s))
                .Register<IOnlineDeviceTypeDescriptionsProvider>(s => new OnlineDeviceTypeDescriptionsProvider(s.Resolve<IUdDbConnectionFactory>()))
                .Register<IUdSmartNotyficationChannels>(s => CreateSmartNotificationChannels(s))
                .Register<IUdQueryActivator>(s => CreateQueryActivator(s))
                .Register<IUdC4UsersProvider>(() => CreateC4UsersProvider())
                .RegisterInstance(new SettingsAdapter(serviceProvider.Resolve<IUdEnvironmentInfo>()))
                .Register<IZenbezaSettings>(s => CreateSettings(s))
                .Register<IZenbezaSettingsChanged>(s => CreateSettingsChanged(s))
                .RegisterWeak<QueryFactory>(s => CreateQueryFactory(s))
                .RegisterWeak<CommandRegistry>(s => CreateCommandRegistry(s))
                .RegisterUtils()
                .RegisterPanelManager()
                .RegisterConfigurationControl()
                .RegisterPanelConnection()
                .RegisterLog()
                .ToServiceProvider();
        }

        /// <summary>
        /// Explicit implementation, so a caller must hold the plugin as IServiceProvider to look up
        /// services.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType) => _serviceProvider.GetService(serviceType);

        void IDisposable.Dispose()
        {
            // The container is disposed only if it implements IDisposable; otherwise nothing
            // further is released.
            GC.SuppressFinalize(this);
            (_serviceProvider as IDisposable)?.Dispose();
        }
    }
}
