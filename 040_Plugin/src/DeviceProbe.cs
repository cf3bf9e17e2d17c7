using System;
using System.Runtime.CompilerServices;

using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;
using ZENBEZA.Panel.Connection;

/*
 * Interface de dados da sonda para a detecção da conexão de configuração em um cliente com esse plugin instalado.
 */
/// <summary>Interface implementada pelo plugin que detecta a sonda de comunicação na inicialização do driver de configuração.</summary>
internal sealed class DeviceProbe : IUdProbe
{
	#region Member

	private readonly IServiceProvider provider;

	#endregion

	#region Constructor

	internal DeviceProbe(IServiceProvider provider)
	{
		this.provider = provider;
	}

	#endregion

	#region IUdProbe

	bool IUdProbe.DiscoverSupported
	{
		get { return true; }
	}

	/// <summary>
	/// Null means no configuration text is produced by this probe.
	/// </summary>
	string IUdProbe.Configure(string text, string data)
	{
		return null;
	}

	string IUdProbe.ConvertActivatorConfiguration(string text)
	{
		return null;
	}

	/// <summary>
	/// Detection is delegated entirely to the discovery routine with the shared service provider.
	/// </summary>
	IUdDeviceInfo IUdProbe.Detect(IUdConnection connection, string text)
	{
		DeviceDiscoveryData discoveryData = DeviceDiscovery.GetDiscoveryData(connection, provider);

		// A null discovery result means no panel was recognised, so the probe reports nothing
		// instead of an empty device.
		return (null == discoveryData) ? null : new DeviceInfoAdapter(discoveryData);
	}

	int[] IUdProbe.Find(string text)
	{
		// A fresh database connection is opened per lookup and disposed even when the query
		// throws.
		using (var dbconn = this.provider.Resolve<IUdDbConnectionFactory>().CreateConnection())
			return DatabaseQueries.FindPIDs(dbconn, text);
	}

	#endregion
}
