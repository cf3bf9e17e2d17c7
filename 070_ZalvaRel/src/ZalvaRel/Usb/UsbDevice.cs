using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalvaRel.Usb
{
  /// <summary>
  /// Reads what Windows records about a USB device given by its device interface path.
  /// </summary>
  public static class UsbDevice
  {
    private const int SPDRP_HARDWAREID = 1;
    private const int SPDRP_COMPATIBLEIDS = 2;
    private const int DIGCF_PRESENT = 2;
    private const int DIGCF_DEVICEINTERFACE = 16;

    /// <summary>
    /// The device's descriptor as its hardware and compatible identifiers give it, for example
    /// "USB\VID_1560&amp;PID_8202&amp;REV_0100" and "USB\Class_EF&amp;SubClass_02&amp;Prot_01".
    /// Fields the identifiers do not carry are 0.
    /// </summary>
    public static IUsbDeviceDescriptor GetDeviceDescriptor(string devicePath)
    {
      var descriptor = new NativeMethods.USB_DEVICE_DESCRIPTOR();
      WithDevice(devicePath, (set, info) =>
      {
        string ids = string.Join(" ", ReadStrings(set, info, SPDRP_HARDWAREID)) + " " + string.Join(" ", ReadStrings(set, info, SPDRP_COMPATIBLEIDS));
        descriptor.idVendor = (ushort)Hex(ids, @"VID_([0-9A-F]{4})");
        descriptor.idProduct = (ushort)Hex(ids, @"PID_([0-9A-F]{4})");
        descriptor.bcdDevice = (ushort)Hex(ids, @"REV_([0-9A-F]{4})");
        descriptor.bDeviceClass = (byte)Hex(ids, @"Class_([0-9A-F]{2})");
        descriptor.bDeviceSubClass = (byte)Hex(ids, @"SubClass_([0-9A-F]{2})");
        descriptor.bDeviceProtocol = (byte)Hex(ids, @"Prot_([0-9A-F]{2})");
      });
      return new UsbDeviceDescriptorAdapter(descriptor);
    }

    /// <summary>
    /// The interface paths of the given class that present devices below this device expose.
    /// </summary>
    public static string[] FindDevices(string devicePath, Guid interfaceClass)
    {
      int parent = 0;
      WithDevice(devicePath, (set, info) => parent = info.DevInst);
      var result = new List<string>();
      IntPtr devices = NativeMethods.SetupDiGetClassDevs(ref interfaceClass, null, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
      if (devices == IntPtr.Zero || devices == new IntPtr(-1))
        throw new InvalidOperationException("SetupDiGetClassDevs failed: " + Marshal.GetLastWin32Error());
      try
      {
        for (int index = 0; ; index++)
        {
          var data = new NativeMethods.SP_DEVICE_INTERFACE_DATA();
          data.cbSize = Marshal.SizeOf(data);
          if (!NativeMethods.SetupDiEnumDeviceInterfaces(devices, IntPtr.Zero, ref interfaceClass, index, ref data))
            break;
          var info = new NativeMethods.SP_DEVINFO_DATA();
          info.cbSize = Marshal.SizeOf(info);
          string path = ReadPath(devices, ref data, ref info);
          if (path != null && IsBelow(info.DevInst, parent))
            result.Add(path);
        }
      }
      finally
      {
        NativeMethods.SetupDiDestroyDeviceInfoList(devices);
      }
      return result.ToArray();
    }

    private static bool IsBelow(int device, int ancestor)
    {
      int current = device;
      while (NativeMethods.CM_Get_Parent(out current, current, 0) == 0)
      {
        if (current == ancestor)
          return true;
      }
      return false;
    }

    private static void WithDevice(string devicePath, Action<IntPtr, NativeMethods.SP_DEVINFO_DATA> action)
    {
      IntPtr set = NativeMethods.SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
      if (set == new IntPtr(-1))
        throw new InvalidOperationException("SetupDiCreateDeviceInfoList failed: " + Marshal.GetLastWin32Error());
      try
      {
        var data = new NativeMethods.SP_DEVICE_INTERFACE_DATA();
        data.cbSize = Marshal.SizeOf(data);
        if (!NativeMethods.SetupDiOpenDeviceInterface(set, devicePath, 0, ref data))
          throw new InvalidOperationException("SetupDiOpenDeviceInterface failed: " + Marshal.GetLastWin32Error());
        var info = new NativeMethods.SP_DEVINFO_DATA();
        info.cbSize = Marshal.SizeOf(info);
        ReadPath(set, ref data, ref info);
        action(set, info);
      }
      finally
      {
        NativeMethods.SetupDiDestroyDeviceInfoList(set);
      }
    }

    private static string ReadPath(IntPtr set, ref NativeMethods.SP_DEVICE_INTERFACE_DATA data, ref NativeMethods.SP_DEVINFO_DATA info)
    {
      int size = 0;
      NativeMethods.SetupDiGetDeviceInterfaceDetail(set, ref data, IntPtr.Zero, 0, ref size, ref info);
      if (size == 0)
        return null;
      IntPtr buffer = Marshal.AllocHGlobal(size);
      try
      {
        Marshal.WriteInt32(buffer, IntPtr.Size == 8 ? 8 : 4 + Marshal.SystemDefaultCharSize);
        if (!NativeMethods.SetupDiGetDeviceInterfaceDetail(set, ref data, buffer, size, ref size, ref info))
          return null;
        return Marshal.PtrToStringAuto(new IntPtr(buffer.ToInt64() + 4));
      }
      finally
      {
        Marshal.FreeHGlobal(buffer);
      }
    }

    private static IEnumerable<string> ReadStrings(IntPtr set, NativeMethods.SP_DEVINFO_DATA info, int property)
    {
      int type, size;
      byte[] buffer = new byte[2048];
      if (!NativeMethods.SetupDiGetDeviceRegistryProperty(set, ref info, property, out type, buffer, buffer.Length, out size))
        return new string[0];
      Encoding encoding = Marshal.SystemDefaultCharSize == 2 ? Encoding.Unicode : Encoding.Default;
      return encoding.GetString(buffer, 0, size).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
    }

    private static int Hex(string ids, string pattern)
    {
      Match match = Regex.Match(ids, pattern, RegexOptions.IgnoreCase);
      return match.Success ? int.Parse(match.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture) : 0;
    }
  }
}
