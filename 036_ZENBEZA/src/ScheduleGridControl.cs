using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZalvaRel.Configuration;

// Joined from IXRIREL's ScheduleGridControl (045 ScheduleGridControl.cs and its constants in 045
// ConfigNames.cs): the week/month grid of a schedule that ZENBEZA's ScheduleForm shows, on
// ScheduleBuilder's ScheduleItem lists (ScheduleSlotsDelegate) and ScheduleContext.
internal sealed class ScheduleGridControl : UserControl
{
    public ScheduleGridControl(List<ItemData> dayList, int startingDayInWeek, ScheduleSlotsDelegate getChangeCalendar)
    {
        this.InitializeComponent();
        this.mDayList = dayList;
        this.mGetChangeCalendar = getChangeCalendar;
        this.mCurStartingDayInWeek = startingDayInWeek;

        mChangesInMonths = new Dictionary<String, Dictionary<int, List<ScheduleItem>>>();
    }

    void Calen_DrawDayIcon()
    {
        // WM_SETREDRAW with wParam 0 stops the grid from repainting until it is sent again with 1.
        Message m = Message.Create(dgvCalendar.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
        NativeWindow window = NativeWindow.FromHandle(dgvCalendar.Handle);
        window.DefWndProc(ref m);
    }

    void Calen_GotFocus()
    {
        IntPtr wParam = new IntPtr(1);
        // wParam 1 re-enables repainting, and Invalidate forces one full repaint of the rebuilt
        // grid.
        Message m = Message.Create(dgvCalendar.Handle, WM_SETREDRAW, wParam, IntPtr.Zero);
        NativeWindow window = NativeWindow.FromHandle(dgvCalendar.Handle);
        window.DefWndProc(ref m);
        dgvCalendar.Invalidate();
    }

    public void RefreshSchedule(DateTime date, ScheduleContext mode, int startingDayInWeek)
    {
        mMode = mode;

        mCurDate = date;

        // Cached months were laid out with the old first-day setting, so they are dropped when it
        // changes.
        if (mCurStartingDayInWeek != startingDayInWeek)
        {
            mChangesInMonths.Clear();
        }
        mCurStartingDayInWeek = startingDayInWeek;

        DateTime startingDate = date;

        // Must run before the weekly branch below, because it sets mDateInMonth.
        WriteCalendar(mCurDate, mMode);

        // if showing monthly calendar
        if (mMode == ScheduleContext.eCalendar)
        {
            // First day of the month, e.g. 2024-03-17 minus 16 days gives 2024-03-01.
            startingDate = mCurDate.AddDays(-mCurDate.Day + 1);
        }
        else
        {
            startingDate = mDateInMonth;
        }
        mChanges = GetChanges(startingDate, startingDayInWeek);

        DisplayManyChanges();
    }

    /// <summary>
    /// Rebuilds the grid rows for the period with redrawing suspended. Weekly: row 0 holds day
    /// numbers and rows 1..24 are hours. Monthly: six week rows of day numbers.
    /// </summary>
    private void WriteCalendar(DateTime curdate, ScheduleContext mode)
    {
        // Suspend repainting while rows are rebuilt; Calen_GotFocus at the end turns it back on.
        Calen_DrawDayIcon();
        dgvCalendar.Rows.Clear();
        if (mode == ScheduleContext.Week)
        {
            //Write day in week
            DateTime[] weekDayArray = GetWeekDay(curdate);
            // Index 0 is the Monday of the week, so mDateInMonth becomes the anchor that
            // RefreshSchedule and Calen_CellFormatting read.
            mDateInMonth = weekDayArray[0];
            dgvCalendar.Rows.Add(weekDayArray[0].Day, weekDayArray[1].Day, weekDayArray[2].Day, weekDayArray[3].Day, weekDayArray[4].Day, weekDayArray[5].Day, weekDayArray[6].Day);

            for (int row = 0; row < 24; row++)
            {
                dgvCalendar.Rows.Add();
            }
        }
        else
        {
            int maxDay = GetMaxDayInMonth(curdate);
            DateTime firstDayInMonth = curdate.AddDays(-curdate.Day + 1);
            foreach (KeyValuePair<int, Object[]> week in FillDayInMonth(maxDay, firstDayInMonth.DayOfWeek))
            {
                dgvCalendar.Rows.Add(week.Value);
            }
        }
        foreach(DataGridViewColumn col in dgvCalendar.Columns)
        {
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
        }
        Calen_GotFocus();
    }

    /// <summary>
    /// Steps forward a day at a time until the day number wraps to the next month, then steps back.
    /// For example, 2024-02-10 reaches 2024-03-01, which gives 29.
    /// </summary>
    private int GetMaxDayInMonth(DateTime date)
    {
        DateTime mCurDate = date;
        do
        {
            mCurDate = mCurDate.AddDays(1);
        } while (mCurDate.Day > date.Day);
        return mCurDate.AddDays(-1).Day;
    }

    /// <summary>
    /// Lays out a Monday-first month as rows keyed 1..6, seven cells each. Cells before day 1 and
    /// after maxDay stay null, so trailing rows can be entirely empty.
    /// </summary>
    private Dictionary<int, Object[]> FillDayInMonth(int maxDay, DayOfWeek startOfMonth)
    {
        // dayCount is the number that be assign to Date depend on monthly or weekly calendar
        int dayCount;
        Object[] d;

        // result is a dictionary that store row and value of row
        Dictionary<int, Object[]> result = new Dictionary<int, Object[]>();

        // rowInAMonth default is 6 rows in calendar
        int rowInAMonth = 6;

        int dateCount = 0;
        int startOfWeek = 0;
        // Calculate first day in month begin from which day in week
        switch (startOfMonth)
        {
            // Sunday is the last column (6); other days shift down one, e.g. a month starting on
            // Wednesday fills days 1..5 into columns 2..6.
            case DayOfWeek.Sunday:
                startOfWeek = 6;
                break;
            default:
                startOfWeek = (int)startOfMonth - 1;
                break;
        }
        //Begin assign the day number to the row and first column

        dayCount = 1;
        for (int rowIndex = 1; rowIndex <= rowInAMonth; rowIndex++)
        {
            dateCount++;
            d = new Object[7];
            for (int columnIndex = 0; columnIndex <= 6; columnIndex++)
            {
                //when dayCount equal to maxday stop assign value don't assign the day number till the last row
                if (dayCount > maxDay)
                {
                    break;
                }
                // if this is a first day write the day number only if the index match the day start from else skip don't do anything
                if (dateCount == 1)
                {
                    if (columnIndex >= startOfWeek)
                    {
                        d[columnIndex] = dayCount;
                        dayCount += 1;
                    }
                }
                else
                {
                    d[columnIndex] = dayCount;
                    dayCount += 1;
                }
            }
            result.Add(dateCount, d);
        }

        return result;
    }

    /// <summary>
    /// Returns Monday..Sunday of the week holding currentdate, with Monday at index 0.
    /// </summary>
    private DateTime[] GetWeekDay(DateTime currentdate)
    {
        DateTime[] weekDays = new DateTime[7];
        switch (currentdate.DayOfWeek)
        {
            case DayOfWeek.Monday:
                {
                    weekDays[0] = currentdate;
                    for (int i = 1; i <= 6; i++)
                    {
                        weekDays[i] = currentdate.AddDays(i);
                    }
                }
                break;
            case DayOfWeek.Tuesday:
                {
                    weekDays[0] = currentdate.AddDays(-1);
                    weekDays[1] = currentdate;
                    for (int i = 1; i <= 5; i++)
                    {
                        weekDays[i + 1] = currentdate.AddDays(i);
                    }
                }
                break;
            case DayOfWeek.Wednesday:
                {
                    weekDays[0] = currentdate.AddDays(-2);
                    weekDays[1] = currentdate.AddDays(-1);
                    weekDays[2] = currentdate;
                    for (int i = 1; i <= 4; i++)
                    {
                        weekDays[i + 2] = currentdate.AddDays(i);
                    }
                }
                break;
            case DayOfWeek.Thursday:
                {
                    weekDays[0] = currentdate.AddDays(-3);
                    weekDays[1] = currentdate.AddDays(-2);
                    weekDays[2] = currentdate.AddDays(-1);
                    weekDays[3] = currentdate;
                    for (int i = 1; i <= 3; i++)
                    {
                        weekDays[i + 3] = currentdate.AddDays(i);
                    }
                }
                break;
            case DayOfWeek.Friday:
                {
                    weekDays[0] = currentdate.AddDays(-4);
                    weekDays[1] = currentdate.AddDays(-3);
                    weekDays[2] = currentdate.AddDays(-2);
                    weekDays[3] = currentdate.AddDays(-1);
                    weekDays[4] = currentdate;
                    for (int i = 1; i <= 2; i++)
                    {
                        weekDays[i + 4] = currentdate.AddDays(i);
                    }
                }
                break;
            case DayOfWeek.Saturday:
                {
                    weekDays[0] = currentdate.AddDays(-5);
                    weekDays[1] = currentdate.AddDays(-4);
                    weekDays[2] = currentdate.AddDays(-3);
                    weekDays[3] = currentdate.AddDays(-2);
                    weekDays[4] = currentdate.AddDays(-1);
                    weekDays[5] = currentdate;
                    weekDays[6] = currentdate.AddDays(1);
                }
                break;
            case DayOfWeek.Sunday:
                {
                    weekDays[0] = currentdate.AddDays(-6);
                    weekDays[1] = currentdate.AddDays(-5);
                    weekDays[2] = currentdate.AddDays(-4);
                    weekDays[3] = currentdate.AddDays(-3);
                    weekDays[4] = currentdate.AddDays(-2);
                    weekDays[5] = currentdate.AddDays(-1);
                    weekDays[6] = currentdate;
                }
                break;
        }
        return weekDays;
    }

    #region Event

    void Calen_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
        if (mMode == ScheduleContext.Week)
        {
            string s;
            // Rows after 0 are hour rows, so row r is labelled (r-1):00, e.g. row 10 shows "9:00".
            if (e.RowIndex > 0)
            {
                // Header Cell
                s = String.Format("{0}:00", e.RowIndex - 1);
                dgvCalendar.Rows[e.RowIndex].HeaderCell.Value = s;
            }
            else
            {
                dgvCalendar.Rows[e.RowIndex].HeaderCell.Value = ZENBEZA.Config.CultureResources.GetString("ConfClockChg_AllDay");
                // Row 0 shows its day numbers from mDateInMonth on every format pass.
                int d = mDateInMonth.AddDays(e.ColumnIndex).Day;
                e.Value = d.ToString();
            }
        }
    }

