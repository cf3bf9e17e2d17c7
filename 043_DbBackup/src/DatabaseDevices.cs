/*
 * Specializes DatabaseTable for the devices table. It passes the base a nested provider that also
 * serves as its own template, plus the name "$DEVICES$". It reports the shared devices key as its
 * translation name. The nested provider supplies connections from the injected factory, an empty
 * Guid identity, the key name DEVICES, the identity column ID for every table, and one hard
 * reference from column TYPE. Members it does not support throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseProvider;

namespace DbBackup
{
    /// <summary>Backup table for the Devices table.</summary>
    internal class DatabaseDevices : DatabaseTable
    {
        /// <summary>Constructor.</summary>
        /// <param name="schemaFactory">Table schema factory.</param>
        /// <param name="connectionFactory">Database connection factory.</param>
        internal DatabaseDevices(Func<IDbConnection, string, ITableSchemaInfo> schemaFactory, Func<IDbConnection> connectionFactory)
            : base(schemaFactory, new DevicesProvider(connectionFactory), "$DEVICES$")
        {
        }

        /// <summary>Returns the translation name of this instance.</summary>
        protected override string GetThisTranslationName()
        {
            // Uses the shared key rather than this provider's DEVICES key name.
            return DatabaseTable.SharedDevicesKeyName;
        }

        private class DevicesProvider : IBackupProvider, IBackupTemplate
        {
            private const string DevicesKeyName = "DEVICES";

            private readonly Func<IDbConnection> connectionFactory;

            internal DevicesProvider(Func<IDbConnection> connectionFactory)
            {
                this.connectionFactory = connectionFactory;
            }

            Guid IBackupProvider.Identity
            {
                get
                {
                    // Guid.Empty, since this provider has no plugin identity.
                    return Guid.Empty;
                }
            }

            int IBackupProvider.LocalId
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            IBackupTemplate IBackupProvider.BackupTemplate
            {
                get
                {
                    // Returns itself, so provider and template are one object with one connection
                    // factory.
                    return this;
                }
            }

            IDbConnection IBackupProvider.OpenConnection()
            {
                // Invokes the factory on every call, so each call may yield a separate connection.
                return connectionFactory.Invoke();
            }

            string IBackupTemplate.DevicesKeyName
            {
                get
                {
                    return DevicesKeyName;
                }
            }

            IEnumerable<string> IBackupTemplate.GetBackupTables()
            {
                throw new NotSupportedException();
            }

            IEnumerable<string> IBackupTemplate.GetClearTables()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// The table argument is ignored. The switch matches only the exact, case-sensitive
            /// column TYPE; every other column returns null.
            /// </summary>
            string IBackupTemplate.GetColumnReference(string table, string column)
            {
                switch (column)
                {
                    case "TYPE":
                        return "{D5215810-11FE-45D9-8DE6-38CDC0EC7B5A}.PLUGINS";
                }
                return null;
            }

            bool IBackupTemplate.IsSoftColumnReference(string table, string column)
            {
                // Every reference here is hard, including TYPE.
                return false;
            }

            string IBackupTemplate.GetTableIdentity(string table)
            {
                // ID is returned whatever table name is passed.
                return "ID";
            }

            bool IBackupTemplate.IsSupported(string version)
            {
                throw new NotSupportedException();
            }
        }
    }
}
