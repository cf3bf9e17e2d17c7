/*
 * Lets the user pick a left and a right template to compare, each from its own list grouped into
 * built-in templates, backups and files added through a browse callback. Both lists are filled the
 * same way when the dialog is built. Each change of selection updates a summary label and decides
 * again whether the Compare button is enabled. After the dialog closes, the caller reads LeftInfo,
 * RightInfo and ShowAll from the current selections and the check box. Selected rows are painted
 * by hand in the system highlight colours, while headers and unselected rows use default drawing.
 */
using GUIClient.Api;
using GUIClient.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Data;

namespace GUIClient
{
    internal class CompareTemplatesDialog : Form
    {
        /// <summary>
        /// Callback that supplies a template for the Files group. When it is null, both browse
        /// buttons are disabled, so ProcessSelectedIndex cannot be reached from them.
        /// </summary>
        private readonly Func<IUdTemplateInfo> browse;
        /// <summary>
        /// Index of the left list's selected row, or -1 when nothing is selected;
        /// listView1_SelectedIndexChanged keeps it current.
        /// </summary>
        private int l1SelectedIndex = -1;

        /// <summary>
        /// Drawing handlers are attached before the lists are filled, but selection handlers only
        /// after, so clearing and filling the lists does not run them.
        /// </summary>
        public CompareTemplatesDialog(IHelpFile helpFile, IUdTemplateInfo[] buildInTemplates, IUdTemplateInfo[] backups, Func<IUdTemplateInfo> browse)
        {
            InitializeComponent();
            listView1.DrawSubItem += listView_DrawSubItem;
            listView1.DrawColumnHeader += listView_DrawColumnHeader;
            listView2.DrawSubItem += listView_DrawSubItem;
            listView2.DrawColumnHeader += listView_DrawColumnHeader;
            helpProvider1.HelpNamespace = helpFile.Location;
            this.browse = browse;
            this.btBrowseLeft.Enabled = browse != null;
            this.btBrowseRight.Enabled = browse != null;
            InitializeTemplateSelector(listView1, buildInTemplates, backups);
            InitializeTemplateSelector(listView2, buildInTemplates, backups);
            listView1.SelectedIndexChanged += listView1_SelectedIndexChanged;
            listView2.SelectedIndexChanged += listView2_SelectedIndexChanged;
        }

        /// <summary>
        /// True when the differences-only box is unchecked, meaning all entries are to be shown.
        /// </summary>
        internal bool ShowAll
        {
            get
            {
                return !checkBoxShowDifferences.Checked;
            }
        }

        /// <summary>
        /// Template stored in the Tag of the left list's selected row, or null when nothing is
        /// selected.
        /// </summary>
        internal IUdTemplateInfo LeftInfo
        {
            get
            {
                return LoadInfoFromSelector(listView1);
            }
        }

        internal IUdTemplateInfo RightInfo
        {
            get
            {
                return LoadInfoFromSelector(listView2);
            }
        }

