using System;
using System.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// One query the host runs on this plug-in's database: Execute opens a connection for the run, Run
/// does the work and gives the JSON answer; queries of other plug-ins go through the host's query
/// delegate.
/// </summary>
internal abstract class DatabaseCommandBase : IUdQueryRunner
{
    /// <summary>
    /// BatchQuery's statement around its list of asset parameters.
    /// </summary>
    protected const string CommandSetConnectedAssetsUsed = "SELECT AS_DB_ID, AS_MANUFACTURER FROM [af].[ASSETS] WHERE AS_ID IN (";
    protected const string CommandSetConnectedAssetsUsed2 = ")";

    private readonly IUdDbConnectionFactory dbFactory;
    private IDbConnection connection;
    private Func<Guid, Guid, string, string> query;

    protected DatabaseCommandBase(IUdDbConnectionFactory dbFactory)
    {
        this.dbFactory = dbFactory;
    }

    internal abstract string Run();

    protected IDbConnection GetDbConnection()
    {
        return connection;
    }

    /// <summary>
    /// Runs query <paramref name="id"/> of plug-in <paramref name="plugin"/> through the host.
    /// </summary>
    protected string RunQuery(Guid plugin, Guid id, string args)
    {
        return query(plugin, id, args);
    }

    string IUdQueryRunner.Execute(string databaseContext, Func<Guid, Guid, string, string> query)
    {
        this.query = query;
        using (connection = dbFactory.CreateConnection())
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            return Run();
        }
    }
}
