/*
 * Looks up a display name for a device and port by running a query chosen by device type, and
 * caches each answer per device/port pair. Empty answers are cached too, so each pair reaches the
 * database at most once per instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZENBEZA.Utilities;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

internal sealed class DeviceDatabaseLookup
{
	private readonly IUdDbConnectionFactory connectionFactory;

	private readonly int portCount;

	private readonly IDictionary<KeyValuePair<ZENBEZADevices, int>, string> nameCache;

	internal DeviceDatabaseLookup(IUdDbConnectionFactory udDbConnectionFactory, int numberOfPorts)
	{
		connectionFactory = udDbConnectionFactory;
		portCount = numberOfPorts;
		nameCache = new Dictionary<KeyValuePair<ZENBEZADevices, int>, string>();
	}

	/// <summary>
	/// Never returns null: device types with no query, and queries that yield null or DBNull, give
	/// an empty string. For example, a second call for (CPD300, 2) returns the cached text without
	/// opening a connection.
	/// </summary>
	internal string GetDeviceName(ZENBEZADevices device, int port)
	{
		KeyValuePair<ZENBEZADevices, int> key = new KeyValuePair<ZENBEZADevices, int>(device, port);
		if (nameCache.TryGetValue(key, out var value))
		{
			return value;
		}
		string text = GetQuery(device);
		if (string.IsNullOrWhiteSpace(text))
		{
			// Caching the empty result keeps unsupported device types away from the connection
			// factory on later calls.
			nameCache.Add(key, string.Empty);
			return string.Empty;
		}
		using IDbConnection dbConnection = connectionFactory.CreateConnection();
		using IDbCommand dbCommand = dbConnection.CreateCommand();
		dbCommand.CommandText = text;
		// The first parameter is the port count fixed at construction and shared by every lookup;
		// the second is the requested port.
		dbCommand.AddParameter(StringTable.GetString(1001660258), DbType.Int32).Value = portCount;
		dbCommand.AddParameter(StringTable.GetString(1001660279), DbType.Int32).Value = port;
		object obj = dbCommand.ExecuteScalar();
		value = ((obj == null || obj == DBNull.Value) ? string.Empty : obj.ToString());
		nameCache.Add(key, value);
		return value;
	}

	/// <summary>
	/// Any device not listed returns null, which GetDeviceName stores as an empty name.
	/// </summary>
	private string GetQuery(ZENBEZADevices device)
	{
		switch (device)
		{
		case ZENBEZADevices.LFC300_Fast:
			return StringTable.GetString(1001660280);
		case ZENBEZADevices.LFC300_3_0_Slow:
			return StringTable.GetString(1001660178);
		case ZENBEZADevices.LFC300_1_4_2_2_3_1:
			return StringTable.GetString(1001660323);
		case ZENBEZADevices.CPD300:
			return StringTable.GetString(1001660030);
		case ZENBEZADevices.CPD400:
			return StringTable.GetString(1001659918);
		case ZENBEZADevices.CPD500:
			return StringTable.GetString(1001660126);
		default:
			return null;
		}
	}
}
