using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using UdPluginApi.Framework;

namespace DbBackup
{
    /// <summary>
    /// Empties one table of a provider before a restore; it counts the table's rows so the restore
    /// asks only when there is something to erase.
    /// </summary>
    internal class ClearTableTask : IBackupTask
    {
        private readonly IBackupProvider provider;
        private readonly string table;

        /// <summary>
        /// The table lives in the provider's own database, so it is reached through the provider's
        /// connection rather than the application's.
        /// </summary>
        internal ClearTableTask(IUdDbConnectionFactory appDbFactory, IBackupProvider provider, string table)
        {
            this.provider = provider;
            this.table = table;
        }

        Action IBackupTask.UpdateProgress { get; set; }

        Task IBackupTask.Backup(TextWriter writer) => throw new NotImplementedException();

        bool IBackupTask.Probe(string headerLine) => throw new NotImplementedException();

        Task IBackupTask.Restore(IKeyTranslators translators, TextReader reader, bool dry) => throw new NotImplementedException();

        long IBackupTask.Amount()
        {
            using (IDbConnection connection = provider.OpenConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = $"SELECT COUNT(*) FROM {table}";
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        void IBackupTask.Clear()
        {
            using (IDbConnection connection = provider.OpenConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = $"DELETE FROM {table}";
                command.ExecuteNonQuery();
            }
        }
    }
}
