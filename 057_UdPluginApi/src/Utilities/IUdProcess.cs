/*
 * Adds Cancel to the progress data contract of a running process.
 */
using UdPluginApi.Data;

namespace UdPluginApi.Utilities
{
    public interface IUdProcess : IUdProgressData
    {
        void Cancel();
    }
}
