using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// Base of the plug-in's JSON queries (DeviceNameQuery, LookupQuery), written from them and joined
/// in the form of CDC4's DatabaseCommandBase (023): a runner answers one query on a connection of
/// its own, opened for the run.
/// </summary>
internal abstract class DbCommandBase : IUdQueryRunner
{
    private readonly IUdDbConnectionFactory connectionFactory;
    private IDbConnection connection;

    protected DbCommandBase(IUdDbConnectionFactory connectionFactory)
    {
        this.connectionFactory = connectionFactory;
    }

    internal abstract string QueryJson();

    protected IDbConnection GetConnection()
    {
        return connection;
    }

    string IUdQueryRunner.Execute(string databaseContext, Func<Guid, Guid, string, string> query)
    {
        using (connection = connectionFactory.CreateConnection())
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            return QueryJson();
        }
    }
}

/// <summary>
/// The plug-in's query table (registered with its container), joined in the form of CDC4's
/// QueryRunnerFactory (023). The ids the other plug-ins ask ZENBEZA's queries by are named
/// nowhere in the tree: the two below are written here.
/// </summary>
internal sealed class QueryFactory
{
    internal static readonly Guid DeviceNameQueryId = new Guid("5c6f1e0a-2f41-4d7e-9a3b-0e6c1d7a4b21");
    internal static readonly Guid LookupQueryId = new Guid("5c6f1e0a-2f41-4d7e-9a3b-0e6c1d7a4b22");

    private readonly IUdDbConnectionFactory dbFactory;

    /// <summary>
    /// Each entry builds a new runner per call; the JSON argument is checked by the runner.
    /// </summary>
    private readonly IDictionary<Guid, Func<IUdDbConnectionFactory, string, DbCommandBase>> runners =
        new Dictionary<Guid, Func<IUdDbConnectionFactory, string, DbCommandBase>>
        {
            { DeviceNameQueryId, (factory, json) => new DeviceNameQuery(factory, json) },
            { LookupQueryId, (factory, json) => new LookupQuery(factory, json) },
        };

    internal QueryFactory(IUdDbConnectionFactory dbFactory)
    {
        this.dbFactory = dbFactory;
    }

    /// <summary>
    /// An unknown id yields null.
    /// </summary>
    internal DbCommandBase CreateRunner(Guid id, string json)
    {
        Func<IUdDbConnectionFactory, string, DbCommandBase> create;
        return runners.TryGetValue(id, out create) ? create(dbFactory, json) : null;
    }
}

/// <summary>
/// The plug-in's IUdQueryActivator (as BraleNix's and CDC4's): hands each activation to the
/// query table.
/// </summary>
internal sealed class QueryActivator : IUdQueryActivator
{
    private readonly QueryFactory factory;

    internal QueryActivator(QueryFactory factory)
    {
        this.factory = factory;
    }

    IUdQueryRunner IUdQueryActivator.Activate(Guid id, string args)
    {
        return factory.CreateRunner(id, args);
    }
}
