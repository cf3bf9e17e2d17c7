/*
 * Contract for one backup or restore step: writes to a text writer, checks a header line, restores
 * through key translators, optionally dry, and reports an amount.
 */
using System;
using System.Threading.Tasks;
using System.IO;

namespace DbBackup
{
    internal interface IBackupTask
    {
        Action UpdateProgress { get; set; }

        Task Backup(TextWriter writer);

        bool Probe(string headerLine);

        Task Restore(IKeyTranslators translators, TextReader reader, bool dry);

        long Amount();

        void Clear();
    }
}
