/*
 * Backend for the standalone downloader type, built on a SQL Server connection string. It keeps
 * only the settings, the bracketed catalog name and a clock. Each operation builds a new helper
 * object and hands it ConnectDatabase as the factory for retried connections. Every member is an
 * explicit interface implementation, so it is reachable only through IProviderBackend.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DatabaseProvider;

sealed class StandaloneDbProvider : MarshalByRefObject, IProviderBackend
{
    readonly ConnectionStringSettings m_connection;
    readonly string m_parameterDBName;
    readonly ServerClock m_currentDateTimeEvaluator;

    internal StandaloneDbProvider(ConnectionStringSettings connection)
    {
        m_connection = connection;
        // Takes the Initial Catalog from the connection string and wraps it in brackets, so
        // "Initial Catalog=Sales" yields "[Sales]". A connection string the builder cannot parse
        // makes construction throw.
        m_parameterDBName = $@"[{new SqlConnectionStringBuilder(connection.ConnectionString).InitialCatalog}]";
        m_currentDateTimeEvaluator = new ServerClock(ConnectDatabase);
    }

    /// <summary>
    /// The yield order matters. The placeholder helpers replace pairs in this sequence, and
    /// ParseName returns on the first exact match.
    /// </summary>
    IEnumerable<KeyValuePair<string, string>> IProviderBackend.EnumParameterDBName()
    {
        yield return new KeyValuePair<string, string>(@"[]", m_parameterDBName);
        yield return new KeyValuePair<string, string>("utlAutoSrvRec", "dbo.utlAutoSrvRec");
        yield return new KeyValuePair<string, string>("$DEVICES$", "[UD].[DEVICES]");
        yield return new KeyValuePair<string, string>("$PLUGINS$", "[UD].[PLUGINS]");
    }

    DownloaderTypeDB IProviderBackend.GetDownloaderTypeDB() => DownloaderTypeDB.ATSStandalone;

    ITableSchemaInfo IProviderBackend.GetSchemaForTable(IDbConnection connection, string tableName) => TableSchemaInfo.Load(this, connection, tableName);

    /// <summary>
    /// Each call opens a new connection with retries and wraps it together with the caller's
    /// context.
    /// </summary>
    IDbConnection IProviderBackend.GetDbConnection(string context) => new ProtectedConnection(this, context, ConnectDatabase());

    Version IProviderBackend.GetPluginVersion(Guid context) => ComposeTable().CiPluginVersion(context);

    string IProviderBackend.GetApplicationContext(Guid context) => ComposeTable().CiAppTypeUID(context);

    DateTime IProviderBackend.GetDBCurrentDateTime() => m_currentDateTimeEvaluator.EvalGSYSDATETIME();


    /// <summary>
    /// The reported ID is whatever CountSessions returns on a freshly built session repository.
    /// </summary>
    int IProviderBackend.GetLastLogID() => ComposeSessionRepository().CountSessions();

    IEnumerable<Tuple<long, DateTime, SessionType, string>> IProviderBackend.GetLastLogs(int maxCount) => ComposeSessionRepository().GetRecentSessions(maxCount);

    void IProviderBackend.WriteToLog(string text, byte applicationType) => ComposeSessionRepository().UpdateSessionState(text, applicationType);

    /// <summary>
    /// The lambda casts to IProviderBackend because explicit implementations cannot be called
    /// through this directly. The catalog therefore receives wrapped connections from
    /// GetDbConnection, carrying the same context.
    /// </summary>
    string IProviderBackend.GetDatabaseUID(string context) => new DatabaseCatalog(new Func<IDbConnection>(() => ((IProviderBackend)this).GetDbConnection(context))).Uid();

    string IProviderBackend.GetInformativeConnectionString(string connectionString) => new ConnectionStringFormatter(connectionString).ToString();

    /// <summary>
    /// Throws the last error once every retry has failed.
    /// </summary>
    DbConnection ConnectDatabase() => DbExtensions.OpenWithRetry(m_connection);

    /// <summary>
    /// Each call creates a new store for the PluginVersions table. No instance is cached between
    /// calls.
    /// </summary>
    MetadataStore ComposeTable() => new MetadataStore(ConnectDatabase, "PluginVersions");

    SessionRepository ComposeSessionRepository() => new SessionRepository(ConnectDatabase, "Sessions");
}
