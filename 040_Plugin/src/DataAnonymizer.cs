using System;
using System.Data;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// The plug-in's part of the host's data anonymisation (IUdManager.RunDataAnonymization), written
/// from its caller: like the other families' purges, the panel event rows older than the end date
/// are removed: the setup script's RawEventLog and the uploaded log's EVENT (which the log view reads).
/// </summary>
internal sealed class DataAnonymizer
{
    private readonly IUdDbConnectionFactory dbFactory;
    private readonly DateTime endDate;

    internal DataAnonymizer(IUdDbConnectionFactory dbFactory, DateTime endDate)
    {
        this.dbFactory = dbFactory;
        this.endDate = endDate;
    }

    internal void CreateAnonymizationReport()
    {
        using (IDbConnection connection = dbFactory.CreateConnection())
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = "DELETE FROM [RawEventLog] WHERE [EventTime] < @endDate";
            command.AddParameter("@endDate", DbType.DateTime).Value = endDate;
            command.ExecuteNonQuery();
            command.CommandText = "DELETE FROM [EVENT] WHERE [Time] < @endDate";
            command.ExecuteNonQuery();
        }
    }
}
