/*
 * A user control that shows a checked list of location items under two buttons, one that checks
 * every box and one that unchecks every box. checkedList keeps the Ids of the checked items in
 * step with the boxes. UpdateList loads the items and empties the selection. The ItemCheck handler
 * adjusts one Id per change, while the full rebuild walks every box and takes Ids from items by
 * position. Callers read the selection as Ids, as the matching LocationItemData, or as
 * comma-joined captions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvteTix.Utilities
{
    public class ToolStripCheckList : UserControl
    {
        private CheckedListBox ckList;
        private List<int> checkedList;
        private List<LocationItemData> items = null;
        private System.ComponentModel.IContainer components = null;
        private Button btnSelectAll;
        private Button btnUnselectAll;

        /// <summary>
        /// InitializeComponent must run first: the list is placed 2 pixels below btnSelectAll,
        /// using the button's location and height, at a fixed size of 200 by 200.
        /// </summary>
        public ToolStripCheckList()
        {
            this.InitializeComponent();
            ckList = new CheckedListBox();
            checkedList = new List<int>();
            ckList.SelectedIndexChanged += new EventHandler(ckList_SelectedIndexChanged);
            ckList.ItemCheck += new ItemCheckEventHandler(ckList_ItemCheck);
            // CheckOnClick makes a single click toggle a box instead of first selecting its row.
            ckList.CheckOnClick = true;
            Point p = btnSelectAll.Location;
            ckList.Location = new Point(p.X, p.Y + btnSelectAll.Height + 2);
            ckList.Width = 200;
            ckList.Height = 200;
            this.Controls.Add(ckList);
        }

        /// <summary>
        /// Returns the live list, not a copy, so a caller that keeps it sees later changes and can
        /// alter the control's record of the selection.
        /// </summary>
        public List<int> SelectedItems
        {
            get
            {
                return checkedList;
            }

        }

        /// <summary>
        /// Builds one entry per checked Id by searching items. An Id with no matching item leaves
        /// null in its slot, because List.Find returns the default value when nothing matches.
        /// </summary>
        public LocationItemData[] GetSelectedItems
        {
            get
            {
                LocationItemData[] selected = new LocationItemData[checkedList.Count];
                int res = 0;
                foreach (int item in checkedList )
                {
                    selected[res++] = items.Find(data => data.Id == item);
                }

                return selected;
            }
        }

        /// <summary>
        /// Appends each checked caption followed by ", " and then cuts the last two characters, so
        /// checked items A and C give "A, C", and no checked items give an empty string.
        /// </summary>
        public string GetSelectedCaptions()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < ckList.Items.Count; ++i)
            {
                if (ckList.GetItemCheckState(i) == CheckState.Checked)
                {
                    sb.Append(ckList.Items[i].ToString());
                    sb.Append(", ");
                }
            }

            if (sb.Length > 2)
                sb.Remove(sb.Length - 2, 2);

            return sb.ToString();
        }

        /// <summary>
        /// Empties only the visible boxes; checkedList and items keep their contents.
        /// </summary>
        public void Clear()
        {
            ckList.Items.Clear();
        }

        /// <summary>
        /// items keeps the caller's list object, and the boxes follow its order. The rebuild and
        /// the ItemCheck handler depend on box i matching items[i]. checkedList is emptied only
        /// after the boxes are filled.
        /// </summary>
        public void UpdateList(List<LocationItemData> checkList)
        {
            ckList.Items.Clear();
            items = checkList;
            foreach (LocationItemData item in checkList)
            {
                ckList.Items.Add(item);
            }
            checkedList.Clear();
            ckList.Refresh();
        }
         
        /// <summary>
        /// SetItemCheckState raises ItemCheck for each box. The rebuild afterwards makes
        /// checkedList match the final states whatever those handlers did.
        /// </summary>
        public void ChangeSelectedList(CheckState state)
        {
            for (int i = 0; i < ckList.Items.Count; ++i)
            {
                ckList.SetItemCheckState(i, state);
            }
            ckList_SelectedIndexChanged();
        }


        /// <summary>
        /// Rebuilds checkedList from scratch by adding items[i].Id for every box in the Checked
        /// state, so the order follows the list, not the order in which boxes were checked.
        /// </summary>
        private void ckList_SelectedIndexChanged()
        {
            checkedList.Clear();
            LocationItemData itemdata;

            for (int i = 0; i < ckList.Items.Count; ++i)
            {
                if (ckList.GetItemCheckState(i) == CheckState.Checked)
                {
                    itemdata = items[i];
                    checkedList.Add(itemdata.Id);
                }
            }


        }

        private void ckList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ckList_SelectedIndexChanged();
        }

        /// <summary>
        /// ItemCheck is raised before the box changes state, so the handler reads e.NewValue.
        /// Removing the Id first and adding it back only when the box becomes checked keeps one
        /// entry per item.
        /// </summary>
        private void ckList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            LocationItemData itemdata = items[e.Index];
            checkedList.Remove(itemdata.Id);
            if (e.NewValue == CheckState.Checked)
                checkedList.Add(itemdata.Id);
        }

        private void BtnSelectAll_Click(object sender, EventArgs e)
        {
            ChangeSelectedList(CheckState.Checked);
        }

        private void BtnUnselectAll_Click(object sender, EventArgs e)
        {
            ChangeSelectedList(CheckState.Unchecked);
            ckList_SelectedIndexChanged();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolStripCheckList));
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnUnselectAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // BtnSelectAll
            // 
            resources.ApplyResources(this.btnSelectAll, "BtnSelectAll");
            this.btnSelectAll.Name = "BtnSelectAll";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.BtnSelectAll_Click);
            // 
            // BtnUnselectAll
            // 
            resources.ApplyResources(this.btnUnselectAll, "BtnUnselectAll");
            this.btnUnselectAll.Name = "BtnUnselectAll";
            this.btnUnselectAll.UseVisualStyleBackColor = true;
            this.btnUnselectAll.Click += new System.EventHandler(this.BtnUnselectAll_Click);
            // 
            // ToolStripCheckList
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.btnUnselectAll);
            this.Controls.Add(this.btnSelectAll);
            this.Name = "ToolStripCheckList";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
