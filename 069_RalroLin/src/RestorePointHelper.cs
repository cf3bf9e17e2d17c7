using System.IO;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;

/// <summary>
/// Takes device backups as restore points and reads them back.
/// </summary>
internal sealed class RestorePointHelper : IRestorePointHelper
{
	private readonly ConnectionFactory connectionFactory;

	private RestorePointHelper(ConnectionFactory connectionFactory)
	{
		this.connectionFactory = connectionFactory;
	}

	IUdTransaction IRestorePointHelper.Prepare(IUdContext context, string description, UdRestoreType type, int? sessionID)
	{
		return new DeviceBackupTransaction(context, connectionFactory.CreateConnection, description, type, sessionID);
	}

	void IRestorePointHelper.Commit(IUdTransaction preparedBackup, out int backupIdentifier)
	{
		((DeviceBackupTransaction)preparedBackup).SaveBackup(out backupIdentifier);
	}

	void IRestorePointHelper.Export(int deviceIdentifier, int backupIdentifier, Stream outputStream)
	{
		using (var connection = connectionFactory.CreateConnection())
		{
			DeviceBackupTransaction.CopyDecompressedBackup(connection, deviceIdentifier, backupIdentifier, outputStream);
		}
	}
}