    /// <summary>
    /// Weekly data always comes from the resolver. Monthly data is cached per year and month, keyed
    /// by plain concatenation, e.g. 2024 and 3 give "20243".
    /// </summary>
    Dictionary<int, List<ScheduleItem>> GetChanges(DateTime date, int startingDayInWeek)
    {
        // month year for cache
        String monthYear = String.Format("{0}{1}", date.Year, date.Month);

        String day = String.Empty;
        if (mMode == ScheduleContext.Week)
        {
            return mGetChangeCalendar(date, startingDayInWeek, mMode);
        }

        foreach (KeyValuePair<String, Dictionary<int, List<ScheduleItem>>> pair in mChangesInMonths)
        {
            // Remembers the first key enumerated, which is the one evicted below.
            if (day == String.Empty)
            {
                day = pair.Key;
            }
            if (pair.Key.Equals(monthYear))
            {
                return pair.Value;
            }
        }

        Dictionary<int, List<ScheduleItem>> tmpChanges = null;
        if (mGetChangeCalendar != null)
        {
            tmpChanges = mGetChangeCalendar(date, startingDayInWeek, mMode);
        }
        // remove oldest data from cache
        if (mChangesInMonths.Count > CACHE_SIZE)
        {
            mChangesInMonths.Remove(day);
        }
        // A null result is cached too when no resolver was given.
        mChangesInMonths.Add(monthYear, tmpChanges);

        return tmpChanges;
    }

