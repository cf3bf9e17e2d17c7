/*
 * Emits and recognizes a fixed "APP-DB-MODEL <n>" header line for the model number given at
 * construction. Probe needs an exact ordinal match, so a backup is accepted only for the identical
 * model, and Restore reads nothing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
namespace DbBackup
{
    internal class DatabaseModel : IBackupTask
    {
        private readonly string data;

        internal DatabaseModel(int model) => data = $"APP-DB-MODEL {model}";

        Action IBackupTask.UpdateProgress { get; set; }

        Task IBackupTask.Backup(TextWriter writer) => writer.WriteLineAsync(data);

        bool IBackupTask.Probe(string headerLine) => StringComparer.Ordinal.Equals(headerLine, data);

        Task IBackupTask.Restore(IKeyTranslators translators, TextReader reader, bool dry) => Task.Delay(0);

        long IBackupTask.Amount() => 1;

        void IBackupTask.Clear() => throw new NotImplementedException();
    }
}
