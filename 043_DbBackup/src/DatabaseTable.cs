using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using DatabaseProvider;

namespace DbBackup
{
    /// <summary>
    /// Backs up and restores one table of a provider as a text section: the header line, a line of
    /// column names, one line per row with each value written as JSON, and the suffix line; tabs
    /// separate the fields. On restore, columns that refer to other tables' keys get the keys those
    /// rows received, and a table with an identity column records the key each of its rows received.
    /// </summary>
    internal abstract class DatabaseTable : IBackupTask
    {
        /// <summary>Translation name of the device keys, shared by every provider.</summary>
        internal const string SharedDevicesKeyName = "{D5215810-11FE-45D9-8DE6-38CDC0EC7B5A}.DEVICES";

        private const string prefix = "BEGIN-TABLE\t", suffix = "END-TABLE";

        private readonly Func<IDbConnection, string, ITableSchemaInfo> schemaFactory;
        private readonly IBackupProvider provider;
        private readonly string tableName;

        protected DatabaseTable(Func<IDbConnection, string, ITableSchemaInfo> schemaFactory, IBackupProvider provider, string tableName)
        {
            this.schemaFactory = schemaFactory;
            this.provider = provider;
            this.tableName = tableName;
        }

        public Action UpdateProgress
        {
            get;
            set;
        }

        /// <summary>Returns the name under which other tables find this table's translated keys.</summary>
        protected virtual string GetThisTranslationName() => GetTranslationName(tableName);

        /// <summary>
        /// The template's devices table is the shared devices table. Other names are tables of the
        /// same provider, except for the internal provider (empty identity), whose names are
        /// complete.
        /// </summary>
        private string GetTranslationName(string table)
        {
            if (StringComparer.Ordinal.Equals(table, provider.BackupTemplate.DevicesKeyName))
            {
                return SharedDevicesKeyName;
            }
            return provider.Identity == Guid.Empty ? table : $"{provider.Identity}.{table}";
        }

        async Task IBackupTask.Backup(TextWriter writer)
        {
            await writer.WriteLineAsync(prefix + GetThisTranslationName());
            using (IDbConnection connection = provider.OpenConnection())
            {
                ITableSchemaInfo schema = schemaFactory(connection, tableName);
                string[] columns = schema.GetColumnNames().ToArray();
                await writer.WriteLineAsync(string.Join("\t", columns.Select(c => schema.GetColumnName(c, true))));
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = $"SELECT {string.Join(", ", columns)} FROM {tableName}";
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        object[] values = new object[columns.Length];
                        while (reader.Read())
                        {
                            reader.GetValues(values);
                            // A database null is written as the JSON null.
                            await writer.WriteLineAsync(string.Join("\t", values.Select(v => serializer.Serialize(v is DBNull ? null : v))));
                            UpdateProgress?.Invoke();
                        }
                    }
                }
            }
            await writer.WriteLineAsync(suffix);
        }

        bool IBackupTask.Probe(string headerLine) => StringComparer.Ordinal.Equals(headerLine, prefix + GetThisTranslationName());

        async Task IBackupTask.Restore(IKeyTranslators translators, TextReader reader, bool dry)
        {
            IBackupTemplate template = provider.BackupTemplate;
            string identity = template.GetTableIdentity(tableName);
            IKeyTranslator thisKeys = translators[GetThisTranslationName()];
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            long fakeIdentity = 0;

            using (IDbConnection connection = provider.OpenConnection())
            {
                // The schema is read before the transaction starts, as its command takes none.
                ITableSchemaInfo schema = schemaFactory(connection, tableName);
                string[] columns = (await reader.ReadLineAsync())?.Split('\t') ?? throw new InvalidDataException();
                // Every column of the file must still be in the table.
                if (columns.Any(c => schema.GetColumnName(c, false) == null))
                {
                    throw new InvalidDataException();
                }
                // The identity column is not inserted: the database gives each row its new key.
                int identityIndex = identity == null ? -1 : Array.FindIndex(columns, c => StringComparer.OrdinalIgnoreCase.Equals(c, identity));
                string[] references = columns.Select(c => template.GetColumnReference(tableName, c)).ToArray();
                Type[] valueTypes = columns.Select(schema.GetValueType).ToArray();
                string[] insertColumns = columns.Where((c, i) => i != identityIndex).ToArray();

                using (IDbTransaction transaction = connection.BeginTransaction())
                using (IDbCommand selectCommand = connection.CreateCommand())
                using (BulkInsert insert = new BulkInsert(transaction, dry, tableName,
                    insertColumns.Select(c => schema.GetColumnName(c, false)).ToArray(),
                    insertColumns.Select(schema.GetDbType).ToArray(),
                    insertColumns.Select(schema.GetDbTypeSize).ToArray()))
                {
                    selectCommand.Transaction = transaction;
                    selectCommand.CommandText = "SELECT @@IDENTITY";
                    for (; ; )
                    {
                        string record = await reader.ReadLineAsync();
                        // The suffix line ends the section; a file that ends first is invalid.
                        if (StringComparer.Ordinal.Equals(record, suffix))
                        {
                            break;
                        }
                        string[] fields = record?.Split('\t') ?? throw new InvalidDataException();
                        if (fields.Length != columns.Length)
                        {
                            throw new InvalidDataException();
                        }
                        object[] values = new object[insertColumns.Length];
                        long sourceIdentity = 0;
                        for (int i = 0, j = 0; i < columns.Length; i++)
                        {
                            object value = fields[i] == "null" ? null : serializer.Deserialize(fields[i], valueTypes[i]);
                            // JSON dates come back in universal time; the database keeps local time.
                            if (value is DateTime time)
                            {
                                value = time.ToLocalTime();
                            }
                            if (value != null && references[i] != null)
                            {
                                value = Translate(translators[GetTranslationName(references[i])], value, valueTypes[i], template.IsSoftColumnReference(tableName, columns[i]));
                            }
                            if (i == identityIndex)
                            {
                                sourceIdentity = Convert.ToInt64(value);
                            }
                            else
                            {
                                values[j++] = value ?? DBNull.Value;
                            }
                        }
                        await insert.Run(values);
                        if (identityIndex >= 0)
                        {
                            // Rows of an identity table go one at a time, so each new key can be
                            // read right after its insert; a dry run counts 1, 2, 3 instead.
                            await insert.Flush();
                            thisKeys.Add(sourceIdentity, dry ? ++fakeIdentity : Convert.ToInt64(await Task.Run(() => selectCommand.ExecuteScalar())));
                        }
                        UpdateProgress?.Invoke();
                    }
                    await insert.Flush();
                    // A dry run rolls back, so only the translations and the parse checks remain.
                    if (dry)
                    {
                        transaction.Rollback();
                    }
                    else
                    {
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// A soft reference to a key the backup does not hold keeps its value; any other missing
        /// key rejects the file.
        /// </summary>
        private static object Translate(IKeyTranslator keys, object value, Type valueType, bool soft)
        {
            try
            {
                return Convert.ChangeType(keys[Convert.ToInt64(value)], valueType);
            }
            catch (InvalidDataException) when (soft)
            {
                return value;
            }
        }

        long IBackupTask.Amount()
        {
            using (IDbConnection connection = provider.OpenConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = $"SELECT COUNT(*) FROM {tableName}";
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        void IBackupTask.Clear()
        {
            using (IDbConnection connection = provider.OpenConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = $"DELETE FROM {tableName}";
                command.ExecuteNonQuery();
            }
        }
    }
}
