/*
 * Describes one backup source: a GUID identity, a local number, its table template and a
 * connection opener.
 */
using System;
using System.Data;

namespace DbBackup
{
    internal interface IBackupProvider
    {
        Guid Identity { get; }
        int LocalId { get; }
        IBackupTemplate BackupTemplate { get; }

        IDbConnection OpenConnection();
    }
}
