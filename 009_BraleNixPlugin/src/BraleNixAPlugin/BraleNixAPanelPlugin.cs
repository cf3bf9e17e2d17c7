/*
 * Plugin entry point that the host constructs with its own service provider. It builds a container
 * of this plugin's services on top of that provider and answers every service request from the
 * container. Most factories receive the container and resolve their dependencies from it when they
 * run. The export and import managers get a function instead, so the scrambler is resolved only
 * when they call it. After the container is built, the card presentation format is loaded from
 * plugin settings into a static field shared by all code that reads CardDataConverter.
 */
using System;
using BraleNix.ConfigurationControl;
using BraleNix.PanelManager;
using BraleNix.Utilities;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.IoC;

namespace BraleNixAPlugin
{
    [UdProbe("00BA7A7E-8E20-4bba-BD3F-2A54CEFCB958")]
    [UdPlugin("DB7F20E8-4F2D-4d7a-8CF0-BD5C780CEF8F", "4.12.1", "BraleNixAPlugin.DbBackupManifest", CommunicationType = UdCommunicationType.ActiveUd2)]
    public sealed class BraleNixAPanelPlugin : IServiceProvider, IDisposable
    {
        private readonly IServiceProvider _provider;

        public BraleNixAPanelPlugin(IServiceProvider serviceProvider)
        {
            // IUdEnvironmentInfo, IUdDbConnectionFactory and other services resolved in these
            // factories are not registered in this list, so they must come from serviceProvider or
            // from the extension registrations below.
            this._provider = IocBuilder.Create(serviceProvider)
                .Register<IUdPluginInfo>(() => new PluginInfo())
                .Register<IUdActivator>(provider => new Activator())
                .Register<IUdManager>(provider => new PanelPluginManager(provider.Resolve<IUdEnvironmentInfo>(), provider.Resolve<IUdDbConnectionFactory>(), provider.Resolve<ZalvaRel.Configuration.TypeMaker>()))
                .Register<IUdSchedulerInfo>(() => new SchedulerInfo())
                .Register<IUdResourceDataProvider>(() => new ResourceDataProvider())
                .Register<IUdGuiProvider>(() => new BraleNixPlugin.GuiProvider())
                .Register<IUdDefaultParameters>(provider => new DefaultParameterProvider(provider.Resolve<IUdEnvironmentInfo>()))
                .Register<IUdExportManager>(provider => new ExportManager(() => provider.Resolve<IUdScrambler>()))
                .Register<IUdImportManager>(provider => new ImportManager(provider.Resolve<IUdFailureLog>(), () => provider.Resolve<IUdScrambler>(), provider.Resolve<ZalvaRel.Templates.IUdDeviceTemplateProvider>()))
                .Register<IUdProbe>(provider => new Probe(provider))
                .Register<IUdAsyncProbe>(provider => new DeviceProbe(provider.Resolve<IUdFailureLog>()))
                .Register<IUdUsb>(() => new UsbDeviceRecognizer())
                .Register<IUdCommonUsers>(provider => new CommonUsers(provider))
                .Register<IUdSmartNotyficationChannels>(provider => new SmartNotificationChannels(provider))
                .Register<IUdQueryActivator>(provider => new QueryActivator(provider.Resolve<IUdDbConnectionFactory>()))
            .Register<IUdC4UsersProvider>(() => new C4UsersProvider())
            .RegisterConfigurationControl()
            .RegisterPanelManager()
            .RegisterUtils()
            .ToServiceProvider();

            //Loaded  cardPresentationMode
            CardDataConverter
                .PresentationFormat = PluginSettings
                .Load(this._provider.Resolve<IUdEnvironmentInfo>())
                .CardPresentationFormat;
        }

        /// <summary>
        /// Every lookup, including those for the host's own services, goes through the built
        /// container.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
            => this._provider.GetService(serviceType);

        /// <summary>
        /// Disposal is passed to the container only when it implements IDisposable; a container
        /// that does not is left alone.
        /// </summary>
        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
            (this._provider as IDisposable)?.Dispose();
        }
    }
}
