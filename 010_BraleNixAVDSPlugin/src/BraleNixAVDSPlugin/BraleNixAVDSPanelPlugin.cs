/*
 * Builds the plugin's own service container on top of the host-supplied provider, and answers
 * every IServiceProvider lookup from it. The constructor registers fourteen plugin API interfaces,
 * each through a factory delegate cached in static fields of the nested FactoryCache. It then adds
 * configuration-control, panel-manager and utility registrations before producing the provider.
 * The finished container loads the saved plugin settings that set the card presentation format.
 * Disposing the plugin disposes that container when it implements IDisposable.
 */
using System;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities.C4;
using UdPluginApi.Utilities.CommonUsers;
using EvteTix.Utilities;
using EvteTix.PanelManager;
using EvteTix.ConfigurationControl;
using ZalvaRel.IoC;
using UdPluginApi.Framework;

namespace BraleNixAVDSPlugin
{
    [UdPlugin("8C151116-6A9C-4728-A6BC-76DC7B0254DE", // Plugin identifier
              "4.24.0",                               // Plugin version
              "BraleNixAVDSPlugin.DbBackupManifest",   // Plugin migration extension
              CommunicationType = UdCommunicationType.PullManual)] // Plugin communication type
    [UdProbe("00BA7A7E-8E20-4bba-BD3F-2A54CEFCB958")] // Probe identifier
    public sealed partial class BraleNixAVDSPanelPlugin : IServiceProvider, IDisposable
    {
        /// <summary>
        /// Container built in the constructor; GetService and Dispose both go through this one
        /// object.
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="BraleNixAVDSPanelPlugin"/> class.
        /// </summary>
        /// <param name="serviceProvider">Basic service provider.</param>
        public BraleNixAVDSPanelPlugin(IServiceProvider serviceProvider)
        {
            // Each ?? assignment turns the FactoryCache.Instance method group into a delegate only
            // on the first construction, and later instances reuse the stored delegate. Delegates
            // typed Func<IServiceProvider, T> take a provider when invoked; the others take no
            // argument.
            this.serviceProvider = IocBuilder.Create(serviceProvider)
                .Register<IUdPluginInfo>(FactoryCache.pluginInfoFactory ?? (FactoryCache.pluginInfoFactory = FactoryCache.Instance.CreatePluginInfo))
                .Register<IUdActivator>(FactoryCache.activatorFactory ?? (FactoryCache.activatorFactory = FactoryCache.Instance.CreateActivator))
                .Register<IUdManager>(FactoryCache.managerFactory ?? (FactoryCache.managerFactory = FactoryCache.Instance.CreateManager))
                .Register<IUdSchedulerInfo>(FactoryCache.schedulerInfoFactory ?? (FactoryCache.schedulerInfoFactory = FactoryCache.Instance.CreateSchedulerInfo))
                .Register<IUdResourceDataProvider>(FactoryCache.resourceDataProviderFactory ?? (FactoryCache.resourceDataProviderFactory = FactoryCache.Instance.CreateResourceDataProvider))
                .Register<IUdGuiProvider>(FactoryCache.guiProviderFactory ?? (FactoryCache.guiProviderFactory = FactoryCache.Instance.CreateGuiProvider))
                .Register<IUdDefaultParameters>(FactoryCache.defaultParametersFactory ?? (FactoryCache.defaultParametersFactory = FactoryCache.Instance.CreateDefaultParameters))
                .Register<IUdExportManager>(FactoryCache.exportManagerFactory ?? (FactoryCache.exportManagerFactory = FactoryCache.Instance.CreateExportManager))
                .Register<IUdImportManager>(FactoryCache.importManagerFactory ?? (FactoryCache.importManagerFactory = FactoryCache.Instance.CreateImportManager))
                .Register<IUdProbe>(FactoryCache.probeFactory ?? (FactoryCache.probeFactory = FactoryCache.Instance.CreateProbe))
                .Register<IUdAsyncProbe>(FactoryCache.asyncProbeFactory ?? (FactoryCache.asyncProbeFactory = FactoryCache.Instance.CreateAsyncProbe))
                .Register<IUdUsb>(FactoryCache.usbFactory ?? (FactoryCache.usbFactory = FactoryCache.Instance.CreateUsb))
                .Register<IUdCommonUsers>(FactoryCache.commonUsersFactory ?? (FactoryCache.commonUsersFactory = FactoryCache.Instance.CreateCommonUsers))
                .Register<IUdC4UsersProvider>(FactoryCache.c4UsersProviderFactory ?? (FactoryCache.c4UsersProviderFactory = FactoryCache.Instance.CreateC4UsersProvider))
                .RegisterConfigurationControl()
                .RegisterPanelManager()
                .RegisterUtils()
                .ToServiceProvider();
            // This has to run after ToServiceProvider, because the settings are loaded through the
            // container's IUdEnvironmentInfo. The value is assigned through the CardDataConverter
            // type, so the most recently constructed plugin sets the format seen by every user of
            // that member.
            CardDataConverter.PresentationFormat = PluginSettings.Load(this.serviceProvider.Resolve<IUdEnvironmentInfo>()).CardPresentationFormat;
        }

        /// <summary>
        /// Explicit implementation, so callers must hold the plugin as IServiceProvider; the
        /// request is forwarded unchanged to the container.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            return serviceProvider.GetService(serviceType);
        }

        void IDisposable.Dispose()
        {
            // The null-conditional call skips disposal when the container does not implement
            // IDisposable.
            GC.SuppressFinalize(this);
            (serviceProvider as IDisposable)?.Dispose();
        }

        [Serializable]
        private sealed partial class FactoryCache
        {
            /// <summary>
            /// Static fields, so one set of cached delegates is shared by all plugin instances in
            /// the process and filled lazily by the constructor.
            /// </summary>
            public static Func<IUdPluginInfo> pluginInfoFactory;
            public static Func<IServiceProvider, IUdActivator> activatorFactory;
            public static Func<IServiceProvider, IUdManager> managerFactory;
            public static Func<IUdSchedulerInfo> schedulerInfoFactory;
            public static Func<IUdResourceDataProvider> resourceDataProviderFactory;
            public static Func<IUdGuiProvider> guiProviderFactory;
            public static Func<IServiceProvider, IUdDefaultParameters> defaultParametersFactory;
            public static Func<IServiceProvider, IUdExportManager> exportManagerFactory;
            public static Func<IServiceProvider, IUdImportManager> importManagerFactory;
            public static Func<IServiceProvider, IUdProbe> probeFactory;
            public static Func<IServiceProvider, IUdAsyncProbe> asyncProbeFactory;
            public static Func<IUdUsb> usbFactory;
            public static Func<IServiceProvider, IUdCommonUsers> commonUsersFactory;
            public static Func<IUdC4UsersProvider> c4UsersProviderFactory;

            /// <summary>
            /// Single shared object whose methods the cached delegates are bound to.
            /// </summary>
            public static readonly FactoryCache Instance = new FactoryCache();
        }
    }
}
