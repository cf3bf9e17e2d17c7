/*
 * Backs up the plugin table as tab-separated rows framed by BEGIN-PLUGINS and END-PLUGINS lines.
 * On restore it maps each saved plugin ID to the ID of the matching local backup provider. Backup
 * queries ID, CLASS and VERSION and writes one row per record. Probe recognizes the opening line,
 * and Restore then consumes rows up to the closing line. Each row's class GUID selects a provider
 * from backupProviders, and that provider's template must support the saved version. The resulting
 * pair of saved and local IDs is added to the key translator registered under PluginsKeyName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using DbBackup.Properties;
namespace DbBackup
{
    internal class DatabasePlugins : IBackupTask
    {
        internal const string PluginsKeyName = "{D5215810-11FE-45D9-8DE6-38CDC0EC7B5A}.PLUGINS";

        private string prefix = "BEGIN-PLUGINS";

        private string suffix = "END-PLUGINS";

        private readonly Func<IDbConnection> connectionFactory;

        private readonly IEnumerable<IBackupProvider> backupProviders;

        internal DatabasePlugins(Func<IDbConnection> connectionFactory, IEnumerable<IBackupProvider> backupProviders)
        {
            this.connectionFactory = connectionFactory;
            this.backupProviders = backupProviders;
        }

        Action IBackupTask.UpdateProgress { get; set; }

        async Task IBackupTask.Backup(TextWriter writer)
        {
            await writer.WriteLineAsync(prefix);

            using (IDbConnection connection = connectionFactory())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = @"SELECT [ID], [CLASS], [VERSION] FROM $PLUGINS$";

                using (IDataReader reader = command.ExecuteReader())
                {
                    int oid = reader.GetOrdinal("ID");
                    int oclass = reader.GetOrdinal("CLASS");
                    int oversion = reader.GetOrdinal("VERSION");

                    while (reader.Read())
                    {
                        JavaScriptSerializer serializer = new JavaScriptSerializer();

                        // ID and VERSION are JSON-encoded, so quotes and tabs inside them are
                        // escaped and each row keeps exactly three tab-separated fields. For
                        // example, ID 5 and version 2.1 give 5, the braced GUID and "2.1" with its
                        // quotes.
                        string id = serializer.Serialize(reader.GetValue(oid));
                        string cls = reader.GetGuid(oclass).ToString("B");
                        string ver = serializer.Serialize(reader.GetString(oversion));

                        string row = string.Join("\t", id, cls, ver);
                        await writer.WriteLineAsync(row);
                    }
                }
            }

            await writer.WriteLineAsync(suffix);
        }

        bool IBackupTask.Probe(string headerLine) => StringComparer.Ordinal.Equals(headerLine, prefix);
        async Task IBackupTask.Restore(IKeyTranslators translators, TextReader reader, bool dry)
        {
            IKeyTranslator pluginKeys = translators[PluginsKeyName];
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            while (true)
            {
                string rawLine = await reader.ReadLineAsync();

                // Rows are read until the END line. The reader must already be past the BEGIN
                // line, since that line has one field and would fail the length check.
                if (StringComparer.Ordinal.Equals(rawLine, suffix)) { break; }

                string[] entry = rawLine.Split('\t');
                if (entry.Length != 3) { throw new InvalidDataException(); }

                int id = (int)serializer.Deserialize(entry[0], typeof(int));
                if (!Guid.TryParseExact(entry[1], "B", out Guid cls)) { throw new InvalidDataException(); }
                string version = (string)serializer.Deserialize(entry[2], typeof(string));

                // The version is checked before the provider lookup, so a row whose class has no
                // provider fails here already.
                if (!AcceptVersion(cls, version)) { throw new InvalidDataException(Resources.ErrorRestoreVersionMismatch); }

                // SingleOrDefault throws if several providers share the class GUID. A missing
                // provider is reported as a version mismatch.
                IBackupProvider provider = backupProviders.SingleOrDefault(p => p.Identity == cls);
                if (provider == null) { throw new InvalidDataException(Resources.ErrorRestoreVersionMismatch); }

                // Records that the backed-up plugin ID corresponds to this provider's local ID.
                pluginKeys.Add(id, provider.LocalId);
            }
        }

        long IBackupTask.Amount() => 1;

        void IBackupTask.Clear() => throw new NotImplementedException();

        private bool AcceptVersion(Guid cls, string version)
        {
            IBackupProvider provider = backupProviders.SingleOrDefault(p => p.Identity == cls);

            // Returns false when no provider matches the class, which Restore turns into a
            // version-mismatch error.
            return provider != null && provider.BackupTemplate.IsSupported(version);
        }
    }
}
