using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalroLin.Api;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// Keeps the device locks of every session of the application in the application database
/// (SYS_DEVICE_WRITER, a row a locked device); this application's own locks are those of its session.
/// </summary>
internal sealed class DeviceLocker : IDeviceLocker
{
	private readonly IUdDbConnectionFactory connectionFactory;

	private readonly IApplicationSession session;

	// The devices this locker has locked and not released since.
	private readonly HashSet<int> locked = new HashSet<int>();

	private DeviceLocker(IUdDbConnectionFactory connectionFactory, IApplicationSession session)
	{
		this.connectionFactory = connectionFactory;
		this.session = session;
	}

	/// <summary>
	/// Available when no session holds the device, the given one does, or its holder has ended.
	/// </summary>
	bool IDeviceLocker.IsDeviceAvailable(int deviceIdentifier, int sessionIdentifier)
	{
		int? owner = Owner(deviceIdentifier);
		return owner == null || owner == sessionIdentifier || !session.IsSessionAlive(owner.Value);
	}

	/// <summary>
	/// Takes a free device, or one whose holder has ended; a device the session already holds stays
	/// locked. Another live session's lock is refused.
	/// </summary>
	bool IDeviceLocker.LockDevice(IApplicationSession appSession, EditLevel level, int deviceId, string operatorName, string PcID)
	{
		object[] values = { "@DEVICE", deviceId, "@LEVEL", (int)level, "@OWNER_ID", appSession.SessionIdentifier, "@OWNER_NAME", operatorName, "@PC_ID", PcID };
		if (Execute("INSERT INTO [SYS_DEVICE_WRITER] ([DEVICE_ID], [LEVEL], [OWNER_ID], [OWNER_NAME], [PC_ID]) " +
		            "SELECT @DEVICE, @LEVEL, @OWNER_ID, @OWNER_NAME, @PC_ID WHERE NOT EXISTS (SELECT * FROM [SYS_DEVICE_WRITER] WHERE [DEVICE_ID] = @DEVICE)", values) == 1)
		{
			return Held(deviceId);
		}
		int? owner = Owner(deviceId);
		if (owner == null)
		{
			// Released since the insert: try again.
			return ((IDeviceLocker)this).LockDevice(appSession, level, deviceId, operatorName, PcID);
		}
		if (owner == appSession.SessionIdentifier)
		{
			return Held(deviceId);
		}
		if (appSession.IsSessionAlive(owner.Value))
		{
			return false;
		}
		// The WHERE repeats the holder just read, so of two sessions taking over the row one wins.
		return Execute("UPDATE [SYS_DEVICE_WRITER] SET [LEVEL] = @LEVEL, [OWNER_ID] = @OWNER_ID, [OWNER_NAME] = @OWNER_NAME, [PC_ID] = @PC_ID, [RELEASE] = 0 " +
		               "WHERE [DEVICE_ID] = @DEVICE AND [OWNER_ID] = @OLD_OWNER", values.Concat(new object[] { "@OLD_OWNER", owner.Value }).ToArray()) == 1 && Held(deviceId);
	}

	/// <summary>
	/// Notes a device this locker has locked; answers true.
	/// </summary>
	private bool Held(int deviceId)
	{
		lock (locked)
		{
			locked.Add(deviceId);
		}
		return true;
	}

	/// <summary>
	/// Releases the device when this application's session holds it.
	/// </summary>
	bool IDeviceLocker.ReleaseDevice(int deviceId)
	{
		lock (locked)
		{
			locked.Remove(deviceId);
		}
		return Execute("DELETE FROM [SYS_DEVICE_WRITER] WHERE [DEVICE_ID] = @DEVICE AND [OWNER_ID] = @OWNER_ID", "@DEVICE", deviceId, "@OWNER_ID", session.SessionIdentifier) == 1;
	}

	/// <summary>
	/// Devices this locker has locked are released when they were marked to be released (the
	/// monitor's Release) or their lock was lost (freed, or taken by another session); a device
	/// opened without a lock (read-only) is kept.
	/// </summary>
	IEnumerable<int> IDeviceLocker.SelectDevicesToBeReleased(IEnumerable<int> deviceIdentifiers)
	{
		var kept = new HashSet<int>();
		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "SELECT [DEVICE_ID] FROM [SYS_DEVICE_WRITER] WHERE [OWNER_ID] = @OWNER_ID AND [RELEASE] = 0";
			command.AddParameter("@OWNER_ID", DbType.Int32).Value = session.SessionIdentifier;
			using (IDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					kept.Add(reader.GetInt32(0));
				}
			}
		}
		lock (locked)
		{
			return deviceIdentifiers.Where(deviceIdentifier => locked.Contains(deviceIdentifier) && !kept.Contains(deviceIdentifier)).ToList();
		}
	}

	/// <summary>
	/// Marks the device so that its holder releases it; a lock whose holder has ended is freed at once.
	/// </summary>
	void IDeviceLocker.MarkDeviceToBeReleased(int deviceIdentifier)
	{
		int? owner = Owner(deviceIdentifier);
		if (owner == null)
		{
			return;
		}
		if (session.IsSessionAlive(owner.Value))
		{
			Execute("UPDATE [SYS_DEVICE_WRITER] SET [RELEASE] = 1 WHERE [DEVICE_ID] = @DEVICE", "@DEVICE", deviceIdentifier);
		}
		else
		{
			Execute("DELETE FROM [SYS_DEVICE_WRITER] WHERE [DEVICE_ID] = @DEVICE AND [OWNER_ID] = @OWNER_ID", "@DEVICE", deviceIdentifier, "@OWNER_ID", owner.Value);
		}
	}

	string IDeviceLocker.GetOperatorName(int deviceIdentifier)
	{
		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "SELECT [OWNER_NAME] FROM [SYS_DEVICE_WRITER] WHERE [DEVICE_ID] = @DEVICE";
			command.AddParameter("@DEVICE", DbType.Int32).Value = deviceIdentifier;
			return command.ExecuteScalar() as string ?? string.Empty;
		}
	}

	bool IDeviceLocker.IsDeviceLocked(int deviceIdentifier)
	{
		return Owner(deviceIdentifier) != null;
	}

	/// <summary>
	/// The session holding the device, or null when it is free.
	/// </summary>
	private int? Owner(int deviceIdentifier)
	{
		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "SELECT [OWNER_ID] FROM [SYS_DEVICE_WRITER] WHERE [DEVICE_ID] = @DEVICE";
			command.AddParameter("@DEVICE", DbType.Int32).Value = deviceIdentifier;
			object owner = command.ExecuteScalar();
			return owner == null || owner is DBNull ? (int?)null : Convert.ToInt32(owner);
		}
	}

	/// <summary>
	/// Runs a statement with its parameters (name, value, …) and answers the rows it changed.
	/// </summary>
	private int Execute(string sql, params object[] parameters)
	{
		using (IDbConnection connection = connectionFactory.CreateConnection())
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = sql;
			for (int i = 0; i < parameters.Length; i += 2)
			{
				command.AddParameter((string)parameters[i], parameters[i + 1] is string ? DbType.String : DbType.Int32).Value = parameters[i + 1] ?? DBNull.Value;
			}
			return command.ExecuteNonQuery();
		}
	}
}
