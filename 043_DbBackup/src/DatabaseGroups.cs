/*
 * Backs up and restores the SYS_GROUPS table as a text section that starts with a BEGIN-GROUPS
 * line and ends with an END-GROUPS line, with one tab-separated line per group and each column
 * JSON-encoded. Backup streams ID, NAME and NOTES through a connection from the injected factory.
 * Restore reads those lines back inside one transaction. It inserts each group, or updates the
 * admin group with ID 1, and records old-to-new ID pairs in the shared key translators so later
 * tasks can remap references. Clear deletes every group except the admin one, which is why Restore
 * updates that row instead of inserting it.
 */
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace DbBackup
{
    internal class DatabaseGroups : IBackupTask
    {
        /// <summary>
        /// Every operation asks the factory for a new connection and disposes it afterwards; none
        /// of them calls Open, so the factory must return a connection that is already open.
        /// </summary>
        internal DatabaseGroups(Func<IDbConnection> connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        /// <summary>
        /// Restore invokes this once, after its record loop finishes; when it is null, no progress
        /// is reported.
        /// </summary>
        public Action UpdateProgress
        {
            get;
            set;
        }

        async Task IBackupTask.Backup(TextWriter writer)
        {
            // Probe matches this line when the file is read back, so it must be written before any
            // rows.
            await writer.WriteLineAsync(prefix);
            using (IDbConnection connection = connectionFactory())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = $"SELECT [{identityName}], [NAME], [NOTES] FROM {safeTableName}";
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        int oid = reader.GetOrdinal(identityName);
                        int oname = reader.GetOrdinal("NAME");
                        int onotes = reader.GetOrdinal("NOTES");
                        while (reader.Read())
                        {
                            JavaScriptSerializer s = new JavaScriptSerializer();
                            // JSON encoding escapes tabs and line breaks inside strings, so each
                            // row stays on one line and splits into exactly three fields on
                            // restore.
                            string id = s.Serialize(reader.GetValue(oid));
                            string name = s.Serialize(reader.GetValue(oname));
                            string notes = s.Serialize(reader.GetValue(onotes));
                            // For example, ID 5, NAME Sales and NOTES x are written as 5, a tab,
                            // "Sales", a tab, and "x".
                            string record = string.Join("\t", id, name, notes);
                            await writer.WriteLineAsync(record);
                        }
                    }
                }
            }
            // Restore stops reading this section when it reaches this exact line.
            await writer.WriteLineAsync(suffix);
        }

        bool IBackupTask.Probe(string headerLine)
        {
            // Exact, case-sensitive comparison of the whole line, with no trimming.
            return StringComparer.Ordinal.Equals(headerLine, prefix);
        }

        async Task IBackupTask.Restore(IKeyTranslators translators, TextReader reader, bool dry)
        {
            // Target identities for dry runs, numbered 1, 2, 3 in record order, because nothing is
            // inserted and the database produces no identity.
            long fakeIdentity = 0;
            long importedRecords = 0;
            using (IDbConnection connection = connectionFactory())
            {
                // Both commands join this transaction, so @@IDENTITY is read on the same
                // connection right after each insert, and a dry run can roll everything back.
                using (IDbTransaction transaction = connection.BeginTransaction())
                {
                    using (IDbCommand selectCommand = connection.CreateCommand())
                    {
                        using (IDbCommand insertCommand = connection.CreateCommand())
                        {
                            selectCommand.Transaction = transaction;
                            insertCommand.Transaction = transaction;
                            selectCommand.CommandText = "SELECT @@IDENTITY";

                            IDbDataParameter pName = insertCommand.CreateParameter();
                            pName.ParameterName = "@NAME";
                            pName.DbType = DbType.String;
                            // NAME is bound with a 30-character size, while NOTES is effectively
                            // unbounded.
                            pName.Size = 30;
                            insertCommand.Parameters.Add(pName);
                            IDbDataParameter pNotes = insertCommand.CreateParameter();
                            pNotes.ParameterName = "@NOTES";
                            pNotes.DbType = DbType.String;
                            pNotes.Size = int.MaxValue;
                            insertCommand.Parameters.Add(pNotes);

                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            for (; ; )
                            {
                                string record = await reader.ReadLineAsync();
                                // The section ends at the suffix line; any lines after it belong
                                // to the next task.
                                if (StringComparer.Ordinal.Equals(record, suffix))
                                {
                                    break;
                                }
                                string[] fields = record.Split('\t');
                                // A line without exactly three fields aborts the section, and the
                                // transaction is disposed without a commit.
                                if (fields.Length != 3)
                                {
                                    throw new InvalidDataException();
                                }
                                int id = (int)serializer.Deserialize(fields[0], typeof(int));
                                // A JSON null becomes DBNull, so the column is written as SQL
                                // NULL.
                                pName.Value = serializer.Deserialize(fields[1], typeof(string)) ?? DBNull.Value;
                                pNotes.Value = serializer.Deserialize(fields[2], typeof(string)) ?? DBNull.Value;

                                // Dry runs skip the database and count each record as one affected
                                // row.
                                int records = 1;
                                if (!dry)
                                {
                                    records = await Task.Run(() =>
                                    {
                                        try
                                        {
                                            // Clear keeps the admin group row, so its contents are
                                            // overwritten in place; every other group is inserted
                                            // and gets a new identity.
                                            insertCommand.CommandText = id == AdminGroupId ?
                                                string.Format("UPDATE {0} SET [NAME]=@NAME, [NOTES] = @NOTES WHERE [{1}] = {2}",
                                                    safeTableName, identityName, AdminGroupId) :
                                                $"INSERT INTO {safeTableName} ([NAME], [NOTES]) VALUES (@NAME, @NOTES)";
                                            return insertCommand.ExecuteNonQuery();
                                        }
                                        catch (Exception)
                                        {
                                            // Any database error becomes zero affected rows, which
                                            // the check below turns into InvalidDataException, as
                                            // does an UPDATE that finds no admin row.
                                            return 0;
                                        }
                                    });
                                }
                                if (records != 1)
                                {
                                    throw new InvalidDataException();
                                }
                                importedRecords++;
                                int sourceIdentity = id;
                                // This counter increases for every record, but in a real run it is
                                // replaced below, so its value is kept only in dry runs; for
                                // example, source IDs 1, 5 and 9 map to 1, 2 and 3.
                                long targetIdentity = ++fakeIdentity;
                                if (!dry)
                                {
                                    if (id != AdminGroupId)
                                    {
                                        // @@IDENTITY returns the last identity generated on this
                                        // connection, which is the row just inserted, so source ID
                                        // 5 might map to 12.
                                        targetIdentity = Convert.ToInt64(await Task.Run(() => selectCommand.ExecuteScalar()));
                                    }
                                    else
                                    {
                                        targetIdentity = AdminGroupId;
                                    }
                                }
                                // Stores the mapping under ThisTranslationKey so tasks restored
                                // later can rewrite their references to groups.
                                translators[ThisTranslationKey].Add(sourceIdentity, targetIdentity);
                            }
                            UpdateProgress?.Invoke();
                        }
                    }
                    // Rolling back leaves the table untouched, while the translators still hold
                    // the mappings built during the dry run.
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

        long IBackupTask.Amount()
        {
            using (IDbConnection connection = connectionFactory())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    // The restore job calls this to decide whether the user must confirm wiping
                    // existing rows.
                    command.CommandText = $"SELECT COUNT(*) FROM {safeTableName}";
                    return Convert.ToInt64(command.ExecuteScalar());
                }
            }
        }

        void IBackupTask.Clear()
        {
            using (IDbConnection connection = connectionFactory())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    // The admin row is kept so Restore can update it instead of inserting it.
                    command.CommandText = $"DELETE {safeTableName} WHERE [{identityName}] <> {AdminGroupId}";
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Exposes only the bare table name, whereas Restore files its mappings under
        /// ThisTranslationKey, which adds Program.ApplicationPlugin in front.
        /// </summary>
        internal static readonly string TranslationKey = safeTableName;
        private static readonly string ThisTranslationKey = $"{Program.ApplicationPlugin}.{safeTableName}";

        private const string safeTableName = "SYS_GROUPS";
        private const string rawTableName = "SYS_GROUPS";
        private const string identityName = "ID";
        /// <summary>
        /// This group survives Clear, is restored with UPDATE, and always maps to itself.
        /// </summary>
        private const int AdminGroupId = 1;
        private readonly Func<IDbConnection> connectionFactory;
        /// <summary>
        /// Section markers that Backup writes and that Probe and Restore match.
        /// </summary>
        private string prefix = "BEGIN-GROUPS", suffix = "END-GROUPS";
    }
}
