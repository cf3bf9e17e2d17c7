// Joined from EvteTix's StatusGrid (011) under the name BraleNix's views use (GridFactory, created by
// its static Create; the CDC view casts its grid to it).
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraleNix.Utilities;
using UdPluginApi.Utilities;

/// <summary>
/// The status list of the command control view: one row per record (name and id), one column per
/// status flag showing the positive, negative or neutral image.
/// </summary>
internal sealed class GridFactory : DataGridView, IStatusControl
{
    private Image _positive;
    private Image _negative;
    private Image _neutral;

    private GridFactory(IUdFailureLog failureLog)
    {
        Dock = DockStyle.Fill;
        AllowUserToAddRows = false;
        AllowUserToDeleteRows = false;
        AllowUserToOrderColumns = true;
        ReadOnly = true;
        RowHeadersVisible = false;
        SelectionMode = DataGridViewSelectionMode.FullRowSelect;
    }

    internal static GridFactory Create(IUdFailureLog failureLog, ContextMenuStrip menu)
    {
        var grid = new GridFactory(failureLog);
        grid.SetContextMenu(menu);
        return grid;
    }

    public void InitControl(bool verticalNames)
    {
        Rows.Clear();
        Columns.Clear();
        ColumnHeadersHeightSizeMode = verticalNames ? DataGridViewColumnHeadersHeightSizeMode.AutoSize : DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
    }

    public void AddTextColumn(string header, string id)
    {
        Columns.Add(new DataGridViewTextBoxColumn { HeaderText = header, Name = id, DataPropertyName = id });
    }

    public void AddStatusColumn(string header, string id)
    {
        Columns.Add(new DataGridViewImageColumn { HeaderText = header, Name = id, DefaultCellStyle = { NullValue = _neutral } });
    }

    public void UpdateStatuses(int rowIndex, IDictionary<string, bool> statuses)
    {
        foreach (DataGridViewRow row in Rows)
        {
            if (!Equals(row.Tag, rowIndex))
                continue;
            foreach (var status in statuses)
            {
                if (Columns.Contains(status.Key))
                    row.Cells[status.Key].Value = status.Value ? _positive : _negative;
            }
        }
    }

    public void SetStatusImages(Image positive, Image negative, Image neutral)
    {
        _positive = positive;
        _negative = negative;
        _neutral = neutral;
    }

    public void AddImageRow(string name, int id)
    {
        var index = Rows.Add();
        var row = Rows[index];
        row.Tag = id;
        if (Columns.Count > 0)
            row.Cells[0].Value = name;
        for (var i = 1; i < Columns.Count; i++)
        {
            if (Columns[i] is DataGridViewImageColumn)
                row.Cells[i].Value = _neutral;
        }
    }

    public void SetRowsToDisable(int[] ids)
    {
        foreach (DataGridViewRow row in Rows)
        {
            var disabled = row.Tag is int id && ids.Contains(id);
            row.DefaultCellStyle.ForeColor = disabled ? SystemColors.GrayText : SystemColors.ControlText;
        }
    }

    public void SetContextMenu(ContextMenuStrip menu)
    {
        ContextMenuStrip = menu;
    }

    public void AddTextRow(int rowId, object[] texts)
    {
        var index = Rows.Add(texts);
        Rows[index].Tag = rowId;
    }

    public void AssignDataSource(IList dataSrc)
    {
        DataSource = dataSrc;
    }

    public int[] GetSelectedRows()
    {
        return SelectedRows.Cast<DataGridViewRow>().Where(r => r.Tag is int).Select(r => (int)r.Tag).ToArray();
    }

    public void SetColumnsOrderList(List<ColumnOrder> order)
    {
        if (order == null)
            return;
        foreach (var column in order)
        {
            if (column.Index >= 0 && column.Index < Columns.Count)
                Columns[column.Index].DisplayIndex = column.DisplayOrder;
        }
    }

    public List<ColumnOrder> GetColumnsOrder()
    {
        return Columns.Cast<DataGridViewColumn>().Select(c => new ColumnOrder(c.Index, c.DisplayIndex)).ToList();
    }

    public void CleanUp()
    {
        Rows.Clear();
    }

    public void SetEnabled(bool enable)
    {
        Enabled = enable;
    }
}
