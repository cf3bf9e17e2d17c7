/*
 * Prepares a described restore point for a device, returned as a transaction.
 */
using UdPluginApi.Data;

namespace UdPluginApi.Framework
{
    public interface IUdAutomaticRestorePoint
    {
        IUdTransaction Prepare(int deviceIdentifier, string description);
    }
}
