/*
 * A modal picker that lets the user move panels from a left list of every panel they may see into
 * a right list, capped at a maximum count. The constructor loads panel descriptions and keeps only
 * those whose ids the authorization manager returns. The load handler copies the caller's starting
 * ids into SelectedDevices and shows them on the right. The left list is virtual: assigning
 * panelsToDisplay resizes it and clears its item cache, and filter text reaches it through a
 * timer-driven delay. OK rebuilds SelectedDevices from the right list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GUIClient.Api;
using GUIClient.Properties;

using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using RalroLin.Api;
using ZalvaRel;
using ConfigurationConfig.Api;

namespace GUIClient
{
    public class SelectPanelDlg : Form
    {
        internal SelectPanelDlg(IHelpFile helpFile,
                                IUdDbConnectionFactory appDbFactory,
                                IRunningPlugins plugins,
                                IUdFailureLog failureLog,
                                IAuthorizationManager authorizationManager,
                                List<int> selectedDevices,
                                int maxPanels)
        {
            // The incoming selectedDevices list is only stored here. SelectedPanelDlg_Load copies
            // it into SelectedDevices, so the caller's list is left as it was.
            this.helpFile = helpFile;

            this.srcColumnSorter = new ListViewItemComparer(failureLog);
            this.dstColumnSorter = new ListViewItemComparer(failureLog);

            // This must run before the panelsToDisplay assignment below, because that setter
            // writes to listView1.
            this.InitializeComponent();

            this.maxSelectedPanels = maxPanels;
            this.selectedDevices = selectedDevices;

            var panels = PanelDescription.LoadPanelsDescriptions(appDbFactory,
                                                                 plugins,
                                                                 authorizationManager);

            // Maps each panel id to its site id, which may be null. ToDictionary throws if two
            // panels share an id.
            Dictionary<int, int?> panelDictionary = panels.ToDictionary(p => p.Id, p => p.SiteId);
            IEnumerable<int> authorizedPanels = authorizationManager.FilterDeviceList(panelDictionary);

            // The join follows the order of panels and keeps only ids the manager returned. For
            // panels 1,2,3 and authorized ids 3,1, the result is panels 1 and 3 in that order.
            this.allAvailablePanels = panels.Join(authorizedPanels, p => p.Id, a => a, (p, a) => p).ToList();
            // Going through the property sets listView1.VirtualListSize and allocates a matching
            // item cache.
            this.panelsToDisplay = this.allAvailablePanels;
        }

        private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var listView = sender as ListView;

            MoveItems(listView, this.listView2);
        }

        private void listView2_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var listView = sender as ListView;

            RemoveSelectedItems(listView);
        }

        /// <summary>
        /// Only the list's items change here; SelectedDevices is left alone, and OkBtn_Click
        /// rebuilds it from listView2.
        /// </summary>
        private void RemoveSelectedItems(ListView list)
        {
            if (list.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in list.SelectedItems)
                {
                    list.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// The limit check runs before anything moves, so the move is all or nothing. With a limit
        /// of 10, 8 items on the right and 3 selected, 11 &gt; 10 shows the warning and nothing is
        /// added. Selected items already on the right still count toward the 11.
        /// </summary>
        private void MoveItems(ListView src, ListView dest)
        {

            if (dest.Equals(this.listView2) &&
                (this.listView2.Items.Count + src.SelectedIndices.Count) > this.maxSelectedPanels)
            {
                var maxPanelString = string.Format(Resources.SetOfPanelLimitNQ, this.maxSelectedPanels);

                MessageBox.Show(this,
                                maxPanelString,
                                Resources.WarningTitle,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }

            if (src.SelectedIndices.Count > 0)
            {
                // Walks the selected indices from last to first. With indices 2,5,7 selected,
                // items are handled in the order 7, 5, 2, so they land on the right reversed.
                for (int k = src.SelectedIndices.Count; k > 0; k--)
                {
                    int i = src.SelectedIndices[k - 1];
                    ListViewItem item = src.Items[i];

                    // The duplicate check always scans listView2, whichever list is the
                    // destination.
                    int temId = (item.Tag as PanelDescription).Id;
                    bool available = false;

                    foreach (ListViewItem listViewItem in this.listView2.Items)
                    {
                        var panelId = (listViewItem.Tag as PanelDescription).Id;
                        if (panelId == temId)
                        {
                            available = true;
                            break;
                        }
                    }

                    if (!available)
                    {
                        if (dest.Equals(this.listView2))
                        {
                            // SelectedDevices is updated as each item is added, so it tracks
                            // additions before OK is pressed.
                            this.SelectedDevices.Add(temId);
                        }
                        else
                        {
                            this.SelectedDevices.Remove(temId);
                        }

                        // A clone is added because a ListViewItem belongs to only one ListView,
                        // and the original is still cached for the virtual list.
                        dest.Items.Add(item.Clone() as ListViewItem);
                    }
                }
            }
        }

        private void addBtn_Click(object sender, System.EventArgs e)
        {
            MoveItems(this.listView1, this.listView2);
        }

        private void removeBtn_Click(object sender, System.EventArgs e)
        {
            RemoveSelectedItems(this.listView2);
        }

        /// <summary>
        /// Selecting every virtual index means that if the visible total plus the right list
        /// exceeds the limit, MoveItems warns and adds nothing. Only panels that pass the current
        /// filter are visible, so only they are added.
        /// </summary>
        private void addAllBtn_Click(object sender, System.EventArgs e)
        {
            // listView1 is virtual: its items can't be enumerated, so they are selected by index.
            for (int i = 0; i < this.listView1.VirtualListSize; i++)
            {
                this.listView1.SelectedIndices.Add(i);
            }

            MoveItems(this.listView1, this.listView2);
        }

        /// <summary>
        /// Marks every right-hand item selected so RemoveSelectedItems removes them all.
        /// </summary>
        private void removeAll_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in this.listView2.Items)
            {
                item.Selected = true;
            }

            RemoveSelectedItems(this.listView2);
        }

        private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
        }

        private void listView2_ColumnClick(object sender, ColumnClickEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the result from listView2 so removals are reflected. The button's
        /// DialogResult.OK then closes the dialog.
        /// </summary>
        private void OkBtn_Click(object sender, System.EventArgs e)
        {
            this.SelectedDevices.Clear();

            foreach (ListViewItem item in this.listView2.Items)
            {
                this.SelectedDevices.Add((item.Tag as PanelDescription).Id);
            }
        }

        /// <summary>
        /// Clears the list first, so calling this again replaces the items rather than adding to
        /// them.
        /// </summary>
        private void DisplayPanelsOnList(ListView listView, ICollection<PanelDescription> panels)
        {
            listView.Items.Clear();

            foreach (var panel in panels)
            {
                var item = CreateListViewItem(panel);

                listView.Items.Add(item);
            }
        }

        /// <summary>
        /// Shows the starting selection in allAvailablePanels order. Ids that are not in the
        /// authorized panel list are dropped from the display but stay in SelectedDevices until OK.
        /// </summary>
        private void DisplaySelectedPanelsOnList()
        {
            var selectedPanels = this.allAvailablePanels
                .Join(this.selectedDevices, a => a.Id, s => s, (a, s) => a)
                .ToList();
            this.DisplayPanelsOnList(this.listView2, selectedPanels);
        }

        private void SelectPanelDlg_Load(object sender, System.EventArgs e)
        {
            this.helpProvider1.HelpNamespace = this.helpFile.Location;

            // A fresh list is built here, so later additions and removals never touch the caller's
            // list.
            this.SelectedDevices = new List<int>();
            foreach (int id in this.selectedDevices)
            {
                this.SelectedDevices.Add(id);
            }

            this.DisplaySelectedPanelsOnList();

            this.lbFilter.Text = Resources.tbFilter;

            var ttAddBtn = new ToolTip();
            ttAddBtn.SetToolTip(this.addBtn, Resources.AddSelectedPanel);

            var ttRemoveBtn = new ToolTip();
            ttRemoveBtn.SetToolTip(this.removeBtn, Resources.RemoveSelectedPanel);

            var ttAddAllBtn = new ToolTip();
            ttAddAllBtn.SetToolTip(this.addAllBtn, Resources.AddAllPanel);

            var ttRemoveAllBtn = new ToolTip();
            ttRemoveAllBtn.SetToolTip(this.removeAll, Resources.RemoveAllPanel);
        }

        /// <summary>
        /// A case-insensitive substring match on name, customer, site or account code, using the
        /// current culture. For example, "lab" matches a site named "Main Lab".
        /// </summary>
        private static bool FilterPanel(PanelDescription panel, string text)
        {
            return panel.Name.IndexOf(text, System.StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                   panel.CustomerName.IndexOf(text, System.StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                   panel.SiteName.IndexOf(text, System.StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                   panel.AccountCode.IndexOf(text, System.StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// A blank or whitespace filter restores the full list. Either way the result goes through
        /// panelsToDisplay, which resizes listView1 and clears its cache.
        /// </summary>
        private void StartFiltering(string text)
        {
            this.UseWaitCursor = true;
            // listView1 is virtual: its items can't be cleared; setting panelsToDisplay below resizes it.

            IList<PanelDescription> filteredPanels;

            if (!string.IsNullOrWhiteSpace(text))
            {
                filteredPanels = this.allAvailablePanels.Where(p => FilterPanel(p, text)).ToList();
            }
            else
            {
                filteredPanels = this.allAvailablePanels;
            }

            this.panelsToDisplay = filteredPanels;
            this.UseWaitCursor = false;
        }
        /// <summary>
        /// Serves listView1's virtual items from the cache when present, otherwise builds and
        /// stores one. The cache is reallocated with each panelsToDisplay change, so cached indexes
        /// always match the current list.
        /// </summary>
        private void listView1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            ListViewItem cached;
            if (this.viewItemCache.Length > e.ItemIndex)
            {
                if ((cached = this.viewItemCache[e.ItemIndex]) != null)
                {
                    e.Item = cached;
                    return;
                }
            }

            var panel = this.panelsToDisplay[e.ItemIndex];
            e.Item = CreateListViewItem(panel);
            this.viewItemCache[e.ItemIndex] = e.Item;
        }

        /// <summary>
        /// The subitem order must match the column order. CustomerName is column index 3, which
        /// listView_DrawSubItem paints with an icon.
        /// </summary>
        private ListViewItem CreateListViewItem(PanelDescription panel)
        {
            var listViewItem = new ListViewItem(panel.Name)
                                    {
                                        Tag = panel,
                                        ToolTipText = panel.Name,
                                        SubItems = {panel.AccountCode, panel.SiteName, panel.CustomerName, panel.PanelType}
                                    };

            return listViewItem;
        }

        /// <summary>
        /// Selected rows get the highlight color while the list has focus, and a control-colored
        /// background when it lacks focus but HideSelection is off. CommonUsers takes precedence
        /// over Lost when picking the icon.
        /// </summary>
        private void DrawCustomerSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = false;

            var backColor = e.Item.Selected && e.Item.ListView.Focused ?
                SystemBrushes.Highlight : (e.Item.Selected && !e.Item.ListView.HideSelection) ?
                    SystemBrushes.Control : SystemBrushes.Window;

            var foreColor = e.Item.Selected && e.Item.ListView.Focused ?
                SystemColors.HighlightText : SystemColors.WindowText;

            var panel = (PanelDescription) e.Item.Tag;

            var imageIndex = panel.CommonUsers ? 0 : panel.Lost ? 1 : -1;

            e.DrawBackground();
            Rectangle r = e.Bounds;

            e.Graphics.FillRectangle(backColor, r);

            var imageHeight = r.Height - 2;
            // The icon is scaled to the row height, keeping its aspect ratio. For a 16x16 image
            // list and an 18-pixel row, the icon is drawn at 16x16.
            var imageWidth = imageHeight * this.imageList.ImageSize.Width / this.imageList.ImageSize.Height;

            if (imageIndex >= 0)
            {
                this.imageList.Draw(e.Graphics, r.Left + 2, r.Top + 1, imageWidth, imageHeight, imageIndex);
            }

            // Text starts after the icon width plus padding even when no icon is drawn, so
            // customer names line up.
            var textBounds = new Rectangle(r.Left + imageWidth + 4, r.Top, r.Width - imageWidth - 4, r.Height);

            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, textBounds, foreColor,
                                  TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }

        private void listView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Index 3 is the customer column in both lists; every other cell uses default drawing.
            if (e.ColumnIndex == 3)
            {
                DrawCustomerSubItem(e);
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        private void listView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// This delay keeps filtering from running on every keystroke. If the last edit was at tick
        /// 1000, a timer tick at 1500 waits (500 &lt; 800), and a tick at 1900 filters once and
        /// clears the flag.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            if (!this.lastFilterChanged)
            {
                return;
            }

            if (System.Environment.TickCount - this.lastFilterChangeTime < MinimumUpdateDelay)
            {
                return;
            }

            this.lastFilterChanged = false;
            StartFiltering(this.tbFilterText.Text);
        }

        /// <summary>
        /// Only records the time of the edit; timer_Tick does the filtering.
        /// </summary>
        private void tbFilterText_TextChanged(object sender, System.EventArgs e)
        {
            this.lastFilterChanged = true;
            this.lastFilterChangeTime = System.Environment.TickCount;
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
        /// Both lists are owner-drawn in details view, and listView1 runs in VirtualMode. The timer
        /// starts enabled at its default interval, and OK and Cancel close the dialog through their
        /// DialogResult values.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(SelectPanelDlg));
            this.listView2 = new ListView();
            this.columnHeader4 = new ColumnHeader();
            this.columnHeader8 = new ColumnHeader();
            this.columnHeader5 = new ColumnHeader();
            this.columnHeader6 = new ColumnHeader();
            this.columnHeader10 = new ColumnHeader();
            this.panel5 = new Panel();
            this.addAllBtn = new Button();
            this.removeAll = new Button();
            this.removeBtn = new Button();
            this.addBtn = new Button();
            this.listView1 = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader7 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader9 = new ColumnHeader();
            this.panel2222 = new Panel();
            this.OkBtn = new Button();
            this.CancelBtn = new Button();
            this.button4 = new Button();
            this.label2 = new Label();
            this.label1 = new Label();
            this.helpProvider1 = new HelpProvider();
            this.tbFilterText = new TextBox();
            this.panel2 = new Panel();
            this.lbFilter = new Label();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.panel4 = new Panel();
            this.toolTip2 = new ToolTip(this.components);
            this.imageList = new ImageList(this.components);
            this.timer = new Timer(this.components);
            this.panel5.SuspendLayout();
            this.panel2222.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView2
            // 
            resources.ApplyResources(this.listView2, "listView2");
            this.listView2.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader4,
                this.columnHeader8,
                this.columnHeader5,
                this.columnHeader6,
                this.columnHeader10});
            this.listView2.FullRowSelect = true;
            this.listView2.Name = "listView2";
            this.listView2.OwnerDraw = true;
            this.helpProvider1.SetShowHelp(this.listView2, (bool)resources.GetObject("listView2.ShowHelp"));
            this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = View.Details;
            this.listView2.ColumnClick += new ColumnClickEventHandler(this.listView2_ColumnClick);
            this.listView2.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.listView_DrawColumnHeader);
            this.listView2.DrawSubItem += new DrawListViewSubItemEventHandler(this.listView_DrawSubItem);
            this.listView2.MouseDoubleClick += new MouseEventHandler(this.listView2_MouseDoubleClick);
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // columnHeader8
            // 
            resources.ApplyResources(this.columnHeader8, "columnHeader8");
            // 
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // columnHeader6
            // 
            resources.ApplyResources(this.columnHeader6, "columnHeader6");
            // 
            // columnHeader10
            // 
            resources.ApplyResources(this.columnHeader10, "columnHeader10");
            // 
            // panel5
            // 
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Controls.Add(this.addAllBtn);
            this.panel5.Controls.Add(this.removeAll);
            this.panel5.Controls.Add(this.removeBtn);
            this.panel5.Controls.Add(this.addBtn);
            this.panel5.Name = "panel5";
            // 
            // addAllBtn
            // 
            resources.ApplyResources(this.addAllBtn, "addAllBtn");
            this.addAllBtn.Name = "addAllBtn";
            this.addAllBtn.UseVisualStyleBackColor = true;
            this.addAllBtn.Click += new System.EventHandler(this.addAllBtn_Click);
            // 
            // removeAll
            // 
            resources.ApplyResources(this.removeAll, "removeAll");
            this.removeAll.Name = "removeAll";
            this.removeAll.UseVisualStyleBackColor = true;
            this.removeAll.Click += new System.EventHandler(this.removeAll_Click);
            // 
            // removeBtn
            // 
            resources.ApplyResources(this.removeBtn, "removeBtn");
            this.removeBtn.Name = "removeBtn";
            this.removeBtn.UseVisualStyleBackColor = true;
            this.removeBtn.Click += new System.EventHandler(this.removeBtn_Click);
            // 
            // addBtn
            // 
            resources.ApplyResources(this.addBtn, "addBtn");
            this.addBtn.Name = "addBtn";
            this.addBtn.UseVisualStyleBackColor = true;
            this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader7,
                this.columnHeader2,
                this.columnHeader3,
                this.columnHeader9});
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.FullRowSelect = true;
            this.listView1.Name = "listView1";
            this.listView1.OwnerDraw = true;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            this.listView1.VirtualMode = true;
            this.listView1.ColumnClick += new ColumnClickEventHandler(this.listView1_ColumnClick);
            this.listView1.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.listView_DrawColumnHeader);
            this.listView1.DrawSubItem += new DrawListViewSubItemEventHandler(this.listView_DrawSubItem);
            this.listView1.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.listView1_RetrieveVirtualItem);
            this.listView1.MouseDoubleClick += new MouseEventHandler(this.listView1_MouseDoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader7
            // 
            resources.ApplyResources(this.columnHeader7, "columnHeader7");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader9
            // 
            resources.ApplyResources(this.columnHeader9, "columnHeader9");
            // 
            // panel2222
            // 
            this.panel2222.Controls.Add(this.OkBtn);
            this.panel2222.Controls.Add(this.CancelBtn);
            this.panel2222.Controls.Add(this.button4);
            resources.ApplyResources(this.panel2222, "panel2222");
            this.panel2222.Name = "panel2222";
            // 
            // OkBtn
            // 
            resources.ApplyResources(this.OkBtn, "OkBtn");
            this.OkBtn.DialogResult = DialogResult.OK;
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // CancelBtn
            // 
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbFilterText
            // 
            resources.ApplyResources(this.tbFilterText, "tbFilterText");
            this.tbFilterText.Name = "tbFilterText";
            this.tbFilterText.TextChanged += new System.EventHandler(this.tbFilterText_TextChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lbFilter);
            this.panel2.Controls.Add(this.tbFilterText);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // lbFilter
            // 
            resources.ApplyResources(this.lbFilter, "lbFilter");
            this.lbFilter.Name = "lbFilter";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.panel5, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.listView2, 2, 1);
            this.tableLayoutPanel3.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.panel4, 0, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // panel4
            // 
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Controls.Add(this.listView1);
            this.panel4.Controls.Add(this.panel2);
            this.panel4.Name = "panel4";
            // 
            // toolTip2
            // 
            this.toolTip2.AutomaticDelay = 100;
            this.toolTip2.AutoPopDelay = 5000;
            this.toolTip2.InitialDelay = 100;
            this.toolTip2.ReshowDelay = 20;
            // 
            // imageList
            // 
            this.imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            this.imageList.TransparentColor = Color.Transparent;
            this.imageList.Images.SetKeyName(0, "user.gif");
            this.imageList.Images.SetKeyName(1, "redbull.gif");
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // SelectPanelDlg
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.tableLayoutPanel3);
            this.Controls.Add(this.panel2222);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.helpProvider1.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectPanelDlg";
            this.helpProvider1.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.SelectPanelDlg_Load);
            this.panel5.ResumeLayout(false);
            this.panel2222.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Milliseconds that must pass without a filter edit before timer_Tick applies the filter.
        /// </summary>
        const int MinimumUpdateDelay = 800;
        readonly IHelpFile helpFile;
        readonly int maxSelectedPanels;
        readonly ListViewItemComparer srcColumnSorter;

        readonly ListViewItemComparer dstColumnSorter;
        /// <summary>
        /// The ids passed in by the caller, used only to seed SelectedDevices and the right list on
        /// load.
        /// </summary>
        List<int> selectedDevices;

        /// <summary>
        /// The dialog's result: the panel ids chosen, rebuilt from listView2 when OK is clicked.
        /// </summary>
        internal List<int> SelectedDevices { get; private set; }

        private IList<PanelDescription> allAvailablePanels { get; set; }
        /// <summary>
        /// Holds one slot per entry in panelsToDisplay, filled lazily by
        /// listView1_RetrieveVirtualItem.
        /// </summary>
        ListViewItem[] viewItemCache;
        IList<PanelDescription> _panelsToDisplay;
        bool lastFilterChanged;
        int lastFilterChangeTime;

        /// <summary>
        /// The setter sizes the virtual list and replaces the cache together, so retrieval never
        /// indexes past either. A null value throws at value.Count.
        /// </summary>
        IList<PanelDescription> panelsToDisplay
        {
            get => _panelsToDisplay;
            set
            {
                _panelsToDisplay = value;
                listView1.VirtualListSize = value.Count;
                viewItemCache = new ListViewItem[value.Count];
                listView1.Refresh();
            }
        }

        private IContainer components;
        private Panel panel5;
        private Panel panel2222;
        private Button removeAll;
        private Button removeBtn;
        private Button addBtn;
        private ListView listView2;
        private ListView listView1;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Button button4;
        private Button OkBtn;
        private Button CancelBtn;
        private Button addAllBtn;
        private Label label2;
        private Label label1;
        private HelpProvider helpProvider1;
        private TextBox tbFilterText;
        private Panel panel2;
        private Label lbFilter;
        private TableLayoutPanel tableLayoutPanel3;
        private Panel panel4;
        private ColumnHeader columnHeader8;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader9;
        private ColumnHeader columnHeader10;
        private ToolTip toolTip2;
        private ImageList imageList;
        private Timer timer;
    }
}
