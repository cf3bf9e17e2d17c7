/*
 * Creates a described restore point, returned as a transaction to commit or roll back.
 */
using UdPluginApi.Data;

namespace UdPluginApi.Framework.Context
{
    public interface IUdContextBackup
    {
        IUdTransaction RestorePoint(string description);
    }
}
