using System.Drawing;
using System.Windows.Forms;
using ZENBEZA.ConfigurationControl.DoorGroupsSchedules;

/// <summary>
/// Joined from EvteTix's ScheduleGrid (012) for FunctionSettingsForm's Mantrap_Action schedule.
/// The door-group schedule grid of a Node function: one row per door group, one check box column
/// per door, filled from the schedule cells; disabled cells are read-only.
/// </summary>
internal sealed class ScheduleGridControl2 : UserControl
{
    private readonly DataGridView grid = new DataGridView();
    private readonly int rows;
    private readonly int columns;

    /// <summary>
    /// The control takes the larger of the two sizes given.
    /// </summary>
    internal ScheduleGridControl2(DoorScheduleMatrix cells, Size minimumSize, Size preferredSize)
    {
        Size = new Size(System.Math.Max(minimumSize.Width, preferredSize.Width), System.Math.Max(minimumSize.Height, preferredSize.Height));
        grid.Dock = DockStyle.Fill;
        grid.AllowUserToAddRows = false;
        grid.AllowUserToDeleteRows = false;
        grid.RowHeadersWidth = 150;
        Controls.Add(grid);

        string[] doors = cells.GetDoorNames();
        string[] doorGroups = cells.GetDoorGroupNames();
        CellValue[,] values = cells.GetCells();
        rows = doorGroups.Length;
        columns = doors.Length;

        foreach (string door in doors)
            grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = door });

        for (int i = 0; i < rows; i++)
        {
            int index = grid.Rows.Add();
            grid.Rows[index].HeaderCell.Value = doorGroups[i];
            for (int j = 0; j < columns; j++)
            {
                grid.Rows[index].Cells[j].Value = values[i, j].Value;
                grid.Rows[index].Cells[j].ReadOnly = !values[i, j].Enabled;
            }
        }
    }

    /// <summary>
    /// The grid's cells in the shape the schedule cells gave them.
    /// </summary>
    internal CellValue[,] GetCellValues()
    {
        grid.EndEdit();
        var values = new CellValue[rows, columns];
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < columns; j++)
            {
                DataGridViewCell cell = grid.Rows[i].Cells[j];
                values[i, j] = new CellValue(cell.Value is bool && (bool)cell.Value, !cell.ReadOnly);
            }
        }
        return values;
    }
}
