using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvteTix.Utilities;

/// <summary>
/// Picks which records of an entity the status grid shows: one check box per record. OK keeps the
/// choice in the records; Cancel leaves them as they were.
/// </summary>
internal sealed class DeviceEditorDialog : Form
{
    /// <summary>
    /// The status devices as the panel's definition gave them, set when the view loads a model.
    /// </summary>
    private static List<StatusDeviceData> initialList;

    private readonly List<StatusDeviceData> original;
    private readonly StatusDeviceData device;
    private readonly CheckedListBox recordsBox = new CheckedListBox();

    internal static void Initialize(List<StatusDeviceData> statusDeviceDataList)
    {
        initialList = statusDeviceDataList;
    }

    internal DeviceEditorDialog(List<StatusDeviceData> statusDeviceDataList, ATSDevices dev)
    {
        original = statusDeviceDataList ?? initialList;
        device = original.FirstOrDefault(d => d.Id == (int)dev);

        Text = device != null ? device.Name : dev.ToString();
        Width = 320;
        Height = 420;
        recordsBox.Dock = DockStyle.Fill;
        recordsBox.CheckOnClick = true;
        if (device != null && device.DeviceList != null)
        {
            foreach (RecordData record in device.DeviceList)
                recordsBox.Items.Add(record, record.Show);
        }

        var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
        var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
        Controls.Add(recordsBox);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        AcceptButton = okButton;
        CancelButton = cancelButton;
    }

    /// <summary>
    /// The status devices, with the records' Show flags taken from the check boxes after OK.
    /// </summary>
    internal List<StatusDeviceData> GetStatusDeviceDataList()
    {
        if (DialogResult == DialogResult.OK)
        {
            for (int i = 0; i < recordsBox.Items.Count; i++)
                ((RecordData)recordsBox.Items[i]).Show = recordsBox.GetItemChecked(i);
        }
        return original;
    }
}