        /// <summary>
        /// The label shows the first and second columns: a row named "Base" with description
        /// "Default" gives "Base: Default". The label is emptied when the selection is lost.
        /// </summary>
        private void listView2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView2.SelectedItems.Count > 0)
                selRight.Text = string.Format("{0}: {1}", listView2.SelectedItems[0].Text, listView2.SelectedItems[0].SubItems[1].Text);
            else
                selRight.Text = "";
            CanCompareButton();
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                selLeft.Text = string.Format("{0}: {1}", listView1.SelectedItems[0].Text, listView1.SelectedItems[0].SubItems[1].Text);
                l1SelectedIndex = listView1.SelectedItems[0].Index;
            }
            else
            {
                selLeft.Text = "";
                l1SelectedIndex = -1;
            }
            CanCompareButton();
        }

        /// <summary>
        /// Rebuilds the list with three groups in a fixed order: 0 for built-in templates, 1 for
        /// backups and 2 for files. ProcessSelectedIndex and CanCompare find browsed entries
        /// through Groups[2], so this order must stay. Each row's Tag holds its IUdTemplateInfo for
        /// later reads. Empty arrays leave their groups empty, and a null array makes the foreach
        /// throw.
        /// </summary>
        private void InitializeTemplateSelector(ListView selector, IUdTemplateInfo[] buildInTemplates, IUdTemplateInfo[] backups)
        {
            try
            {
                // The finally block ensures EndUpdate always runs, so painting resumes even if
                // adding a row throws.
                selector.BeginUpdate();
                selector.Items.Clear();
                selector.Groups.Clear();
                var groups = new[] { new ListViewGroup(Resources.Templates, HorizontalAlignment.Left),
                                     new ListViewGroup(Resources.Backups, HorizontalAlignment.Left),
                                     new ListViewGroup(Resources.Files, HorizontalAlignment.Left)
                };
                selector.Groups.AddRange(groups);
                foreach (var t in buildInTemplates)
                {
                    var item = selector.Items.Add(new ListViewItem(t.Name, groups[0]));
                    item.SubItems.Add(t.Description);
                    item.Tag = t;
                }
                foreach (var t in backups)
                {
                    var item = selector.Items.Add(new ListViewItem(t.Name, groups[1]));
                    item.SubItems.Add(t.Description);
                    item.Tag = t;
                }
            }
            finally
            {
                selector.EndUpdate();
            }
        }

        /// <summary>
        /// Asks the browse callback for a template and appends it to the Files group, then selects
        /// it, scrolls to it and returns its index. If the callback returns null, or a Files entry
        /// already matches both name and description ignoring case, the list is left unchanged and
        /// the passed-in index is returned.
        /// </summary>
        private int ProcessSelectedIndex(ListView selector, int selectedIndex)
        {
            var selected = browse.Invoke();
            if (selected == null)
                return selectedIndex;
            var group = selector.Groups[2];
            foreach (ListViewItem item in group.Items)
            {
                var tag = item.Tag as IUdTemplateInfo;
                if (StringComparer.InvariantCultureIgnoreCase.Equals(tag.Name, selected.Name) &&
                   StringComparer.InvariantCultureIgnoreCase.Equals(tag.Description, selected.Description))
                    return selectedIndex;
            }
            var added = selector.Items.Add(new ListViewItem(selected.Name, group));
            added.SubItems.Add(selected.Description);
            added.Tag = selected;
            // With MultiSelect off, this replaces the previous selection and raises
            // SelectedIndexChanged, which updates the label and the Compare button.
            added.Selected = true;
            selector.EnsureVisible(added.Index);
            return added.Index;
        }

        /// <summary>
        /// The current row index, or 0 when nothing is selected, is the value ProcessSelectedIndex
        /// returns if no row is added.
        /// </summary>
        private void btBrowseLeft_Click(object sender, EventArgs e)
        {
            var selected_index = 0;
            if (listView1.SelectedItems.Count > 0)
                selected_index = listView1.SelectedItems[0].Index;
            ProcessSelectedIndex(listView1, selected_index);
        }

        private void btBrowseRight_Click(object sender, EventArgs e)
        {
            var selected_index = 0;
            if (listView2.SelectedItems.Count > 0)
                selected_index = listView2.SelectedItems[0].Index;
            ProcessSelectedIndex(listView2, selected_index);
        }

        private IUdTemplateInfo LoadInfoFromSelector(ListView selector)
        {
            if (selector.SelectedItems.Count <= 0)
                return null;
            return selector.SelectedItems[0].Tag as IUdTemplateInfo;
        }

        /// <summary>
        /// Compare is allowed only when both lists have a selection and the two choices differ. Two
        /// non-file rows count as equal when their Tags are the same object, as when the same
        /// built-in template is picked on both sides, since both lists were filled from the same
        /// arrays. Two Files rows count as equal when name and description match case-sensitively.
        /// A file on one side with a non-file on the other always passes.
        /// </summary>
        private bool CanCompare()
        {
            if (listView1.SelectedItems.Count <= 0 || listView2.SelectedItems.Count <= 0)
                return false;
            if (listView1.SelectedItems[0].Group != listView1.Groups[2] &&
               listView2.SelectedItems[0].Group != listView2.Groups[2] &&
               listView1.SelectedItems[0].Tag == listView2.SelectedItems[0].Tag)
                return false;
            if (listView1.SelectedItems[0].Group == listView1.Groups[2] &&
               listView2.SelectedItems[0].Group == listView2.Groups[2])
            {
                var templateLeft = listView1.SelectedItems[0].Tag as IUdTemplateInfo;
                var templateRight = listView2.SelectedItems[0].Tag as IUdTemplateInfo;
                return !(StringComparer.InvariantCulture.Equals(templateLeft.Name, templateRight.Name) &&
                         StringComparer.InvariantCulture.Equals(templateLeft.Description, templateRight.Description));
            }
            return true;
        }

        private void CanCompareButton()
        {
            this.buttonCompare.Enabled = CanCompare();
        }

        private void buttonCompare_Click(object sender, EventArgs e)
        {
            // The button carries an OK result; resetting it to None keeps the dialog open when the
            // current pair cannot be compared.
            if (!CanCompare())
                DialogResult = DialogResult.None;
        }

        /// <summary>
        /// For a selected row, every cell is filled with the highlight brush, because FullRowSelect
        /// is on. The text is drawn 4 pixels right of and 2 pixels below the cell's corner. Other
        /// rows fall back to default drawing.
        /// </summary>
        private void listView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.Item.Selected)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                e.Graphics.DrawString(e.SubItem.Text, (sender as ListView).Font, SystemBrushes.HighlightText,
                    e.Bounds.Location.X + 4, e.Bounds.Location.Y + 2);
            }
            else
                e.DrawDefault = true;
        }

        /// <summary>
        /// With OwnerDraw on, headers would not be painted unless DrawDefault is set.
        /// </summary>
        private void listView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and applies their text and layout from the form's resources. The
        /// left list, label and browse button go into the split container's first panel, and the
        /// right ones into the second. Compare is the accept button and Cancel is the cancel
        /// button.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CompareTemplatesDialog));
            this.helpProvider1 = new HelpProvider();
            this.labelRight = new Label();
            this.labelLeft = new Label();
            this.listView1 = new ListView();
            this.LModel = new ColumnHeader();
            this.LName = new ColumnHeader();
            this.listView2 = new ListView();
            this.RModel = new ColumnHeader();
            this.RName = new ColumnHeader();
            this.checkBoxShowDifferences = new CheckBox();
            this.buttonCompare = new Button();
            this.buttonCancel = new Button();
            this.selLeft = new Label();
            this.selRight = new Label();
            this.btBrowseLeft = new Button();
            this.btBrowseRight = new Button();
            this.openFileDialog = new OpenFileDialog();
            this.splitContainer1 = new SplitContainer();

            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            //
            // labelRight
            //
            resources.ApplyResources(this.labelRight, "labelRight");
            this.labelRight.Name = "labelRight";
            this.helpProvider1.SetShowHelp(this.labelRight, (bool)resources.GetObject("labelRight.ShowHelp"));
            //
            // labelLeft
            //
            resources.ApplyResources(this.labelLeft, "labelLeft");
            this.labelLeft.Name = "labelLeft";
            this.helpProvider1.SetShowHelp(this.labelLeft, (bool)resources.GetObject("labelLeft.ShowHelp"));
            //
            // listView1
            //
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.Columns.AddRange(new ColumnHeader[] {
            this.LModel,
            this.LName});
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.listView1.HideSelection = false;
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.OwnerDraw = true;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            //
            // LModel
            //
            resources.ApplyResources(this.LModel, "LModel");
            //
            // LName
            //
            resources.ApplyResources(this.LName, "LName");
            //
            // listView2
            //
            resources.ApplyResources(this.listView2, "listView2");
            this.listView2.Columns.AddRange(new ColumnHeader[] {
            this.RModel,
            this.RName});
            this.listView2.FullRowSelect = true;
            this.listView2.GridLines = true;
            this.listView2.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.listView2.HideSelection = false;
            this.listView2.MultiSelect = false;
            this.listView2.Name = "listView2";
            this.listView2.OwnerDraw = true;
            this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = View.Details;
            //
            // RModel
            //
            resources.ApplyResources(this.RModel, "RModel");
            //
            // RName
            //
            resources.ApplyResources(this.RName, "RName");
            //
            // checkBoxShowDifferences
            //
            resources.ApplyResources(this.checkBoxShowDifferences, "checkBoxShowDifferences");
            this.checkBoxShowDifferences.Name = "checkBoxShowDifferences";
            this.checkBoxShowDifferences.UseVisualStyleBackColor = true;
            //
            // buttonCompare
            //
            resources.ApplyResources(this.buttonCompare, "buttonCompare");
            this.buttonCompare.DialogResult = DialogResult.OK;
            this.buttonCompare.Name = "buttonCompare";
            this.buttonCompare.UseVisualStyleBackColor = true;
            this.buttonCompare.Click += this.buttonCompare_Click;
            //
            // buttonCancel
            //
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            //
            // selLeft
            //
            resources.ApplyResources(this.selLeft, "selLeft");
            this.selLeft.Name = "selLeft";
            //
            // selRight
            //
            resources.ApplyResources(this.selRight, "selRight");
            this.selRight.Name = "selRight";
            //
            // btBrowseLeft
            //
            resources.ApplyResources(this.btBrowseLeft, "btBrowseLeft");
            this.btBrowseLeft.Name = "btBrowseLeft";
            this.btBrowseLeft.UseVisualStyleBackColor = true;
            this.btBrowseLeft.Click += this.btBrowseLeft_Click;
            //
            // btBrowseRight
            //
            resources.ApplyResources(this.btBrowseRight, "btBrowseRight");
            this.btBrowseRight.Name = "btBrowseRight";
            this.btBrowseRight.UseVisualStyleBackColor = true;
            this.btBrowseRight.Click += this.btBrowseRight_Click;
            //
            // openFileDialog
            //
            this.openFileDialog.FileName = "Select template file";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            //
            // splitContainer1
            //
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            //
            // splitContainer1.Panel1
            //
            this.splitContainer1.Panel1.Controls.Add(this.listView1);
            this.splitContainer1.Panel1.Controls.Add(this.selLeft);
            this.splitContainer1.Panel1.Controls.Add(this.labelLeft);
            this.splitContainer1.Panel1.Controls.Add(this.btBrowseLeft);
            //
            // splitContainer1.Panel2
            //
            this.splitContainer1.Panel2.Controls.Add(this.listView2);
            this.splitContainer1.Panel2.Controls.Add(this.labelRight);
            this.splitContainer1.Panel2.Controls.Add(this.btBrowseRight);
            this.splitContainer1.Panel2.Controls.Add(this.selRight);
            //
            // CompareTemplatesDialog
            //
            this.AcceptButton = this.buttonCompare;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCompare);
            this.Controls.Add(this.checkBoxShowDifferences);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.helpProvider1.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
            this.Name = "CompareTemplatesDialog";
            this.helpProvider1.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private HelpProvider helpProvider1;
        private IContainer components;
        private ListView listView1;
        private ListView listView2;
        private Button buttonCompare;
        private Button buttonCancel;
        private Label labelRight;
        private Label labelLeft;
        private ColumnHeader LModel;
        private ColumnHeader LName;
        private ColumnHeader RModel;
        private ColumnHeader RName;
        private Label selLeft;
        private Label selRight;
        private Button btBrowseLeft;
        private Button btBrowseRight;
        private OpenFileDialog openFileDialog;
        private SplitContainer splitContainer1;
        /// <summary>
        /// ShowAll reports the inverse of this check box.
        /// </summary>
        public CheckBox checkBoxShowDifferences;
    }
}
