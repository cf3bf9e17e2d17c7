using System;
using IXRIREL.ConfigurationControl;
using IXRIREL.PanelManager;
using IXRIREL.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using ZalvaRel;
using ZalvaRel.IoC;

namespace ATS1000APlugin
{
    /// <summary>
    /// Panel Plugin Root Class
    /// </summary>
    public sealed partial class ATS1000APanelPlugin : IDisposable, IServiceProvider
    {
        #region IoC Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ATS1000APanelPlugin"/> class.
        /// </summary>
        /// <param name="serviceProvider">The host service provider.</param>
        public ATS1000APanelPlugin(IServiceProvider serviceProvider)
        {
            this.serviceProvider = IocBuilder.Create(serviceProvider)
                .Register<IUdPluginInfo>(() => CreatePluginInfo())
                .Register<IUdActivator>(provider => CreateActivator(provider))
                .Register<IUdManager>(provider => CreateManager(provider))
                .Register<IUdSchedulerInfo>(() => CreateSchedulerInfo())
                .Register<IUdResourceDataProvider>(() => CreateResourceDataProvider())
                .Register<IUdGuiProvider>(() => CreateGuiProvider())
                .Register<IUdDefaultParameters>(provider => CreateDefaultParameters(provider))
                .Register<IUdExportManager>(provider => CreateExportManager(provider))
                .Register<IUdImportManager>(provider => CreateImportManager(provider))
                .Register<IUdProbe>(provider => CreateProbe(provider))
                .Register<IUdAsyncProbe>(provider => CreateAsyncProbe(provider))
                .Register<IUdUsb>(() => CreateUsb())
                .Register<IUdSmartNotyficationChannels>(provider => CreateSmartNotificationChannels(provider))
                .Register<IUdC4UsersProvider>(() => CreateC4UsersProvider())
                .RegisterConfigurationControl()
                .RegisterPanelManager()
                .RegisterUtils()
                .ToServiceProvider();
            CardDataConverter.PresentationFormat = PluginSettings.Load(serviceProvider.Resolve<IUdEnvironmentInfo>()).CardPresentationFormat;
        }

        #endregion IoC Initialization
    }
}
