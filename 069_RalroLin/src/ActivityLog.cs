using System;
using System.Data;
using RalroLin.Api;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// Stores activity events in the activity log table.
/// </summary>
internal sealed class ActivityLog : IActivityLogger
{
	private readonly IUdDbConnectionFactory connectionFactory;

	private ActivityLog(IUdDbConnectionFactory connectionFactory)
	{
		this.connectionFactory = connectionFactory;
	}

	void IActivityLogger.StoreEvent(ActivityEvent @event)
	{
		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "INSERT INTO actlog (EVENT_DATE, SOURCE_NAME, ORIGINATOR_USER_NAME, DATA_1, DATA_2) VALUES (@EventDate, @SourceName, @OriginatorUserName, @Data1, @Data2)";
			command.AddParameter("@EventDate", DbType.DateTime).Value = @event.Timestamp == default(DateTime) ? DateTime.Now : @event.Timestamp;
			command.AddParameter("@SourceName", DbType.String, 50).Value = (object)@event.PcId ?? DBNull.Value;
			command.AddParameter("@OriginatorUserName", DbType.String, 50).Value = (object)@event.OperatorName ?? DBNull.Value;
			command.AddParameter("@Data1", DbType.String).Value = @event.ActionType.ToString();
			command.AddParameter("@Data2", DbType.String).Value = (object)@event.DeviceName ?? DBNull.Value;
			command.ExecuteNonQuery();
		}
	}
}
