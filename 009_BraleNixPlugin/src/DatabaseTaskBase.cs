using System;
using System.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// Base of the plug-in's database tasks (the anonymizations ConnectionFactoryResolver hands out, ReportQuery,
/// PanelFilesTask), written from them in the form of ZENBEZA's DbCommandBase (040) and CDC4's DatabaseCommandBase
/// (023): a task runs on a connection of its own, opened for the run; queries of other plug-ins go through the
/// host's query delegate.
/// </summary>
internal abstract class DatabaseTaskBase : IUdQueryRunner
{
    private readonly IUdDbConnectionFactory connectionFactory;
    private IDbConnection connection;
    private Func<Guid, Guid, string, string> query;

    protected DatabaseTaskBase(IUdDbConnectionFactory connectionFactory)
    {
        this.connectionFactory = connectionFactory;
    }

    /// <summary>
    /// The task's work and its JSON answer; a report task answers with its report.
    /// </summary>
    internal virtual string Execute()
    {
        return this.BuildReport();
    }

    /// <summary>
    /// The report of a report task (ReportQuery); a task that does its work in Execute has none.
    /// </summary>
    internal virtual string BuildReport()
    {
        return null;
    }

    /// <summary>
    /// The connection opened for the run.
    /// </summary>
    protected IDbConnection GetConnection()
    {
        return this.connection;
    }

    /// <summary>
    /// Runs query <paramref name="id"/> of plug-in <paramref name="plugin"/> through the host.
    /// </summary>
    protected string RunQuery(Guid plugin, Guid id, string args)
    {
        return this.query(plugin, id, args);
    }

    string IUdQueryRunner.Execute(string databaseContext, Func<Guid, Guid, string, string> query)
    {
        this.query = query;
        using (this.connection = this.connectionFactory.CreateConnection())
        {
            if (this.connection.State != ConnectionState.Open)
                this.connection.Open();
            return this.Execute();
        }
    }
}
