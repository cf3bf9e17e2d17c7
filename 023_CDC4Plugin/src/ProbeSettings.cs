/*
 * Derives the parameters for probing a panel over a plugin connection and runs the probe in two
 * steps. The constructor parses the stored settings text. It picks retries, timeout, passwords and
 * encryption key from the connection's type, mode and reliability, and keeps the channel only if
 * it is an ICommunicationChannel. DiscoverDeviceAsync builds these settings, initializes the probe
 * to get a key pair, finalizes with that pair, and returns null whenever a step yields nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Ace;

using SYTELOR.Panel.Connection;
using SYTELOR.Panel.Connection.Probe;

using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

internal sealed class ProbeSettings
			: IProbeSettings
{
	private readonly IMessageFactory factory;
	private readonly int retries;
	private readonly int timeout;
	private readonly int address;
	private readonly string bestPassword;
	private readonly string altPassword;
	private readonly byte[] encryptionKey;
	private readonly ICommunicationChannel channel;
	private readonly bool useNeighborProbe;

	internal ProbeSettings(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig, IUdConnection connection, IMessageFactory messageFactory, string settingsText)
	{
		// Parsed without validation, so ParseAddress below throws if the address text is not an
		// integer.
		DeviceConfiguration configuration = new DeviceConfiguration(environmentInfo, sysConfig, settingsText);

		factory = messageFactory;
		useNeighborProbe = (connection.Mode == UdConnectionMode.Neighbor) && !connection.IsReliable;
		address = configuration.ParseAddress();
		channel = connection.Channel as ICommunicationChannel;

		// Without a usable channel, retries and timeout stay 0. Reliable connections default to 0
		// retries and a 20000 timeout, others to 3 and 10000, unless app settings override them.
		if (GetChannel() != null)
		{
			retries = connection.IsReliable ? AppSettingsReader.GetSettingOrDefault("DESKTOP_RELIABLE_RETRIES", 0) : AppSettingsReader.GetSettingOrDefault("DESKTOP_UNRELIABLE_RETRIES", 3);
			timeout = connection.IsReliable ? AppSettingsReader.GetSettingOrDefault("DESKTOP_RELIABLE_TIMEOUT", 20000) : AppSettingsReader.GetSettingOrDefault("DESKTOP_UNRELIABLE_TIMEOUT", 10000);
		}

		// Telco connections try "0000" first, and AltPassword then holds the configured password
		// if it differs. In every other case AltPassword is null.
		bestPassword = (connection.Type == UdConnectionType.Telco) ? "0000" : configuration.GetPassword();
		altPassword = !System.StringComparer.Ordinal.Equals(BestPassword, configuration.GetPassword()) ? configuration.GetPassword() : null;

		// Only reliable or direct-linkup connections get a key, and it is still null when the key
		// text is empty.
		if (connection.IsReliable || connection.Mode == UdConnectionMode.DirectLinkup)
		{
			encryptionKey = configuration.GetEncryptionKeyBytes();
		}
	}

	public IMessageFactory Factory => factory;

	public int Retries => retries;

	public int Timeout => timeout;

	public int Address => address;

	public string BestPassword => bestPassword;

	public string AltPassword => altPassword;

	public byte[] EncryptionKey => encryptionKey;

	private ICommunicationChannel GetChannel()
	{
		return channel;
	}

	private bool UseNeighborProbe()
	{
		return useNeighborProbe;
	}

	/// <summary>
	/// Initialize and Finalize each create a new probe with the same flags, so only the returned
	/// key pair links the two calls.
	/// </summary>
	public Task<KeyValuePair<byte[], byte[]>> InitializeProbe()
	{
		return ProbePanel.CreateProbe(UseNeighborProbe(), this).Initialize(GetChannel());
	}

	public Task<DeviceDiscoveryData> FinalizeProbe(KeyValuePair<byte[], byte[]> keys)
	{
		return ProbePanel.CreateProbe(UseNeighborProbe(), this).Finalize(GetChannel(), keys);
	}

	internal static async Task<IUdDeviceInfo> DiscoverDeviceAsync(IUdEnvironmentInfo environmentInfo, IUdSysConfig sysConfig, IMessageFactory messageFactory, IUdConnection connection, string settingsText)
	{
		ProbeSettings settings = new ProbeSettings(environmentInfo, sysConfig, connection, messageFactory, settingsText);

		if (settings.GetChannel() != null)
		{
			KeyValuePair<byte[], byte[]> keys = await settings.InitializeProbe();

			// A null Key means initialization produced nothing, so discovery stops with null.
			if (keys.Key != null)
			{
				DeviceDiscoveryData discoveryData = await settings.FinalizeProbe(keys);

				return (discoveryData != null) ? new DeviceInfo(discoveryData) : (IUdDeviceInfo)null;
			}
		}

		return null;
	}
}
