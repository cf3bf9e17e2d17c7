using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Classic.Utilities;

internal sealed partial class DeviceStatusForm : Form
{
    private List<StatusDeviceData> _devicesList;
    private List<StatusDeviceData> _savedDevices;
    private System.ComponentModel.IContainer components;
    private Panel buttonPanel;
    private Panel displayPanel;
    private Panel displayGroupPanel;
    private Panel listViewPanel;
    private Button okBtn;
    private Button closeBtn;
    private TabControl tabControl;
    private Button revertToDefaultBtn;
    private Button setAllBtn;
    private Button UnsetAllBtn;
    private Button loadFromFileBtn;
    private Button saveToFileBtn;
    private int tabBaseChange = -1;

    public DeviceStatusForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A null list returns before InitializeComponent, which leaves the form without controls.
    /// </summary>
    public DeviceStatusForm(List<StatusDeviceData> list, ATSDevices deviceType)
    {
        if (list == null)
        {
            return;
        }

        InitializeComponent();

        _devicesList = list;

        // Edits go to deep clones, so the caller's list stays unchanged until GetWorkingDevices is
        // read after OK.
        _savedDevices = new List<StatusDeviceData>();
        foreach (var item in _devicesList)
        {
            _savedDevices.Add(item.Clone() as StatusDeviceData);
        }

        DisplayAvaliableSettings(_devicesList, deviceType);
    }

    public List<StatusDeviceData> GetWorkingDevices()
    {
        return _savedDevices;
    }

    /// <summary>
    /// Merges Show flags from the default results file into list. A file that does not deserialize
    /// to the expected type leaves list untouched.
    /// </summary>
    public static void LoadSavedStatus(List<StatusDeviceData> list)
    {
        var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        var path = string.Format(Constants.STR_USER_CONFIGURATION_PATH, appDataFolder, Constants.STR_FILE_CONFIGURATION_SERIAL_WALK_TEST_RESULT);

        if (Serializer.DeserializeData(path) is List<StatusDeviceData> deviceData)
        {
            ApplySavedStatus(deviceData, list);
        }
    }

