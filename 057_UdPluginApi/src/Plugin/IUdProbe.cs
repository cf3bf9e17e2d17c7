using UdPluginApi.Framework;

namespace UdPluginApi.Plugin
{
    public interface IUdProbe 
    {
        bool DiscoverSupported { get; }

        /// <summary>
        /// Gets great output configuration string <code>"id:..."</code>
        /// or <code>null</code> when new device could be created.
        /// </summary>
        string Configure(string description, string configuration);

        /// <summary>
        /// Returns the activator configuration in the form this probe uses.
        /// </summary>
        string ConvertActivatorConfiguration(string activatorConfiguration);

        IUdDeviceInfo Detect(IUdConnection connection, string configuration);

        /// <summary>
        /// Returns an array of device identifiers matching the system identifier; it may be empty.
        /// </summary>
        int[] Find(string systemIdentifier);
    }
}
