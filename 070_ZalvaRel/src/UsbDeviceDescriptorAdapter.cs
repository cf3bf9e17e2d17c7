/// <summary>
/// Adapts a native USB device descriptor, stored once at construction, to the IUsbDeviceDescriptor
/// interface. Every member is an explicit interface implementation, so callers reach it only
/// through an IUsbDeviceDescriptor reference. Most properties return the matching descriptor field
/// unchanged, while Vendor and Product return their fields as int. UsbVersion and DeviceVersion
/// split a 16-bit field into major (high byte) and minor (low byte). For example, 0x0200 gives 2.0,
/// and 0x0110 gives 1.16, because the minor part is the raw low byte, not its separate decimal
/// digits. No field is checked or validated.
/// </summary>
internal sealed class UsbDeviceDescriptorAdapter : ZalvaRel.Usb.IUsbDeviceDescriptor {
    private readonly ZalvaRel.NativeMethods.USB_DEVICE_DESCRIPTOR descriptor;

    internal UsbDeviceDescriptorAdapter(ZalvaRel.NativeMethods.USB_DEVICE_DESCRIPTOR descriptor) {
        this.descriptor = descriptor;
    }

    System.Version ZalvaRel.Usb.IUsbDeviceDescriptor.UsbVersion {
        get {
            return new System.Version(descriptor.bcdUSB >> 8, descriptor.bcdUSB & 255);
        }
    }

    byte ZalvaRel.Usb.IUsbDeviceDescriptor.DeviceClass {
        get {
            return descriptor.bDeviceClass;
        }
    }

    byte ZalvaRel.Usb.IUsbDeviceDescriptor.DeviceSubClass {
        get {
            return descriptor.bDeviceSubClass;
        }
    }

    byte ZalvaRel.Usb.IUsbDeviceDescriptor.DeviceProtocol {
        get {
            return descriptor.bDeviceProtocol;
        }
    }

    byte ZalvaRel.Usb.IUsbDeviceDescriptor.MaxPacketSize0 {
        get {
            return descriptor.bMaxPacketSize0;
        }
    }

    int ZalvaRel.Usb.IUsbDeviceDescriptor.Vendor {
        get {
            return descriptor.idVendor;
        }
    }

    int ZalvaRel.Usb.IUsbDeviceDescriptor.Product {
        get {
            return descriptor.idProduct;
        }
    }

    System.Version ZalvaRel.Usb.IUsbDeviceDescriptor.DeviceVersion {
        get {
            return new System.Version(descriptor.bcdDevice >> 8, descriptor.bcdDevice & 255);
        }
    }

    byte ZalvaRel.Usb.IUsbDeviceDescriptor.ManufacturerIndex {
        get {
            return descriptor.iManufacturer;
        }
    }

    byte ZalvaRel.Usb.IUsbDeviceDescriptor.ProductIndex {
        get {
            return descriptor.iProduct;
        }
    }

    byte ZalvaRel.Usb.IUsbDeviceDescriptor.SerialNumberIndex {
        get {
            return descriptor.iSerialNumber;
        }
    }

    byte ZalvaRel.Usb.IUsbDeviceDescriptor.ConfigurationsCount {
        get {
            return descriptor.bNumConfigurations;
        }
    }
}
