/*
 * Exposes the fields of a standard USB device descriptor as read-only properties, giving the
 * version fields as System.Version and the vendor and product IDs as int.
 */
namespace ZalvaRel.Usb
{
    public interface IUsbDeviceDescriptor
    {
        System.Version UsbVersion { get; }
        byte DeviceClass { get; }
        byte DeviceSubClass { get; }
        byte DeviceProtocol { get; }
        byte MaxPacketSize0 { get; }
        int Vendor { get; }
        int Product { get; }
        System.Version DeviceVersion { get; }
        /// <summary>
        /// These three are string descriptor indexes, and under the USB standard an index of zero
        /// means the device has no such string.
        /// </summary>
        byte ManufacturerIndex { get; }
        byte ProductIndex { get; }
        byte SerialNumberIndex { get; }
        byte ConfigurationsCount { get; }        
    }
}
