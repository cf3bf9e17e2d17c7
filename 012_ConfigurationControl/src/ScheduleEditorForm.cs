/*
 * Dialog for editing a list of RecurrenceRule entries keyed by IO and CH pairs picked in two combo
 * boxes. LoadTypeNames fills combo_io from the names of a runtime-resolved enum, and each combo_io
 * change refills combo_ch through LoadRange. LoadItems adds clones to sourceItems, which is bound
 * to the grid, while SetOriginalItems supplies targetItems so that pairs used elsewhere are
 * rejected. SetLocalPathCombo runs after every change to recheck errors, toggle buttons and
 * re-sort the grid. Callers read the result with GetItems.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using EvteTix.Config;

internal sealed class ScheduleEditorForm : Form
{
    /// <summary>
    /// Rules from other configurations, read only by GetErrors; when null or empty, that check is
    /// skipped.
    /// </summary>
    private List<RecurrenceRule> targetItems;
    /// <summary>
    /// Rules being edited; InitializeGrid binds this list to the grid, so the rows follow its
    /// contents.
    /// </summary>
    private SortableBindingList<RecurrenceRule> sourceItems;
    private IContainer components;
    private Label label1;
    private Button add;
    private Button remove;
    private Button clear;
    private Button cancel;
    private Button ok;
    private DataGridView dataGridView;
    private ErrorProvider errorProvider;
    private DataGridViewTextBoxColumn textBoxColumn1;
    private DataGridViewCheckBoxColumn checkBoxColumn1;
    private ComboBox combo_io;
    private ComboBox combo_ch;
    public ScheduleEditorForm()
    {
        this.InitializeComponent();
        InitializeGrid();
    }
    public List<RecurrenceRule> GetItems()
    {
        return sourceItems.ToList();
    }
    public void SetOriginalItems(List<RecurrenceRule> items)
    {
        targetItems = items;
    }
    /// <summary>
    /// Appends without clearing, so calling this twice loads the items twice; the current combo
    /// pair is then checked against them.
    /// </summary>
    public void LoadItems(List<RecurrenceRule> items)
    {
        foreach (var item in items)
        {
            sourceItems.Add(item.Clone());
        }
        SetLocalPathCombo(true);
    }
    public string BuildSummary()
    {
        // Each entry is followed by Strings._comma, including the last one.
        var item = (from i in GetItems() let itm = new YearDate(i.IO + 1, i.CH + 1) select itm).ToList();
        var str = new System.Text.StringBuilder();
        foreach (var itm in item)
        {
            str.Append(itm.ToString() + Strings._comma);
        }
        return str.ToString();
    }
    private void AddItemClickEvent(object sender, System.EventArgs e)
    {
        var newItem = new YearDate(combo_io.SelectedIndex + 1, combo_ch.SelectedIndex + 1);
        // A pair already in the list is silently ignored.
        if ((from i in sourceItems where i.IO == newItem.IO && i.CH == newItem.CH select i).Count() == 0)
        {
            sourceItems.Add(new RecurrenceRule(newItem, false));
            SetLocalPathCombo(false);
        }
    }
    private void RemoveItemClickEvent(object sender, System.EventArgs e)
    {
        if (this.dataGridView.SelectedRows.Count > 0)
        {
            // MultiSelect is false, so this loop handles at most one row.
            foreach (System.Windows.Forms.DataGridViewRow item in this.dataGridView.SelectedRows)
            {
                this.dataGridView.Rows.RemoveAt(item.Index);
            }
            SetLocalPathCombo(false);
        }
    }
    private void ClearItemClickEvent(object sender, System.EventArgs e)
    {
        if (System.Windows.Forms.MessageBox.Show(CultureResources.GetString("frm_question_delete"), string.Empty, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
        {
            sourceItems.Clear();
            SetLocalPathCombo(false);
        }
    }
    private void DataGridViewSelection(object sender, System.EventArgs e)
    {
        remove.Enabled = this.dataGridView.SelectedRows.Count > 0;
    }
    private void ComboboxIO_SelectedChange(object sender, System.EventArgs e)
    {
        // Keeps the previous CH index and clamps it to the new range: index 30 with a 29-entry
        // list becomes 28.
        var idx = combo_ch.SelectedIndex;
        LoadRange((sender as ComboBox).SelectedIndex, combo_ch);
        var count = (combo_ch.DataSource as System.Collections.ArrayList).Count;
        combo_ch.SelectedIndex = (idx >= count) ? count - 1 : idx;
        SetLocalPathCombo(true);
    }
    private void ComboboxCH_SelectedChange(object sender, System.EventArgs e)
    {
        SetLocalPathCombo(true);
    }
    /// <summary>
    /// With setError false, as after Add, the pair just added now counts as a duplicate, so Add is
    /// disabled without showing an error icon.
    /// </summary>
    private void SetLocalPathCombo(bool setError)
    {
        // SelectedIndex is -1 while a combo has no items, for example before LoadTypeNames runs.
        if (combo_io.SelectedIndex < 0 || combo_ch.SelectedIndex < 0)
        {
            return;
        }
        errorProvider.Clear();
        var date = new YearDate(combo_io.SelectedIndex + 1, combo_ch.SelectedIndex + 1);
        var error = GetErrors(date);
        if (string.IsNullOrEmpty(error))
        {
            add.Enabled = true;
        }
        else
        {
            add.Enabled = false;
            if (setError)
            {
                errorProvider.SetError(combo_io, error);
            }
        }
        // Remove is enabled whenever the list has items, whether or not a row is selected.
        if (sourceItems.Count > 0)
        {
            clear.Enabled = true;
            remove.Enabled = true;
        }
        else
        {
            clear.Enabled = false;
            remove.Enabled = false;
        }
        // The dc_io column uses programmatic sort mode, so the grid is ordered only by this call.
        dataGridView.Sort(dataGridView.Columns["dc_io"], System.ComponentModel.ListSortDirection.Ascending);
    }
    private string GetErrors(YearDate newItem)
    {
        if (!sourceItems.IsNullOrEmpty() && sourceItems.Where((other) => other.IO == newItem.IO && other.CH == newItem.CH).Any())
        {
            return CultureResources.GetString("frm_duplicate");
        }
        if (!targetItems.IsNullOrEmpty())
        {
            // SingleOrDefault throws InvalidOperationException if targetItems holds more than one
            // rule with this pair.
            var existing = targetItems.Where((other) => other.IO == newItem.IO && other.CH == newItem.CH).SingleOrDefault();
            if (existing != null)
            {
                var config = CultureResources.GetString("dc_another_config");
                return string.Format(string.Format(Strings._2ss, config, existing.GetLabel()));
            }
        }
        return string.Empty;
    }
    public void LoadTypeNames(TypeMaker reader)
    {
        System.Type df = reader.GetDefType("EvteTix.Utilities.FireSupplyUnit");
        // Setting the data source fires ComboboxIO_SelectedChange, which fills combo_ch before its
        // index is set below.
        combo_io.DataSource = System.Enum.GetNames(df);
        combo_io.SelectedIndex = 0;
        combo_ch.SelectedIndex = 0;
    }
    private void LoadRange(int n, System.Windows.Forms.ComboBox cmb)
    {
        // Always starts at 29 entries; index 1 and any index outside 0 to 11 keep that count.
        cmb.DataSource = new System.Collections.ArrayList() {
            1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29
        };
        var arr = cmb.DataSource as System.Collections.ArrayList;
        switch (n)
        {
            default:
                return;
            case 0:
            case 2:
            case 4:
            case 6:
            case 7:
            case 9:
            case 11:
                // Resets the DataSource so the combo rebinds and shows the appended values,
                // because an ArrayList raises no change notice.
                cmb.DataSource = null;
                arr.Add(30);
                arr.Add(31);
                cmb.DataSource = arr;
                break;

            case 3:
            case 5:
            case 8:
            case 10:
                cmb.DataSource = null;
                arr.Add(30);
                cmb.DataSource = arr;
                break;
        }

    }

    /// <summary>
    /// Must run after InitializeComponent, which creates dataGridView.
    /// </summary>
    private void InitializeGrid()
    {
        sourceItems = new SortableBindingList<RecurrenceRule>();
        dataGridView.DataSource = sourceItems;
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
    /// Names the text column dc_io, which SetLocalPathCombo sorts by, and wires the combo and
    /// button events.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScheduleEditorForm));
        this.label1 = new System.Windows.Forms.Label();
        this.add = new System.Windows.Forms.Button();
        this.remove = new System.Windows.Forms.Button();
        this.clear = new System.Windows.Forms.Button();
        this.cancel = new System.Windows.Forms.Button();
        this.ok = new System.Windows.Forms.Button();
        this.dataGridView = new System.Windows.Forms.DataGridView();
        this.textBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.checkBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
        this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
        this.combo_ch = new System.Windows.Forms.ComboBox();
        this.combo_io = new System.Windows.Forms.ComboBox();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
        this.SuspendLayout();
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // add
        // 
        resources.ApplyResources(this.add, "add");
        this.add.Name = "add";
        this.add.UseVisualStyleBackColor = true;
        this.add.Click += new System.EventHandler(this.AddItemClickEvent);
        // 
        // remove
        // 
        resources.ApplyResources(this.remove, "remove");
        this.remove.Name = "remove";
        this.remove.UseVisualStyleBackColor = true;
        this.remove.Click += new System.EventHandler(this.RemoveItemClickEvent);
        // 
        // clear
        // 
        resources.ApplyResources(this.clear, "clear");
        this.clear.Name = "clear";
        this.clear.UseVisualStyleBackColor = true;
        this.clear.Click += new System.EventHandler(this.ClearItemClickEvent);
        // 
        // cancel
        // 
        this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.cancel, "cancel");
        this.cancel.Name = "cancel";
        this.cancel.UseVisualStyleBackColor = true;
        // 
        // ok
        // 
        this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.ok, "ok");
        this.ok.Name = "ok";
        this.ok.UseVisualStyleBackColor = true;
        // 
        // dataGridView
        // 
        this.dataGridView.AllowUserToAddRows = false;
        this.dataGridView.AllowUserToDeleteRows = false;
        this.dataGridView.AllowUserToResizeColumns = false;
        this.dataGridView.AllowUserToResizeRows = false;
        this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.textBoxColumn1,
        this.checkBoxColumn1});
        resources.ApplyResources(this.dataGridView, "dataGridView");
        this.dataGridView.MultiSelect = false;
        this.dataGridView.Name = "dataGridView";
        this.dataGridView.RowHeadersVisible = false;
        this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridViewSelection);
        // 
        // textBoxColumn1
        // 
        this.textBoxColumn1.DataPropertyName = "DisplayValue";
        resources.ApplyResources(this.textBoxColumn1, "dc_io");
        this.textBoxColumn1.Name = "dc_io";
        this.textBoxColumn1.ReadOnly = true;
        this.textBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
        // 
        // checkBoxColumn1
        // 
        this.checkBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.checkBoxColumn1.DataPropertyName = "AlarmLocal";
        this.checkBoxColumn1.FalseValue = "check_blank_16";
        resources.ApplyResources(this.checkBoxColumn1, "checkBoxColumn1");
        this.checkBoxColumn1.IndeterminateValue = "p1";
        this.checkBoxColumn1.Name = "checkBoxColumn1";
        this.checkBoxColumn1.TrueValue = "p2";
        // 
        // errorProvider
        // 
        this.errorProvider.ContainerControl = this;
        // 
        // combo_ch
        // 
        this.combo_ch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.combo_ch.FormattingEnabled = true;
        resources.ApplyResources(this.combo_ch, "combo_ch");
        this.combo_ch.Name = "combo_ch";
        this.combo_ch.SelectedIndexChanged += new System.EventHandler(this.ComboboxCH_SelectedChange);
        // 
        // combo_io
        // 
        this.combo_io.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.combo_io.FormattingEnabled = true;
        resources.ApplyResources(this.combo_io, "combo_io");
        this.combo_io.Name = "combo_io";
        this.combo_io.SelectedIndexChanged += new System.EventHandler(this.ComboboxIO_SelectedChange);
        // 
        // ScheduleEditorForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.combo_io);
        this.Controls.Add(this.combo_ch);
        this.Controls.Add(this.dataGridView);
        this.Controls.Add(this.ok);
        this.Controls.Add(this.cancel);
        this.Controls.Add(this.clear);
        this.Controls.Add(this.remove);
        this.Controls.Add(this.add);
        this.Controls.Add(this.label1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "fs_form";
        this.ShowInTaskbar = false;
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
