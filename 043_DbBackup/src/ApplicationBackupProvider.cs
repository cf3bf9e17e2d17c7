/*
 * Exposes the application's own database as a backup source. Identity comes from
 * Program.ApplicationPlugin and the local id is fixed at 0. The template is loaded once at
 * construction, and each OpenConnection call asks the injected factory for a connection.
 */
using System;
using System.Data;
using UdPluginApi.Framework;

namespace DbBackup
{
    /// <summary>Backup provider for the application itself.</summary>
    internal class ApplicationBackupProvider : IBackupProvider
    {
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IBackupTemplate backupTemplate;

        internal ApplicationBackupProvider(IUdDbConnectionFactory appDbFactory)
        {
            this.appDbFactory = appDbFactory;
            // Loaded eagerly, so a missing embedded resource or a malformed template makes this
            // constructor throw, rather than a later backup.
            this.backupTemplate = BackupTemplate.LoadApplicationTemplate();
        }

        Guid IBackupProvider.Identity
        {
            get
            {
                return Program.ApplicationPlugin;
            }
        }

        int IBackupProvider.LocalId
        {
            get
            {
                return 0;
            }
        }

        IBackupTemplate IBackupProvider.BackupTemplate
        {
            get
            {
                return backupTemplate;
            }
        }

        IDbConnection IBackupProvider.OpenConnection()
        {
            // Returns a connection from the factory on every call; nothing here keeps a reference
            // to it.
            return appDbFactory.CreateConnection();
        }
    }
}
