using UdPluginApi.Data;

namespace UdPluginApi.Data
{
    /// <summary>
    /// The values are explicit and must stay fixed.
    /// </summary>
    public enum ConfigurationParameter
    {
        EncryptionKey = 0,
        PIN = 1,
        AccountCode = 2
    }
}
