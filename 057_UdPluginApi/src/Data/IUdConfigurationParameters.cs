/*
 * Describes connection parameters that can be committed or rolled back as a transaction.
 */
using UdPluginApi.Framework;
namespace UdPluginApi.Data
{
    public interface IUdConfigurationParameters : IUdTransaction
    {
        string ConnectionString { get; }
        string AccountCode { get; set; }
        int DeviceIdentifier { get; set; }
    }
}
