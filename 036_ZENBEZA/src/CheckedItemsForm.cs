/*
 * Shows a checkable list of the numbered items of one device location, picked from a combo, and
 * passes the checked free items to a callback. The constructor stores the location map and three
 * delegates and computes the free slot count. It then fills the combo and selects its first entry,
 * which fills the list through RefreshItems. Each row carries a CheckedItemTag. Rows whose item
 * already has an assigned id start checked and are drawn by hand as locked, and OnItemCheck keeps
 * them checked. Each check change recounts the free rows to set the select-all box and enable the
 * apply and OK buttons, which apply, recount slots and rebuild the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZalvaRel.Configuration;

[SuppressMessage("ReSharper", "LocalizableElement")]
[SuppressMessage("ReSharper", "UseNullPropagation")]
internal sealed partial class CheckedItemsForm : Form
{
    /// <summary>
    /// Keyed by the text shown in the device combo; RefreshItems looks up the selected entry by
    /// that text.
    /// </summary>
    private readonly IDictionary<string, DeviceLocation> locations;
    /// <summary>
    /// Called once per item with location, device number and a 1-based item number; the key is an
    /// assigned id (a positive id makes the row locked) and the value is a status caption.
    /// </summary>
    private readonly Func<ELocation, int, int, KeyValuePair<int, string>> itemProvider;
    /// <summary>
    /// Returns a pair whose Value minus Key becomes availableSlots.
    /// </summary>
    private readonly Func<KeyValuePair<int, int>> countProvider;
    /// <summary>
    /// Receives one DeviceLocation for each checked free row when the selection is applied.
    /// </summary>
    private readonly Action<DeviceLocation[]> onApply;
    /// <summary>
    /// Upper limit on checked free rows; above it the apply and OK buttons are disabled. A pair of
    /// (3, 10) gives 7.
    /// </summary>
    private int availableSlots;
    private IContainer components;
    private Label comboLabel;
    private ComboBox deviceCombo;
    private CheckBox selectAllCheck;
    private Button selectButton;
    private Button okButton;
    private Button cancelButton;
    private ListView itemList;
    private ColumnHeader firstColumn;
    private ColumnHeader secondColumn;
    private ColumnHeader thirdColumn;

    internal CheckedItemsForm(IDictionary<string, DeviceLocation> devLocations, Func<ELocation, int, int, KeyValuePair<int, string>> fnPointMap, Func<KeyValuePair<int, int>> fnPointCount, Action<DeviceLocation[]> actPointChanged)
    {
        InitializeComponent();

        itemList.MouseMove += OnMouseMove;
        itemList.DrawColumnHeader += OnDrawColumnHeader;
        itemList.DrawItem += OnDrawItem;
        itemList.DrawSubItem += OnDrawSubItem;
        itemList.Invalidated += OnInvalidated;
        itemList.ColumnWidthChanged += OnColumnWidthChanged;
        // Owner drawing lets OnDrawItem and OnDrawSubItem paint locked rows with a disabled
        // checked glyph, while free rows still fall back to default drawing.
        itemList.OwnerDraw = true;

        this.locations = devLocations;
        this.itemProvider = fnPointMap;
        this.countProvider = fnPointCount;
        this.onApply = actPointChanged;

        // The slot count must be known before the combo selection below triggers the first fill
        // and the first check count.
        RecalculateSlots();

        deviceCombo.Items.AddRange(this.locations.Keys.ToArray());
        // Setting the index raises SelectedIndexChanged, which fills the list; with an empty
        // location map this assignment throws.
        deviceCombo.SelectedIndex = 0;
    }

    private void RecalculateSlots()
    {
        KeyValuePair<int, int> checkedCount = this.countProvider.Invoke();
        // Example: the provider returns (4, 6), so two more free rows may be checked.
        this.availableSlots = checkedCount.Value - checkedCount.Key;
    }

    private void RefreshItems()
    {
        // BeginUpdate with EndUpdate in finally stops a repaint per added row and restores
        // painting even on the early return below.
        itemList.BeginUpdate();
        try
        {
            this.itemList.Items.Clear();

            int selectedIndex = this.deviceCombo.SelectedIndex;
            // With no device chosen the list stays empty.
            if (selectedIndex < 0) { return; }

            DeviceLocation devLoc = this.locations[this.deviceCombo.Text];

            // Item numbers run from 1 to ItemsCount inclusive; a count of zero adds no rows.
            for (int i = 1; i <= devLoc.ItemsCount; i++)
            {
                KeyValuePair<int, string> pointStatus = this.itemProvider.Invoke(devLoc.Location, devLoc.DeviceNo, i);
                CheckedItemTag pointMap = new CheckedItemTag(devLoc.Location, devLoc.DeviceNo, i, pointStatus.Key, pointStatus.Value);

                ListViewItem lvi = new ListViewItem();
                lvi.Tag = pointMap;
                lvi.Text = pointMap.GetPointNumberCaption();
                // Items that are already taken start checked and free ones start unchecked.
                lvi.Checked = !pointMap.IsPointAvailable();
                lvi.SubItems.Add(pointMap.GetPointStatusCaption());
                lvi.SubItems.Add(pointMap.GetPointNameCaption());

                this.itemList.Items.Add(lvi);
            }
        }
        finally
        {
            this.itemList.EndUpdate();
        }
    }

    /// <summary>
    /// Lazily yields the tags of rows that are both free and checked; locked rows are skipped even
    /// though they show as checked.
    /// </summary>
    private IEnumerable<CheckedItemTag> GetItems()
    {
        for (int i = 0; i < this.itemList.Items.Count; i++)
        {
            ListViewItem lvi = this.itemList.Items[i];
            if (lvi != null)
            {
                CheckedItemTag point = lvi.Tag as CheckedItemTag;
                if (point != null && point.IsPointAvailable() && lvi.Checked)
                {
                    yield return point;
                }
            }
        }
    }

    private void ApplySelection()
    {
        List<DeviceLocation> points = new List<DeviceLocation>();
        foreach (CheckedItemTag item in GetItems())
        {
            // Builds the entry from the tag's location, device number and point status, with the
            // other two arguments zero.
            DeviceLocation devLoc = new DeviceLocation(item.GetLocation(), item.GetDevNo(), 0, item.GetPointStatus(), 0);
            points.Add(devLoc);
        }
        // The callback receives an empty array when no free row is checked.
        this.onApply.Invoke(points.ToArray());
    }

    /// <summary>
    /// Counts only free rows and returns (checked, unchecked); locked rows count toward neither.
    /// Example: five rows, two locked, one free checked gives (1, 2).
    /// </summary>
    private KeyValuePair<int, int> CountCheckedItems()
    {
        int checkedCount = 0;
        int uncheckedCount = 0;
        foreach (ListViewItem lvi in this.itemList.Items)
        {
            if (lvi != null)
            {
                CheckedItemTag point = lvi.Tag as CheckedItemTag;
                if (point != null && point.IsPointAvailable())
                {
                    if (lvi.Checked)
                    {
                        checkedCount++;
                    }
                    else
                    {
                        uncheckedCount++;
                    }
                }
            }
        }
        return new KeyValuePair<int, int>(checkedCount, uncheckedCount);
    }

    /// <summary>
    /// Only free rows change, so locked rows stay checked; each change raises ItemChecked, which
    /// re-evaluates the buttons.
    /// </summary>
    private void SetAllChecked(bool state)
    {
        foreach (ListViewItem lvi in itemList.Items)
        {
            if (lvi != null)
            {
                CheckedItemTag pm = lvi.Tag as CheckedItemTag;
                if (pm != null && pm.IsPointAvailable())
                {
                    lvi.Checked = state;
                }
            }
        }
    }

    private void UpdateCheckState(int checkedItems, int uncheckedItems)
    {
        // Checking more free rows than there are slots blocks apply and OK: with 2 slots, checking
        // 3 rows disables both.
        bool allowChangeCheck = this.availableSlots >= checkedItems;
        // No free rows at all: the box shows checked but every control is disabled.
        if (checkedItems == 0 && uncheckedItems == 0)
        {
            selectAllCheck.CheckState = CheckState.Checked;
            selectAllCheck.Enabled = false;
            selectButton.Enabled = false;
            okButton.Enabled = false;
            return;
        }
        selectAllCheck.Enabled = true;
        // Nothing checked means nothing to apply.
        if (checkedItems == 0)
        {
            selectAllCheck.CheckState = CheckState.Unchecked;
            selectButton.Enabled = false;
            okButton.Enabled = false;
            return;
        }
        if (uncheckedItems == 0)
        {
            selectAllCheck.CheckState = CheckState.Checked;
            selectButton.Enabled = allowChangeCheck;
            okButton.Enabled = allowChangeCheck;
            return;
        }
        // A mix shows indeterminate, which OnSelectAllCheckChanged ignores, so the rows are left
        // as they are.
        selectAllCheck.CheckState = CheckState.Indeterminate;
        selectButton.Enabled = allowChangeCheck;
        okButton.Enabled = allowChangeCheck;
    }

    private void OnDeviceSelected(object sender, EventArgs e)
    {
        RefreshItems();
    }

    private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
        e.DrawDefault = true;
    }

    /// <summary>
    /// Free rows use default drawing; for locked rows only the background and focus rectangle are
    /// painted here, and text and glyph come from OnDrawSubItem.
    /// </summary>
    private void OnDrawItem(object sender, DrawListViewItemEventArgs e)
    {
        CheckedItemTag pointMap = e.Item.Tag as CheckedItemTag;
        if (pointMap.IsPointAvailable())
        {
            e.DrawDefault = true;
            return;
        }
        e.DrawDefault = false;
        // Selected and focused uses the highlight colour; selected without focus uses the control
        // colour only when HideSelection is off.
        Color background = e.Item.Selected && e.Item.ListView.Focused ? SystemColors.Highlight : 
            (e.Item.Selected && (!e.Item.ListView.HideSelection) ? SystemColors.Control : SystemColors.Window);
        e.Graphics.FillRectangle(new SolidBrush(background), e.Bounds);
        e.DrawFocusRectangle();
    }

    private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
        ListViewItem.ListViewSubItem lvsi = e.Item.SubItems[e.ColumnIndex];
        CheckedItemTag pm = e.Item.Tag as CheckedItemTag;
        int checkBoxCellSize = 0;
        // Past the early return below, isLocked is always true, so the glyph is drawn checked and
        // disabled.
        bool isLocked = !pm.IsPointAvailable();
        if (!isLocked)
        {
            e.DrawDefault = true;
            return;
        }
        e.DrawDefault = false;
        System.Windows.Forms.VisualStyles.CheckBoxState chkDrawState;
        Color background = e.Item.Selected && e.Item.ListView.Focused ? SystemColors.Highlight : (e.Item.Selected ? SystemColors.Control : SystemColors.Window);
        Color foreground = e.Item.Selected && e.Item.ListView.Focused ?  SystemColors.HighlightText : SystemColors.WindowText;
        if (e.ColumnIndex == 0)
        {
            // Column 0 reserves a square as wide as the row is high, and the glyph sits at its
            // right edge, centred vertically. Example: height 17 and glyph 13 give offsets of 4
            // across and 2 down.
            checkBoxCellSize = e.Bounds.Height;
            chkDrawState = isLocked ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled : (e.Item.Checked ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
            Size size = CheckBoxRenderer.GetGlyphSize(e.Graphics, chkDrawState);
            int yCenter = (e.Bounds.Height - size.Height) / 2;
            Point loc = new Point(e.Bounds.Left + checkBoxCellSize - size.Width, e.Bounds.Top + yCenter);
            CheckBoxRenderer.DrawCheckBox(e.Graphics, loc, chkDrawState);
        }
        if (!string.IsNullOrEmpty(lvsi.Text))
        {
            TextFormatFlags flags = TextFormatFlags.SingleLine | 
                TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding;
            // Text alignment follows the column header's own alignment.
            switch (e.Header.TextAlign)
            {
                case HorizontalAlignment.Left:
                    flags = flags;
                    break;
                case HorizontalAlignment.Center:
                    flags = flags | TextFormatFlags.HorizontalCenter;
                    break;
                case HorizontalAlignment.Right:
                    flags = flags | TextFormatFlags.Right;
                    break;
            }
            // The text rectangle starts after the glyph cell, which is zero wide outside column 0.
            Rectangle bounds = new Rectangle(e.Bounds.Left + checkBoxCellSize, e.Bounds.Top, e.Bounds.Width - checkBoxCellSize, e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, lvsi.Text, lvsi.Font, bounds, foreground, background, flags);
        }
    }

    /// <summary>
    /// Repaints a row the first time the pointer moves over it, then marks its tag so further moves
    /// over it cause no repaint until OnInvalidated clears the marks.
    /// </summary>
    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        ListViewItem hit = itemList.GetItemAt(e.X, e.Y);
        if (hit == null)
        {
            return;
        }
        CheckedItemTag pm = hit.Tag as CheckedItemTag;
        if (!pm.IsPointHasChanges())
        {
            itemList.Invalidate(hit.Bounds);
            pm.SetChangedFlag(true);
        }
    }

    /// <summary>
    /// Clears the change mark on the rows whenever the list is invalidated, so the next mouse move
    /// can repaint again.
    /// </summary>
    private void OnInvalidated(object sender, InvalidateEventArgs e)
    {
        foreach (ListViewItem lvi in itemList.Items)
        {
            if (lvi == null)
            {
                return;
            }
            CheckedItemTag pm = lvi.Tag as CheckedItemTag;
            pm.SetChangedFlag(false);
        }
    }

    /// <summary>
    /// Repaints the whole list so hand-drawn locked rows follow the new column width.
    /// </summary>
    private void OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
    {
        itemList.Invalidate();
    }

    /// <summary>
    /// Runs before the state changes; a locked row's new value is forced to checked, so it cannot
    /// be unchecked.
    /// </summary>
    private void OnItemCheck(object sender, ItemCheckEventArgs e)
    {
        CheckedItemTag item = itemList.Items[e.Index].Tag as CheckedItemTag;
        if (!item.IsPointAvailable())
        {
            e.NewValue = CheckState.Checked;
        }
    }

    /// <summary>
    /// Runs after the change, so the counts reflect the new state.
    /// </summary>
    private void OnItemChecked(object sender, ItemCheckedEventArgs e)
    {
        KeyValuePair<int, int> counters = CountCheckedItems();
        UpdateCheckState(counters.Key, counters.Value);
    }

    private void OnSelectAllCheckChanged(object sender, EventArgs e)
    {
        // Indeterminate leaves every row untouched.
        CheckState state = selectAllCheck.CheckState;
        if (state == CheckState.Unchecked)
        {
            SetAllChecked(false);
            return;
        }
        if (state == CheckState.Checked)
        {
            SetAllChecked(true);
            return;
        }
    }

    /// <summary>
    /// Shared by the select and OK buttons; OK also closes through its DialogResult. The slot count
    /// is re-read and the list rebuilt, so the provider's new state is shown.
    /// </summary>
    private void OnApplyClick(object sender, EventArgs e)
    {
        ApplySelection();
        RecalculateSlots();
        RefreshItems();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(CheckedItemsForm));
        this.comboLabel = new Label();
        this.deviceCombo = new ComboBox();
        this.selectAllCheck = new CheckBox();
        this.selectButton = new Button();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.itemList = new ListView();
        this.firstColumn = new ColumnHeader();
        this.secondColumn = new ColumnHeader();
        this.thirdColumn = new ColumnHeader();
        this.SuspendLayout();
        // 
        // comboLabel
        // 
        resources.ApplyResources(this.comboLabel, StringTable.GetString2(908908262));
        this.comboLabel.Name = StringTable.GetString2(908908262);
        // 
        // deviceCombo
        // 
        resources.ApplyResources(this.deviceCombo, StringTable.GetString2(908908274));
        this.deviceCombo.FormattingEnabled = true;
        this.deviceCombo.Name = StringTable.GetString2(908908274);
        this.deviceCombo.SelectedIndexChanged += new EventHandler(this.OnDeviceSelected);
        // 
        // selectAllCheck
        // 
        resources.ApplyResources(this.selectAllCheck, StringTable.GetString2(908908171));
        this.selectAllCheck.Name = StringTable.GetString2(908908171);
        this.selectAllCheck.UseVisualStyleBackColor = true;
        this.selectAllCheck.CheckStateChanged += new EventHandler(this.OnSelectAllCheckChanged);
        // 
        // selectButton
        // 
        resources.ApplyResources(this.selectButton, StringTable.GetString2(908908185));
        this.selectButton.Name = StringTable.GetString2(908908185);
        this.selectButton.UseVisualStyleBackColor = true;
        this.selectButton.Click += new EventHandler(this.OnApplyClick);
        // 
        // okButton
        // 
        resources.ApplyResources(this.okButton, StringTable.GetString2(908908215));
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Name = StringTable.GetString2(908908215);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new EventHandler(this.OnApplyClick);
        // 
        // cancelButton
        // 
        resources.ApplyResources(this.cancelButton, StringTable.GetString2(908908216));
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = StringTable.GetString2(908908216);
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // itemList
        // 
        resources.ApplyResources(this.itemList, StringTable.GetString2(908908118));
        this.itemList.CheckBoxes = true;
        this.itemList.Columns.AddRange(new ColumnHeader[] {
            this.firstColumn,
            this.secondColumn,
            this.thirdColumn});
        this.itemList.FullRowSelect = true;
        this.itemList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        this.itemList.MultiSelect = false;
        this.itemList.Name = StringTable.GetString2(908908118);
        this.itemList.UseCompatibleStateImageBehavior = false;
        this.itemList.View = View.Details;
        this.itemList.ItemCheck += new ItemCheckEventHandler(this.OnItemCheck);
        this.itemList.ItemChecked += new ItemCheckedEventHandler(this.OnItemChecked);
        // 
        // columns
        // 
        resources.ApplyResources(this.firstColumn, StringTable.GetString2(908908128));
        resources.ApplyResources(this.secondColumn, StringTable.GetString2(908908152));
        resources.ApplyResources(this.thirdColumn, StringTable.GetString2(908908063));
        // 
        // form
        // 
        resources.ApplyResources(this, StringTable.GetString2(908908028));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.selectButton);
        this.Controls.Add(this.itemList);
        this.Controls.Add(this.selectAllCheck);
        this.Controls.Add(this.deviceCombo);
        this.Controls.Add(this.comboLabel);
        this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
        this.Name = StringTable.GetString2(908908072);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private sealed partial class CheckedItemTag
    {
        private bool isSelectable;
        private ELocation location;
        private int deviceNo;
        private int itemNo;
        private string label;
        private string status;
        private bool isFlagged;

        /// <summary>
        /// A zero or negative assigned id makes the item selectable with an empty label; a positive
        /// id gives a formatted label and a locked row. A null status becomes empty.
        /// </summary>
        internal CheckedItemTag(ELocation location, int deviceNo, int itemNo, int assignedId, string status)
        {
            SetLocation(location);
            SetDeviceNo(deviceNo);
            SetItemNo(itemNo);
            SetSelectable(assignedId <= 0);
            SetLabel(assignedId > 0 ? string.Format(StringTable.GetString2(908908240), assignedId) : string.Empty);
            SetStatus(status ?? string.Empty);
        }
    }
}
