/*
 * Lets the user collect recurring calendar days (month plus day) in a grid and hands them back as
 * a list or as one joined string. The month and day combo boxes feed `UpdateState`, which uses
 * `CheckRange` to enable Add and show errors. `CheckRange` tests the chosen day against the
 * `items` already in the grid and against the `existingItems` supplied by the caller. The grid is
 * bound to `items`, so adding, removing and clearing all act on that one list. Call
 * `SetExistingItems` and `BindDeviceTypes` before showing the dialog, so the months are filled and
 * conflicts can be found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using ZENBEZA.Config;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>Диалог выбора повторяющихся дат</summary>
sealed partial class DeviceRangeForm : Form
{
    /// <summary>
    /// Days supplied by the caller through `SetExistingItems`; a match here blocks adding and shows
    /// that entry's label. Null or empty skips the check.
    /// </summary>
    private List<RecurringDate> existingItems;
    /// <summary>
    /// Bound to `dgData` in `InitData`, so removing grid rows also removes entries from this list.
    /// </summary>
    private SortableBindingList<RecurringDate> items;
    private IContainer components;
    private Label lblDate;
    private Button bAdd;
    private Button bRemove;
    private Button bClear;
    private Button bCANCEL;
    private Button bSAVE;
    private DataGridView dgData;
    private ErrorProvider errorProvider;
    private DataGridViewTextBoxColumn dgColDate;
    private DataGridViewCheckBoxColumn dgColCh;
    private ComboBox cbMonth;
    private ComboBox cbDay;

    public DeviceRangeForm()
    {
        // `InitData` binds `dgData`, so it must run after `InitializeComponent` has created the
        // grid.
        InitializeComponent();
        InitData();
    }

    public List<RecurringDate> GetItems()
    {
        return items.ToList();
    }

    public void SetExistingItems(List<RecurringDate> data)
    {
        existingItems = data;
    }

    public void LoadItems(List<RecurringDate> data)
    {
        foreach (RecurringDate item in data)
            items.Add(item.Copy());
        UpdateState(true);
    }

    public string SerializeRanges()
    {
        // The selector delegate is built once and kept in a static field, so later calls reuse it.
        // An empty list gives an empty string; otherwise every day is followed by the separator,
        // including the last one.
        List<CalendarDay> days = GetItems().Select(SelectorCache.CachedSelector ??
            (SelectorCache.CachedSelector = new Func<RecurringDate, CalendarDay>(SelectorCache.Instance.SelectDay))).ToList();
        StringBuilder result = new StringBuilder();
        foreach (CalendarDay day in days)
            result.Append(day.ToString() + StringTable.GetString2(908902844));
        return result.ToString();
    }

    private void bAdd_Click(object sender, EventArgs e)
    {
        NewRangeHolder holder = new NewRangeHolder();
        // Combo indices are zero-based; adding 1 gives a 1-based month and day. For example, month
        // index 0 and day index 14 give month 1, day 15.
        holder.NewRange = new CalendarDay(cbMonth.SelectedIndex + 1, cbDay.SelectedIndex + 1);
        if (!items.Where(holder.IsSameRange).Any())
        {
            items.Add(new RecurringDate(holder.NewRange, false));
            // `false` keeps the error icon hidden after a successful add, while Add is still
            // disabled for the day just added.
            UpdateState(false);
        }
    }

    private void bRemove_Click(object sender, EventArgs e)
    {
        if (dgData.SelectedRows.Count > 0)
        {
            // Removing a bound row also removes its entry from `items`. `MultiSelect` is off, so
            // at most one row is selected.
            foreach (DataGridViewRow row in dgData.SelectedRows)
                dgData.Rows.RemoveAt(row.Index);
            UpdateState(false);
        }
    }

    private void bClear_Click(object sender, EventArgs e)
    {
        if (MessageBox.Show(CultureResources.GetString(StringTable.GetString2(908968557)), string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
        {
            items.Clear();
            UpdateState(false);
        }
    }

    private void dgData_SelectionChanged(object sender, EventArgs e)
    {
        bRemove.Enabled = dgData.SelectedRows.Count > 0;
    }

    private void cbMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        int dayIndex = cbDay.SelectedIndex;
        // Refilling the day list resets its selection, so the old index is saved first and
        // restored after. If it no longer fits, it is clamped to the last day: index 30 with month
        // index 3 (30 entries) becomes 29.
        FillDays((sender as ComboBox).SelectedIndex, cbDay);
        int count = ((ArrayList)cbDay.DataSource).Count;
        cbDay.SelectedIndex = dayIndex >= count ? count - 1 : dayIndex;
        UpdateState(true);
    }

    private void cbDay_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateState(true);
    }

    private void UpdateState(bool showError)
    {
        // Either combo can be at -1 while data is being bound, for example before `cbDay` gets its
        // first index in `BindDeviceTypes`.
        if (cbMonth.SelectedIndex < 0 || cbDay.SelectedIndex < 0)
            return;

        errorProvider.Clear();
        CalendarDay day = new CalendarDay(cbMonth.SelectedIndex + 1, cbDay.SelectedIndex + 1);
        string error = CheckRange(day);
        if (string.IsNullOrEmpty(error))
        {
            bAdd.Enabled = true;
        }
        else
        {
            bAdd.Enabled = false;
            if (showError)
                errorProvider.SetError(cbMonth, error);
        }

        if (items.Count > 0)
        {
            bClear.Enabled = true;
            bRemove.Enabled = true;
        }
        else
        {
            bClear.Enabled = false;
            bRemove.Enabled = false;
        }
        // The grid is re-sorted on every state change, so new entries appear in ascending order of
        // the date column.
        dgData.Sort(dgData.Columns[StringTable.GetString2(908968448)], ListSortDirection.Ascending);
    }

    private string CheckRange(CalendarDay day)
    {
        RangeHolder holder = new RangeHolder();
        holder.Range = day;
        // Returns an empty string when the day is free. The check against the grid comes first, so
        // a duplicate there wins over a match in `existingItems`.
        if (!items.IsNullOrEmpty() && items.Where(holder.IsSameRange).Any())
            return CultureResources.GetString(StringTable.GetString2(908968467));

        if (!existingItems.IsNullOrEmpty())
        {
            // `SingleOrDefault` throws if more than one existing entry matches the day.
            RecurringDate existing = existingItems.Where(holder.IsExistingRange).SingleOrDefault();
            if (existing != null)
            {
                string text = CultureResources.GetString(StringTable.GetString2(908968503));
                return string.Format(string.Format(StringTable.GetString2(908889191), text, existing.GetLabel()));
            }
        }
        return string.Empty;
    }

    public void BindDeviceTypes(TypeMaker typeMaker)
    {
        Type monthType = typeMaker.GetDefType(StringTable.GetString2(908968904));
        // The month names come from the enum that `typeMaker` resolves. Setting index 0 raises
        // `cbMonth_SelectedIndexChanged`, which fills the days before `cbDay` is set.
        cbMonth.DataSource = Enum.GetNames(monthType);
        cbMonth.SelectedIndex = 0;
        cbDay.SelectedIndex = 0;
    }

    private void FillDays(int month, ComboBox combo)
    {
        // Every month starts with 29 days. Indices 3, 5, 8 and 10 get 30, and indices 0, 2, 4, 6,
        // 7, 9 and 11 get 31. Index 1 matches no case and keeps 29.
        combo.DataSource = new ArrayList() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29 };
        ArrayList days = combo.DataSource as ArrayList;
        switch (month)
        {
            case 3:
            case 5:
            case 8:
            case 10:
                // The same list instance is unbound and then bound again, so the combo picks up
                // the appended entries.
                combo.DataSource = null;
                days.Add(30);
                combo.DataSource = days;
                break;

            case 0:
            case 2:
            case 4:
            case 6:
            case 7:
            case 9:
            case 11:
                combo.DataSource = null;
                days.Add(30);
                days.Add(31);
                combo.DataSource = days;
                break;
        }
    }

    private void InitData()
    {
        items = new SortableBindingList<RecurringDate>();
        dgData.DataSource = items;
    }

    #region Component Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceRangeForm));
        this.lblDate = new System.Windows.Forms.Label();
        this.bAdd = new System.Windows.Forms.Button();
        this.bRemove = new System.Windows.Forms.Button();
        this.bClear = new System.Windows.Forms.Button();
        this.bCANCEL = new System.Windows.Forms.Button();
        this.bSAVE = new System.Windows.Forms.Button();
        this.dgData = new System.Windows.Forms.DataGridView();
        this.dgColDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dgColCh = new System.Windows.Forms.DataGridViewCheckBoxColumn();
        this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
        this.cbDay = new System.Windows.Forms.ComboBox();
        this.cbMonth = new System.Windows.Forms.ComboBox();
        ((System.ComponentModel.ISupportInitialize)(this.dgData)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
        this.SuspendLayout();
        // 
        // lblDate
        // 
        resources.ApplyResources(this.lblDate, StringTable.GetString2(908968935));
        this.lblDate.Name = StringTable.GetString2(908968935);
        // 
        // bAdd
        // 
        resources.ApplyResources(this.bAdd, StringTable.GetString2(908968937));
        this.bAdd.Name = StringTable.GetString2(908968937);
        this.bAdd.UseVisualStyleBackColor = true;
        this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
        // 
        // bRemove
        // 
        resources.ApplyResources(this.bRemove, StringTable.GetString2(908898342));
        this.bRemove.Name = StringTable.GetString2(908898342);
        this.bRemove.UseVisualStyleBackColor = true;
        this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
        // 
        // bClear
        // 
        resources.ApplyResources(this.bClear, StringTable.GetString2(908968956));
        this.bClear.Name = StringTable.GetString2(908968956);
        this.bClear.UseVisualStyleBackColor = true;
        this.bClear.Click += new System.EventHandler(this.bClear_Click);
        // 
        // bCANCEL
        // 
        this.bCANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.bCANCEL, StringTable.GetString2(908898362));
        this.bCANCEL.Name = StringTable.GetString2(908898362);
        this.bCANCEL.UseVisualStyleBackColor = true;
        // 
        // bSAVE
        // 
        this.bSAVE.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.bSAVE, StringTable.GetString2(908968845));
        this.bSAVE.Name = StringTable.GetString2(908968845);
        this.bSAVE.UseVisualStyleBackColor = true;
        // 
        // dgData
        // 
        this.dgData.AllowUserToAddRows = false;
        this.dgData.AllowUserToDeleteRows = false;
        this.dgData.AllowUserToResizeColumns = false;
        this.dgData.AllowUserToResizeRows = false;
        this.dgData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        this.dgData.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.dgColDate,
        this.dgColCh});
        resources.ApplyResources(this.dgData, StringTable.GetString2(908968863));
        this.dgData.MultiSelect = false;
        this.dgData.Name = StringTable.GetString2(908968863);
        this.dgData.RowHeadersVisible = false;
        this.dgData.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        this.dgData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.dgData.SelectionChanged += new System.EventHandler(this.dgData_SelectionChanged);
        // 
        // dgColDate
        // 
        this.dgColDate.DataPropertyName = StringTable.GetString2(908968865);
        resources.ApplyResources(this.dgColDate, StringTable.GetString2(908968448));
        this.dgColDate.Name = StringTable.GetString2(908968448);
        this.dgColDate.ReadOnly = true;
        this.dgColDate.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
        // 
        // dgColCh
        // 
        this.dgColCh.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.dgColCh.DataPropertyName = StringTable.GetString2(908968882);
        this.dgColCh.FalseValue = StringTable.GetString2(908968768);
        resources.ApplyResources(this.dgColCh, StringTable.GetString2(908968788));
        this.dgColCh.IndeterminateValue = StringTable.GetString2(908968801);
        this.dgColCh.Name = StringTable.GetString2(908968788);
        this.dgColCh.TrueValue = StringTable.GetString2(908968822);
        // 
        // errorProvider
        // 
        this.errorProvider.ContainerControl = this;
        // 
        // cbDay
        // 
        this.cbDay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbDay.FormattingEnabled = true;
        resources.ApplyResources(this.cbDay, StringTable.GetString2(908968827));
        this.cbDay.Name = StringTable.GetString2(908968827);
        this.cbDay.SelectedIndexChanged += new System.EventHandler(this.cbDay_SelectedIndexChanged);
        // 
        // cbMonth
        // 
        this.cbMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbMonth.FormattingEnabled = true;
        resources.ApplyResources(this.cbMonth, StringTable.GetString2(908968718));
        this.cbMonth.Name = StringTable.GetString2(908968718);
        this.cbMonth.SelectedIndexChanged += new System.EventHandler(this.cbMonth_SelectedIndexChanged);
        // 
        // DeviceRangeForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.cbMonth);
        this.Controls.Add(this.cbDay);
        this.Controls.Add(this.dgData);
        this.Controls.Add(this.bSAVE);
        this.Controls.Add(this.bCANCEL);
        this.Controls.Add(this.bClear);
        this.Controls.Add(this.bRemove);
        this.Controls.Add(this.bAdd);
        this.Controls.Add(this.lblDate);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.GetString2(908968735);
        this.ShowInTaskbar = false;
        ((System.ComponentModel.ISupportInitialize)(this.dgData)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    private sealed partial class SelectorCache
    {
        public static Func<RecurringDate, CalendarDay> CachedSelector;
        public static readonly SelectorCache Instance = new SelectorCache();
    }

    private sealed partial class RangeHolder
    {
        public CalendarDay Range;
    }

    private sealed partial class NewRangeHolder
    {
        public CalendarDay NewRange;
    }
}
