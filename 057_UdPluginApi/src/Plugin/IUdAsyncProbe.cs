using System.Threading.Tasks;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

namespace UdPluginApi.Plugin
{
    /// <summary>
    /// Detection runs in two steps: the object from InitializeDetection must be passed unchanged to
    /// FinalizeDetection, together with the same connection and parameters.
    /// </summary>
    public interface IUdAsyncProbe
    {
        /// <summary>
        /// Initialize detection process. Can be called once or repeatedly based on requested conditions.
        /// </summary>
        /// <param name="connection">Base connection to target device.</param>
        /// <param name="parameters">Plugin specific device parameters.</param>
        /// <returns>User object with probe data which has to be detected in two steps.</returns>
        Task<object> InitializeDetection(IUdConnection connection, string parameters);

        /// <summary>
        /// Finalize detection process.
        /// </summary>
        /// <param name="connection">Base connection to target device.</param>
        /// <param name="parameters">Plugin specific device parameters.</param>
        /// <param name="probeData">User object with probe data created by 'InitializeDetection'.</param>
        /// <returns>Detected device.</returns>
        Task<IUdDeviceInfo> FinalizeDetection(IUdConnection connection, string parameters, object probeData);
    }
}
