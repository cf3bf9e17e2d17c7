using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text;
using RalroLin.Api;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// The session of the running application, kept in the application database (SYS_SESSION) so that
/// every program sees the others: its identifier is the row's, taken when it is first asked for
/// (the database is ready by then), and the row goes, with the session's panel locks, when it ends.
/// </summary>
internal sealed class ApplicationSession : IApplicationSession
{
	private readonly SessionType sessionType;

	private readonly IUdDbConnectionFactory connectionFactory;

	private readonly object gate = new object();

	private int? sessionIdentifier;

	private volatile bool ended;

	private ApplicationSession(IAppType appType, IUdDbConnectionFactory connectionFactory) : this(appType.Type, connectionFactory)
	{
	}

	private ApplicationSession(SessionType sessionType, IUdDbConnectionFactory connectionFactory)
	{
		this.sessionType = sessionType;
		this.connectionFactory = connectionFactory;
	}

	SessionType IApplicationSession.SessionType => sessionType;

	int IApplicationSession.SessionIdentifier => Identifier;

	/// <summary>
	/// A checksum of the table's rows, which changes when a row is added, removed or changed.
	/// </summary>
	int IApplicationSession.GetTableChecksum(string tableName)
	{
		int checksum = 0;
		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "SELECT * FROM [" + tableName + "]";
			using (IDataReader reader = command.ExecuteReader())
			{
				var row = new StringBuilder();
				while (reader.Read())
				{
					row.Clear();
					for (int i = 0; i < reader.FieldCount; i++)
					{
						row.Append(reader.GetValue(i)).Append('\u0001');
					}
					unchecked { checksum += row.ToString().GetHashCode(); }
				}
			}
		}
		return checksum;
	}

	IApplicationSession IApplicationSession.StartNew(SessionType type)
	{
		return new ApplicationSession(type, connectionFactory);
	}

	/// <summary>
	/// The session lives while its row does; false too when the database can't be reached.
	/// </summary>
	bool IApplicationSession.KeepAlive()
	{
		if (ended)
		{
			return false;
		}
		try
		{
			return Owner(Identifier) != null;
		}
		catch (DbException)
		{
			return false;
		}
	}

	/// <summary>
	/// Frees the session's panel locks and removes its row.
	/// </summary>
	void IApplicationSession.End()
	{
		if (ended)
		{
			return;
		}
		ended = true;
		int? identifier;
		lock (gate) identifier = sessionIdentifier;
		if (identifier == null)
		{
			return;
		}
		using (IDbConnection connection = connectionFactory.CreateConnection())
		{
			foreach (string sql in new[] { "DELETE FROM [SYS_DEVICE_WRITER] WHERE [OWNER_ID] = @ID", "DELETE FROM [SYS_SESSION] WHERE [ID] = @ID" })
			{
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;
					command.AddParameter("@ID", DbType.Int32).Value = identifier.Value;
					command.ExecuteNonQuery();
				}
			}
		}
	}

	/// <summary>
	/// The panels locked by other sessions: the operator holding each, and the panel's name.
	/// </summary>
	IDictionary<int, IOwnerPanel> IApplicationSession.GetOccupiedPanelsList()
	{
		var panels = new Dictionary<int, IOwnerPanel>();
		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "SELECT W.[DEVICE_ID], W.[OWNER_NAME], D.[DISPLAYED_NAME] FROM [SYS_DEVICE_WRITER] W LEFT OUTER JOIN $DEVICES$ D ON D.[ID] = W.[DEVICE_ID] WHERE W.[OWNER_ID] <> @ID";
			command.AddParameter("@ID", DbType.Int32).Value = Identifier;
			using (IDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					panels[reader.GetInt32(0)] = new PanelInfo(reader.IsDBNull(1) ? null : reader.GetString(1), reader.IsDBNull(2) ? null : reader.GetString(2));
				}
			}
		}
		return panels;
	}

	/// <summary>
	/// A session is alive while its row is there and, on this computer, its process runs.
	/// </summary>
	bool IApplicationSessionStatus.IsSessionAlive(int sessionId)
	{
		Tuple<string, int> owner = Owner(sessionId);
		if (owner == null)
		{
			return false;
		}
		if (!string.Equals(owner.Item1, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}
		try
		{
			return !Process.GetProcessById(owner.Item2).HasExited;
		}
		catch (ArgumentException)
		{
			return false;
		}
	}

	/// <summary>
	/// The session's identifier: its row is added when it is first asked for.
	/// </summary>
	private int Identifier
	{
		get
		{
			lock (gate)
			{
				if (sessionIdentifier == null)
				{
					sessionIdentifier = Register();
				}
				return sessionIdentifier.Value;
			}
		}
	}

	private int Register()
	{
		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "INSERT INTO [SYS_SESSION] ([TYPE], [PC_ID], [PROCESS_ID]) OUTPUT INSERTED.[ID] VALUES (@TYPE, @PC_ID, @PROCESS_ID)";
			command.AddParameter("@TYPE", DbType.Int32).Value = (int)sessionType;
			command.AddParameter("@PC_ID", DbType.String).Value = Environment.MachineName;
			command.AddParameter("@PROCESS_ID", DbType.Int32).Value = Process.GetCurrentProcess().Id;
			return Convert.ToInt32(command.ExecuteScalar());
		}
	}

	/// <summary>
	/// The computer and process of a session, or null when it has no row.
	/// </summary>
	private Tuple<string, int> Owner(int sessionId)
	{
		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "SELECT [PC_ID], [PROCESS_ID] FROM [SYS_SESSION] WHERE [ID] = @ID";
			command.AddParameter("@ID", DbType.Int32).Value = sessionId;
			using (IDataReader reader = command.ExecuteReader())
			{
				return reader.Read() ? Tuple.Create(reader.GetString(0), reader.GetInt32(1)) : null;
			}
		}
	}
}
