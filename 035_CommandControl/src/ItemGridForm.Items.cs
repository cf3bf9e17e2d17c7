// The rest of ItemGridForm, written from its callers: the sensor rows WirelessSensorMonitor sends (the
// sensor number, its caption and its signal), kept in m_items and shown by the virtual list, which is
// emptied when the monitor starts a new list (ControlState2.None) and sized to it when it is complete.
using System;
using System.Windows.Forms;
using ZENBEZA.Utilities;

internal sealed partial class ItemGridForm
{
  private void LoadItems(object[] values) {
    var data = new WirelessSensorData { Caption = (string)values[1], RSSI = (int?)values[2] };
    var item = new WirelessSensorItem((short)values[0], data);
    int index = m_items.FindIndex(existing => existing.GetSensorId() == item.GetSensorId());
    if (index < 0) {
      m_items.Add(item);
    } else {
      m_items[index] = item;
      RefreshItem(index, item);
    }
  }

  private void SetRowCount(int state) {
    if ((ControlState2)state == ControlState2.None) {
      ClearItems();
      return;
    }

    entryList.VirtualListSize = m_items.Count;
  }

  private void UpdateItem(WirelessSensorItem item) {
    int index = m_items.IndexOf(item);
    if (index >= 0 && index < entryList.VirtualListSize) {
      entryList.RedrawItems(index, index, false);
    }
  }

  private void FillItem(RetrieveVirtualItemEventArgs e) {
    WirelessSensorItem item = m_items[e.ItemIndex];
    var row = new ListViewItem(item.GetSensorId().ToString());
    row.SubItems.Add(item.GetCaption());
    row.SubItems.Add(item.GetRssiText());
    row.SubItems.Add(item.GetSignalLevelText());
    e.Item = row;
  }
}
