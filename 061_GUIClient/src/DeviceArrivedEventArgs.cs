/*
 * Event data carrying a device's service info and a map of panel data keyed by integer, both set
 * once through public readonly fields.
 */
using System;
using System.Collections.Generic;
using RalroLin.Contract.CommunicationManager;

namespace GUIClient
{
  internal class DeviceArrivedEventArgs : EventArgs
  {
    public readonly IDictionary<int, SysPanelData> PanelList;
    public readonly ServiceDeviceInfo DeviceInfo;

    public DeviceArrivedEventArgs(ServiceDeviceInfo deviceInfo, IDictionary<int, SysPanelData> panelList)
    {
      this.DeviceInfo = deviceInfo;
      this.PanelList = panelList;
    }
  }
}
