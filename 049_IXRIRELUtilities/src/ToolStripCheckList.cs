/*
 * Shows a checked list of LocationItemData entries below Select All and Select None buttons and
 * keeps SelectedItems, a list of checked entries' Ids, in step with the check boxes. UpdateList
 * must fill the control before any item is checked, because the handlers map a box position to
 * checkItemList by index. ItemCheck updates SelectedItems one item at a time, and the button and
 * selection paths rebuild it by rescanning every box.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using IXRIREL.Config;

namespace IXRIREL.Utilities
{
    public class ToolStripCheckList : UserControl
    {
        #region Constructors

        public ToolStripCheckList()
        {
            // Must run first: it creates SelectAll, and the list is placed 2 pixels below that
            // button.
            this.InitializeComponent();

            this.CheckList = new CheckedListBox();
            this.selectedItems = new System.Collections.Generic.List<int>();
            this.CheckList.SelectedIndexChanged += new EventHandler(this.CheckList_SelectedIndexChanged);
            this.CheckList.ItemCheck += new ItemCheckEventHandler(this.CheckList_ItemCheck);
            this.CheckList.CheckOnClick = true;

            System.Drawing.Point loc = this.SelectAll.Location;
            this.CheckList.Location = new System.Drawing.Point(loc.X, loc.Y + this.SelectAll.Height + 2);
            this.CheckList.Width = 200;
            this.CheckList.Height = 200;

            this.Controls.Add(this.CheckList);
        }

        #endregion

        #region Public methods

        public void Clear()
        {
            // Removes only the visible items; SelectedItems and the stored list keep their
            // contents.
            this.CheckList.Items.Clear();
        }

        public void UpdateList(System.Collections.Generic.List<LocationItemData> checkList)
        {
            this.CheckList.Items.Clear();

            // The caller's list is kept by reference and must keep the same order as the items
            // added below, since the handlers index it by position.
            this.checkItemList = checkList;
            foreach (LocationItemData item in checkList)
                this.CheckList.Items.Add(item);

            this.SelectedItems.Clear();
            this.CheckList.Refresh();
        }

        public void ChangeSelectedList(CheckState state)
        {
            for (int i = 0; i < this.CheckList.Items.Count; ++i)
            {
                // Each call raises ItemCheck, which updates SelectedItems item by item. The rescan
                // after the loop then rebuilds it in list order.
                this.CheckList.SetItemCheckState(i, state);
            }

            this.CheckList_SelectedIndexChanged();
        }

        public string GetSelectedCaptions()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < this.CheckList.Items.Count; i++)
            {
                if (this.CheckList.GetItemCheckState(i) == CheckState.Checked)
                {
                    sb.Append(this.CheckList.Items[i].ToString());
                    sb.Append(", ");
                }
            }

            // Drops the trailing separator, so "Hall, Lobby, " becomes "Hall, Lobby"; with nothing
            // checked the result stays empty.
            if(sb.Length > 2)
                sb.Remove(sb.Length - 2, 2);

            return sb.ToString();
        }

        #endregion

        #region Private methods

        void CheckList_SelectedIndexChanged()
        {
            this.SelectedItems.Clear();
            for (int i = 0; i < this.CheckList.Items.Count; ++i)
            {
                if (this.CheckList.GetItemCheckState(i) == CheckState.Checked)
                {
                    // Ids are collected in list order, replacing whatever order the ItemCheck
                    // updates left.
                    LocationItemData record = this.checkItemList[i];
                    this.SelectedItems.Add(record.Id);
                }
            }
        }
        
        #endregion

        #region Event handlers

        void CheckList_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.CheckList_SelectedIndexChanged();
        }

        void CheckList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the box changes, hence the use of e.NewValue. Removing first
            // keeps an Id from being added twice on repeated checks.
            LocationItemData record = this.checkItemList[e.Index];
            this.SelectedItems.Remove(record.Id);
            if (e.NewValue == CheckState.Checked)
                this.SelectedItems.Add(record.Id);
        }

        void SelectAll_Click(object sender, EventArgs e)
        {
            this.ChangeSelectedList(CheckState.Checked);
        }

        void SelectNone_Click(object sender, EventArgs e)
        {
            this.ChangeSelectedList(CheckState.Unchecked);
            this.CheckList_SelectedIndexChanged();
        }
        #endregion

        #region Public properties

        public System.Collections.Generic.List<int> SelectedItems
        {
            get { return this.selectedItems; }
        }

        public LocationItemData[] GetSelectedItems
        {
            get
            {
                LocationItemData[] tmpIndexes = new LocationItemData[this.SelectedItems.Count];

                int i = 0;
                foreach (int id in this.SelectedItems)
                {
                    // Each Id is looked up in the stored list, so the order follows SelectedItems.
                    // A repeated Id resolves to its first entry, and an Id no longer present gives
                    // the type's default value.
                    tmpIndexes[i++] = checkItemList.Find(item => item.Id == id);
                }
                return tmpIndexes;
            }
        }

        #endregion

        #region Private fields

        CheckedListBox CheckList;
        System.Collections.Generic.List<int> selectedItems;
        System.Collections.Generic.List<LocationItemData> checkItemList;

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button SelectAll;
        private System.Windows.Forms.Button SelectNone;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The size, position and captions of both buttons come from the control's resources, and
        /// the checked list is added afterwards in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolStripCheckList));
            this.SelectAll = new System.Windows.Forms.Button();
            this.SelectNone = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // SelectAll
            // 
            resources.ApplyResources(this.SelectAll, "SelectAll");
            this.SelectAll.Name = "SelectAll";
            this.SelectAll.UseVisualStyleBackColor = true;
            this.SelectAll.Click += new System.EventHandler(this.SelectAll_Click);
            // 
            // SelectNone
            // 
            resources.ApplyResources(this.SelectNone, "SelectNone");
            this.SelectNone.Name = "SelectNone";
            this.SelectNone.UseVisualStyleBackColor = true;
            this.SelectNone.Click += new System.EventHandler(this.SelectNone_Click);
            // 
            // ToolStripCheckList
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.SelectNone);
            this.Controls.Add(this.SelectAll);
            this.Name = "ToolStripCheckList";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
