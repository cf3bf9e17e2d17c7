/*
 * Builds a service container for each plugin and exposes it as this context's IServiceProvider.
 * The constructor registers the plugin data, the connection and a factory for each context
 * service, then logs a debug entry through the new IUdContextLog, which requires services to be
 * assigned first. IUdCommonUsersSettings is served from a field that only Flush fills, by asking
 * the user settings provider for the current device's settings.
 */
using System;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel;
using ZalvaRel.IoC;

internal sealed class PluginContext : IUdContext, IServiceProvider, IFlushable
{
	private readonly IServiceProvider services;

	private IUdCommonUsersSettings commonUsersSettings;

	void IFlushable.Flush()
	{
		commonUsersSettings = this.Resolve<IUserSettingsProvider>().GetCommonUsersSettings(this.Resolve<IUdContextInfo>().DeviceIdentifier);
	}

	internal PluginContext(PluginData pluginData, int pluginType, IUdConnection connection, bool readOnly, Predicate<UdPermissionType> commandPermission, bool attachedToDatabase, string applicationSource)
	{
		new Dbg(string.Format(StringLookup.yq(-1350903756), pluginData.GetDisplayName(), pluginType, connection), StringLookup.yq(-1350918431), StringLookup.yq(-1350903775), 36);
		// Constructor arguments are given as arrays that mix Type objects and values. For
		// ContextUpdater the array follows its constructor's parameter types in order, with
		// pluginData itself in the PluginData slot; ContextBackup receives this context.
		services = IocBuilder.Create(pluginData)
			.RegisterInstance<PluginData>(pluginData)
			.RegisterInstance<IUdConnection>(connection)
			.Register<IUdCommonUsersSettings>(GetCommonUsersSettings)
			.RegisterSingle<IUdContextInfo>(typeof(DeviceContextInfo), new object[] { typeof(ConnectionFactory), typeof(IUdPluginInfo), pluginType })
			.RegisterWeak<IUdContextLog>(typeof(ContextLogAdapter), new object[] { readOnly, typeof(RalroLin.Api.ILog), pluginData.PluginType, typeof(IUdContextInfo), applicationSource ?? string.Empty })
			.RegisterWeak<IUdContextBackup>(typeof(ContextBackup), new object[] { typeof(IRestorePointHelper), this })
			.RegisterWeak<IUdContextUpdate>(typeof(ContextUpdater), new object[] { typeof(IUdAuthorizationParametersHelper), typeof(IUdContextInfo), typeof(IUdConnection), pluginData })
			.RegisterWeak<IUdContextAuthorization>(typeof(ContextAuthorization), new object[] { commandPermission })
			.RegisterWeak<IUdContextActivity>(typeof(ActivityRecorder), new object[] { attachedToDatabase, typeof(IUdContextInfo), typeof(IActivityLogger), typeof(ConnectionFactory) })
			.RegisterWeak<IUdAccountValidatorHelper>(typeof(AccountValidatorHelper), new object[] { typeof(ConnectionFactory), typeof(IUdAuthorizationParametersHelper), typeof(IUdActivator), typeof(IUdProbe) })
			.ToServiceProvider();
		services.Resolve<IUdContextLog>().Log(UdLogSeverity.Debug, 11798272, StringLookup.yq(-1350901842));
	}

	object IServiceProvider.GetService(Type service)
	{
		return services.GetService(service);
	}

	private IUdCommonUsersSettings GetCommonUsersSettings()
	{
		// Returns null until Flush has run, and afterwards whatever the last Flush stored.
		return commonUsersSettings;
	}
}