    private void DisplayManyChanges()
    {
        if (mMode == ScheduleContext.Week)
        {
            ClearDgv();

            // Weekly data is indexed by day offsets 0..6.
            // With no schedule in the group, ScheduleBuilder's merged result has no day at all.
            for (int i = 0; i < 7; i++)
            {
                List<ScheduleItem> dayItems;
                if (!mChanges.TryGetValue(i, out dayItems))
                {
                    continue;
                }
                foreach (ScheduleItem item in dayItems)
                {
                    DisplayChange(item);
                }
            }
        }
        else
        {
            ChangeDgvDGV();

            foreach (KeyValuePair<int, List<ScheduleItem>> item in mChanges)
            {
                DisplayManyChanges(item.Key, item.Value);
            }
        }
    }

    /// <summary>
    /// Finds the first cell whose boxed int value equals date, colours it, stores items in its Tag,
    /// then stops scanning. Monthly cells hold ints from FillDayInMonth, which makes the cast
    /// valid.
    /// </summary>
    private void DisplayManyChanges(int date, List<ScheduleItem> items)
    {
        CellStatus status;
        foreach (DataGridViewRow row in dgvCalendar.Rows)
        {
            foreach (DataGridViewCell cell in row.Cells)
            {
                if (cell.Value != null)
                {
                    int value = (int)cell.Value;
                    if (value == date)
                    {
                        if(items != null && items.Count > 0)
                        {
                            cell.Tag = items;
                            status = CellStatus.Empty;
                            // The first entry sets Repeating or OneTime (an entry an exact time
                            // interval sets, HasAlert, is one-time; the week's own entries repeat).
                            // Any later entry of the other kind makes it Mixed, and Mixed never
                            // changes back.
                            foreach(ScheduleItem change in items)
                            {
                                switch (status)
                                {
                                    case CellStatus.Empty:
                                        if (!change.HasAlert)
                                        {
                                            status = CellStatus.Repeating;
                                        }
                                        else
                                        {
                                            status = CellStatus.OneTime;
                                        }
                                        break;
                                    case CellStatus.Repeating:
                                        if (change.HasAlert)
                                        {
                                            status = CellStatus.Mixed;
                                        }
                                        break;
                                    case CellStatus.OneTime:
                                        if (!change.HasAlert)
                                        {
                                            status = CellStatus.Mixed;
                                        }
                                        break;
                                }
                            }

                            switch (status)
                            {
                                case CellStatus.OneTime:
                                    cell.Style.BackColor = Color.LightGreen;
                                    break;
                                case CellStatus.Repeating:
                                    cell.Style.BackColor = Color.OrangeRed;
                                    break;
                                case CellStatus.Mixed:
                                    cell.Style.BackColor = Color.Yellow;
                                    break;
                            }
                        }
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Blanks the first 24 rows: the day-number row and hours 0..22.
    /// </summary>
    private void ClearDgv()
    {
        for (int rowIndex = 0; rowIndex < 24; rowIndex++)
        {
            foreach (DataGridViewCell cell in dgvCalendar.Rows[rowIndex].Cells)
            {
                cell.Style.BackColor = Color.White;
                cell.Value = string.Empty;
            }
        }
    }

    private void ChangeDgvDGV()
    {
        foreach (DataGridViewRow row in dgvCalendar.Rows)
        {
            foreach (DataGridViewCell cell in row.Cells)
            {
                cell.Style.BackColor = Color.White;
            }
        }
    }

    /// <summary>
    /// Adds one entry to its hour cell in the week grid, appending it to the list already kept in
    /// the cell's Tag.
    /// </summary>
    private void DisplayChange(ScheduleItem item)
    {
        // Monday..Saturday map to columns 0..5, and Sunday, which DayOfWeek numbers 0, maps to
        // column 6.
        int column = (int)item.Day - 1;
        if (item.Day == DayOfWeek.Sunday)
        {
            // all sunday in a week in column 6 
            column = 6;
        }

        // 60mins per row
        int row = item.Minutes / 60 + 1;

        // calculate title and content
        List<ScheduleItem> items = null;
        if (dgvCalendar.Rows[row].Cells[column].Tag != null)
        {
            items = dgvCalendar.Rows[row].Cells[column].Tag as List<ScheduleItem>;
        }
        else
        {
            items = new List<ScheduleItem>();
        }
        items.Add(item);

        dgvCalendar.Rows[row].Cells[column].Tag = items;

        String title = String.Empty;
        CellStatus count = CellStatus.Empty;
        foreach(ScheduleItem aItem in items)
        {
            switch (count)
            {
                // if this is a first item
                case CellStatus.Empty:
                    if (!aItem.HasAlert)
                    {
                        count = CellStatus.Repeating;
                    }
                    else
                    {
                        count = CellStatus.OneTime;
                    }
                    break;
                case CellStatus.Repeating:
                    if (aItem.HasAlert)
                    {
                        count = CellStatus.Mixed;
                    }
                    break;
                case CellStatus.OneTime:
                    if (!aItem.HasAlert)
                    {
                        count = CellStatus.Mixed;
                    }
                    break;
            }

            String content = String.Format(CONTENT_PARTERN, aItem.Title);
            if (title == String.Empty)
            {
                title = String.Format(CONTENT_PARTERN, content);
            }
            else
            {
                title = String.Format(MAX_CONTENT_PARTERN, title, content);
            }
        }

        switch (count)
        {
            case CellStatus.OneTime:
                dgvCalendar.Rows[row].Cells[column].Style.BackColor = Color.LightGreen;
                break;
            case CellStatus.Repeating:
                dgvCalendar.Rows[row].Cells[column].Style.BackColor = Color.OrangeRed;
                break;
            case CellStatus.Mixed:
                dgvCalendar.Rows[row].Cells[column].Style.BackColor = Color.Yellow;
                break;
        }
        dgvCalendar.Rows[row].Cells[column].Value = title;
        dgvCalendar.Rows[row].Cells[column].ToolTipText = title;
    }

    private void Calen_DisplayCellText(object sender, DataGridViewCellEventArgs e)
    {
        List<ScheduleItem> items = (sender as DataGridView).CurrentCell.Tag as List<ScheduleItem>;
        richTextBox1.Text = String.Empty;
        if(items == null)
        {
            return;
        }
        // Sorts the cell's stored list in place by start time before listing the details.
        items.Sort((p1, p2) => p1.Minutes.CompareTo(p2.Minutes));
        foreach (ScheduleItem item in items)
        {
            if (richTextBox1.Text != String.Empty)
            {
                richTextBox1.Text = String.Format(DETAIL_CONTENT_PARTERN, richTextBox1.Text, ShortText(item));
            }
            else
            {
                richTextBox1.Text = String.Format(CONTENT_PARTERN, ShortText(item));
            }
        }
    }

    /// <summary>
    /// The detail line of an item: its start time and title, then the output group it comes from,
    /// its note and the exact time interval that sets it, where there are.
    /// </summary>
    private static string ShortText(ScheduleItem item)
    {
        String text = String.Format(TIME_CONTENT_PARTERN, item.Minutes / 60, item.Minutes % 60, item.Title);
        foreach (String part in new String[] { item.IsExtra ? item.Extra : null, item.Note, item.HasAlert ? item.AlertText : null })
        {
            if (!String.IsNullOrEmpty(part))
            {
                text = String.Format(MAX_CONTENT_PARTERN, text, part);
            }
        }
        return text;
    }

    #endregion Event

    #region Dispose

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScheduleGridControl));
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
        this.panel1 = new System.Windows.Forms.Panel();
        this.splitContainer = new System.Windows.Forms.SplitContainer();
        this.dgvCalendar = new System.Windows.Forms.DataGridView();
        this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.richTextBox1 = new System.Windows.Forms.RichTextBox();
        this.panel1.SuspendLayout();
        this.splitContainer.Panel1.SuspendLayout();
        this.splitContainer.Panel2.SuspendLayout();
        this.splitContainer.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dgvCalendar)).BeginInit();
        this.SuspendLayout();
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.splitContainer);
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
        // 
        // splitContainer
        // 
        resources.ApplyResources(this.splitContainer, "splitContainer");
        this.splitContainer.Name = "splitContainer";
        // 
        // splitContainer.Panel1
        // 
        this.splitContainer.Panel1.Controls.Add(this.dgvCalendar);
        // 
        // splitContainer.Panel2
        // 
        this.splitContainer.Panel2.Controls.Add(this.richTextBox1);
        // 
        // dgvCalendar
        // 
        this.dgvCalendar.AllowUserToAddRows = false;
        this.dgvCalendar.AllowUserToDeleteRows = false;
        this.dgvCalendar.AllowUserToOrderColumns = true;
        this.dgvCalendar.AllowUserToResizeColumns = false;
        this.dgvCalendar.AllowUserToResizeRows = false;
        dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
        dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
        dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
        dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
        this.dgvCalendar.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
        this.dgvCalendar.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dgvCalendar.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.dataGridViewTextBoxColumn1,
        this.dataGridViewTextBoxColumn2,
        this.dataGridViewTextBoxColumn3,
        this.dataGridViewTextBoxColumn4,
        this.dataGridViewTextBoxColumn5,
        this.dataGridViewTextBoxColumn6,
        this.dataGridViewTextBoxColumn7});
        dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
        dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        this.dgvCalendar.DefaultCellStyle = dataGridViewCellStyle2;
        resources.ApplyResources(this.dgvCalendar, "dgvCalendar");
        this.dgvCalendar.MultiSelect = false;
        this.dgvCalendar.Name = "dgvCalendar";
        this.dgvCalendar.ReadOnly = true;
        dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
        dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
        dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
        dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
        this.dgvCalendar.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
        this.dgvCalendar.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
        this.dgvCalendar.RowTemplate.Height = 24;
        this.dgvCalendar.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
        this.dgvCalendar.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.Calen_DisplayCellText);
        this.dgvCalendar.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.Calen_CellFormatting);
        // 
        // dataGridViewTextBoxColumn1
        // 
        this.dataGridViewTextBoxColumn1.FillWeight = 120F;
        resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
        this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
        this.dataGridViewTextBoxColumn1.ReadOnly = true;
        // 
        // dataGridViewTextBoxColumn2
        // 
        resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
        this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
        this.dataGridViewTextBoxColumn2.ReadOnly = true;
        // 
        // dataGridViewTextBoxColumn3
        // 
        resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
        this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
        this.dataGridViewTextBoxColumn3.ReadOnly = true;
        // 
        // dataGridViewTextBoxColumn4
        // 
        resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
        this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
        this.dataGridViewTextBoxColumn4.ReadOnly = true;
        // 
        // dataGridViewTextBoxColumn5
        // 
        resources.ApplyResources(this.dataGridViewTextBoxColumn5, "dataGridViewTextBoxColumn5");
        this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
        this.dataGridViewTextBoxColumn5.ReadOnly = true;
        // 
        // dataGridViewTextBoxColumn6
        // 
        resources.ApplyResources(this.dataGridViewTextBoxColumn6, "dataGridViewTextBoxColumn6");
        this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
        this.dataGridViewTextBoxColumn6.ReadOnly = true;
        // 
        // dataGridViewTextBoxColumn7
        // 
        resources.ApplyResources(this.dataGridViewTextBoxColumn7, "dataGridViewTextBoxColumn7");
        this.dataGridViewTextBoxColumn7.Name = "dataGridViewTextBoxColumn7";
        this.dataGridViewTextBoxColumn7.ReadOnly = true;
        // 
        // richTextBox1
        // 
        resources.ApplyResources(this.richTextBox1, "richTextBox1");
        this.richTextBox1.Name = "richTextBox1";
        this.richTextBox1.ReadOnly = true;
        // 
        // ScheduleGridControl
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panel1);
        this.Name = "ScheduleGridControl";
        this.panel1.ResumeLayout(false);
        this.splitContainer.Panel1.ResumeLayout(false);
        this.splitContainer.Panel2.ResumeLayout(false);
        this.splitContainer.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dgvCalendar)).EndInit();
        this.ResumeLayout(false);

    }

    #endregion Component Designer 

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panel1;
    private DataGridView dgvCalendar;
    private RichTextBox richTextBox1;
    private SplitContainer splitContainer;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
    
    #endregion Dispose

    private const string CONTENT_PARTERN = "{0}";
    private const string MAX_CONTENT_PARTERN = "{0}\n{1}";
    private const string DETAIL_CONTENT_PARTERN = "{0}\n{1}";
    private const string TIME_CONTENT_PARTERN = "{0:00}:{1:00} {2}";
    private const int WM_SETREDRAW = 11;
    private int CACHE_SIZE = 12;

    List<ItemData> mDayList;
    int mCurStartingDayInWeek;

    // Data in Month
    Dictionary<int, List<ScheduleItem>> mChanges;
    Dictionary<String, Dictionary<int, List<ScheduleItem>>> mChangesInMonths;
    DateTime mCurDate, mDateInMonth;
    ScheduleContext mMode;
    ScheduleSlotsDelegate mGetChangeCalendar;

}

/// <summary>What a schedule grid cell holds.</summary>
internal enum CellStatus
{
    Empty,
    OneTime,
    Repeating,
    Mixed
}
