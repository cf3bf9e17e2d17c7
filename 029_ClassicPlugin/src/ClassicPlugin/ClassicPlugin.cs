/*
 * Builds a service container from the host's provider and answers every service request from it.
 * The constructor registers a factory for each plugin interface, then the panel manager,
 * configuration control and utility registrations. GetService forwards to that container, and
 * Dispose releases it.
 */
using System;
using Classic.Utilities;
using Classic.ConfigurationControl;
using Classic.PanelManager;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities.C4;
using ZalvaRel.IoC;

namespace ClassicPlugin
{
	[UdPlugin("28630D7E-A20B-4a99-9DD7-181B4C4217C9", "04.11.11_2", "ClassicPlugin.DbBackupManifest", CommunicationType = UdCommunicationType.Test)]
	public class ClassicPlugin : IServiceProvider, IDisposable
	{
		/// <summary>
		/// Each factory receives a provider, so its dependencies are resolved only when that
		/// service is built. The account validator helper is fetched with GetService and an
		/// as-cast, so the manager gets null when it is absent. The scrambler is passed as a lambda
		/// and is resolved only when export or import invokes it.
		/// </summary>
		public ClassicPlugin(IServiceProvider serviceProvider) =>
			services = IocBuilder.Create(serviceProvider)
				.Register<IUdPluginInfo>(() => new PluginDisplayInfo())
				.Register<IUdActivator>(provider => new PluginActivator(provider.Resolve<IUdEnvironmentInfo>(), provider.Resolve<IUdSysConfig>()))
				.Register<IUdManager>(provider => new ClassicPluginManager(provider.Resolve<IUdEnvironmentInfo>(), provider.Resolve<IUdSysConfig>(), provider.Resolve<IUdDbConnectionFactory>(), provider.GetService(typeof(IUdAccountValidatorHelper)) as IUdAccountValidatorHelper))
				.Register<IUdSchedulerInfo>(provider => new CommandSchedulerInfo(provider.Resolve<IUdEnvironmentInfo>()))
				.Register<IUdResourceDataProvider>(() => new ResourceDataProvider())
				.Register<IUdGuiProvider>(() => new GuiProvider())
				.Register<IUdDefaultParameters>(provider => new DefaultParameterProvider(provider.Resolve<IUdEnvironmentInfo>()))
				.Register<IUdExportManager>(provider => new ExportManager(() => provider.Resolve<IUdScrambler>()))
				.Register<IUdImportManager>(provider => new ImportManager(provider.Resolve<IUdFailureLog>(), () => provider.Resolve<IUdScrambler>()))
				.Register<IUdProbe>(provider => new DeviceProbe(provider.Resolve<IUdDbConnectionFactory>(), provider.Resolve<IUdFailureLog>(), provider.Resolve<IUdEnvironmentInfo>(), provider.Resolve<IUdSysConfig>()))
				.Register<IUdC4UsersProvider>(() => new C4UsersProvider())
				.RegisterPanelManager()
				.RegisterConfigurationControl()
				.RegisterUtils()
				.ToServiceProvider();

		#region IServiceProvider Members  

		/// <summary>
		/// Explicit implementation: this is reachable only through an IServiceProvider reference.
		/// </summary>
		object IServiceProvider.GetService(Type serviceType) => services.GetService(serviceType);

		#endregion IServiceProvider Members  

		#region IDisposable Members  

		void IDisposable.Dispose()
		{
			GC.SuppressFinalize(this);

			// The container is disposed only when its type implements IDisposable; otherwise
			// nothing is released.
			if (services is IDisposable disposable)
				disposable.Dispose();
		}

		#endregion IDisposable Members  

		private readonly IServiceProvider services;
	}
}
