/*
 * Deletes records older than a fixed cutoff over one connection. It removes stale device
 * connections, then stack and local-address rows no longer referenced by any connection, then old
 * device events.
 */
using System;
using System.Data;

using UdPluginApi.Framework;

using ZalvaRel.Extensions;

internal sealed class OldRecordPurger
{
	private readonly DateTime cutoff;
	private readonly IUdDbConnectionFactory connectionFactory;

	internal OldRecordPurger(IUdDbConnectionFactory connectionFactory, DateTime cutoff)
	{
		this.connectionFactory = connectionFactory;
		this.cutoff = cutoff;
	}

	internal void PurgeOldRecords()
	{
		using (IDbConnection connection = connectionFactory.CreateConnection())
		{
			using (IDbCommand command = connection.CreateCommand())
			{
				// Bound once and used by the first and last statements; the two subquery deletes
				// have no placeholder.
				command.AddParameter("Modified", DbType.DateTime).Value = cutoff;

				command.CommandText = "DELETE FROM [DeviceConnection] WHERE [HeartbeatTime] < ?";
				command.ExecuteNonQuery();

				// Runs after the DeviceConnection delete so it also removes rows that delete just
				// orphaned; the Stack delete below depends on the same order.
				command.CommandText = "DELETE FROM [LocalIPAddress] WHERE [StackId] NOT IN (SELECT [StackId] FROM [DeviceConnection])";
				command.ExecuteNonQuery();

				command.CommandText = "DELETE FROM [Stack] WHERE [StackId] NOT IN (SELECT [StackId] FROM [DeviceConnection])";
				command.ExecuteNonQuery();

				command.CommandText = "DELETE FROM [DeviceEvent] WHERE [Time] < ?";
				command.ExecuteNonQuery();
			}
		}
	}
}
