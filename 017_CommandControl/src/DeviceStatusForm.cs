/*
 * A dialog that shows one tab per device record, each with a checklist of that record's statuses,
 * and saves the ticks by serializing the list. The constructor keeps the caller's list as
 * dataList, fills copyList with clones and builds the tabs from dataList. OK writes the ticks into
 * copyList and saves it to a fixed file in the Personal folder, while Save and Load use file
 * dialogs and work on dataList. LoadSavedStatus is a static helper that reads that same fixed file
 * and merges its Show flags into a caller's list by device and status id. Tab order and checklist
 * item order follow list order, and SetStatusSelectionToList depends on this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

sealed partial class DeviceStatusForm : System.Windows.Forms.Form
{
    /// <summary>
    /// The caller's list itself. Save writes ticks into it, and Load merges into it and then
    /// rebuilds the tabs from it.
    /// </summary>
    private System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> dataList;
    /// <summary>
    /// Holds what Clone returned for each caller record. OK writes its ticks here and not into
    /// dataList, and GetDevices returns this list.
    /// </summary>
    private System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> copyList;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel buttonPanel;
    private System.Windows.Forms.Panel topPanel;
    private System.Windows.Forms.Panel tabPanel;
    private System.Windows.Forms.Panel actionPanel;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.Button btnDefaults;
    private System.Windows.Forms.Button btnCheckAll;
    private System.Windows.Forms.Button btnCheckNone;
    private System.Windows.Forms.Button btnLoad;
    private System.Windows.Forms.Button btnSave;
    /// <summary>
    /// List index of the first record that has a DeviceList, which is the record shown on the first
    /// tab; it is -1 until SetupTabControl runs. It is assigned only while still -1, so later
    /// rebuilds keep the first value.
    /// </summary>
    private int defaultStatusListIndex = -1;

    /// <summary>
    /// Builds only the controls, so dataList and copyList stay null and GetDevices returns null.
    /// </summary>
    public DeviceStatusForm()
    {
        InitializeComponent();
    }

    public DeviceStatusForm(System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> statusDeviceData, SYTELOR.Utilities.CDC4Devices selectedDevice)
    {
        // With a null list the constructor returns at once, so neither the controls nor the lists
        // are created.
        if (statusDeviceData == null)
        {
            return;
        }

        InitializeComponent();

        dataList = statusDeviceData;
        copyList = new System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData>();
        // Each Clone result is cast with as, so a result of another type is stored in copyList as
        // null.
        foreach (SYTELOR.Utilities.StatusDeviceData item in statusDeviceData)
        {
            copyList.Add(item.Clone() as SYTELOR.Utilities.StatusDeviceData);
        }

        // Tabs are built from dataList rather than copyList, so the checkboxes start from the
        // caller's Show flags.
        this.SetupTabControl(dataList, selectedDevice);
    }

    /// <summary>
    /// Holds the dialog's ticks only after okButton_Click has run.
    /// </summary>
    public System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> GetDevices()
    {
        return copyList;
    }

    public static void LoadSavedStatus(System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> statusData)
    {
        // The fixed settings path is a resource format string filled with the user's Personal
        // folder and a resource file name; okButton_Click builds the same path, so OK writes the
        // file this method reads.
        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        path = string.Format(ResourceStrings.Get(2145149217), path, ResourceStrings.Get(2145154024));

        System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> savedData = SYTELOR.Utilities.Serializer.DeserializeData(path) as System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData>;
        // A null result, or a result that is not a List of StatusDeviceData, leaves statusData
        // unchanged.
        if (savedData == null)
        {
            return;
        }
        MergeStatus(savedData, statusData);
    }

    /// <summary>
    /// For each target record, visits every source record with the same Id. For each target status
    /// it copies Show from the first source status whose Id matches, ignoring case. Only Show is
    /// copied. Targets with no matching record or status keep their flags, and source entries
    /// absent from the target are ignored. Example: target device 3 has statuses A and B, and
    /// source device 3 holds only b with Show false; the merge sets B to false and leaves A as it
    /// was.
    /// </summary>
    private static void MergeStatus(System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> sourceData, System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> targetData)
    {
        for (int targetIndex = 0; targetIndex < targetData.Count; targetIndex++)
        {
            SYTELOR.Utilities.StatusDeviceData target = targetData[targetIndex];
            for (int sourceIndex = 0; sourceIndex < sourceData.Count; sourceIndex++)
            {
                SYTELOR.Utilities.StatusDeviceData source = sourceData[sourceIndex];
                if (target.Id == source.Id)
                {
                    for (int statusIndex = 0; statusIndex < target.DeviceStatusList.Count; statusIndex++)
                    {
                        if (source.DeviceStatusList.Count < statusIndex)
                        {
                            break;
                        }

                        foreach (SYTELOR.Utilities.StatusData sourceStatus in source.DeviceStatusList)
                        {
                            if (target.DeviceStatusList[statusIndex].Id.Equals(sourceStatus.Id, System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                target.DeviceStatusList[statusIndex].Show = sourceStatus.Show;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds every tab from scratch. Each record that has a DeviceList gets a page titled with
    /// its Name and tagged with its Id, holding a docked CheckedListBox. The box lists the record's
    /// statuses in list order, checked where Show is true. Records without a DeviceList get no tab,
    /// but index still advances, so defaultStatusListIndex holds the list position of the first
    /// tab.
    /// </summary>
    private void SetupTabControl(System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> statusDeviceData, SYTELOR.Utilities.CDC4Devices selectedDevice)
    {
        // Clearing first lets Load call this again without doubling the tabs.
        this.tabControl.TabPages.Clear();

        int index = -1;
        foreach (SYTELOR.Utilities.StatusDeviceData deviceData in statusDeviceData)
        {
            ++index;

            if (deviceData.DeviceList == null)
            {
                continue;
            }

            if (defaultStatusListIndex == -1)
            {
                defaultStatusListIndex = index;
            }

            System.Windows.Forms.TabPage tabPage = new System.Windows.Forms.TabPage(deviceData.Name);
            tabPage.Tag = deviceData.Id;
            this.tabControl.TabPages.Add(tabPage);

            System.Windows.Forms.CheckedListBox checkedListBox = new System.Windows.Forms.CheckedListBox();
            tabPage.Controls.Add(checkedListBox);
            checkedListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            // One click toggles the box instead of first only selecting the item.
            checkedListBox.CheckOnClick = true;
            foreach (SYTELOR.Utilities.StatusData status in deviceData.DeviceStatusList)
            {
                // StatusItem keeps the status default for the Defaults button, and the list shows
                // its name through ToString.
                StatusItem statusItem = new StatusItem(status.Id, status.Name, status.Default);
                int itemIndex = checkedListBox.Items.Add(statusItem);
                if (status.Show)
                {
                    checkedListBox.SetItemChecked(itemIndex, true);
                }
            }
        }

        // Selects the tab whose Tag equals the selectedDevice value; if none matches, no tab is
        // selected explicitly.
        foreach (System.Windows.Forms.TabPage tabPage in this.tabControl.TabPages)
        {
            if (System.Convert.ToInt32(tabPage.Tag) == (int)selectedDevice)
            {
                this.tabControl.SelectTab(tabPage);
                break;
            }
        }
    }

    /// <summary>
    /// Writes each checkbox back to the Show flag of the status at the same position. It maps tab k
    /// to record defaultStatusListIndex + k and item i to status i. Example: if the first tab came
    /// from record 1, the second tab's ticks go to data[2].
    /// </summary>
    private void SetStatusSelectionToList(System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> data)
    {
        int itemIndex = 0;
        int tabIndex = 0;

        foreach (System.Windows.Forms.TabPage tabPage in this.tabControl.TabPages)
        {
            // The page's first control is the CheckedListBox that SetupTabControl added.
            System.Windows.Forms.CheckedListBox checkedListBox = tabPage.Controls[0] as System.Windows.Forms.CheckedListBox;

            itemIndex = 0;
            for (int i = 0; i < checkedListBox.Items.Count; i++)
            {
                bool itemChecked = checkedListBox.GetItemChecked(itemIndex);
                data[defaultStatusListIndex + tabIndex].DeviceStatusList[itemIndex].Show = itemChecked;

                itemIndex++;
            }
            ++tabIndex;
        }
    }

    /// <summary>
    /// Stores the ticks in copyList only and saves that list to the fixed file that LoadSavedStatus
    /// reads. The form then closes through the button's DialogResult.
    /// </summary>
    private void okButton_Click(object sender, System.EventArgs e)
    {
        this.SetStatusSelectionToList(copyList);

        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        path = string.Format(ResourceStrings.Get(2145149217), path, ResourceStrings.Get(2145154024));

        SYTELOR.Utilities.Serializer.SerializeData(copyList, path);
    }

    private void btnCheckAll_Click(object sender, System.EventArgs e)
    {
        this.CheckAllItems(true);
    }

    /// <summary>
    /// The checklist of the selected tab, which is the first control SetupTabControl put on that
    /// page.
    /// </summary>
    private System.Windows.Forms.CheckedListBox GetCurrentCheckList()
    {
        return this.tabControl.SelectedTab.Controls[0] as System.Windows.Forms.CheckedListBox;
    }

    /// <summary>
    /// Changes only the selected tab; other tabs keep their ticks.
    /// </summary>
    private void CheckAllItems(bool check)
    {
        System.Windows.Forms.CheckedListBox checkList = this.GetCurrentCheckList();

        for (int i = 0; i < checkList.Items.Count; i++)
        {
            checkList.SetItemChecked(i, check);
        }
    }

    /// <summary>
    /// Returns the record in dataList whose Id equals the selected tab's Tag, or null when none
    /// matches.
    /// </summary>
    private SYTELOR.Utilities.StatusDeviceData GetCurrentStatusDeviceData()
    {
        int id = (int)this.tabControl.SelectedTab.Tag;

        foreach (SYTELOR.Utilities.StatusDeviceData data in dataList)
        {
            if (id == data.Id)
            {
                return data;
            }
        }

        return null;
    }

    private void btnCheckNone_Click(object sender, System.EventArgs e)
    {
        this.CheckAllItems(false);
    }

    /// <summary>
    /// Resets the selected tab's ticks to each StatusItem's default. No record changes until OK or
    /// Save copies the ticks back.
    /// </summary>
    private void btnDefaults_Click(object sender, System.EventArgs e)
    {
        System.Windows.Forms.CheckedListBox checkList = this.GetCurrentCheckList();
        for (int i = 0; i < checkList.Items.Count; i++)
        {
            StatusItem statusItem = checkList.Items[i] as StatusItem;
            checkList.SetItemChecked(i, statusItem.GetDefault());
        }
    }

    /// <summary>
    /// The dialog starts from a resource-named file in the Personal folder. On OK the ticks are
    /// copied into dataList rather than copyList, and dataList is serialized to the chosen file.
    /// Cancelling changes nothing.
    /// </summary>
    private void btnSave_Click(object sender, System.EventArgs e)
    {
        System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        path = string.Format(ResourceStrings.Get(2145149217), path, ResourceStrings.Get(2145153929));
        dialog.FileName = path;
        dialog.InitialDirectory = path;
        dialog.DefaultExt = ResourceStrings.Get(2145153955);
        dialog.Filter = ResourceStrings.Get(2145153961);

        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            this.SetStatusSelectionToList(dataList);
            SYTELOR.Utilities.Serializer.SerializeData(dataList, dialog.FileName);
        }
    }

    /// <summary>
    /// Merges Show flags from the chosen file into dataList by id and rebuilds the tabs, selecting
    /// the CommandControl tab. This replaces any unsaved ticks with the merged flags. A null or
    /// wrongly typed result is ignored.
    /// </summary>
    private void btnLoad_Click(object sender, System.EventArgs e)
    {
        System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        dialog.FileName = path;
        dialog.InitialDirectory = path;
        dialog.DefaultExt = ResourceStrings.Get(2145153955);
        dialog.Filter = ResourceStrings.Get(2145153961);

        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData> loadedData =
                SYTELOR.Utilities.Serializer.DeserializeData(dialog.FileName) as System.Collections.Generic.List<SYTELOR.Utilities.StatusDeviceData>;

            if (loadedData != null)
            {
                MergeStatus(loadedData, dataList);
                this.SetupTabControl(dataList, SYTELOR.Utilities.CDC4Devices.CommandControl);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the panels and buttons, applies layout and text from the form's resources under
    /// names taken from ResourceStrings, and wires the click handlers. Cancel gets no handler and
    /// only closes the form through its DialogResult.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceStatusForm));
        this.buttonPanel = new System.Windows.Forms.Panel();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.btnLoad = new System.Windows.Forms.Button();
        this.btnSave = new System.Windows.Forms.Button();
        this.topPanel = new System.Windows.Forms.Panel();
        this.tabPanel = new System.Windows.Forms.Panel();
        this.tabControl = new System.Windows.Forms.TabControl();
        this.actionPanel = new System.Windows.Forms.Panel();
        this.btnDefaults = new System.Windows.Forms.Button();
        this.btnCheckAll = new System.Windows.Forms.Button();
        this.btnCheckNone = new System.Windows.Forms.Button();
        this.buttonPanel.SuspendLayout();
        this.topPanel.SuspendLayout();
        this.tabPanel.SuspendLayout();
        this.actionPanel.SuspendLayout();
        this.SuspendLayout();

        this.buttonPanel.Controls.Add(this.okButton);
        this.buttonPanel.Controls.Add(this.cancelButton);
        resources.ApplyResources(this.buttonPanel, ResourceStrings.Get(2145150060));
        this.buttonPanel.Name = ResourceStrings.Get(2145150060);

        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.okButton, ResourceStrings.Get(2145153607));
        this.okButton.Name = ResourceStrings.Get(2145153607);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.okButton_Click);

        resources.ApplyResources(this.cancelButton, ResourceStrings.Get(2145153651));
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Name = ResourceStrings.Get(2145153651);
        this.cancelButton.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.btnLoad, ResourceStrings.Get(2145153635));
        this.btnLoad.Name = ResourceStrings.Get(2145153635);
        this.btnLoad.UseVisualStyleBackColor = true;
        this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);

        resources.ApplyResources(this.btnSave, ResourceStrings.Get(2145153552));
        this.btnSave.Name = ResourceStrings.Get(2145153552);
        this.btnSave.UseVisualStyleBackColor = true;
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

        this.topPanel.Controls.Add(this.tabPanel);
        this.topPanel.Controls.Add(this.actionPanel);
        resources.ApplyResources(this.topPanel, ResourceStrings.Get(2145153537));
        this.topPanel.Name = ResourceStrings.Get(2145153537);

        this.tabPanel.Controls.Add(this.tabControl);
        resources.ApplyResources(this.tabPanel, ResourceStrings.Get(2145153586));
        this.tabPanel.Name = ResourceStrings.Get(2145153586);

        resources.ApplyResources(this.tabControl, ResourceStrings.Get(2145153599));
        this.tabControl.Name = ResourceStrings.Get(2145153599);
        this.tabControl.SelectedIndex = 0;

        this.actionPanel.Controls.Add(this.btnLoad);
        this.actionPanel.Controls.Add(this.btnDefaults);
        this.actionPanel.Controls.Add(this.btnCheckAll);
        this.actionPanel.Controls.Add(this.btnSave);
        this.actionPanel.Controls.Add(this.btnCheckNone);
        resources.ApplyResources(this.actionPanel, ResourceStrings.Get(2145153581));
        this.actionPanel.Name = ResourceStrings.Get(2145153581);

        resources.ApplyResources(this.btnDefaults, ResourceStrings.Get(2145153758));
        this.btnDefaults.Name = ResourceStrings.Get(2145153758);
        this.btnDefaults.UseVisualStyleBackColor = true;
        this.btnDefaults.Click += new System.EventHandler(this.btnDefaults_Click);

        resources.ApplyResources(this.btnCheckAll, ResourceStrings.Get(2145153743));
        this.btnCheckAll.Name = ResourceStrings.Get(2145153743);
        this.btnCheckAll.UseVisualStyleBackColor = true;
        this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);

        resources.ApplyResources(this.btnCheckNone, ResourceStrings.Get(2145153784));
        this.btnCheckNone.Name = ResourceStrings.Get(2145153784);
        this.btnCheckNone.UseVisualStyleBackColor = true;
        this.btnCheckNone.Click += new System.EventHandler(this.btnCheckNone_Click);

        resources.ApplyResources(this, ResourceStrings.Get(2145151842));
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.topPanel);
        this.Controls.Add(this.buttonPanel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = ResourceStrings.Get(2145153770);

        this.buttonPanel.ResumeLayout(false);
        this.topPanel.ResumeLayout(false);
        this.tabPanel.ResumeLayout(false);
        this.actionPanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    private sealed partial class StatusItem
    {
        private readonly string name;
        private string id;
        private bool defaultChecked;

        public StatusItem(string id, string name, bool defaultChecked)
        {
            SetId(id);

            this.name = name;

            SetDefault(defaultChecked);
        }

        /// <summary>
        /// The CheckedListBox shows this name as the item text.
        /// </summary>
        public override string ToString()
        {
            return this.name;
        }
    }
}
