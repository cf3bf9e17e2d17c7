/*
 * Read-only identity of a discovered device: model, version, serial number, language, name,
 * encryption mode, MAC address and custom identifier.
 */
namespace IXRIREL.Utilities
{
    public interface IDeviceDiscoveryData
    {
        string Model { get; }
        string Version { get; }
        string SerialNumber { get; }
        int Language { get; }
        string Name { get; }
        EncryptionMode EncryptionMode { get; }
        string MacAddress { get; }
        string CustomIdentifier { get; }
    }
}
