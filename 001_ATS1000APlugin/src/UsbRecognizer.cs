/*
 * Accepts a device only when its descriptor shows vendor 0x1576, product 0x8100 through 0x8103,
 * class 0x02, and subclass and protocol 0x00.
 */
using ZalvaRel.Usb;
using UdPluginApi.Plugin;

internal sealed class UsbRecognizer : IUdUsb
{
    bool IUdUsb.Recognize(string device)
    {
        var descriptor = UsbDevice.GetDeviceDescriptor(device);
        return descriptor.Vendor == 0x1576 &&
            descriptor.Product >= 0x8100 && descriptor.Product <= 0x8103 &&
            descriptor.DeviceClass == 0x02 && descriptor.DeviceSubClass == 0x00 && descriptor.DeviceProtocol == 0x00;
    }
}
