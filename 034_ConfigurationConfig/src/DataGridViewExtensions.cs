/*
 * Helpers that add typed columns and single cells to WinForms grids; each returns the index of
 * what it added.
 */
using System;
using System.Windows.Forms;


internal static class DataGridViewExtensions
{

    internal static int AddColumn(this DataGridView grid, string name, Type valueType)
    {
        DataGridViewColumn column = new DataGridViewColumn();
        column.ValueType = valueType;
        DataGridViewCell cellTemplate;
        // A bool value type gets a checkbox template; every other type gets a text-box template.
        if (valueType.Equals(typeof(bool)))
        {
            cellTemplate = new DataGridViewCheckBoxCell();
        }
        else
        {
            cellTemplate = new DataGridViewTextBoxCell();
        }
        column.Name = name;
        column.CellTemplate = cellTemplate;
        return grid.Columns.Add(column);
    }

    internal static int AddTextCell(this DataGridViewRow row, string value)
    {
        DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
        cell.Value = value;
        return row.Cells.Add(cell);
    }

    /// <summary>
    /// Stores the int as the checkbox cell's value.
    /// </summary>
    internal static int AddCheckBoxCell(this DataGridViewRow row, int value)
    {
        DataGridViewCheckBoxCell cell = new DataGridViewCheckBoxCell();
        cell.Value = value;
        return row.Cells.Add(cell);
    }
}
