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
        AccountCode = 2,

        // BraleNix (009): the stored parameters changed as a whole, none of them in particular.
        None = -1,
        // IXRIREL (001): the connection lines holding the master encryption keys.
        Connection = EncryptionKey
    }
}
