using System;
using System.Data;
using DatabaseProvider;

namespace DbBackup
{
    /// <summary>
    /// One table of a provider's backup template, written and read as a table section.
    /// </summary>
    internal class TransferTask<T> : DatabaseTable
    {
        internal TransferTask(Func<IDbConnection, string, ITableSchemaInfo> schemaFactory, IBackupProvider provider, string table)
            : base(schemaFactory, provider, table)
        {
        }
    }
}
