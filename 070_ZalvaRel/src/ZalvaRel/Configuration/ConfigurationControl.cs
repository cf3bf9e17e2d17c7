/*
 * Runs a configuration screen with a device tree and a multi-select device list on the left and
 * tabbed property grids on the right. Selecting a tree node removes the extra tabs and raises
 * AfterEntitySelect, so the host can fill the main grid through PropertyGridData and add tabs
 * through AddPropertyGridEditor. The last tab and grid item chosen are stored per node, tab
 * caption and device index in two dictionaries keyed by TabDeviceIdentifier, and they are restored
 * when grids are refilled. In read-only mode (busy) property bags are locked, key presses and
 * value changes are ignored, and in multiuser mode each interaction first checks that the panel
 * still exists. Edits are forwarded through DataGridValueChanged, ExtraDetailsDataGridValueChanged
 * and OnConfigChanged, and the in-place text box length is limited to fit the selected property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Framework;
using UdPluginApi.Events;
using System.Windows.Forms.Design;

namespace ZalvaRel.Configuration {
    public class ConfigurationControl : UserControl, IConfigView, IPluginControl {
        #region Member Variables

        /// <summary>
        /// Panel id passed in by IPluginControl.Show; CheckDeviceAccess tests this id, not the
        /// panel id of the selected tree data.
        /// </summary>
        private int panelId;
        /// <summary>
        /// Text of the selected tree node, used as the first part of every TabDeviceIdentifier key;
        /// kept in step by BeforeSelect, EntityTree and SelectEntityDataFromNodes.
        /// </summary>
        private string SelectedNodeName = string.Empty;

        /// <summary>
        /// Index of the currently selected device within the device list.
        /// </summary>
        public int SelectedDevice;

        /// <summary>
        /// Original MaxLength of the in-place editor while a property-specific limit is applied; -1
        /// means nothing is saved, and any positive value is written back and reset to -1 on the
        /// next restore.
        /// </summary>
        private int MaxLength = -1;
        /// <summary>
        /// True while more than one entry is selected in the device list box; while set, tab and
        /// grid item choices are not remembered.
        /// </summary>
        private bool multiSelection = false;
        /// <summary>
        /// Read-only flag taken from readOnlyAccess: it locks property bags, suppresses key
        /// presses, drops value-change events and turns on the device check in CheckDeviceAccess.
        /// </summary>
        private bool busy;
        /// <summary>
        /// Editor-service child control of the main Grid, or null when the CellEditor setting turns
        /// the length limits off; every in-place text box lookup goes through it.
        /// </summary>
        private readonly Control grid;
        private string HelpFilePath;
        private readonly bool isMultiuser;
        /// <summary>
        /// Asked by CheckDeviceAccess whether panelId still exists, but only when busy and
        /// isMultiuser are both set.
        /// </summary>
        private readonly IUdDeviceExists deviceExists;

        /// <summary>
        /// Raised when a configuration value has been changed.
        /// </summary>
        public EventHandler<EventUdConfigurationChanged> OnConfigChanged;

        /// <summary>
        /// Holds components created with a container (the context menu strip) so Dispose can
        /// release them together.
        /// </summary>
        private IContainer components;
        private TabControl tabControl1;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private ToolStrip toolStripMenuItems;
        private TreeView deviceListing;
        private ListBox deviceListBox;
        private TabPage tabPageMain;
        private PropertyGrid Grid;
        private ContextMenuStrip contextMenuStrip1;
        private HelpProvider helpProvider1;

        #endregion Member Variables

        #region IPluginControl Private Functions

        /// <seealso name="CS.plugin.configview.IPluginControl.Show"/>
        Control IPluginControl.Show(int panelId, string configData) {
            // The control fills whatever panel hosts it; the configData argument is not read here.
            this.panelId = panelId;
            this.Dock = DockStyle.Fill;
            return this;
        }

        #endregion IPluginControl Private Functions

        public ConfigurationControl(IUdDeviceExists deviceExists, bool isMultiuser) {
            this.deviceExists = deviceExists;
            this.isMultiuser = isMultiuser;

            InitializeComponent();
            // Must run after InitializeComponent, because Grid is created there.
            this.grid = GetPropertyGridTextBox(Grid);
        }

        public ConfigurationControl(IUdDeviceExists deviceExists,
                                    bool isMultiuser,
                                    bool readOnlyAccess,
                                    string helpFilePath,
                                    int selectedTreeNode,
                                    Dictionary<TabDeviceIdentifier, string> selectedTabPage,
                                    Dictionary<TabDeviceIdentifier, string> SelectedGridItem) {

            this.deviceExists = deviceExists;
            this.isMultiuser = isMultiuser;

            InitializeComponent();
            this.grid = GetPropertyGridTextBox(Grid);

            // busy is set before any data is shown, so later calls to ShowReadOnlyProperties and
            // the event handlers already see the read-only state.
            busy = readOnlyAccess;
            this.SelectedTreeNode = selectedTreeNode;
            this.SelectedTabPage = selectedTabPage;
            this.SelectedGridItem = SelectedGridItem;
            this.HelpFilePath = helpFilePath;
            // Only this constructor suppresses key presses on the main grid; grids added later
            // through AddDataGrid subscribe themselves.
            Grid.KeyDown += Grid_KeyDown;
        }

        /// <summary>
        /// Select the specific tree node
        /// </summary>
        public int SelectedTreeNode { get; private set; }

        /// <summary>
        /// Select the specific tab page
        /// </summary>
        public Dictionary<TabDeviceIdentifier, string> SelectedTabPage { get; private set; }

        /// <summary>
        /// Select the specific grid item
        /// </summary>
        public Dictionary<TabDeviceIdentifier, string> SelectedGridItem { get; private set; }

        /// <summary>
        /// When busy and data is not null, marks the bag read-only through TypeDescriptor and walks
        /// its PropertySpecList, locking each spec and recursing into nested SubProperty bags; data
        /// must then be a PropBag or the cast throws. The same reference is returned, so it can
        /// wrap assignments to SelectedObject.
        /// </summary>
        private object ShowReadOnlyProperties(object data) {
            if ((data != null) && busy) {
                TypeDescriptor.AddAttributes(data, new ReadOnlyAttribute(true));
                foreach (PropertySpec p in ((PropBag)data).PropertySpecList) {
                    p.PermanentReadOnly = true;
                    p.ReadOnly = true;
                    if (p.SubProperty != null) ShowReadOnlyProperties(p.SubProperty);
                } //foreach
            } //if
            return data;
        } //ShowReadOnlyProperties()

        /// <summary>
        /// Reads the CellEditor app setting: "Hide" in any letter case, or any text that parses to
        /// 0 (for example "0" or "00"), returns null and disables all length limits. A missing
        /// setting is null, fails both tests and so still searches the grid's children for the
        /// first control that implements IWindowsFormsEditorService.
        /// </summary>
        private static Control GetPropertyGridTextBox(PropertyGrid gridView) {
            string showCellEditor = ConfigurationManager.AppSettings["CellEditor"];
            int optionValue;
            if (!StringComparer.InvariantCultureIgnoreCase.Equals(showCellEditor, "Hide")
                && !(int.TryParse(showCellEditor, out optionValue)
                    && (optionValue == 0))) {
                foreach (Control ctl in gridView.Controls) {
                    if (ctl is IWindowsFormsEditorService) {
                        return ctl;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks inside the grid field, not the argument, for the first child TextBox; returns null
        /// when grid is null or has no TextBox child.
        /// </summary>
        private TextBox GetPropertyGridTextBox(Control ctl) {
            if (this.grid != null) {
                foreach (Control treeView in grid.Controls) {
                    TextBox answer = treeView as TextBox;
                    if (answer != null) {
                        return answer;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Restores the saved editor length once the grid's object changes, so a limit from the
        /// previous property does not carry over.
        /// </summary>
        private void ResetMaxLength() {
            if (this.MaxLength > 0) {
                var inplaceTextBox = GetPropertyGridTextBox(this.grid);
                if (inplaceTextBox != null) {
                    inplaceTextBox.MaxLength = this.MaxLength;
                    this.MaxLength = -1;
                }
            }
        }

        /// <summary>
        /// First restores any saved length, then applies a new limit for the chosen property and
        /// saves the current one. For a string property, the limit is MaxValue when it parses to a
        /// positive number; for an Int32 property, it is fixed at 12. For a validated string with
        /// both bounds set, it is the longer bound's text plus 4; for example MaxValidateValue
        /// "1000" and MaxValue "99999" give max(4, 5) + 4 = 9.
        /// </summary>
        private void UpdateFromPropertyGridSelectedGridItemChanged(PropertyDescriptor item) {
            var inplaceTextBox = GetPropertyGridTextBox(this.grid);
            if (inplaceTextBox != null) {
                if (this.MaxLength > 0) {
                    inplaceTextBox.MaxLength = this.MaxLength;
                    this.MaxLength = -1;
                }

                var propSpecDescriptor = item as PropertySpecDescriptor;
                if (propSpecDescriptor != null && propSpecDescriptor.pSpec != null) {
                    var propSpec = propSpecDescriptor.pSpec;
                    TypeConverter typeConvert = propSpecDescriptor.Converter;
                    int maxLength;
                    // A string property whose MaxValue is empty, non-numeric or not above 0 gets
                    // no limit from this branch.
                    if (typeConvert is StringConverter && int.TryParse(propSpec.MaxValue, out maxLength) && maxLength > 0) {
                        this.MaxLength = inplaceTextBox.MaxLength;
                        inplaceTextBox.MaxLength = maxLength;
                    } else if (typeConvert is Int32Converter) {
                        this.MaxLength = inplaceTextBox.MaxLength;
                        inplaceTextBox.MaxLength = 12;
                    } else if (typeConvert is StringConverterValidate) {
                        if (!string.IsNullOrWhiteSpace(propSpec.MaxValidateValue)
                            && !string.IsNullOrWhiteSpace(propSpec.MaxValue)) {
                            int newMaxLength = Math.Max(propSpec.MaxValidateValue.Length, propSpec.MaxValue.Length) + 4;
                            this.MaxLength = inplaceTextBox.MaxLength;
                            inplaceTextBox.MaxLength = newMaxLength;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// F5 clicks the first toolbar item whose ContextMenuDescriptor action is
        /// ButtonConfigRefreshClicked; the key is still passed to the base class afterwards, so
        /// other handling of F5 is not blocked.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {

            if (keyData == Keys.F5) {

                foreach (ToolStripItem item in toolStripMenuItems.Items) {
                    // Every item checked before the match must carry a ContextMenuDescriptor in
                    // Tag, or the cast throws.
                    if (((ContextMenuDescriptor)item.Tag).ActionName.Equals("ButtonConfigRefreshClicked")) {
                        item.PerformClick();
                        break;
                    }
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e) {
            // In read-only mode every key press is swallowed, so values cannot be typed into the
            // grid.
            e.SuppressKeyPress = busy;
        }

        /// <summary>
        /// Removes all TabPages except the main one, keeping the remembered
        /// tab and grid item selection and the focus on the device list box.
        /// </summary>
        private void RemoveExtraTabPages() {
            // Keys use an empty tab caption for the tab choice of a node and device, and the tab
            // caption for the grid item chosen on that tab.
            string selectedTab = string.Empty;
            string selectedGridItem = string.Empty;

            // Focus is noted before tabs are removed, because changing tabs can move focus away
            // from the list box.
            bool controllerInFocus = deviceListBox.ContainsFocus;

            selectedTab = string.Empty;
            selectedGridItem = string.Empty;
            TabDeviceIdentifier selectedItemId = new TabDeviceIdentifier(SelectedNodeName, string.Empty, SelectedDevice);
            if (SelectedTabPage.ContainsKey(selectedItemId)) {
                selectedTab = SelectedTabPage[selectedItemId];

                TabDeviceIdentifier tabId = new TabDeviceIdentifier(SelectedNodeName, selectedTab, SelectedDevice);
                if (SelectedGridItem.ContainsKey(tabId)) {
                    selectedGridItem = SelectedGridItem[tabId];
                }

                foreach (TabPage item in tabControl1.TabPages) {
                    if (item.Name != "Main") {
                        tabControl1.TabPages.Remove(item);
                    }
                }

                if (SelectedTabPage.ContainsKey(selectedItemId)
                    && !string.IsNullOrEmpty(selectedTab)) {
                    // The values read before the removal are written back, so the remembered
                    // entries end as they were, whatever selection events the removal raised.
                    SelectedTabPage[selectedItemId] = selectedTab;
                }
                if (SelectedGridItem.ContainsKey(tabId)
                    && !string.IsNullOrEmpty(selectedGridItem)) {
                    SelectedGridItem[tabId] = selectedGridItem;
                }
            } else {
                // With no remembered tab for this node and device, the pages are removed with
                // nothing to restore.
                foreach (TabPage item in tabControl1.TabPages) {
                    if (item.Name != "Main") {
                        tabControl1.TabPages.Remove(item);
                    }
                }
            }

            // Gives focus back to the list box if it had it, so keyboard navigation through
            // devices is not broken.
            if (controllerInFocus) {
                deviceListBox.Focus();
            }
        }

        /// <summary>
        /// Finds the tab page whose Name matches id ignoring case (the last match wins), or creates
        /// one with that Name and caption. A new page is selected again if its caption is the tab
        /// remembered for this node and device. Each call adds a new PropertyGrid docked on the
        /// page, even when the page already existed, wires its events and fills it through
        /// ShowReadOnlyProperties.
        /// </summary>
        private PropertyGrid AddDataGrid(string id, PropertyBuilder propBuilder, string caption) {
            TabPage tabPage = null;
            foreach (TabPage page in tabControl1.TabPages) {
                if (page.Name.Equals(id, StringComparison.InvariantCultureIgnoreCase)) {
                    tabPage = page;
                }
            }

            if (tabPage == null) {
                tabPage = new TabPage(caption);
                tabPage.Name = id;
                tabControl1.TabPages.Add(tabPage);

                TabDeviceIdentifier targetKey = new TabDeviceIdentifier(SelectedNodeName, string.Empty, SelectedDevice);
                // FirstOrDefault on an empty or non-matching dictionary gives a default pair whose
                // Value is null, which IsNullOrEmpty treats as no remembered tab.
                string selectedTab = SelectedTabPage.FirstOrDefault(entry => entry.Key.Equals(targetKey)).Value;
                bool controllerInFocus = deviceListBox.ContainsFocus;
                if (!string.IsNullOrEmpty(selectedTab)) {
                    foreach (TabPage page in tabControl1.TabPages) {
                        if (page.Text == selectedTab) {
                            tabControl1.SelectedTab = page;
                        }
                    }
                }
                if (controllerInFocus) {
                    deviceListBox.Focus();
                }
            }

            PropertyGrid propertyGrid = new PropertyGrid();
            propertyGrid.Tag = propBuilder.DevType;
            propertyGrid.PropertyValueChanged += ExtraGrid_PropertyValueChanged;
            propertyGrid.SelectedObject = ShowReadOnlyProperties(propBuilder.GetPropertyBag());
            tabPage.Controls.Add(propertyGrid);
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.LineColor = SystemColors.ControlDark;
            propertyGrid.KeyDown += Grid_KeyDown;
            propertyGrid.SelectedGridItemChanged += Grid_SelectedGridItemChanged;

            // Grid item keys for extra grids use the caption of the hosting page, read through
            // Parent after the grid has been added to it.
            TabDeviceIdentifier tabId = new TabDeviceIdentifier(SelectedNodeName, propertyGrid.Parent.Text, SelectedDevice);
            // The remembered item is restored only if the new grid already shows a selected item;
            // no focus is taken.
            if (propertyGrid.SelectedGridItem != null && SelectedGridItem.ContainsKey(tabId)) {
                SelectGridItem(propertyGrid, SelectedGridItem[tabId], false);
            }
            return propertyGrid;
        }

        /// <summary>
        /// Refills the first control on the matching page with a new property bag and forces a
        /// redraw; an unknown id leaves everything as it is. The caption argument is not used.
        /// </summary>
        private void UpdateDataGrid(string id, PropertyBuilder propBuilder, string caption) {
            TabPage tabPage = null;
            foreach (TabPage page in tabControl1.TabPages) {
                if (page.Name.Equals(id, StringComparison.InvariantCultureIgnoreCase)) {
                    tabPage = page;
                }
            }
            if (tabPage == null) {
                return;
            }

            PropertyGrid propertyGrid = tabPage.Controls[0] as PropertyGrid;
            if (tabPage.Controls[0] != null) {
                propertyGrid.SelectedObject = ShowReadOnlyProperties(propBuilder.GetPropertyBag());
                propertyGrid.Invalidate();
                propertyGrid.Refresh();
            }
        }

        private void ConfigurationControl_Load(object sender, EventArgs e) {
            // Uses the help file path given to the second constructor; with the first constructor
            // it stays null.
            helpProvider1.HelpNamespace = HelpFilePath;
        }

        /// <summary>
        /// Handles value edits on grids added by AddDataGrid. In read-only mode the change is
        /// dropped before any listener hears of it. Otherwise ExtraDetailsDataGridValueChanged is
        /// raised and then OnConfigChanged, with the caption and panel id of the selected tree data
        /// and the changed item's Tag, or null if the Tag is not a List&lt;int&gt;.
        /// </summary>
        private void ExtraGrid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e) {
            if (busy) {
                return;
            }
            PropertyValueChangedEventHandler handler = ExtraDetailsDataGridValueChanged;
            if (handler != null) {
                handler(sender, e);
            }
            if (OnConfigChanged != null) {
                OnConfigChanged(sender, new EventUdConfigurationChanged(SelectedEntityData.Caption, e.ChangedItem.Tag as List<int>, 201, SelectedEntityData.PanelId));
            }
        }

        /// <summary>
        /// Same flow as ExtraGrid_PropertyValueChanged for the main Grid, except that
        /// DataGridValueChanged is raised instead.
        /// </summary>
        private void Grid_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e) {
            if (busy) {
                return;
            }
            PropertyValueChangedEventHandler handler = DataGridValueChanged;
            if (handler != null) {
                handler(sender, e);
            }
            if (OnConfigChanged != null) {
                OnConfigChanged(sender, new EventUdConfigurationChanged(SelectedEntityData.Caption, e.ChangedItem.Tag as List<int>, 201, SelectedEntityData.PanelId));
            }
        }

        /// <summary>
        /// Raises OnConfigChanged with a null sender for changes reported from outside through
        /// OnConfigurationChanged.
        /// </summary>
        private void RaiseConfigChanged(EventUdConfigurationChanged items) {
            if (OnConfigChanged != null) {
                OnConfigChanged(null, items);
            }
        }

        private void DeviceListing_AfterSelect(object sender, TreeViewEventArgs e) {
            // CheckDeviceAccess disables the control when the device is gone, so selection changes
            // after that neither clear tabs nor reach the host.
            if (!this.Enabled) {
                return;
            }
            RemoveExtraTabPages();
            if (AfterEntitySelect != null) {
                AfterEntitySelect(sender, null);
            }
        }

        /// <summary>
        /// Fills the entity tree and selects the remembered tree node.
        /// </summary>
        public TreeNode[] EntityTree {
            // Appends the nodes and selects the root node at SelectedTreeNode; an index that is
            // out of range (for example 5 with three roots) throws and falls back to root 0.
            // SelectedNodeName is taken from the node that ends up selected.
            set {
                deviceListing.Nodes.AddRange(value);
                try {
                    deviceListing.SelectedNode = deviceListing.Nodes[SelectedTreeNode];
                } catch (Exception) {
                    SelectedTreeNode = 0;
                    deviceListing.SelectedNode = deviceListing.Nodes[SelectedTreeNode];
                }
                SelectedNodeName = deviceListing.SelectedNode.Text;
            }
        }

        public void OnConfigurationChanged(EventUdConfigurationChanged items) {
            RaiseConfigChanged(items);
        }

        public event TreeViewEventHandler AfterEntitySelect;

        /// <summary>
        /// Shows the given data in the main PropertyGrid and restores the remembered grid item.
        /// </summary>
        public void PropertyGridData(object value, bool focus) {
            // Looks up the label remembered for the main grid under an empty tab caption; with
            // none, the current selection is moved to the first item among its siblings before the
            // object is replaced.
            TabDeviceIdentifier itemId = new TabDeviceIdentifier(SelectedNodeName, string.Empty, SelectedDevice);
            string selectedLabel = string.Empty;
            if (SelectedGridItem.ContainsKey(itemId)) {
                selectedLabel = SelectedGridItem[itemId];
            } else if (string.IsNullOrEmpty(selectedLabel) && Grid.SelectedGridItem != null) {
                Grid.SelectedGridItem = Grid.SelectedGridItem.Parent.GridItems[0];
            }
            // The label is restored only after the new object is shown, since the grid items are
            // rebuilt when SelectedObject changes.
            Grid.SelectedObject = ShowReadOnlyProperties(value);
            if (!string.IsNullOrEmpty(selectedLabel) && Grid.SelectedGridItem != null) {
                SelectGridItem(Grid, selectedLabel, focus);
            }
        }

        public event PropertyValueChangedEventHandler DataGridValueChanged;

        public ImageList ImageList {
            set {
                deviceListing.ImageList = value;
            }
        }

        public ListBox DeviceListControl {
            get {
                return deviceListBox;
            }
        }

        /// <summary>
        /// Redraws the main grid and returns focus to the list box if it had it before.
        /// </summary>
        public void RefreshPropertyEditor() {
            bool controllerInFocus = deviceListBox.ContainsFocus;
            Grid.Invalidate();
            Grid.Refresh();
            if (controllerInFocus) {
                deviceListBox.Focus();
            }
        }

        public void SelectedDeviceCaptionChange(string caption) {
            bool controllerInFocus = deviceListBox.ContainsFocus;
            // Renames the first tab page, which is the Main page added in InitializeComponent.
            tabControl1.TabPages[0].Text = caption;
            if (controllerInFocus) {
                deviceListBox.Focus();
            }
        }

        /// <summary>
        /// Add a new PropertyGrid to the Tab Page of specified ID along
        /// with the caption to be displayed within the tab page.
        /// The PropertyBuilder object to draw the specified TabPage  and PropertyGrid data
        /// </summary>
        public System.Windows.Forms.PropertyGrid AddPropertyGridEditor(string id, PropertyBuilder propBuilder, string caption) {
            return AddDataGrid(id, propBuilder, caption);
        }

        /// <summary>
        /// Refreshes the data in the property grid of the Tab Page of specified ID
        /// </summary>
        /// <param name="id">The Tab Name ID</param>
        /// <param name="caption">The Tab Caption to be displayed in the specified Tab Page</param>
        /// <param name="propBuilder"></param>
        public void RefreshPropertyGridEditor(string id, PropertyBuilder propBuilder, string caption) {
            UpdateDataGrid(id, propBuilder, caption);
        }

        /// <summary>
        /// Remove the extra Tab pages created.
        /// </summary>
        public void RemoveExtraPropertyGridEditors() {
            RemoveExtraTabPages();
        }

        /// <summary>
        /// Reference to the device data of the currently selected tree node item.
        /// </summary>
        public TTreeDeviceData SelectedEntityData {
            get {
                // Throws if no tree node is selected; returns null if the node's Tag is not a
                // TTreeDeviceData.
                return deviceListing.SelectedNode.Tag as TTreeDeviceData;
            }
        }

        /// <summary>
        /// List of device data contained within the leaf tree nodes.
        /// </summary>
        public List<TTreeDeviceData> AllEntityData {
            get {
                List<TTreeDeviceData> treeData = new List<TTreeDeviceData>();
                // Only leaf nodes contribute, and a leaf whose Tag is not a TTreeDeviceData adds a
                // null entry.
                GetTreeDeviceDataFromTreeItems(deviceListing.Nodes, treeData);
                return treeData;
            }
        }

        /// <summary>
        /// List of the leaf tree nodes.
        /// </summary>
        public List<TreeNode> AllTreeNodeData {
            get {
                List<TreeNode> treeNodes = new List<TreeNode>();
                GetTreeNodesFromTreeItems(deviceListing.Nodes, treeNodes);
                return treeNodes;
            }
        }

        /// <summary>
        /// Action to select the TreeNodeItem based upon type namespace of the device data
        /// </summary>
        public Action<string> SelectEntityData {
            get {
                return SelectEntityDataFromNodes;
            }
        }

        /// <summary>
        /// Action to select the Settings within the PropertyGrid based upon the Settings ID
        /// </summary>
        public Action<string> SelectSettingData {
            get {
                return SelectPropertyGridData;
            }
        }

        /// <summary>
        /// Set the list of ToolStripItems in the ToolStrip of the ConfiguartionControl
        /// </summary>
        public void AddToolStripItems(ToolStripItem[] items) {
            // The toolbar is cleared on every call, so passing null or an empty array leaves it
            // empty.
            toolStripMenuItems.Items.Clear();
            if (items != null) {
                toolStripMenuItems.Items.AddRange(items);
            }
        }

        /// <summary>
        /// Search for the device data within the TreeNodes and select its node
        /// </summary>
        /// <param name="devType">Namespace/Token Type of the device data</param>
        public void SelectEntityDataFromNodes(string devType) {
            // Compares DevType ignoring case and stops at the first leaf that matches; if none
            // matches, the selection does not change.
            foreach (var node in AllTreeNodeData) {
                TTreeDeviceData entityData = node.Tag as TTreeDeviceData;
                if (entityData != null
                    && entityData.DevType.Equals(devType, StringComparison.InvariantCultureIgnoreCase)) {
                    deviceListing.SelectedNode = node;
                    // The name is set here as well, because keys built before the selection events
                    // run must use the new node.
                    SelectedNodeName = deviceListing.SelectedNode.Text;
                    deviceListing.SelectedNode.EnsureVisible();
                    deviceListing.Select();
                    break;
                }
            }
        }

        // Search for PropertyGridItem.
        private void SelectPropertyGridData(string settingDatId) {
            // Searches the items returned for the main Grid. Both leaves and parents are matched
            // by GetPropId; the children of a matching parent are not searched, while the children
            // of any other parent are searched through the recursive overload.
            var allGridItems = new List<GridItem>(GridItemExtensions.SelectedItemTree(Grid));
            if (allGridItems.Count == 0) {
                return;
            }

            List<GridItem> foundGridItems = new List<GridItem>();

            foreach (System.Windows.Forms.GridItem item in allGridItems) {
                var propDescriptor = item.PropertyDescriptor as PropertySpecDescriptor;
                if (propDescriptor != null) {
                    if (item.GridItems.Count == 0) {
                        if (propDescriptor.GetPropId.Equals(settingDatId)) {
                            foundGridItems.Add(item);
                        }
                    } else {
                        if (propDescriptor.GetPropId.Equals(settingDatId)) {
                            foundGridItems.Add(item);
                        } else {
                            SelectPropertyGridData(item.GridItems, settingDatId, foundGridItems);
                        }
                    }
                }
            }

            // Retrieve the outermost GridItem
            GridItem selectedItem = foundGridItems.FirstOrDefault();
            if (selectedItem != null) {
                // Parents are opened before selecting, so the found item is on screen when it is
                // selected.
                ExpandAncestor(selectedItem);

                // Make sure the control has the focus to update to the new item
                Grid.Select();
                Grid.Focus();

                // Select the item within the PropertyGrid
                selectedItem.Select();
            }
        }

        // Find any ancestors of the child GridItem in question.
        private void ExpandAncestor(GridItem item) {
            // Walks upwards opening each parent and stops at the root or at the first parent that
            // cannot be expanded.
            if (item.Parent != null) {
                if (item.Parent.Expandable) {
                    item.Parent.Expanded = true;
                    ExpandAncestor(item.Parent);
                }
            }
        }

        /// <summary>
        /// Recursive part of the search; adds matches to pgvItems in the order the items are
        /// visited, following the same parent and leaf rules as the top-level loop.
        /// </summary>
        private void SelectPropertyGridData(GridItemCollection children, string settingDatId, List<GridItem> pgvItems) {
            foreach (System.Windows.Forms.GridItem item in children) {
                var propDescriptor = item.PropertyDescriptor as PropertySpecDescriptor;
                if (propDescriptor != null) {
                    if (item.GridItems.Count == 0) {
                        if (propDescriptor.GetPropId.Equals(settingDatId)) {
                            pgvItems.Add(item);
                        }
                    } else {
                        if (propDescriptor.GetPropId.Equals(settingDatId)) {
                            pgvItems.Add(item);
                        } else {
                            SelectPropertyGridData(item.GridItems, settingDatId, pgvItems);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the toolbar of the main PropertyGrid with the given items.
        /// </summary>
        public void AddToolbarToPropertyGrid(ToolStripItem[] items) {
            // Null or empty input leaves the toolbar hidden and unchanged.
            if (items == null || items.Length == 0) {
                return;
            }
            Grid.ToolbarVisible = true;
            // Replaces the items of every ToolStrip found among the grid's child controls.
            foreach (Control ctl in Grid.Controls) {
                ToolStrip toolStrip = ctl as ToolStrip;
                if (toolStrip != null) {
                    toolStrip.Items.Clear();
                    toolStrip.Items.AddRange(items);
                }
            }
        }

        public event PropertyValueChangedEventHandler ExtraDetailsDataGridValueChanged;

        /// <summary>
        /// Returns true without checking unless the control is read-only and multiuser. If the
        /// panel no longer exists, the whole control is disabled and an error box is shown before
        /// false is returned.
        /// </summary>
        private bool CheckDeviceAccess() {
            if (!busy || !isMultiuser) {
                return true;
            }
            if (deviceExists.Test(panelId)) {
                return true;
            }
            this.Enabled = false;
            MessageBox.Show(ResourceStrings.ResourceText20(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        private void DeviceListing_BeforeSelect(object sender, TreeViewCancelEventArgs e) {
            CheckDeviceAccess();
            // Index is the node's position among its siblings; EntityTree later reads it as an
            // index into the root nodes.
            SelectedTreeNode = e.Node.Index;
            SelectedNodeName = e.Node.Text;
        }

        private void DeviceListBox_MouseDown(object sender, MouseEventArgs e) {
            CheckDeviceAccess();
        }

        private void ToolStripMenuItems_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            // When access is refused and the clicked item is a drop-down button, its drop-down is
            // closed so no menu choice can follow.
            if (!CheckDeviceAccess() && e.ClickedItem is ToolStripDropDownButton) {
                (e.ClickedItem as ToolStripDropDownButton).DropDown.Close();
            }
        }

        /// <summary>
        /// Depth-first; a node with no children counts as a leaf and adds its Tag, otherwise only
        /// its subtree is searched.
        /// </summary>
        private void GetTreeDeviceDataFromTreeItems(TreeNodeCollection nodes, List<TTreeDeviceData> treeData) {
            foreach (TreeNode node in nodes) {
                if (node.FirstNode == null) {
                    treeData.Add(node.Tag as TTreeDeviceData);
                } else {
                    GetTreeDeviceDataFromTreeItems(node.Nodes, treeData);
                }
            }
        }

        private void GetTreeNodesFromTreeItems(TreeNodeCollection nodes, List<TreeNode> treeNodes) {
            foreach (TreeNode node in nodes) {
                if (node.FirstNode == null) {
                    treeNodes.Add(node);
                } else {
                    GetTreeNodesFromTreeItems(node.Nodes, treeNodes);
                }
            }
        }

        /// <summary>
        /// Brings the form that hosts this control to the front; returns false when the control is
        /// not on any form.
        /// </summary>
        public bool ShowApplicationMainScreen() {
            Form form = this.FindForm();
            if (form != null) {
                form.Activate();
                return true;
            }
            return false;
        }

        private void TabControl1_Selected(object sender, TabControlEventArgs e) {
            // Records the chosen tab caption for the current node and device, updating an existing
            // entry or adding a new one.
            if (!multiSelection) {
                TabDeviceIdentifier itemId = new TabDeviceIdentifier(SelectedNodeName, string.Empty, SelectedDevice);
                if (SelectedTabPage.ContainsKey(itemId)) {
                    SelectedTabPage[itemId] = e.TabPage.Text;
                    return;
                }
                SelectedTabPage.Add(itemId, e.TabPage.Text);
            }
        }

        private void Grid_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e) {
            // Length limits are applied even while several devices are selected; only the
            // remembering of the item is skipped.
            UpdateFromPropertyGridSelectedGridItemChanged(e.NewSelection.PropertyDescriptor);
            if (!multiSelection) {
                TabDeviceIdentifier tabId;
                // The main Grid is recognised by the Name given to it in InitializeComponent, and
                // its items are keyed with an empty tab caption; extra grids use their page
                // caption.
                if (((PropertyGrid)sender).Name == StringResources.GetString(-649240568)) {
                    tabId = new TabDeviceIdentifier(SelectedNodeName, string.Empty, SelectedDevice);
                } else {
                    tabId = new TabDeviceIdentifier(SelectedNodeName, ((PropertyGrid)sender).Parent.Text, SelectedDevice);
                }
                if (SelectedGridItem.ContainsKey(tabId)) {
                    SelectedGridItem[tabId] = e.NewSelection.Label;
                    return;
                }
                SelectedGridItem.Add(tabId, e.NewSelection.Label);
            }
        }

        private void Grid_SelectedObjectsChanged(object sender, EventArgs e) {
            ResetMaxLength();
        }

        private void SelectGridItem(PropertyGrid propertyGrid, string targetLabel, bool focus) {
            // The first item whose label matches is chosen, so a label that appears under two
            // parents always restores the first one found.
            GridItem gridItem = GridItemExtensions.SelectedItemTree(propertyGrid).FirstOrDefault(item => item.Label == targetLabel);
            if (gridItem != null) {
                if (focus) {
                    propertyGrid.Focus();
                }
                // The parent is opened so the selected item is visible.
                gridItem.Parent.Expanded = true;
                gridItem.Select();
            }
        }

        private void DeviceListBox_SelectedIndexChanged(object sender, EventArgs e) {
            // SelectedIndex is the first selected entry, or -1 when nothing is selected.
            multiSelection = ((ListBox)sender).SelectedItems.Count > 1;
            SelectedDevice = ((ListBox)sender).SelectedIndex;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the left split holds the toolbar above a second split with the tree
        /// and the list box, and the right side holds the tab control whose page named Main hosts
        /// Grid. That page name is what RemoveExtraTabPages keeps. Layout is suspended while
        /// children are added and resumed at the end.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            this.tabControl1 = new TabControl();
            this.tabPageMain = new TabPage();
            this.Grid = new PropertyGrid();
            this.splitContainer1 = new SplitContainer();
            this.splitContainer2 = new SplitContainer();
            this.deviceListing = new TreeView();
            this.deviceListBox = new ListBox();
            this.toolStripMenuItems = new ToolStrip();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.helpProvider1 = new HelpProvider();
            this.tabControl1.SuspendLayout();
            this.tabPageMain.SuspendLayout();
            ((ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)this.splitContainer2).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageMain);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Margin = new Padding(2);
            this.tabControl1.Name = StringResources.GetString(-649240559);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(414, 548);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.Selected += new TabControlEventHandler(this.TabControl1_Selected);
            // 
            // tabPageMain
            // 
            this.tabPageMain.Controls.Add(this.Grid);
            this.tabPageMain.Location = new Point(4, 22);
            this.tabPageMain.Margin = new Padding(2);
            this.tabPageMain.Name = "Main";
            this.tabPageMain.Size = new Size(406, 522);
            this.tabPageMain.TabIndex = 0;
            this.tabPageMain.Text = StringResources.GetString(-649240518);
            this.tabPageMain.UseVisualStyleBackColor = true;
            // 
            // Grid
            // 
            this.Grid.Dock = DockStyle.Fill;
            this.Grid.LineColor = SystemColors.ControlDark;
            this.Grid.Location = new Point(0, 0);
            this.Grid.Margin = new Padding(2);
            this.Grid.Name = StringResources.GetString(-649240568);
            this.Grid.Size = new Size(406, 522);
            this.Grid.TabIndex = 0;
            this.Grid.ToolbarVisible = false;
            this.Grid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.Grid_PropertyValueChanged);
            this.Grid.SelectedGridItemChanged += new SelectedGridItemChangedEventHandler(this.Grid_SelectedGridItemChanged);
            this.Grid.SelectedObjectsChanged += new EventHandler(this.Grid_SelectedObjectsChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Margin = new Padding(2);
            this.splitContainer1.Name = StringResources.GetString(-649240524);
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel1.Controls.Add(this.toolStripMenuItems);
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Size = new Size(795, 548);
            this.splitContainer1.SplitterDistance = 378;
            this.splitContainer1.SplitterWidth = 3;
            this.splitContainer1.TabIndex = 2;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Location = new Point(0, 25);
            this.splitContainer2.Margin = new Padding(2);
            this.splitContainer2.Name = StringResources.GetString(-649240482);
            this.splitContainer2.Panel1.Controls.Add(this.deviceListing);
            this.splitContainer2.Panel2.Controls.Add(this.deviceListBox);
            this.splitContainer2.Size = new Size(378, 523);
            this.splitContainer2.SplitterDistance = 189;
            this.splitContainer2.SplitterWidth = 3;
            this.splitContainer2.TabIndex = 2;
            // 
            // deviceListing
            // 
            this.deviceListing.Dock = DockStyle.Fill;
            this.deviceListing.HideSelection = false;
            this.deviceListing.Location = new Point(0, 0);
            this.deviceListing.Margin = new Padding(2);
            this.deviceListing.Name = StringResources.GetString(-649240480);
            this.deviceListing.Size = new Size(189, 523);
            this.deviceListing.TabIndex = 0;
            this.deviceListing.BeforeSelect += new TreeViewCancelEventHandler(this.DeviceListing_BeforeSelect);
            this.deviceListing.AfterSelect += new TreeViewEventHandler(this.DeviceListing_AfterSelect);
            // 
            // deviceListBox
            // 
            this.deviceListBox.Dock = DockStyle.Fill;
            this.deviceListBox.FormattingEnabled = true;
            this.deviceListBox.Location = new Point(0, 0);
            this.deviceListBox.Margin = new Padding(2);
            this.deviceListBox.Name = StringResources.GetString(-649240440);
            this.deviceListBox.SelectionMode = SelectionMode.MultiExtended;
            this.deviceListBox.Size = new Size(186, 523);
            this.deviceListBox.TabIndex = 0;
            this.deviceListBox.SelectedIndexChanged += new EventHandler(this.DeviceListBox_SelectedIndexChanged);
            this.deviceListBox.MouseDown += new MouseEventHandler(this.DeviceListBox_MouseDown);
            // 
            // toolStripMenuItems
            // 
            this.toolStripMenuItems.Location = new Point(0, 0);
            this.toolStripMenuItems.Name = StringResources.GetString(-649239168);
            this.toolStripMenuItems.Size = new Size(378, 25);
            this.toolStripMenuItems.TabIndex = 1;
            this.toolStripMenuItems.Text = StringResources.GetString(-649239168);
            this.toolStripMenuItems.ItemClicked += new ToolStripItemClickedEventHandler(this.ToolStripMenuItems_ItemClicked);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = StringResources.GetString(-649240418);
            this.contextMenuStrip1.Size = new Size(61, 4);
            // 
            // ConfigurationControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.helpProvider1.SetHelpKeyword(this, StringResources.GetString(-649240410));
            this.helpProvider1.SetHelpNavigator(this, HelpNavigator.Topic);
            this.Margin = new Padding(2);
            this.Name = StringResources.GetString(-649240378);
            this.helpProvider1.SetShowHelp(this, true);
            this.Size = new Size(795, 548);
            this.Load += new EventHandler(this.ConfigurationControl_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPageMain.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer2).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
