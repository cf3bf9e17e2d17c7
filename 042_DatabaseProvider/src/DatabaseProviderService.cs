/*
 * Adapts one SQL Server connection-string setting to the IProviderBackend interface. Each
 * interface member either returns a fixed value or builds a short-lived helper (ServerClock,
 * MetadataStore, SessionRepository, DatabaseCatalog) around a connection factory and delegates to
 * it. Connections come from CreateSqlConnection, which opens a new one for every request, so
 * helpers never share a connection between calls. The members are explicit interface
 * implementations and are reachable only through an IProviderBackend reference. MarshalByRefObject
 * lets callers in another application domain use the instance through a proxy.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DatabaseProvider;

internal sealed partial class DatabaseProviderService : MarshalByRefObject, IProviderBackend
{
	private readonly ConnectionStringSettings m_Settings;
	private readonly string m_InitialCatalog;
	private readonly ServerClock m_Timestamp;

	internal DatabaseProviderService(ConnectionStringSettings settings)
	{
		m_Settings = settings;

		var sqlBuilder = new SqlConnectionStringBuilder(settings.ConnectionString);
		// Bracket-quotes the catalog once at construction, so an InitialCatalog of School becomes
		// [School].
		m_InitialCatalog = "[" + sqlBuilder.InitialCatalog + "]";

		// The clock is created once and kept for the service's lifetime, unlike the per-call
		// helpers below; it receives the factory, not a connection.
		m_Timestamp = new ServerClock(CreateSqlConnection);
	}

	IEnumerable<KeyValuePair<string, string>> IProviderBackend.CreationQueries
	{
		get
		{
			// Yields exactly two pairs each time the sequence is enumerated; the first carries the
			// bracketed catalog from the constructor.
			yield return new KeyValuePair<string, string>("I_su_db", m_InitialCatalog);
			yield return new KeyValuePair<string, string>("I_su_tanulok", "dbo.Tanulok");
		}
	}

	DownloaderTypeDB IProviderBackend.DownloaderTypeDB
	{
		get { return DownloaderTypeDB.ATSMultiuser; }
	}

	ITableSchemaInfo IProviderBackend.GetTableSchemaInfo(IDbConnection connection, string tableName)
	{
		return TableSchemaInfo.Load(this, connection, tableName);
	}

	IDbConnection IProviderBackend.CreateConnection(string uuid)
	{
		// Each call wraps a newly opened connection together with this service and the caller's
		// uuid.
		return new ConnectionWrapper(this, uuid, CreateSqlConnection());
	}

	Version IProviderBackend.GetFeladatVersion(Guid kategoriaId)
	{
		return CreateMetadataStore().GetFeladatVersion(kategoriaId);
	}

	string IProviderBackend.GetFeladatScript(Guid kategoriaId)
	{
		return CreateMetadataStore().GetFeladatScript(kategoriaId);
	}

	DateTime IProviderBackend.GetDbTimestamp()
	{
		return m_Timestamp.GetDbTimestamp();
	}

	int IProviderBackend.GetLastServiceappSessionStatus()
	{
		// Returns the row count of dbo.ServiceappSessions, or -1 when the query fails.
		return CreateSessionRepository().CountSessions();
	}

	IEnumerable<Tuple<long, DateTime, SessionType, string>> IProviderBackend.GetServiceappSessions(int limit)
	{
		return CreateSessionRepository().GetRecentSessions(limit);
	}

	void IProviderBackend.AddServiceappSession(string work, byte type)
	{
		// Inserts a row only when no row with the same work and type exists yet.
		CreateSessionRepository().UpdateSessionState(work, type);
	}

	string IProviderBackend.ExpandSystemVariable(string connectionString)
	{
		// The lambda delays opening until DatabaseCatalog asks for a connection, and it uses the
		// passed string rather than m_Settings.
		return new DatabaseCatalog(() => CreateSqlConnection(connectionString)).GetValue();
	}

	string IProviderBackend.GetTableColumns(string tableName)
	{
		return new ConnectionStringFormatter(tableName).ToString();
	}

	private DbConnection CreateSqlConnection()
	{
		// Every call returns a new open connection, and the caller owns and must dispose it.
		return DbExtensions.OpenWithRetry(m_Settings);
	}

	private MetadataStore CreateMetadataStore()
	{
		return new MetadataStore(CreateSqlConnection, "dbo.Feladat");
	}

	private SessionRepository CreateSessionRepository()
	{
		return new SessionRepository(CreateSqlConnection, "dbo.ServiceappSessions");
	}
}
