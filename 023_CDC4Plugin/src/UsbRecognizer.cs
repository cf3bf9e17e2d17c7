/*
 * Accepts a USB device only when its descriptor has vendor 0x1560, product 0x1430, class 2,
 * subclass 0 and protocol 0.
 */
using UdPluginApi.Plugin;
using ZalvaRel.Usb;

internal sealed class UsbRecognizer
			: IUdUsb
{
	bool IUdUsb.Recognize(string description)
	{
		IUsbDeviceDescriptor descriptor = UsbDevice.GetDeviceDescriptor(description);

		if (descriptor.Vendor != 0x1560)
		{
			return false;
		}

		return descriptor.Product == 0x1430
			&& descriptor.DeviceClass == 0x2
			&& descriptor.DeviceSubClass == 0x0
			&& descriptor.DeviceProtocol == 0x0;
	}
}
