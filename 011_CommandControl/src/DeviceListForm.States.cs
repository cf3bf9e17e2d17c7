using System;
using System.Windows.Forms;
using EvteTix.Config;

/// <summary>
/// The rest of the device list window's state holders: what each one does on the UI thread.
/// </summary>
partial class DeviceListForm
{
    private sealed partial class ServiceCallArgs
    {
        /// <summary>
        /// Shows the host's answer: text and detail, as an error or as information.
        /// </summary>
        public void Run()
        {
            string text = String.IsNullOrEmpty(Detail) ? Text : Text + Environment.NewLine + Detail;
            MessageBox.Show(Owner, text, Title, MessageBoxButtons.OK, IsError ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }
    }

    private sealed partial class OperationState
    {
        /// <summary>
        /// While a test runs, the picture shows and Start is disabled.
        /// </summary>
        public void Run()
        {
            Owner.m_pictureBox.Visible = State == ItemStateKind.Running;
            Owner.contButton.Enabled = State != ItemStateKind.Running;
        }
    }

    private sealed partial class EventArgsState
    {
        /// <summary>
        /// A sensor row: index, comment, power rate, group text and error flag; a sensor already
        /// listed is not added again.
        /// </summary>
        public void Run()
        {
            if (Arguments == null || Arguments.Length < 5)
                return;
            int index = Convert.ToInt32(Arguments[0]);
            if (Owner.FindItem(index) != null)
                return;
            ListViewItem item = Owner.CreateNewItem(index, Arguments[1] as String, Arguments[2] as String, Arguments[3] as String);
            item.Tag = new ItemState(index, Convert.ToBoolean(Arguments[4]));
            Owner.m_listViewSensor.Items.Add(item);
        }
    }

    private sealed partial class ItemState
    {
        public Int32 GetIndex() { return m_Index; }
        public Boolean IsError() { return m_IsError; }
        public Boolean IsConnected() { return m_IsConnected; }
        public void SetConnected(Boolean value) { m_IsConnected = value; }
        public Int32? GetRssi() { return m_Rssi; }
        public void SetRssi(Int32? value) { m_Rssi = value; }
        public Int32? GetBatteryState() { return m_BatteryState; }
        public void SetBatteryState(Int32? value) { m_BatteryState = value; }
    }

    private sealed partial class IndexState
    {
        /// <summary>
        /// Selects the sensor with this index.
        /// </summary>
        public void Run()
        {
            ListViewItem item = Owner.FindItem(Index);
            if (item != null)
            {
                item.Selected = true;
                item.EnsureVisible();
            }
        }
    }

    private sealed partial class OwnerState
    {
        public void Run()
        {
            if (!Owner.Visible)
                Owner.Show(Window);
        }
    }
}
