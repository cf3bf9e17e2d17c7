/*
 * Declares a settable bundle of a device-operation event handler plus the command, device and
 * device-type integers that identify where that operation is aimed.
 */
using System;
using ZalvaRel;
using UdPluginApi.Events;
using UdPluginApi;
using System.Windows.Forms;

namespace Classic.CommandControl
{
  /// <summary>
  /// Device form action interface
  /// </summary>
  public interface IAsyncControlFormAction
  {
    EventHandler<EventUdDevicePerformOperationParameters> Action
    {
      get;
      set;
    }

    int CommandIdentifier
    {
      get;
      set;
    }

    int DeviceIdentifier
    {
      get;
      set;
    }

    int DeviceType
    {
      get;
      set;
    }
  }
}
