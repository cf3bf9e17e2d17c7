using System;
using UdPluginApi.Plugin;
using ZalvaRel.Usb;

internal sealed class UsbDeviceRecognizer : IUdUsb
{
    /// <summary>
    /// Recognizes the specified USB device.
    /// </summary>
    /// <param name="devicePath">Device path returned by the operating system.</param>
    /// <returns><c>True</c> if the USB device is supported by this plug-in.</returns>
    bool IUdUsb.Recognize(string devicePath)
    {
        var usbDevice = UsbDevice.GetDeviceDescriptor(devicePath);

        // Any device from another vendor is rejected before the product is checked.
        if (usbDevice.Vendor != 0x1560)
        {
            return false;
        }

        switch (usbDevice.Product)
        {
            // This product is accepted only with device class 0x02 and a zero subclass and
            // protocol.
            case 0x8201:
                return usbDevice.DeviceClass == 0x002 && usbDevice.DeviceSubClass == 0x0 &&
                       usbDevice.DeviceProtocol == 0x0;

            // This product must report class 0xEF, subclass 2 and protocol 1, and must also expose
            // at least one interface of the given GUID under this path.
            case 0x8202:
                return usbDevice.DeviceClass == 0xef && usbDevice.DeviceSubClass == 0x2 &&
                       usbDevice.DeviceProtocol == 0x1 && UsbDevice.FindDevices(
                           devicePath,
                           new Guid("93E2D2E3-EC5F-4150-8A56-5F309F999B8C")).Length > 0;

            default:
                return false;
        }
    }
}
