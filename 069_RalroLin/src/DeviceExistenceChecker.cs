/*
 * Checks a device index against the database: opens a fresh connection from the factory, binds the
 * index as an Int32 parameter and treats a positive scalar result as an existing device.
 */
using System;
using System.Data;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

internal sealed class DeviceExistenceChecker : IUdDeviceExists {
	private readonly IUdDbConnectionFactory connectionFactory;

	private DeviceExistenceChecker(IUdDbConnectionFactory connectionFactory)
	{
		this.connectionFactory = connectionFactory;
	}

	bool IUdDeviceExists.Test(int deviceIndex)
	{
		using IDbConnection dbConnection = connectionFactory.CreateConnection();
		using IDbCommand dbCommand = dbConnection.CreateCommand();
		dbCommand.CommandText = StringLookup.Get(-1350915440);
		dbCommand.AddParameter(StringLookup.Get(-1350915367), DbType.Int32).Value = deviceIndex;
		// ExecuteScalar yields null when no row comes back, and Convert.ToInt32 turns null into 0,
		// so that case reads as absent.
		return Convert.ToInt32(dbCommand.ExecuteScalar()) > 0;
	}
}
