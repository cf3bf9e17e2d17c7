using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GUIClient.Api;
using UdPluginApi;
using UdPluginApi.Utilities;

namespace GUIClient.Controls
{
    /// <summary>
    /// The working panels view docked in the main window: the panel strip, a filter box and the
    /// list of the panels in the working set with their account code, site, customer and state.
    /// </summary>
    internal sealed class WorkingPanelsControl : UserControl, IWorkingPanelsView
    {
        private const int ImageOnline = 0;
        private const int ImageInProgress = 3;
        private const int ImageOffline = 4;

        private readonly IUdFailureLog failureLog;
        private readonly ToolStrip mainToolStrip;
        private readonly TextBox filterTextBox;
        private readonly ListView listView;
        private readonly ContextMenuStrip contextMenu;
        private readonly HelpProvider helpProvider;

        internal WorkingPanelsControl(IHelpFile helpFile, IUdFailureLog failureLog, ImageList imageList)
        {
            this.failureLog = failureLog;

            this.mainToolStrip = new ToolStrip { Dock = DockStyle.Top };

            var filterPanel = new Panel { Dock = DockStyle.Top, Height = 26 };
            var filterLabel = new Label { Text = Properties.Resources.tbFilter, Dock = DockStyle.Left, AutoSize = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            this.filterTextBox = new TextBox { Dock = DockStyle.Fill };
            this.filterTextBox.TextChanged += (sender, e) => this.OnFilterTextChanged?.Invoke(this, e);
            filterPanel.Controls.Add(this.filterTextBox);
            filterPanel.Controls.Add(filterLabel);

            this.contextMenu = new ContextMenuStrip();
            this.listView = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
                SmallImageList = imageList,
                ContextMenuStrip = this.contextMenu,
            };
            this.listView.Columns.Add(Properties.Resources.Panel, 160);
            this.listView.Columns.Add(string.Empty, 100);
            this.listView.Columns.Add(string.Empty, 100);
            this.listView.Columns.Add(string.Empty, 100);
            this.listView.Columns.Add(string.Empty, 120);
            this.listView.SelectedIndexChanged += this.ListView_SelectedIndexChanged;
            this.listView.DoubleClick += this.ListView_DoubleClick;

            this.Controls.Add(this.listView);
            this.Controls.Add(filterPanel);
            this.Controls.Add(this.mainToolStrip);

            this.helpProvider = new HelpProvider { HelpNamespace = helpFile.Location };
            this.helpProvider.SetShowHelp(this, true);
        }

        internal event Action<SysPanelData> OnIndexChanged;

        internal event Action<SysPanelData> OnDblClick;

        internal event EventHandler OnFilterTextChanged;

        internal ToolStrip MainToolStrip => this.mainToolStrip;

        public string FilterText => this.filterTextBox.Text;

        /// <summary>
        /// The panel selected in the list, or null.
        /// </summary>
        internal SysPanelData SelectedPanel => this.listView.SelectedItems.Count > 0 ? this.listView.SelectedItems[0].Tag as SysPanelData : null;

        /// <summary>
        /// Shows the panels, and selects the one with the given identifier when it is among them.
        /// </summary>
        internal void FillPanelListControl(IDictionary<int, SysPanelData> panels, int selectedPanel = 0)
        {
            this.listView.BeginUpdate();
            try
            {
                this.listView.Items.Clear();
                this.listView.Groups.Clear();
                foreach (var pair in panels.OrderBy(p => p.Value.Name))
                {
                    var panel = pair.Value;
                    var item = new ListViewItem(panel.Name ?? string.Empty)
                    {
                        Name = pair.Key.ToString(),
                        Tag = panel,
                        ImageIndex = ImageOffline,
                    };
                    item.SubItems.Add(panel.AccountSnapshot ?? string.Empty);
                    item.SubItems.Add(panel.Site?.Name ?? string.Empty);
                    item.SubItems.Add(panel.Customer?.Name ?? string.Empty);
                    item.SubItems.Add(string.Empty);
                    this.listView.Items.Add(item);
                }
            }
            finally
            {
                this.listView.EndUpdate();
            }

            if (selectedPanel != 0)
                this.SelectPanel(selectedPanel);
            else
                this.OnIndexChanged?.Invoke(null);
        }

        internal void SelectPanel(int panelId)
        {
            var item = this.FindItem(panelId);
            if (item == null)
                return;

            item.Selected = true;
            item.Focused = true;
            item.EnsureVisible();
        }

        /// <summary>
        /// The context menu of the list: the commands of the selected panel.
        /// </summary>
        internal void SetContextMenu(ToolStripItem[] items)
        {
            this.contextMenu.Items.Clear();
            if (items != null)
                this.contextMenu.Items.AddRange(items);
        }

        internal void UpdatePanelAccountCodeInListView(int panelId, string accountCode)
        {
            var item = this.FindItem(panelId);
            if (item != null)
                item.SubItems[1].Text = accountCode ?? string.Empty;
        }

        internal void UpdatePanelListItemProgress(int panelId, string name, int progress)
        {
            var item = this.FindItem(panelId);
            if (item == null)
                return;

            item.ImageIndex = ImageInProgress;
            item.SubItems[4].Text = $"{name} {progress}%";
        }

        internal void UpdatePanelListItemState(int panelId, UdDeviceState state, UdAsyncState asyncState)
        {
            var item = this.FindItem(panelId);
            if (item == null)
                return;

            item.ImageIndex = asyncState == UdAsyncState.InProgress ? ImageInProgress : state == UdDeviceState.Online ? ImageOnline : ImageOffline;
            item.SubItems[4].Text = state.ToString();
        }

        /// <summary>
        /// Groups the panels under the device each one belongs to (memberMapping: panel to group
        /// device; groupNames: group device to its name). Panels in no group stay ungrouped.
        /// </summary>
        internal void UpdateGroups(IDictionary<int, string> groupNames, IDictionary<int, int> memberMapping)
        {
            this.listView.BeginUpdate();
            try
            {
                this.listView.Groups.Clear();
                foreach (ListViewItem item in this.listView.Items)
                {
                    if (!int.TryParse(item.Name, out int panelId) || !memberMapping.TryGetValue(panelId, out int groupId))
                        continue;

                    var key = groupId.ToString();
                    var group = this.listView.Groups[key] ?? this.listView.Groups.Add(key, groupNames.TryGetValue(groupId, out var name) ? name : key);
                    item.Group = group;
                }
            }
            finally
            {
                this.listView.EndUpdate();
            }
        }

        private ListViewItem FindItem(int panelId)
        {
            var found = this.listView.Items.Find(panelId.ToString(), false);
            return found.Length > 0 ? found[0] : null;
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.OnIndexChanged?.Invoke(this.SelectedPanel);
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                    this.failureLog.Write($"GUIClient.WorkingPanelsControl.SelectedIndexChanged FAILED. Exception: {ex}");
            }
        }

        private void ListView_DoubleClick(object sender, EventArgs e)
        {
            var panel = this.SelectedPanel;
            if (panel != null)
                this.OnDblClick?.Invoke(panel);
        }
    }
}