    /// <summary>
    /// Entries are matched by device Id, and statuses by Id ignoring case. Statuses missing from
    /// the saved data keep their current Show value.
    /// </summary>
    private static void ApplySavedStatus(List<StatusDeviceData> deviceData, List<StatusDeviceData> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            var constants = list[i];

            for (int j = 0; j < deviceData.Count; j++)
            {
                var savedXml = deviceData[j];
                if (constants.Id == savedXml.Id)
                {
                    for (int k = 0; k < constants.DeviceStatusList.Count; k++)
                    {
                        if (savedXml.DeviceStatusList.Count < k)
                        {
                            break;
                        }

                        foreach (var item in savedXml.DeviceStatusList)
                        {
                            if (constants.DeviceStatusList[k].Id.Equals(item.Id, StringComparison.InvariantCultureIgnoreCase))
                            {
                                constants.DeviceStatusList[k].Show = item.Show;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
        
    private void DisplayAvaliableSettings(List<StatusDeviceData> list, ATSDevices deviceType)
    {
        tabControl.TabPages.Clear();

        int arrayIndex = -1;
        foreach (var item in list)
        {
            ++arrayIndex;
            if (item.DeviceList == null)
            {
                continue;
            }

            // Records the list index of the first device with a DeviceList. UpdateSettings maps
            // tab n to list[tabBaseChange + n].
            if (tabBaseChange == -1)
            {
                tabBaseChange = arrayIndex;
            }

            TabPage tabPage = new TabPage(item.Name)
            {
                Tag = item.Id
            };

            tabControl.TabPages.Add(tabPage);

            CheckedListBox checkedListbox = new CheckedListBox();
            tabPage.Controls.Add(checkedListbox);

            checkedListbox.Dock = DockStyle.Fill;
            checkedListbox.CheckOnClick = true;

            foreach (StatusData statusData in item.DeviceStatusList)
            {
                var statusName = new StatusItem(statusData.Id, statusData.Name, statusData.Default);
                var checkedListboxIndex = checkedListbox.Items.Add(statusName);
                if (statusData.Show)
                {
                    checkedListbox.SetItemChecked(checkedListboxIndex, true);
                }
            }
        }

        foreach (TabPage item in tabControl.TabPages)
        {
            // Selects the tab whose Tag equals the device type, if there is one. Otherwise the
            // selection stays on the first tab.
            if (Convert.ToInt32(item.Tag) == (int)deviceType)
            {
                tabControl.SelectTab(item);
                break;
            }
        }
    }

    /// <summary>
    /// Assumes the tabs match, in order and without gaps, the list entries from tabBaseChange
    /// onward, and that the status order matches the checkbox order.
    /// </summary>
    private void UpdateSettings(List<StatusDeviceData> list)
    {
        int index;
        int tabCount = 0;
        foreach (TabPage item in tabControl.TabPages)
        {
            var checkedListbox = item.Controls[0] as CheckedListBox;
            index = 0;
            for (int j = 0; j < checkedListbox.Items.Count; ++j)
            {
                bool state = checkedListbox.GetItemChecked(index);
                list[tabBaseChange + tabCount].DeviceStatusList[index].Show = state;
                index++;
            }

            tabCount++;
        }
    }

    /// <summary>
    /// Copies the checkbox state into the clones and writes them to the default results file that
    /// LoadSavedStatus reads.
    /// </summary>
    private void OkBtn_Click(object sender, EventArgs e)
    {
        UpdateSettings(_savedDevices);

        var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        var path = string.Format(Constants.STR_USER_CONFIGURATION_PATH, appDataFolder, Constants.STR_FILE_CONFIGURATION_SERIAL_WALK_TEST_RESULT);
        Serializer.SerializeData(_savedDevices, path);
    }

    private void SetAllBtn_Click(object sender, EventArgs e)
    {
        SetCheckedProperty(true);
    }

    private CheckedListBox GetCurrentTab()
    {
        return tabControl.SelectedTab.Controls[0] as CheckedListBox;
    }

    private void SetCheckedProperty(bool isSelected)
    {
        var activeMode = GetCurrentTab();
        var listbox = activeMode;
        for (var index = 0; index < listbox.Items.Count; ++index)
        {
            listbox.SetItemChecked(index, isSelected);
        }
    }

    /// <summary>
    /// Returns null when no entry in _devicesList has the selected tab's Id.
    /// </summary>
    private StatusDeviceData GetCurrentDeviceStatusData()
    {
        var currentId = (int)tabControl.SelectedTab.Tag;
        foreach (var item in _devicesList)
        {
            if (currentId == item.Id)
            {
                return item;
            }
        }

        return null;
    }

    private void UnsetAllBtn_Click(object sender, EventArgs e)
    {
        SetCheckedProperty(false);
    }

    private void RevertToDefaultBtn_Click(object sender, EventArgs e)
    {
        var activeMode = GetCurrentTab();
        for (int index = 0; index < activeMode.Items.Count; ++index)
        {
            var deviceName = activeMode.Items[index] as StatusItem;
            activeMode.SetItemChecked(index, deviceName.IsDefaultChecked());
        }
    }
        
    /// <summary>
    /// Saving writes the checkbox state into _devicesList, the caller's list, not the clones.
    /// </summary>
    private void SaveToFileBtn_Click(object sender, EventArgs e)
    {
        var saveDialog = new SaveFileDialog();
        var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        var path = string.Format(Constants.STR_USER_CONFIGURATION_PATH, appDataFolder, Constants.STR_FILE_CONFIGURATION_SERIAL_WALK_TEST_RESULT_SAVE);
        saveDialog.FileName = path;
        saveDialog.InitialDirectory = path;
        saveDialog.DefaultExt = Constants.STR_FILE_CONFIGURATION_EXTENSION_SAVE;
        saveDialog.Filter = Constants.STR_FILE_CONFIGURATION_XML_FILTER;
        if (saveDialog.ShowDialog() == DialogResult.OK)
        {
            UpdateSettings(_devicesList);
            Serializer.SerializeData(_devicesList, saveDialog.FileName);
        }
    }

    private void LoadFromFileBtn_Click(object sender, EventArgs e)
    {
        var openDialog = new OpenFileDialog();
        var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        openDialog.FileName = appDataFolder;
        openDialog.InitialDirectory = appDataFolder;
        openDialog.DefaultExt = Constants.STR_FILE_CONFIGURATION_EXTENSION_SAVE;
        openDialog.Filter = Constants.STR_FILE_CONFIGURATION_XML_FILTER;
        if (openDialog.ShowDialog() == DialogResult.OK)
        {
            if (Serializer.DeserializeData(openDialog.FileName) is List<StatusDeviceData> devicesToSet)
            {
                ApplySavedStatus(devicesToSet, _devicesList);
                // Rebuilding the tabs selects the Special device tab if one exists.
                DisplayAvaliableSettings(_devicesList, ATSDevices.Special);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceStatusForm));
        this.buttonPanel = new System.Windows.Forms.Panel();
        this.okBtn = new System.Windows.Forms.Button();
        this.closeBtn = new System.Windows.Forms.Button();
        this.loadFromFileBtn = new System.Windows.Forms.Button();
        this.saveToFileBtn = new System.Windows.Forms.Button();
        this.displayPanel = new System.Windows.Forms.Panel();
        this.displayGroupPanel = new System.Windows.Forms.Panel();
        this.tabControl = new System.Windows.Forms.TabControl();
        this.listViewPanel = new System.Windows.Forms.Panel();
        this.revertToDefaultBtn = new System.Windows.Forms.Button();
        this.setAllBtn = new System.Windows.Forms.Button();
        this.UnsetAllBtn = new System.Windows.Forms.Button();
        this.buttonPanel.SuspendLayout();
        this.displayPanel.SuspendLayout();
        this.displayGroupPanel.SuspendLayout();
        this.listViewPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // buttonPanel
        // 
        this.buttonPanel.Controls.Add(this.okBtn);
        this.buttonPanel.Controls.Add(this.closeBtn);
        resources.ApplyResources(this.buttonPanel, "buttonPanel");
        this.buttonPanel.Name = "buttonPanel";
        // 
        // okBtn
        // 
        this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.okBtn, "okBtn");
        this.okBtn.Name = "okBtn";
        this.okBtn.UseVisualStyleBackColor = true;
        this.okBtn.Click += new System.EventHandler(this.OkBtn_Click);
        // 
        // closeBtn
        // 
        resources.ApplyResources(this.closeBtn, "closeBtn");
        this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.closeBtn.Name = "closeBtn";
        this.closeBtn.UseVisualStyleBackColor = true;
        // 
        // loadFromFileBtn
        // 
        resources.ApplyResources(this.loadFromFileBtn, "loadFromFileBtn");
        this.loadFromFileBtn.Name = "loadFromFileBtn";
        this.loadFromFileBtn.UseVisualStyleBackColor = true;
        this.loadFromFileBtn.Click += new System.EventHandler(this.LoadFromFileBtn_Click);
        // 
        // saveToFileBtn
        // 
        resources.ApplyResources(this.saveToFileBtn, "saveToFileBtn");
        this.saveToFileBtn.Name = "saveToFileBtn";
        this.saveToFileBtn.UseVisualStyleBackColor = true;
        this.saveToFileBtn.Click += new System.EventHandler(this.SaveToFileBtn_Click);
        // 
        // displayPanel
        // 
        this.displayPanel.Controls.Add(this.displayGroupPanel);
        this.displayPanel.Controls.Add(this.listViewPanel);
        resources.ApplyResources(this.displayPanel, "displayPanel");
        this.displayPanel.Name = "displayPanel";
        // 
        // displayGroupPanel
        // 
        this.displayGroupPanel.Controls.Add(this.tabControl);
        resources.ApplyResources(this.displayGroupPanel, "displayGroupPanel");
        this.displayGroupPanel.Name = "displayGroupPanel";
        // 
        // tabControl
        // 
        resources.ApplyResources(this.tabControl, "tabControl");
        this.tabControl.Name = "tabControl";
        this.tabControl.SelectedIndex = 0;
        // 
        // listViewPanel
        // 
        this.listViewPanel.Controls.Add(this.loadFromFileBtn);
        this.listViewPanel.Controls.Add(this.revertToDefaultBtn);
        this.listViewPanel.Controls.Add(this.setAllBtn);
        this.listViewPanel.Controls.Add(this.saveToFileBtn);
        this.listViewPanel.Controls.Add(this.UnsetAllBtn);
        resources.ApplyResources(this.listViewPanel, "listViewPanel");
        this.listViewPanel.Name = "listViewPanel";
        // 
        // revertToDefaultBtn
        // 
        resources.ApplyResources(this.revertToDefaultBtn, "revertToDefaultBtn");
        this.revertToDefaultBtn.Name = "revertToDefaultBtn";
        this.revertToDefaultBtn.UseVisualStyleBackColor = true;
        this.revertToDefaultBtn.Click += new System.EventHandler(this.RevertToDefaultBtn_Click);
        // 
        // setAllBtn
        // 
        resources.ApplyResources(this.setAllBtn, "setAllBtn");
        this.setAllBtn.Name = "setAllBtn";
        this.setAllBtn.UseVisualStyleBackColor = true;
        this.setAllBtn.Click += new System.EventHandler(this.SetAllBtn_Click);
        // 
        // UnsetAllBtn
        // 
        resources.ApplyResources(this.UnsetAllBtn, "UnsetAllBtn");
        this.UnsetAllBtn.Name = "UnsetAllBtn";
        this.UnsetAllBtn.UseVisualStyleBackColor = true;
        this.UnsetAllBtn.Click += new System.EventHandler(this.UnsetAllBtn_Click);
        // 
        // DeviceStatusForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.displayPanel);
        this.Controls.Add(this.buttonPanel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "ConfigWalkTest";
        this.buttonPanel.ResumeLayout(false);
        this.displayPanel.ResumeLayout(false);
        this.displayGroupPanel.ResumeLayout(false);
        this.listViewPanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }
    #endregion

    private sealed partial class StatusItem
    {
        private readonly string _name;
        private string _id;
        private bool _isDefault;

        public StatusItem(string id, string name, bool isDefault)
        {
            SetId(id);
            _name = name;
            SetDefault(isDefault);
        }

        public override string ToString()
        {
            return _name;
        }
    }

    private sealed partial class StatusItem
    {
        private void SetId(string id)
        {
            _id = id;
        }

        private void SetDefault(bool isDefault)
        {
            _isDefault = isDefault;
        }

        public bool IsDefaultChecked()
        {
            return _isDefault;
        }
    }
}
