/*
 * Accepts a USB device path only when its descriptor matches vendor 5472, product 33283, class
 * 239, subclass 2 and protocol 1. FindDevices, given a StringTable GUID, must then return at least
 * one device.
 */
using System;

internal sealed class UsbRecognizer : global::UdPluginApi.Plugin.IUdUsb {
    public UsbRecognizer() { }

    bool global::UdPluginApi.Plugin.IUdUsb.Recognize(string devicePath) {
        ZalvaRel.Usb.IUsbDeviceDescriptor descriptor = ZalvaRel.Usb.UsbDevice.GetDeviceDescriptor(devicePath);
        // The && chain short-circuits, so FindDevices runs only for a descriptor that already
        // matches every field.
        return descriptor.Vendor == 5472 && descriptor.Product == 33283 && descriptor.DeviceClass == 239 && descriptor.DeviceSubClass == 2 && descriptor.DeviceProtocol == 1 && ZalvaRel.Usb.UsbDevice.FindDevices(devicePath, new System.Guid(StringTable.sl(-1373204943))).Length > 0;
    }
}
