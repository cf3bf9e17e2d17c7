/*
 * Templates check support for a version string, list the tables a provider clears and backs up,
 * and give each table's identity and column references. IBackupProviders enumerates the providers.
 */
using System.Collections.Generic;

namespace DbBackup
{
    internal interface IBackupTemplate
    {
        string DevicesKeyName { get; }
        bool IsSupported(string version);
        IEnumerable<string> GetClearTables();
        IEnumerable<string> GetBackupTables();
        string GetTableIdentity(string table);
        string GetColumnReference(string table, string column);
        bool IsSoftColumnReference(string table, string column);
    }

    internal interface IBackupProviders
    {
        IEnumerable<IBackupProvider> GetBackupProviders();
    }
}
