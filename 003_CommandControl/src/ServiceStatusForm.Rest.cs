// The method halves of ServiceStatusForm (the range test's view) that no part holds: written from
// the form's own calls and the range test control's view changes (RangeTestControl): a row per
// device (id, enabled, name, type, command), the test results of a camera (camera, passed, RSSI,
// HDR quality) as its row's level and percentage, the control's step (Ready, Active) and the
// outcome of an action (ProcessState).
using System.Windows.Forms;
using BraleNix.CommandControl;

internal sealed partial class ServiceStatusForm
{
    private void UpdateDeviceInfo(short deviceId, bool isEnabled, string deviceName, string deviceType, string deviceCommand)
    {
        ListViewItem item = FindCDCItem(deviceId);
        if (item == null)
        {
            item = CreateItem(deviceId, deviceName, deviceCommand, deviceType);
            item.Tag = new ListItemState(deviceId, isEnabled);
            m_DiagnosticsList.Items.Add(item);
        }

        ShowValues(item, (ListItemState)item.Tag);
    }

    /// <summary>
    /// The outcome of the last action: the test can be started again once it succeeded.
    /// </summary>
    private void ShowItemStatus(int index)
    {
        m_BusyIndicator.Visible = false;
        m_StartButton.Enabled = (ProcessState)index == ProcessState.ActionOk;
    }

    private void ApplyStep(ControlView step)
    {
        m_BusyIndicator.Visible = step == ControlView.Active;
        m_StartButton.Enabled = step == ControlView.Ready;
    }

    private bool ShowOwnedDialog(IWin32Window owner)
    {
        return ATSMessageBox.Show(owner, 3) == 1;
    }

    /// <summary>
    /// One camera's result: its row (added when new) shows whether it passed, its RSSI as level
    /// and its HDR quality as percentage.
    /// </summary>
    private void AddItems(object[] values)
    {
        if (values == null || values.Length < 4)
        {
            return;
        }

        int camera = (int)values[0];
        ListViewItem item = FindCDCItem(camera);
        if (item == null)
        {
            item = CreateItem(camera, string.Empty, null, null);
            item.Tag = new ListItemState(camera, true);
            m_DiagnosticsList.Items.Add(item);
        }

        UpdateItem(item, (bool)values[1], (int?)values[2], (int?)values[3]);
    }

    private sealed partial class ListItemState
    {
        internal int GetId() => m_Id;
        internal bool IsAlwaysShown() => m_AlwaysShown;
        internal bool IsActive() => m_Active;
        internal void SetActive(bool value) => m_Active = value;
        internal int? GetLevel() => m_Level;
        internal void SetLevel(int? value) => m_Level = value;
        internal int? GetPercent() => m_Percent;
        internal void SetPercent(int? value) => m_Percent = value;
    }
}
