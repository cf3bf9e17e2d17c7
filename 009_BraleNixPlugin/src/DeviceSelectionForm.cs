// The device picker the device class opens before a controller read/write or a firmware upgrade
// (DevicePlugin.ShowDeviceSelection, Rewind): no family holds one of this shape, so it is written
// from its callers (the devices to offer and the dialog's title; the checked devices are read back).
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class DeviceSelectionForm : Form
{
    private readonly CheckedListBox deviceList = new CheckedListBox();

    internal DeviceSelectionForm(UIDeviceData[] devices, string title)
    {
        Text = title;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(320, 280);
        MinimizeBox = false;
        MaximizeBox = false;

        deviceList.CheckOnClick = true;
        deviceList.Location = new Point(10, 10);
        deviceList.Size = new Size(300, 220);
        deviceList.Items.AddRange(devices);
        Controls.Add(deviceList);

        Button ok = new Button { Text = "OK", Location = new Point(150, 240), Width = 75, DialogResult = DialogResult.OK };
        Button cancel = new Button { Text = "Cancel", Location = new Point(235, 240), Width = 75, DialogResult = DialogResult.Cancel };
        Controls.Add(ok);
        Controls.Add(cancel);
        AcceptButton = ok;
        CancelButton = cancel;
    }

    /// <summary>
    /// The devices checked in the list, in the list's order.
    /// </summary>
    internal IEnumerable<UIDeviceData> GetSelectedDevices()
    {
        return deviceList.CheckedItems.Cast<UIDeviceData>().ToList();
    }
}
