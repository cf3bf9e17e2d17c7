/*
 * Lets the user choose, per device, which statuses are shown, with one tab and checked list for
 * each device that has a device list. The constructor clones the devices. OK writes the checks
 * into the clones, which callers read through GetClonedDevices, and serializes them to a fixed
 * file under the Personal folder; LoadSavedStatus merges that file back into a list. Save and Load
 * use files the user picks and work on the original list, not the clones. Tabs map back to devices
 * by position through firstTabIndex.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZENBEZA.Utilities;

internal sealed partial class DeviceSelectionDialog : Form
{
    private List<StatusDeviceData> devices;
    /// <summary>
    /// Clones made in the constructor; OK writes checks only here, so the original list is
    /// untouched by OK.
    /// </summary>
    private List<StatusDeviceData> clonedDevices;
    /// <summary>
    /// Index of the first device that got a tab, or -1 until LoadTabs finds one; once set it is
    /// kept across later LoadTabs calls.
    /// </summary>
    private int firstTabIndex = -1;

    public DeviceSelectionDialog()
    {
        InitializeComponent();
    }

    public DeviceSelectionDialog(List<StatusDeviceData> devices, ZENBEZADevices selectedDevice)
    {
        // With a null list the constructor returns before InitializeComponent, so the form has no
        // controls and both lists stay null.
        if (devices == null)
        {
            return;
        }

        InitializeComponent();
        this.devices = devices;
        clonedDevices = new List<StatusDeviceData>();
        foreach (StatusDeviceData device in devices)
        {
            clonedDevices.Add(device.Clone() as StatusDeviceData);
        }

        LoadTabs(this.devices, selectedDevice);
    }

    public List<StatusDeviceData> GetClonedDevices()
    {
        return clonedDevices;
    }

    /// <summary>
    /// The path is built the same way OnOkClick builds it when saving. A null or non-list result
    /// leaves devices unchanged.
    /// </summary>
    public static void LoadSavedStatus(List<StatusDeviceData> devices)
    {
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        path = string.Format(ResourceDecoder.GetString(1698625224), path, ResourceDecoder.GetString(1698608050));
        List<StatusDeviceData> savedDevices = Serializer.DeserializeData(path) as List<StatusDeviceData>;
        if (savedDevices != null)
        {
            MergeStatus(savedDevices, devices);
        }
    }

    /// <summary>
    /// Each target device is matched to source devices by Id, and each target status to the first
    /// source status whose Id matches ignoring case; Show is copied from it. Unmatched target
    /// statuses keep their flag and unmatched source entries are ignored. Example: target device 5
    /// with statuses "a" and "b", source device 5 with only "B" hidden, gives "a" unchanged and "b"
    /// hidden.
    /// </summary>
    private static void MergeStatus(List<StatusDeviceData> source, List<StatusDeviceData> target)
    {
        for (int targetIndex = 0; targetIndex < target.Count; targetIndex++)
        {
            StatusDeviceData targetDevice = target[targetIndex];
            for (int sourceIndex = 0; sourceIndex < source.Count; sourceIndex++)
            {
                StatusDeviceData sourceDevice = source[sourceIndex];
                if (targetDevice.Id == sourceDevice.Id)
                {
                    for (int statusIndex = 0; statusIndex < targetDevice.DeviceStatusList.Count; statusIndex++)
                    {
                        if (sourceDevice.DeviceStatusList.Count < statusIndex)
                        {
                            break;
                        }

                        foreach (StatusData sourceStatus in sourceDevice.DeviceStatusList)
                        {
                            if (targetDevice.DeviceStatusList[statusIndex].Id.Equals(sourceStatus.Id, StringComparison.InvariantCultureIgnoreCase))
                            {
                                targetDevice.DeviceStatusList[statusIndex].Show = sourceStatus.Show;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A device gets a tab only when its DeviceList is non-null, but the items come from its
    /// DeviceStatusList, checked where Show is set. The Tag keeps the device Id for the selection
    /// loop.
    /// </summary>
    private void LoadTabs(List<StatusDeviceData> deviceList, ZENBEZADevices selectedDevice)
    {
        tabDevices.TabPages.Clear();
        int deviceIndex = -1;
        foreach (StatusDeviceData device in deviceList)
        {
            deviceIndex++;
            if (device.DeviceList != null)
            {
                if (firstTabIndex == -1)
                {
                    firstTabIndex = deviceIndex;
                }

                TabPage tabPage = new TabPage(device.Name);
                tabPage.Tag = device.Id;
                tabDevices.TabPages.Add(tabPage);
                CheckedListBox listBox = new CheckedListBox();
                tabPage.Controls.Add(listBox);
                listBox.Dock = DockStyle.Fill;
                listBox.CheckOnClick = true;
                foreach (StatusData status in device.DeviceStatusList)
                {
                    StatusListItem item = new StatusListItem(status.Id, status.Name, status.Default);
                    int itemIndex = listBox.Items.Add(item);
                    if (status.Show)
                    {
                        listBox.SetItemChecked(itemIndex, true);
                    }
                }
            }
        }

        // Selects the first tab whose Tag equals the numeric value of selectedDevice; if none
        // matches, no tab is selected here.
        foreach (TabPage tabPage in tabDevices.TabPages)
        {
            if (Convert.ToInt32(tabPage.Tag) == (int) selectedDevice)
            {
                tabDevices.SelectTab(tabPage);
                return;
            }
        }
    }

    /// <summary>
    /// Tab k maps to deviceList[firstTabIndex + k] and item i to status i. Example: if device 0 has
    /// no DeviceList and devices 1 and 2 do, firstTabIndex is 1, so tab 0 writes device 1 and tab 1
    /// writes device 2.
    /// </summary>
    private void StoreChecks(List<StatusDeviceData> deviceList)
    {
        int tabIndex = 0;
        foreach (TabPage tabPage in tabDevices.TabPages)
        {
            // The checked list is the only control LoadTabs adds to a tab, hence index 0.
            CheckedListBox listBox = tabPage.Controls[0] as CheckedListBox;
            int itemIndex = 0;
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                bool isChecked = listBox.GetItemChecked(itemIndex);
                deviceList[firstTabIndex + tabIndex].DeviceStatusList[itemIndex].Show = isChecked;
                itemIndex++;
            }
            tabIndex++;
        }
    }

    /// <summary>
    /// btnOk carries DialogResult.OK, so the form closes after this handler saves the clones to the
    /// file LoadSavedStatus reads.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
        StoreChecks(clonedDevices);
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        path = string.Format(ResourceDecoder.GetString(1698625224), path, ResourceDecoder.GetString(1698608050));
        Serializer.SerializeData(clonedDevices, path);
    }

    private void OnSelectAllClick(object sender, EventArgs e)
    {
        SetAllChecked(true);
    }

    /// <summary>
    /// Needs a selected tab; the Select All, Select None and Default buttons act only on the
    /// visible tab's list.
    /// </summary>
    private CheckedListBox GetSelectedListBox()
    {
        return tabDevices.SelectedTab.Controls[0] as CheckedListBox;
    }

    private void SetAllChecked(bool isChecked)
    {
        CheckedListBox listBox = GetSelectedListBox();
        for (int i = 0; i < listBox.Items.Count; i++)
        {
            listBox.SetItemChecked(i, isChecked);
        }
    }

    private void OnSelectNoneClick(object sender, EventArgs e)
    {
        SetAllChecked(false);
    }

    /// <summary>
    /// Checks exactly the items whose status had Default set when the tabs were built and unchecks
    /// the rest.
    /// </summary>
    private void OnDefaultClick(object sender, EventArgs e)
    {
        CheckedListBox listBox = GetSelectedListBox();
        for (int i = 0; i < listBox.Items.Count; i++)
        {
            StatusListItem item = listBox.Items[i] as StatusListItem;
            listBox.SetItemChecked(i, item.IsDefault);
        }
    }

    private void OnSaveClick(object sender, EventArgs e)
    {
        SaveFileDialog dialog = new SaveFileDialog();
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        path = string.Format(ResourceDecoder.GetString(1698625224), path, ResourceDecoder.GetString(1698608017));
        dialog.FileName = path;
        dialog.InitialDirectory = path;
        dialog.DefaultExt = ResourceDecoder.GetString(1698608111);
        dialog.Filter = ResourceDecoder.GetString(1698608113);
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // Checks go into the original list only after the user confirms a file.
            StoreChecks(devices);
            Serializer.SerializeData(devices, dialog.FileName);
        }
    }

    private void OnLoadClick(object sender, EventArgs e)
    {
        OpenFileDialog dialog = new OpenFileDialog();
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        dialog.FileName = path;
        dialog.InitialDirectory = path;
        dialog.DefaultExt = ResourceDecoder.GetString(1698608111);
        dialog.Filter = ResourceDecoder.GetString(1698608113);
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            List<StatusDeviceData> loadedDevices = Serializer.DeserializeData(dialog.FileName) as List<StatusDeviceData>;
            if (loadedDevices != null)
            {
                // Merged rather than replaced, so only matching devices and statuses change; the
                // rebuilt tabs then select ZENBEZADevices.AreasDev when present.
                MergeStatus(loadedDevices, devices);
                LoadTabs(devices, ZENBEZADevices.AreasDev);
            }
        }
    }

    /// <summary>
    /// ToString returns the name, which is the text the CheckedListBox shows for the entry.
    /// </summary>
    private sealed class StatusListItem
    {
        private readonly string name;

        public StatusListItem(string id, string name, bool isDefault)
        {
            Id = id;
            this.name = name;
            IsDefault = isDefault;
        }

        public string Id { get; set; }

        public bool IsDefault { get; set; }

        public override string ToString()
        {
            return name;
        }
    }
}
