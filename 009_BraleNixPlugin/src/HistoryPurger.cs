using System;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// Provides a means to delete old records from the database.
/// </summary>
internal sealed class HistoryPurger
{
    private readonly IUdDbConnectionFactory _connection;
    private readonly DateTime _eventTime;

    /// <summary>
    /// Initializes a new instance of the <see cref="HistoryPurger"/> class.
    /// </summary>
    /// <param name="factory">The factory creating connections to the database.</param>
    /// <param name="eventTime">The point in time passed to the delete statements.</param>
    internal HistoryPurger(IUdDbConnectionFactory factory, DateTime eventTime)
    {
        this._connection = factory;
        this._eventTime = eventTime;
    }

    /// <summary>
    /// Deletes old records from the database.
    /// </summary>
    internal void DeleteOldRecords()
    {
        using (var connection = this._connection.CreateConnection())
        {
            using (var command = connection.CreateCommand())
            {
                // The three statements share one command and its single date parameter.
                var eventTimeParameter = command.AddParameter(StringDecoder.Decode(-721620812), System.Data.DbType.DateTime);
                eventTimeParameter.Value = this._eventTime;
                // The statements run in order without a transaction, so a failure part way leaves
                // the earlier deletes applied.
                command.CommandText = StringDecoder.Decode(-721620827);
                command.ExecuteNonQuery();

                command.CommandText = StringDecoder.Decode(-721620138);
                command.ExecuteNonQuery();

                command.CommandText = StringDecoder.Decode(-721620471);
                command.ExecuteNonQuery();
            }
        }
    }
}
