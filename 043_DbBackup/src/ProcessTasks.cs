/*
 * Builds lazy sequences of backup tasks from the model number, licence limits, application
 * connection factory, schema factory and providers stored at construction. Header tasks come from
 * fixed types. Clear and transfer tasks are made for each provider, and for each table its
 * template names, in provider order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LicensingModels;
using UdPluginApi.Framework;

namespace DbBackup
{
    internal class ProcessTasks
    {
        /// <summary>
        /// Given an open connection and a table name, returns that table's schema; the devices task
        /// and every transfer task receive it.
        /// </summary>
        private readonly Func<System.Data.IDbConnection, string, DatabaseProvider.ITableSchemaInfo> schemaFactory;
        private readonly int model;
        private readonly IModelLimits licenseLimits;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IEnumerable<IBackupProvider> backupProviders;

        internal ProcessTasks(Func<System.Data.IDbConnection, string, DatabaseProvider.ITableSchemaInfo> schemaFactory, int model, IModelLimits licenseLimits, IUdDbConnectionFactory appDbFactory, IEnumerable<IBackupProvider> backupProviders)
        {
            this.schemaFactory = schemaFactory;
            this.model = model;
            this.licenseLimits = licenseLimits;
            this.appDbFactory = appDbFactory;
            this.backupProviders = backupProviders;
        }

        /// <summary>
        /// Header tasks always come before transfer tasks.
        /// </summary>
        internal IEnumerable<IBackupTask> BackupTasks() => HeaderTasks().Concat(TransferTasks());

        /// <summary>
        /// Model and licence first; then the plug-ins, groups and devices, whose key translations
        /// the tables after them use.
        /// </summary>
        internal IEnumerable<IBackupTask> HeaderTasks()
        {
            yield return new DatabaseModel(model);
            yield return new DatabaseLicense(licenseLimits);
            // Gets the factory method rather than a connection, so the task decides when to open
            // one.
            yield return new DatabasePlugins(appDbFactory.CreateConnection, backupProviders);
            yield return new DatabaseGroups(appDbFactory.CreateConnection);
            yield return new DatabaseDevices(schemaFactory, appDbFactory.CreateConnection);
        }

        internal IEnumerable<IBackupTask> ClearTasks()
        {
            // Runs only when enumerated, so each enumeration reads the templates' table lists
            // again. With no providers or no clear tables, the sequence is empty.
            foreach (IBackupProvider provider in backupProviders)
                foreach (string table in provider.BackupTemplate.GetClearTables())
                    yield return new ClearTableTask(appDbFactory, provider, table);

            yield break;
        }

        internal IEnumerable<IBackupTask> TransferTasks()
        {
            foreach (IBackupProvider provider in backupProviders)
                foreach (string table in provider.BackupTemplate.GetBackupTables())
                    yield return new TransferTask<dynamic>(schemaFactory, provider, table);
        }
    }
}
