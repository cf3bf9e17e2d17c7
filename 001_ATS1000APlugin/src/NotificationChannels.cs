/*
 * Supplies notification channels and message formatting through PanelUrlResolver, and runs a
 * parameterised two-statement database job. Both classes receive a connection factory;
 * NotificationChannels wraps it in a lambda before handing it to the resolver.
 */
using System;
using System.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal sealed class NotificationChannels : IUdSmartNotyficationChannels
{
    readonly IUdDbConnectionFactory _connectionFactory;

    internal NotificationChannels(IUdDbConnectionFactory connectionFactory) => this._connectionFactory = connectionFactory;

    string IUdSmartNotyficationChannels.FormatMessage(Uri url, string message) => PanelUrlResolver.GetVersionIfMatchingUrl(url, message);

    /// <summary>
    /// The channels are the firmware-update addresses PanelUrlResolver reads over the plug-in's own
    /// connection; the host's connection context is not used.
    /// </summary>
    System.Collections.Generic.IEnumerable<Uri> IUdSmartNotyficationChannels.GetChannels(string databaseConnectionContext) => new PanelUrlResolver(() => this._connectionFactory.CreateConnection()).EnumerateUrls();
}

internal sealed class CleanupJob
{
    readonly IUdDbConnectionFactory _connectionFactory;

    readonly DateTime _expiryDate;

    internal CleanupJob(IUdDbConnectionFactory connectionFactory, DateTime expiryDate)
    {
        this._connectionFactory = connectionFactory;
        this._expiryDate = expiryDate;
    }

    internal void DeleteExpiredRows()
    {
        using (var connection = this._connectionFactory.CreateConnection())
        using (var command = connection.CreateCommand())
        {
            // The parameter is added once and stays bound when CommandText is replaced, so both
            // statements run with the same expiry date on one command and connection. They execute
            // in sequence with no transaction opened around them.
            command.AddParameter(ResourceKeys.rb(1258783472), DbType.DateTime).Value = this._expiryDate;
            command.CommandText = ResourceKeys.rb(1258783457);
            command.ExecuteNonQuery();
            command.CommandText = ResourceKeys.rb(1258783574);
            command.ExecuteNonQuery();
        }
    }
}
