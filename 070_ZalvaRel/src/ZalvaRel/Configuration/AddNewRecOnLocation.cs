/*
 * Dialog for choosing device records to add at a location. The combo box lists the keys of the
 * location dictionary. Choosing one fills the checked list with that location's global numbers and
 * asks LocationChangedAction which of them cannot be added; those items are marked Indeterminate.
 * On OK or merge, the checked count plus the existing count is tested against the maximum. If the
 * selection is within the limit, each checked item is named through NameFunction and the map from
 * global number to name goes to AddNewRecordsAction. The form's Tag carries the list of global
 * numbers from the selection handler to AddNewDevices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace ZalvaRel.Configuration
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "rec")]
    public class AddNewRecOnLocation : Form
    {
        /// <summary>
        /// Keyed by the text shown in the combo box; both the selection handler and AddNewDevices
        /// look the location up by that text.
        /// </summary>
        private Dictionary<string, DeviceLocation> locationList;
        /// <summary>
        /// Records already present; raised after each add so later limit checks include them.
        /// </summary>
        private int recCount;
        private int recMaxCount;
        /// <summary>
        /// Global number of the last checked item handled by AddNewDevices.
        /// </summary>
        private int lastRecCreated;
        private GetTextDelegate getTextFun;
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings")]
        public Action<Dictionary<int, string>> AddNewRecordsAction;   // int - global no, string - name 

        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings")]
        public OnAddNewLocationChanged LocationChangedAction;
        private string deviceType;
        private GetNewItemNameDelegate nameFun;

        #region WinForm

        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox toolStripComboBox1;
        private CheckedListBox checkedListBox1;
        private Button cancelButton;
        private Button okButton;
        private Button deselectAllButton;
        private Button selectAllButton;
        private Label lblMaxCount;
        private Button okMergeButton;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the dictionary reference as given; zoneCount and maxZoneCount become the baseline
        /// and the limit for CreateRecords.
        /// </summary>
        public AddNewRecOnLocation(Dictionary<string, DeviceLocation> locationList, int zoneCount, int maxZoneCount, GetTextDelegate getTextFunParam, string deviceType)
        {
            InitializeComponent();
            this.locationList = locationList;
            this.recCount = zoneCount;
            this.recMaxCount = maxZoneCount;
            this.getTextFun = getTextFunParam;
            this.deviceType = deviceType;
        }

        #endregion

        #region Properties

        public GetNewItemNameDelegate NameFunction
        {
            get { return nameFun; }
            set { nameFun = value; }
        }

        public int LastCreatedIndex
        {
            get
            {
                return lastRecCreated;
            }

            set
            {
                lastRecCreated = value;
            }
        }

        #endregion

        #region Events handlers

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void DeselectAllButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                checkedListBox1.SetItemCheckState(i, CheckState.Unchecked);
            }

            // Disabled after the loop because each uncheck raises ItemCheck, which enables them;
            // Indeterminate items are kept unchanged by that handler.
            okButton.Enabled = false;
            okMergeButton.Enabled = false;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void AddNewRecOnLocation_Load(object sender, EventArgs e)
        {
            foreach (string key in locationList.Keys)
            {
                toolStripComboBox1.Items.Add(key);
            }

            if (toolStripComboBox1.Items.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, which builds the list for the
                // first location; with no locations the list stays empty.
                toolStripComboBox1.SelectedIndex = 0;
            }

            okButton.Enabled = false;
            okMergeButton.Enabled = false;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void ToolStripComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            DeviceLocation currLocation = locationList[toolStripComboBox1.Items[toolStripComboBox1.SelectedIndex].ToString()];

            checkedListBox1.Items.Clear();
            int devNo = currLocation.StartGlobalNo;

            // Sized for two ranges of ItemsCount; without a second range the upper half stays 0.
            int[] lst = new int[currLocation.ItemsCount * 2];

            // Items are numbered from 1 with consecutive global numbers, e.g. start 10 and count 3
            // give 10, 11, 12.
            for (int i = 1; i <= currLocation.ItemsCount; ++i)
            {
                checkedListBox1.Items.Add(i.ToString() + ":  " + devNo.ToString() + " (0x)");
                lst[i - 1] = devNo;
                ++devNo;
            }

            if (currLocation.SecondGlobalNo > 0) // two sirens
            {
                // For second 100, start 10 and count 3: 100 + (10 − 3) − 1 = 106, so the second
                // range is 106, 107, 108, shown in decimal and hex.
                int sNo = currLocation.SecondGlobalNo + (currLocation.StartGlobalNo - currLocation.ItemsCount) - 1;

                for (int i = 1; i <= currLocation.ItemsCount; ++i)
                {
                    string item = string.Format("{0}:  {1} (0x{1:X})", currLocation.ItemsCount + i, sNo);
                    checkedListBox1.Items.Add(item);
                    lst[currLocation.ItemsCount + i - 1] = sNo;
                    ++sNo;
                }
            }

            // Element i matches list item i, which AddNewDevices relies on.
            this.Tag = lst;
            // The loop left devNo one past the range; stepping back gives the last first-range
            // number, 12 in the example.
            --devNo;
            BitVector32 devCanBeAdded =
                LocationChangedAction(
                    currLocation.StartGlobalNo,
                    devNo,
                    currLocation.SecondGlobalNo > 0 ? currLocation.SecondGlobalNo + (currLocation.StartGlobalNo - currLocation.ItemsCount) - 1 : 0);

            for (int i = 0; i < checkedListBox1.Items.Count; ++i)
            {
                // Bit i of the mask flags list item i, which then cannot be checked.
                if (devCanBeAdded[1 << i])
                {
                    checkedListBox1.SetItemCheckState(i, CheckState.Indeterminate); // cannot be checked
                }
            }

            // Disabled last, since marking items Indeterminate raised ItemCheck and enabled them.
            okButton.Enabled = false;
            okMergeButton.Enabled = false;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void SelectAllButton_Click(object sender, EventArgs e)
        {
            // Only Unchecked items change, so Indeterminate ones keep their state; the buttons are
            // enabled only if at least one item was checked here.
            bool hasChecked = false;

            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                if (checkedListBox1.GetItemCheckState(i) == CheckState.Unchecked)
                {
                    hasChecked = true;
                    checkedListBox1.SetItemCheckState(i, CheckState.Checked);
                }
            }

            if (hasChecked)
            {
                okButton.Enabled = true;
                okMergeButton.Enabled = true;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void CheckedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // cannot be checked
            if (e.CurrentValue == CheckState.Indeterminate)
            {
                e.NewValue = CheckState.Indeterminate;
            }
            else
            {
                okButton.Enabled = true;
                okMergeButton.Enabled = true;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void AddNewRecOnLocation_CreateBegin(object sender, EventArgs e)
        {
            int newRecCount;

            // When the limit would be exceeded, an error box is shown and nothing is added.
            if (!CreateRecords(out newRecCount))
            {
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, getTextFun.Invoke("Maximum record count is {0} but will be {1}"), newRecCount, recMaxCount);
                MessageBox.Show(this, msg, getTextFun.Invoke("Add zone"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }

            AddNewDevices();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void AddNewRecOnLocation_MergeBegin(object sender, EventArgs e)
        {
            int newRecCount;

            // Same steps as the create handler, but okMergeButton has DialogResult.OK, so a modal
            // dialog closes after this click, while okButton leaves the form open.
            if (!CreateRecords(out newRecCount))
            {
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, getTextFun.Invoke("Maximum record count is {0} but will be {1}"), newRecCount, recMaxCount);
                MessageBox.Show(this, msg, getTextFun.Invoke("Add zone"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }

            AddNewDevices();
        }

        /// <summary>
        /// Only counts and compares, creating nothing; Indeterminate items are not counted. For
        /// example, 3 checked with recCount 5 and maximum 8 passes (8 ≤ 8), while 4 checked fails.
        /// </summary>
        private bool CreateRecords(out int newRecCount)
        {

            int count = 0;
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                if (checkedListBox1.GetItemCheckState(i) == CheckState.Checked)
                {
                    count++;
                }

            }
            newRecCount = count;
            return count + recCount <= recMaxCount;
        }

        #endregion

        #region Private methods

        private void AddNewDevices()
        {
            // Stays empty for every item when NameFunction is null.
            string name = string.Empty;

            int[] globalNoArray = (int[])this.Tag;
            Dictionary<int, string> itemNameForGlobalNo = new Dictionary<int, string>(); // dictionary where int is global no and name is string

            DeviceLocation currLocation = locationList[toolStripComboBox1.Items[toolStripComboBox1.SelectedIndex].ToString()];

            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                if (checkedListBox1.GetItemCheckState(i) == CheckState.Checked)
                {
                    if (NameFunction != null)
                    {
                        // Passes the 1-based list position, so the k-th second-range item gets
                        // ItemsCount + k.
                        name = NameFunction(currLocation, i + 1, deviceType);
                    }

                    itemNameForGlobalNo.Add(globalNoArray[i], name);
                    lastRecCreated = globalNoArray[i];
                    // Marks the item as added so it cannot be picked again; the ItemCheck this
                    // raises re-enables both buttons, and only okButton is disabled below.
                    checkedListBox1.SetItemCheckState(i, CheckState.Indeterminate);
                }
            }

            // Runs before recCount is raised and gets an empty map when nothing was checked.
            if (AddNewRecordsAction != null)
            {
                AddNewRecordsAction(itemNameForGlobalNo);
            }

            if (itemNameForGlobalNo.Count > 0)
            {
                // Raises the baseline for later limit checks while the dialog stays open.
                recCount += itemNameForGlobalNo.Count;
            }
            okButton.Enabled = false;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddNewRecOnLocation));
            toolStrip1 = new ToolStrip();
            toolStripLabel1 = new ToolStripLabel();
            toolStripComboBox1 = new ToolStripComboBox();
            checkedListBox1 = new CheckedListBox();
            cancelButton = new Button();
            okButton = new Button();
            deselectAllButton = new Button();
            selectAllButton = new Button();
            lblMaxCount = new Label();
            okMergeButton = new Button();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            toolStrip1.Items.AddRange(new ToolStripItem[] {
            toolStripLabel1,
            toolStripComboBox1});
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Name = "toolStrip1";
            toolStrip1.TabStop = true;
            toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(toolStripLabel1, "toolStripLabel1");
            toolStripComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(toolStripComboBox1, "toolStripComboBox1");
            toolStripComboBox1.Name = "toolStripComboBox1";
            toolStripComboBox1.SelectedIndexChanged += new EventHandler(ToolStripComboBox1_SelectedIndexChanged);
            checkedListBox1.CheckOnClick = true;
            checkedListBox1.FormattingEnabled = true;
            resources.ApplyResources(checkedListBox1, "checkedListBox1");
            checkedListBox1.Name = "checkedListBox1";
            checkedListBox1.ItemCheck += new ItemCheckEventHandler(CheckedListBox1_ItemCheck);
            cancelButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(AddNewRecOnLocation_CreateBegin);
            resources.ApplyResources(deselectAllButton, "deselectAllButton");
            deselectAllButton.Name = "deselectAllButton";
            deselectAllButton.UseVisualStyleBackColor = true;
            deselectAllButton.Click += new EventHandler(DeselectAllButton_Click);
            resources.ApplyResources(selectAllButton, "selectAllButton");
            selectAllButton.Name = "selectAllButton";
            selectAllButton.UseVisualStyleBackColor = true;
            selectAllButton.Click += new EventHandler(SelectAllButton_Click);
            resources.ApplyResources(lblMaxCount, "lblMaxCount");
            lblMaxCount.Name = "lblMaxCount";
            okMergeButton.DialogResult = DialogResult.OK;
            resources.ApplyResources(okMergeButton, "okMergeButton");
            okMergeButton.Name = "okMergeButton";
            okMergeButton.UseVisualStyleBackColor = true;
            okMergeButton.Click += new EventHandler(AddNewRecOnLocation_MergeBegin);
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(okMergeButton);
            Controls.Add(lblMaxCount);
            Controls.Add(selectAllButton);
            Controls.Add(deselectAllButton);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            Controls.Add(checkedListBox1);
            Controls.Add(toolStrip1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "AddNewRecOnLocation";
            Load += new EventHandler(AddNewRecOnLocation_Load);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
