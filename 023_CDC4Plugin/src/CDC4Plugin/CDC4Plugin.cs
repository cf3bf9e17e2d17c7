/*
 * Describes the .c4b file format to the host and builds the plugin's service container. The plugin
 * constructor wraps the host's service provider with registrations for each plugin service, and
 * many of the factories resolve environment info, system configuration or the database connection
 * factory from that same provider. The activator, manager and both probes receive
 * CreateMessageFactory as a delegate, so they all get message factories through the one
 * _messageFactory the plugin holds. GetService forwards every lookup to the built container, and
 * Dispose releases that container.
 */
using System;
using Ace;
using SYTELOR.ConfigurationControl;
using SYTELOR.PanelManager;
using SYTELOR.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

namespace CDC4Plugin
{
    /// <summary>
    /// Format informace.
    /// </summary>
    public class C4BFileFormat2015 : IUdManagerFormatInfo
    {
        /// <summary>
        /// Static readonly, so every instance reports this same identifier through
        /// FormatIdentifier.
        /// </summary>
        private static readonly Guid FormatId = new Guid("97E561BF-7C45-483C-B23F-07A22E37BA26");

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string IUdManagerFormatInfo.Description
        {
            get
            {
                return LocalizedResources.GetTextResource03();
            }
        }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        string IUdManagerFormatInfo.Filter
        {
            get
            {
                // File filter pattern: only names ending in .c4b match.
                return "*.c4b";
            }
        }

        /// <summary>
        /// Gets the format identifier.
        /// </summary>
        /// <value>
        /// The format identifier.
        /// </value>
        Guid IUdManagerFormatInfo.FormatIdentifier
        {
            get
            {
                return FormatId;
            }
        }

        /// <summary>
        /// Gets if is format native for UD.
        /// </summary>
        /// <value><c>true</c> if native; otherwise, <c>false</c>.</value>
        bool IUdManagerFormatInfo.Native
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Třída s nejdůležitějšími metodami pluginu, tj. tyto metody vidí UniDownloader
    /// </summary>
    [UdPlugin("A3506B7B-DA76-4DE1-A3A4-DE6AA96318C6", "10.05.0", "CDC4Plugin.DbBackupManifest",
        CommunicationType = UdCommunicationType.Serial)]
    [UdProbe("2700B9F7-B184-4E8F-9B6D-25C189AD3584")]
    public class CDC4Plugin : IServiceProvider, IDisposable
    {
        /// <summary>
        /// The container built in the constructor. Factories resolve IUdEnvironmentInfo,
        /// IUdSysConfig and IUdDbConnectionFactory, which are not registered in the constructor, so
        /// they must come from the provider passed to IocBuilder.Create or from the Register
        /// extension calls.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// One cache per plugin instance; CreateMessageFactory reads its Value on every call.
        /// </summary>
        private readonly MessageDriverCache _messageFactory = new MessageDriverCache();

        /// <summary>
        /// Initializes a new instance of the <see cref="CDC4Plugin"/> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        public CDC4Plugin(IServiceProvider serviceProvider)
        {
            // Lambdas that take p resolve their dependencies from the container when the service
            // is built. ExportManager and ImportManager get a delegate for IUdScrambler instead of
            // an instance, so the scrambler is resolved only when they invoke that delegate.
            _serviceProvider = IocBuilder.Create(serviceProvider)
                .Register<IUdPluginInfo>(() => new PluginInfo())
                .Register<IUdActivator>(CreateUdActivator)
                .Register<IUdManager>(CreateUdManager)
                .Register<IUdSchedulerInfo>(p => new SchedulerInfo(p.Resolve<IUdEnvironmentInfo>(), p.Resolve<IUdSysConfig>()))
                .Register<IUdResourceDataProvider>(() => new ResourceDataProvider())
                .Register<IUdGuiProvider>(() => new GuiProvider())
                .Register<IUdDefaultParameters>(p => new DefaultParameters(p.Resolve<IUdEnvironmentInfo>()))
                .Register<IUdExportManager>(p => new ExportManager(() => p.Resolve<IUdScrambler>()))
                .Register<IUdImportManager>(p => new ImportManager(p.Resolve<IUdFailureLog>(), () => p.Resolve<IUdScrambler>()))
                .Register<IUdProbe>(CreateProbe)
                .Register<IUdAsyncProbe>(CreateAsyncProbe)
                .Register<IUdUsb>(() => new UsbRecognizer())
                .Register<IUdQueryActivator>(p => new QueryActivator(p.Resolve<IUdDbConnectionFactory>()))
                .RegisterUtils()
                .RegisterConfigurationControl()
                .RegisterPanelManager()
                .ToServiceProvider();
        }

        /// <summary>
        /// The activator receives the message-factory delegate rather than a factory, so it can ask
        /// for one later, when it needs it.
        /// </summary>
        private IUdActivator CreateUdActivator(IServiceProvider serviceProvider)
        {
            return new PluginActivator(serviceProvider.Resolve<IUdEnvironmentInfo>(),
                serviceProvider.Resolve<IUdSysConfig>(),
                CreateMessageFactory);
        }

        private IUdManager CreateUdManager(IServiceProvider serviceProvider)
        {
            return new PluginManager(
                serviceProvider.Resolve<IUdEnvironmentInfo>(),
                serviceProvider.Resolve<IUdSysConfig>(),
                serviceProvider.Resolve<IUdDbConnectionFactory>(),
                CreateMessageFactory);
        }

        private IUdProbe CreateProbe(IServiceProvider serviceProvider)
        {
            return new DeviceProbe(
                serviceProvider.Resolve<IUdDbConnectionFactory>(),
                serviceProvider.Resolve<IUdEnvironmentInfo>(),
                serviceProvider.Resolve<IUdSysConfig>(),
                CreateMessageFactory);
        }

        private IUdAsyncProbe CreateAsyncProbe(IServiceProvider serviceProvider)
        {
            return new AsyncDeviceProbe(
                serviceProvider.Resolve<IUdEnvironmentInfo>(),
                serviceProvider.Resolve<IUdSysConfig>(),
                CreateMessageFactory);
        }

        /// <summary>
        /// Each invocation calls CreateFactory on the shared cache's Value, so every holder of this
        /// delegate goes through the same _messageFactory.
        /// </summary>
        private IMessageFactory CreateMessageFactory() => _messageFactory.Value.CreateFactory();

        /// <summary>
        /// This is an explicit implementation, so lookups work only through an IServiceProvider
        /// reference. They go straight to the container built in the constructor.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            return _serviceProvider.GetService(serviceType);
        }

        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
            // The container is disposed only if it implements IDisposable; otherwise Dispose does
            // nothing beyond suppressing finalization.
            IDisposable disposable = _serviceProvider as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
