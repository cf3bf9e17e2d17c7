/*
 * Resolves a numeric connection id, read from JSON, to a connection name in the database, then
 * queries two sources with that name at the same time. Run returns null when no usable name is
 * found. Otherwise it passes the name to both source queries as a JSON string, and the first
 * source's result wins unless it is null.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.Threading.Tasks;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

internal sealed partial class ConnectionIdQuery : DatabaseCommandBase
{
    private readonly int connectionId;

    public ConnectionIdQuery(IUdDbConnectionFactory dbFactory, string jsonValue)
        : base(dbFactory)
    {
        connectionId = JsonConvert.DeserializeObject<int>(jsonValue);
    }

    private static readonly Guid firstQueryId = new Guid(ResourceStrings.GetString(-549369418));
    private static readonly Guid secondQueryId = new Guid(ResourceStrings.GetString(-549369763));
    private static readonly Guid thirdQueryId = new Guid(ResourceStrings.GetString(-549369760));
    private static readonly Guid fourthQueryId = new Guid(ResourceStrings.GetString(-549369801));

    internal override string Run()
    {
        var connectionName = ReadConnectionName();
        if (string.IsNullOrWhiteSpace(connectionName))
        {
            return null;
        }

        var serializedName = JsonConvert.SerializeObject(connectionName);
        var firstTask = Task.Run(() => QueryFirstSource(serializedName));
        var secondTask = Task.Run(() => QuerySecondSource(serializedName));
        // Both tasks are awaited even when the first finishes with a result, so an exception from
        // either one surfaces here as an AggregateException.
        Task.WaitAll(firstTask, secondTask);
        return firstTask.Result ?? secondTask.Result;
    }

    private string ReadConnectionName()
    {
        using (var command = GetDbConnection().CreateCommand())
        {
            command.CommandText = ResourceStrings.GetString(-549369638);
            command.AddParameter(ResourceStrings.GetString(-549371059), DbType.Int32).Value = connectionId;
            var value = command.ExecuteScalar();
            // A missing row and a database NULL both map to null, which Run treats as no name.
            return value != null && value != DBNull.Value ? value.ToString() : null;
        }
    }
}
