using System;
using System.Data;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// Removes the event history older than a date (data anonymization).
/// </summary>
internal sealed class HistoryPurger
{
    private readonly IUdDbConnectionFactory _connection;
    private readonly DateTime _eventTime;

    internal HistoryPurger(IUdDbConnectionFactory factory, DateTime eventTime)
    {
        this._connection = factory;
        this._eventTime = eventTime;
    }

    internal void DeleteOldRecords()
    {
        using (var connection = this._connection.CreateConnection())
        using (var command = connection.CreateCommand())
        {
            command.AddParameter("eventTime", DbType.DateTime).Value = this._eventTime;
            command.CommandText = "DELETE FROM gk_evts WHERE evt_date < @eventTime";
            command.ExecuteNonQuery();
        }
    }
}
