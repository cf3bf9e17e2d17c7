/*
 * Extension methods that fill an IoC builder with the application's services. RegisterAppTools
 * registers the core and calls RegisterDatabaseTools for the database pieces, while
 * GetPluginServices registers a second set tied to a named plugin database context. In each chain,
 * RegisterSingle names a service, its implementation and the registered services that
 * implementation is built from. RegisterCast exposes an implementation that is already registered
 * under another type.
 */
using System;

using RalroLin.Api;
using RalroLin.Connection;

using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.Dbg;

using ZalvaRel;
using ZalvaRel.Export;
using ZalvaRel.IoC;

namespace RalroLin
{
	public static class IocExtensions
	{
		/// <summary>
		/// Registers the application core: database, logs, session, plugins and device contexts.
		/// </summary>
		public static IIocBuilder RegisterAppTools(this IIocBuilder builder, DefaultAppType defaultAppType, SessionType sessionType, Guid component)
		{
			// The application type goes in as a ready instance, since DatabaseInitializer,
			// ApplicationSession, AppEventLog and PluginLoader are built from it.
			// DatabaseInitializer is one registration exposed as IDatabaseProviderInitializer,
			// IApplicationDatabaseInitializer and IDbApiConnectionString. AppEventLog is likewise
			// exposed as IAppLog and ILog, and PluginLoader as IPluginLoader and
			// IAvailablePlugins. IBackupDbProvider comes from the initializer's provider through a
			// cast, so a provider that does not implement it throws InvalidCastException when
			// resolved. ConfigStore depends on ConnectionFactory and IUdFailureLog, which come
			// from RegisterDatabaseTools, called just before it in the chain.
			return builder.RegisterInstance<IAppType>(new AppType(defaultAppType, sessionType, component))
			              .RegisterSingle<IDbApiConfiguration>(typeof(DbApiConfiguration))
			              .RegisterSingle<IConnectionStringsSettings>(typeof(ConnectionStringsProvider), typeof(IDbApiConfiguration))
			              .RegisterSingle<DatabaseInitializer>(typeof(DatabaseInitializer), typeof(IAppType), typeof(IConnectionStringsSettings))
			              .RegisterCast<IDatabaseProviderInitializer, DatabaseInitializer>()
			              .RegisterCast<IApplicationDatabaseInitializer, DatabaseInitializer>()
			              .RegisterCast<IDbApiConnectionString, DatabaseInitializer>()
			              .Register<IBackupDbProvider>(c => (IBackupDbProvider)c.Resolve<IDatabaseProviderInitializer>().GetProvider())
			              .RegisterDatabaseTools()
			              .RegisterSingle<IUdSysConfig>(typeof(ConfigStore), typeof(ConnectionFactory), typeof(IUdFailureLog))
			              .RegisterSingle<IApplicationSession>(typeof(ApplicationSession), typeof(IAppType), typeof(IUdDbConnectionFactory))
			              .RegisterSingle<ILogEventStorage>(typeof(DbLogEventStorage), typeof(IUdDbConnectionFactory))
			              .RegisterSingle<AppEventLog>(typeof(AppEventLog), typeof(ILogEventStorage), typeof(IDatabaseProviderInitializer), typeof(IAppType), typeof(IApplicationSession))
			              .RegisterCast<IAppLog, AppEventLog>()
			              .RegisterCast<ILog, AppEventLog>()
			              .RegisterSingle<IPluginRegistry>(typeof(PluginRegistry))
			              .RegisterSingle<IRunningPlugins>(typeof(RunningPluginList), typeof(IPluginRegistry))
			              .RegisterSingle<IPluginComponents>(typeof(AssemblySource), typeof(IPluginRegistry))
			              .RegisterSingle<PluginLoader>(typeof(PluginLoader), typeof(IAppType), typeof(IUdFailureLog), typeof(IDatabaseProviderInitializer))
			              .RegisterCast<IPluginLoader, PluginLoader>()
			              .RegisterCast<IAvailablePlugins, PluginLoader>()
			              .RegisterSingle<ISupportedUILanguages>(typeof(SupportedLanguages))
			              .RegisterSingle<IApplicationEnvironmentInfo>(typeof(ApplicationEnvironmentInfo), typeof(IDatabaseProviderInitializer))
			              .RegisterSingle<IFailureLogReader>(typeof(FailureLogReader), typeof(IDatabaseProviderInitializer))
			              .RegisterSingle<IContextFactory>(typeof(ContextFactory), typeof(IRunningPlugins))
			              .RegisterSingle<IDeviceLocker>(typeof(DeviceLocker), typeof(IUdDbConnectionFactory), typeof(IApplicationSession))
			              .RegisterSingle<ITraceFactory>(typeof(TraceFactory))
			              .RegisterSingle<IUdQuery>(typeof(UdQuery), typeof(IRunningPlugins))
			              .RegisterSingle<IUdAuthorizationParametersHelper>(typeof(AuthorizationParametersHelper), typeof(IRunningPlugins), typeof(ConnectionFactory))
			              .RegisterSingle<IActivityLogger>(typeof(ActivityLog), typeof(IUdDbConnectionFactory));
		}

