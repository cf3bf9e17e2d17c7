/*
 * A user control with a checked list box and two buttons that check or uncheck every entry.
 * UpdateList fills the box from a list of LocationItemData, and the control tracks the ids of
 * checked entries, not their positions, in _selectedIndexes. The ItemCheck handler adjusts that
 * list one entry at a time, and the SelectedIndexChanged path rebuilds it from the actual check
 * states. Both map item position i to _chkListSource[i], so the box must hold exactly the source
 * list in its original order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Classic.Utilities
{
    public class ToolStripCheckList : UserControl
    {
        private CheckedListBox _chkList;
        /// <summary>
        /// Holds item Ids despite its name; SelectedItems exposes this live list, not a copy.
        /// </summary>
        private List<int> _selectedIndexes;
        private List<LocationItemData> _chkListSource;
        private IContainer components = null;
        private Button btSelect;
        private Button btClear;


        public ToolStripCheckList()
        {
            // Must run first: btSelect only exists, with its resource-defined position, after
            // InitializeComponent.
            InitializeComponent();
            _chkList = new CheckedListBox();
            _selectedIndexes = new List<int>();
            _chkList.SelectedIndexChanged += _chkList_SelectedIndexChanged;
            _chkList.ItemCheck += _chkList_ItemCheck;
            _chkList.CheckOnClick = true;
            Point pos = btSelect.Location;
            // Places the list 2 pixels below the select button, at a fixed 200 by 200 size.
            _chkList.Location = new Point(pos.X, pos.Y + btSelect.Height + 2);
            _chkList.Width = 200;
            _chkList.Height = 200;
            this.Controls.Add(_chkList);
        }

        public List<int> SelectedItems { get { return _selectedIndexes; } }
        public LocationItemData[] GetSelectedItems
        {
            get
            {
                LocationItemData[] data = new LocationItemData[_selectedIndexes.Count];
                int count = 0;
                foreach (int i in _selectedIndexes)
                {
                    // List.Find returns null for an id absent from the source, so the array can
                    // contain nulls; a non-empty selection before any UpdateList throws because
                    // the source is null.
                    data[count++] = _chkListSource.Find(loc => loc.Id == i);
                }
                return data;
            }
        }

        public string GetSelectedCaptions()
        {
            StringBuilder result = new StringBuilder();
            // Reads the box's check states directly, not _selectedIndexes; for example checked
            // items "1 - A" and "3 - C" give "1 - A, 3 - C", and none gives "".
            for (int i = 0; i < _chkList.Items.Count; i++)
            {
                if (_chkList.GetItemCheckState(i) == CheckState.Checked)
                {
                    result.Append(_chkList.Items[i].ToString());
                    result.Append(", ");
                }
            }
            // Strips the trailing ", " left by the last item.
            if (result.Length > 2)
            {
                result.Remove(result.Length - 2, 2);
            }
            return result.ToString();
        }

        public void Clear()
        {
            // Empties only the visible items; _chkListSource and the selected ids stay as they
            // were.
            _chkList.Items.Clear();
        }

        public void UpdateList(List<LocationItemData> checkList)
        {
            _chkList.Items.Clear();
            // The same list object is kept, not copied, and later position lookups index into it.
            _chkListSource = checkList;
            foreach (LocationItemData data in checkList)
            {
                _chkList.Items.Add(data);
            }
            _selectedIndexes.Clear();
            _chkList.Refresh();
        }

        public void ChangeSelectedList(CheckState state)
        {
            for (int i = 0; i < _chkList.Items.Count; i++)
            {
                // Each SetItemCheckState raises ItemCheck, so the selection is updated item by
                // item before the full rebuild below.
                _chkList.SetItemCheckState(i, state);
            }
            _chkList_SelectedIndexChanged();
        }

        private void _chkList_SelectedIndexChanged()
        {
            _selectedIndexes.Clear();
            for (int i = 0; i < _chkList.Items.Count; i++)
            {
                if (_chkList.GetItemCheckState(i) == CheckState.Checked)
                {
                    LocationItemData val = _chkListSource[i];
                    _selectedIndexes.Add(val.Id);
                }
            }
        }

        private void _chkList_SelectedIndexChanged(object sender, EventArgs e)
        {
            _chkList_SelectedIndexChanged();
        }

        private void _chkList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the state changes, so e.NewValue is the coming state;
            // removing first and re-adding only when checked keeps each id at most once.
            LocationItemData val = _chkListSource[e.Index];
            _selectedIndexes.Remove(val.Id);
            if (e.NewValue == CheckState.Checked)
                _selectedIndexes.Add(val.Id);
        }

        private void btSelect_Click(object sender, EventArgs e)
        {
            ChangeSelectedList(CheckState.Checked);
        }

        private void btClear_Click(object sender, EventArgs e)
        {
            ChangeSelectedList(CheckState.Unchecked);
            _chkList_SelectedIndexChanged();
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
        /// Button texts, sizes and positions come from the control's resources, so layout changes
        /// belong there rather than in code.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ToolStripCheckList));
            this.btSelect = new Button();
            this.btClear = new Button();
            this.SuspendLayout();
            // 
            // btSelect
            // 
            resources.ApplyResources(this.btSelect, "btSelect");
            this.btSelect.Name = "btSelect";
            this.btSelect.UseVisualStyleBackColor = true;
            this.btSelect.Click += new EventHandler(this.btSelect_Click);
            // 
            // btClear
            // 
            resources.ApplyResources(this.btClear, "btClear");
            this.btClear.Name = "btClear";
            this.btClear.UseVisualStyleBackColor = true;
            this.btClear.Click += new EventHandler(this.btClear_Click);
            // 
            // ToolStripCheckList
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.WhiteSmoke;
            this.Controls.Add(this.btClear);
            this.Controls.Add(this.btSelect);
            this.Name = "ToolStripCheckList";
            this.ResumeLayout(false);
        }
    }

}
