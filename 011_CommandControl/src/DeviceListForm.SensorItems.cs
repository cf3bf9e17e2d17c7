/*
 * Keeps the sensor list view's rows in step with per-sensor state. CreateNewItem builds a row
 * whose first column is the channel text and whose four value columns start empty. An ItemState in
 * each row's Tag holds the index, connection, RSSI and battery readings. ChangeRssi rewrites that
 * state, refreshes the four value texts through SetItemValue and invalidates their area. Rows are
 * grouped by description text through a cache that mirrors the ListView's own groups, and
 * OperationProcess raises the context's Action event with a ServiceActions value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using EvteTix.CommandControl;
using EvteTix.Config;

partial class DeviceListForm
{
    /// <summary>
    /// Fills sub-items 1 to 4 from the tag's RSSI and battery state when the sensor is connected or
    /// flagged as error, and blanks them otherwise. The row must already have those four sub-items,
    /// which CreateNewItem provides.
    /// </summary>
    private static void SetItemValue(/*in out*/ListViewItem aItem, ItemState tagData)
    {
        if (tagData.IsConnected() || tagData.IsError())
        {
            aItem.SubItems[1].Text = FormatUtilities.GetSignalInfo(tagData.GetRssi(), true);
            aItem.SubItems[2].Text = FormatUtilities.GetStatusInfo(tagData.GetRssi());
            aItem.SubItems[3].Text = FormatUtilities.GetBatteryInfo(tagData.GetBatteryState(), true);
            aItem.SubItems[4].Text = FormatUtilities.GetBatteryVoltageInfo(tagData.GetBatteryState());
        }
        else
        {
            aItem.SubItems[1].Text = String.Empty;
            aItem.SubItems[2].Text = String.Empty;
            aItem.SubItems[3].Text = String.Empty;
            aItem.SubItems[4].Text = String.Empty;
        }
    }

    /// <summary>
    /// Unites the bounds of the four value sub-items into one Region, which ChangeRssi then
    /// invalidates.
    /// </summary>
    private static Region GetChangedViewArea(ListViewItem aItem)
    {
        Region ret = new Region();
        ret.Union(aItem.SubItems[1].Bounds);
        ret.Union(aItem.SubItems[2].Bounds);
        ret.Union(aItem.SubItems[3].Bounds);
        ret.Union(aItem.SubItems[4].Bounds);
        return ret;
    }

    /// <summary>
    /// Linear scan that skips rows whose Tag is not an ItemState and returns null when no row has
    /// the index.
    /// </summary>
    private ListViewItem FindItem(Int32 a_SensorIndex)
    {
        foreach (ListViewItem item in m_listViewSensor.Items)
        {
            ItemState tagData = item.Tag as ItemState;
            if (tagData != null && tagData.GetIndex() == a_SensorIndex)
                return item;
        }
        return null;
    }

    private ListViewGroup GetSensorGroup(Int32 a_SensorIndex, String aText)
    {
        String groupDescription = aText;
        // Null or empty text gives no group, so the row stays ungrouped.
        if (String.IsNullOrEmpty(groupDescription))
            return null;

        ListViewGroup each;
        // Reuses the cached group so every row with the same text lands in one group. The
        // dictionary and the ListView's Groups must be cleared together, as ClearView does.
        if (m_dicSensorGroup.TryGetValue(groupDescription, out each))
            return each;

        each = new ListViewGroup(groupDescription);
        m_dicSensorGroup.Add(groupDescription, each);
        m_listViewSensor.Groups.Add(each);
        return each;
    }

    private void ChangeRssi(/*in out*/ListViewItem aItem, Boolean aIsConnected, Int32? aRssi, Int32? aBatteryState)
    {
        ItemState tagData = aItem.Tag as ItemState;
        // The Tag must be an ItemState, otherwise tagData is null and this line throws. A null
        // RSSI or battery value records that no reading is present.
        tagData.SetConnected(aIsConnected);
        tagData.SetRssi(aRssi);
        tagData.SetBatteryState(aBatteryState);
        SetItemValue(aItem, tagData);
        // Passing false leaves child controls out of the invalidation; the repaint goes through
        // ControlMonitor_DrawSubItem.
        m_listViewSensor.Invalidate(GetChangedViewArea(aItem), false);
    }

    private ListViewItem CreateNewItem(Int32 a_SensorIndex, String a_DeviceComment, String a_PowerRate, String groupDescription)
    {
        ListViewItem item = new ListViewItem(
                                GetChannelInfo(a_SensorIndex, a_DeviceComment, a_PowerRate),
                                GetSensorGroup(a_SensorIndex, groupDescription));
        // Reserves sub-items 1 to 4 so SetItemValue and GetChangedViewArea can index them.
        item.SubItems.AddRange(new String[] { string.Empty, string.Empty, string.Empty, string.Empty });
        return item;
    }

    private static String GetChannelInfo(Int32 a_SensorIndex, String a_DeviceComment, String a_PowerRate)
    {
        String percentCode = a_PowerRate;
        // Example: index 7, comment "A", rate "80%" gives "7 A, 80%"; with a null or empty rate
        // the text stays "7 A".
        StringBuilder result = new StringBuilder().AppendFormat("{0} {1}", a_SensorIndex, a_DeviceComment);

        if (!String.IsNullOrEmpty(percentCode))
            result.AppendFormat(", {0}", percentCode);

        return result.ToString();
    }

    private void OperationProcess(ServiceActions anAction)
    {
        // Copying the delegate to a local before the null test means the call cannot see it turn
        // null in between. m_UdContext must already be set, or this line throws.
        EventHandler<EventUdDevicePerformOperationParameters> handler = m_UdContext.Action;
        // The enum is passed as its Int32 value, together with an empty extra-argument array.
        if (handler != null)
            handler(this, new EventUdDevicePerformOperationParameters(
                m_UdContext.DeviceIdentifier,
                m_UdContext.DeviceType,
                m_UdContext.CommandIdentifier,
                null,
                (Int32)anAction,
                Array.Empty<object>()));
    }

    private sealed partial class ServiceCallArgs
    {
        /// <summary>
        /// These holder classes carry the form plus call arguments, so their Run method can be
        /// passed on as a parameterless Action.
        /// </summary>
        public DeviceListForm Owner;
        public Int16 ErrorCode;
        public String Title;
        public String Text;
        public String Detail;
        public Boolean IsError;
    }

    private sealed partial class OperationState
    {
        public ItemStateKind State;
        public DeviceListForm Owner;
    }

    private sealed partial class EventArgsState
    {
        public Object[] Arguments;
        public DeviceListForm Owner;
    }

    private sealed partial class ItemState
    {
        /// <summary>
        /// The index and error flag are fixed at construction. The connection, RSSI and battery
        /// state change through the setters that ChangeRssi calls.
        /// </summary>
        private readonly Int32 m_Index;
        private readonly Boolean m_IsError;
        private Boolean m_IsConnected;
        private Int32? m_Rssi;
        private Int32? m_BatteryState;

        internal ItemState(Int32 a_Index, Boolean a_IsError)
        {
            m_Index = a_Index;
            m_IsError = a_IsError;
        }
    }

    private sealed partial class IndexState
    {
        public Int32 Index;
        public DeviceListForm Owner;
    }

    private sealed partial class OwnerState
    {
        public DeviceListForm Owner;
        public IWin32Window Window;
    }
}