		/// <summary>
		/// The application database and what is read from it first: connections, failure log,
		/// environment and settings folders. A plugin under scan is created over these.
		/// </summary>
		internal static IIocBuilder RegisterDatabaseTools(this IIocBuilder builder)
		{
			// Here DbConnectionFactory is built over the initializer with no context name, unlike
			// the plugin registration, which passes one. It is exposed as ConnectionFactory and
			// IUdDbConnectionFactory for the session, logs, device locker and activity log that
			// RegisterAppTools registers after it. FailureLog and EnvironmentInfo are built from
			// the initializer and the application type, and SettingsLocations is built from the
			// environment info.
			return builder.RegisterSingle<DbConnectionFactory>(typeof(DbConnectionFactory), typeof(IDatabaseProviderInitializer))
			              .RegisterCast<ConnectionFactory, DbConnectionFactory>()
			              .RegisterCast<IUdDbConnectionFactory, DbConnectionFactory>()
			              .RegisterSingle<IUdFailureLog>(typeof(FailureLog), typeof(IDatabaseProviderInitializer), typeof(IAppType))
			              .RegisterSingle<IUdEnvironmentInfo>(typeof(EnvironmentInfo), typeof(IDatabaseProviderInitializer), typeof(IAppType))
			              .RegisterSingle<ISettingsLocations>(typeof(SettingsLocations), typeof(IUdEnvironmentInfo));
		}

		/// <summary>
		/// The services a plugin gets on top of the application's, working in the plugin's own
		/// database context.
		/// </summary>
		internal static IIocBuilder GetPluginServices(this IIocBuilder builder, string pluginContext)
		{
			// The pluginContext string is passed to DbConnectionFactory along with the
			// initializer. Its ConnectionFactory, and every helper registered here on top of it,
			// including a second ConfigStore, therefore works in that context.
			// IDatabaseProviderInitializer, IUdFailureLog and IContextFactory are not registered
			// in this method, so they must be resolvable from registrations made elsewhere, such
			// as RegisterAppTools. The last three services are registered with no dependencies.
			return builder.RegisterSingle<DbConnectionFactory>(typeof(DbConnectionFactory), typeof(IDatabaseProviderInitializer), pluginContext)
			              .RegisterCast<ConnectionFactory, DbConnectionFactory>()
			              .RegisterCast<IUdDbConnectionFactory, DbConnectionFactory>()
			              .RegisterSingle<IUdSysConfig>(typeof(ConfigStore), typeof(ConnectionFactory), typeof(IUdFailureLog))
			              .RegisterSingle<IRestorePointHelper>(typeof(RestorePointHelper), typeof(ConnectionFactory))
			              .RegisterSingle<IUdDeviceExists>(typeof(DeviceExistenceChecker), typeof(IUdDbConnectionFactory))
			              .RegisterSingle<IUserSettingsProvider>(typeof(CommonUsersProvider), typeof(ConnectionFactory))
			              .RegisterSingle<IUdAutomaticRestorePoint>(typeof(AutomaticRestorePoint), typeof(IContextFactory), typeof(IRestorePointHelper))
			              .RegisterSingle<IUdAccountCodeHelper>(typeof(PanelAccountCodeHelper), typeof(IUdDbConnectionFactory), typeof(IUdFailureLog))
			              .RegisterSingle<IUdComparisonReportHelper>(typeof(ComparisonReportHelper), typeof(IUdDbConnectionFactory))
			              .RegisterSingle<IUdAppDeviceDataHelper>(typeof(AppDeviceDataHelper))
			              .RegisterSingle<IUdScrambler>(typeof(ScramblerTransform))
			              .RegisterSingle<IUdPocketCipher>(typeof(PocketCipher));
		}
	}
}
