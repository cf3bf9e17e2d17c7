/*
 * Maps source keys to destination keys, with one translator for each name, as IBackupTask.Restore
 * receives them.
 */
namespace DbBackup
{
    internal interface IKeyTranslator
    {
        void Add(long source, long destination);

        long this[long source] { get; }
    }

    internal interface IKeyTranslators
    {
        IKeyTranslator this[string name] { get; }
    }
}
