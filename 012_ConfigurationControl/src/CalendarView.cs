/*
 * Shows one item's schedule in a seven-column grid with Monday first, either one week broken down
 * by hour or one month by day, with a details box beside it. ShowPeriod is the entry point. It
 * rebuilds the rows with BuildGrid, fetches entries through the DayPlanResolver delegate in
 * GetEntries, which caches month results per year and month, and paints the entries with FillGrid.
 * Each cell keeps its entry list in its Tag, and its colour shows whether those entries carry
 * comments. Selecting a cell lists its entries in the details box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class CalendarView : UserControl
{
	private ScheduleMode mode;

	private List<ZalvaRel.Configuration.ItemData> items;

	private int itemId;

	/// <summary>
	/// Entries for the period on show, as returned by the resolver. Weekly mode needs keys 0 to 6
	/// to be present. Monthly mode matches each key against the day numbers held in the cells.
	/// </summary>
	private Dictionary<int, List<DayTimeEntry>> entries;

	/// <summary>
	/// Monthly results keyed by the formatted year and month. ShowPeriod empties it when given
	/// another item id, and GetEntries trims it once it holds more than maxCachedMonths entries.
	/// </summary>
	private Dictionary<string, Dictionary<int, List<DayTimeEntry>>> monthCache;

	/// <summary>
	/// Monday of the week on show. BuildGrid sets it in weekly mode, and ShowPeriod and
	/// OnGridCellFormatting read it.
	/// </summary>
	private DateTime weekStart;

	private DateTime selectedDate;

	private int maxCachedMonths = 12;

	private DayPlanResolver dayPlanResolver;

	private IContainer components;

	private Panel panel;

	private DataGridView grid;

	private RichTextBox details;

	private SplitContainer splitContainer;

	private DataGridViewTextBoxColumn dayColumn1;

	private DataGridViewTextBoxColumn dayColumn2;

	private DataGridViewTextBoxColumn dayColumn3;

	private DataGridViewTextBoxColumn dayColumn4;

	private DataGridViewTextBoxColumn dayColumn5;

	private DataGridViewTextBoxColumn dayColumn6;

	private DataGridViewTextBoxColumn dayColumn7;

	/// <summary>
	/// Only sets up controls and state. Nothing is shown and entries stays null until ShowPeriod is
	/// called.
	/// </summary>
	public CalendarView(List<ZalvaRel.Configuration.ItemData> itemList, int id, DayPlanResolver resolver)
	{
		InitializeComponent();
		items = itemList;
		dayPlanResolver = resolver;
		itemId = id;
		monthCache = new Dictionary<string, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<DayTimeEntry>>>();
	}

	/// <summary>
	/// Sends message 11 with wParam 0 straight to the grid's default window procedure.
	/// ResumeGridDrawing sends the same message with wParam 1, and BuildGrid brackets its row
	/// rebuild between the two calls.
	/// </summary>
	private void SuspendGridDrawing()
	{
		Message message = Message.Create(grid.Handle, 11, IntPtr.Zero, IntPtr.Zero);
		NativeWindow.FromHandle(grid.Handle).DefWndProc(ref message);
	}

	private void ResumeGridDrawing()
	{
		IntPtr wParam = new IntPtr(1);
		Message message = Message.Create(grid.Handle, 11, wParam, IntPtr.Zero);
		NativeWindow.FromHandle(grid.Handle).DefWndProc(ref message);
		// Invalidating afterwards makes the grid repaint once, after the rebuild.
		grid.Invalidate();
	}

	public void ShowPeriod(DateTime date, ScheduleMode scheduleMode, int id)
	{
		mode = scheduleMode;
		selectedDate = date;
		// Cached months belong to the previous item, so a new id empties the cache before anything
		// is looked up.
		if (itemId != id)
		{
			monthCache.Clear();
		}
		itemId = id;
		DateTime startDate = date;
		// BuildGrid must run first, because in weekly mode it sets weekStart, which is used just
		// below.
		BuildGrid(selectedDate, mode);
		if (mode == ScheduleMode.Monthly)
		{
			// Moves to the 1st of the month: for 17 March, AddDays(-16) gives 1 March.
			startDate = selectedDate.AddDays((double)(-selectedDate.Day + 1));
		}
		else
		{
			startDate = weekStart;
		}
		entries = GetEntries(startDate, id);
		FillGrid();
	}

	private void BuildGrid(DateTime date, ScheduleMode scheduleMode)
	{
		SuspendGridDrawing();
		// Rows are recreated on every call, which also drops the Tags and colours left from the
		// previous period.
		grid.Rows.Clear();
		if (scheduleMode == ScheduleMode.Weekly)
		{
			DateTime[] weekDays = GetWeekDays(date);
			weekStart = weekDays[0];
			// The weekly layout has 25 rows: row 0 holds the seven day numbers and rows 1 to 24
			// hold one hour each.
			grid.Rows.Add(new object[]
			{
				weekDays[0].Day,
				weekDays[1].Day,
				weekDays[2].Day,
				weekDays[3].Day,
				weekDays[4].Day,
				weekDays[5].Day,
				weekDays[6].Day
			});
			for (int hour = 0; hour < 24; hour++)
			{
				grid.Rows.Add(new object[7]);
			}
		}
		else
		{
			int daysInMonth = GetDaysInMonth(date);
			int dayCount = daysInMonth;
			DateTime firstDay = date.AddDays((double)(-date.Day + 1));
			// The monthly layout is always the six rows from BuildMonthRows; rows after the last
			// day stay empty.
			foreach (KeyValuePair<int, object[]> week in BuildMonthRows(dayCount, firstDay.DayOfWeek))
			{
				grid.Rows.Add(week.Value);
			}
		}
		foreach (object columnObject in grid.Columns)
		{
			DataGridViewColumn column = (DataGridViewColumn)columnObject;
			// Sorting is switched off so a header click cannot reorder rows that stand for fixed
			// weeks or hours.
			column.SortMode = DataGridViewColumnSortMode.NotSortable;
		}
		ResumeGridDrawing();
	}

	/// <summary>
	/// Steps forward one day at a time until the day number stops growing, which happens on the 1st
	/// of the next month, then steps back one day. For 10 February 2024 it stops at 1 March and
	/// returns 29. For 31 January it stops at once on 1 February and returns 31.
	/// </summary>
	private int GetDaysInMonth(DateTime date)
	{
		DateTime day = date;
		do
		{
			day = day.AddDays(1.0);
		}
		while (day.Day > date.Day);
		return day.AddDays(-1.0).Day;
	}

	/// <summary>
	/// Returns six rows keyed 1 to 6. Each row is an object[7] of day numbers, with null in unused
	/// cells.
	/// </summary>
	private Dictionary<int, object[]> BuildMonthRows(int dayCount, DayOfWeek firstDayOfWeek)
	{
		Dictionary<int, object[]> weeks = new Dictionary<int, object[]>();
		int weekCount = 6;
		int weekNumber = 0;
		int firstColumn = 0;
		// Converts to a Monday-first column: Monday is 0 through Saturday 5. Sunday, whose enum
		// value is 0, goes to column 6.
		if (firstDayOfWeek == DayOfWeek.Sunday)
		{
			firstColumn = 6;
		}
		else
		{
			firstColumn = (int)(firstDayOfWeek - DayOfWeek.Monday);
		}
		int day = 1;
		for (int i = 1; i <= weekCount; i++)
		{
			weekNumber++;
			object[] row = new object[7];
			for (int column = 0; column <= 6; column++)
			{
				// Once past the last day the row stops filling, which leaves its remaining cells
				// and any later rows null.
				if (day > dayCount)
				{
					break;
				}
				// Only the first week skips the columns before day 1. For example, a 30-day month
				// starting on a Wednesday has firstColumn 2, so row 1 holds days 1 to 5 in columns
				// 2 to 6. Row 2 holds 6 to 12, row 5 holds 27 to 30 in columns 0 to 3, and row 6
				// is empty.
				if (weekNumber == 1)
				{
					if (column >= firstColumn)
					{
						row[column] = day;
						day++;
					}
				}
				else
				{
					row[column] = day;
					day++;
				}
			}
			weeks.Add(weekNumber, row);
		}
		return weeks;
	}

	/// <summary>
	/// Returns the Monday-to-Sunday week that contains date, so days[0] is always a Monday and a
	/// Sunday falls at index 6. For a Thursday, days[0] is three days earlier and days[6] three
	/// days later.
	/// </summary>
	private DateTime[] GetWeekDays(DateTime date)
	{
		DateTime[] days = new DateTime[7];
		switch (date.DayOfWeek)
		{
		case DayOfWeek.Sunday:
			days[0] = date.AddDays(-6.0);
			days[1] = date.AddDays(-5.0);
			days[2] = date.AddDays(-4.0);
			days[3] = date.AddDays(-3.0);
			days[4] = date.AddDays(-2.0);
			days[5] = date.AddDays(-1.0);
			days[6] = date;
			break;
		case DayOfWeek.Monday:
			days[0] = date;
			for (int offset = 1; offset <= 6; offset++)
			{
				days[offset] = date.AddDays((double)offset);
			}
			break;
		case DayOfWeek.Tuesday:
			days[0] = date.AddDays(-1.0);
			days[1] = date;
			for (int offset = 1; offset <= 5; offset++)
			{
				days[offset + 1] = date.AddDays((double)offset);
			}
			break;
		case DayOfWeek.Wednesday:
			days[0] = date.AddDays(-2.0);
			days[1] = date.AddDays(-1.0);
			days[2] = date;
			for (int offset = 1; offset <= 4; offset++)
			{
				days[offset + 2] = date.AddDays((double)offset);
			}
			break;
		case DayOfWeek.Thursday:
			days[0] = date.AddDays(-3.0);
			days[1] = date.AddDays(-2.0);
			days[2] = date.AddDays(-1.0);
			days[3] = date;
			for (int offset = 1; offset <= 3; offset++)
			{
				days[offset + 3] = date.AddDays((double)offset);
			}
			break;
		case DayOfWeek.Friday:
			days[0] = date.AddDays(-4.0);
			days[1] = date.AddDays(-3.0);
			days[2] = date.AddDays(-2.0);
			days[3] = date.AddDays(-1.0);
			days[4] = date;
			for (int offset = 1; offset <= 2; offset++)
			{
				days[offset + 4] = date.AddDays((double)offset);
			}
			break;
		case DayOfWeek.Saturday:
			days[0] = date.AddDays(-5.0);
			days[1] = date.AddDays(-4.0);
			days[2] = date.AddDays(-3.0);
			days[3] = date.AddDays(-2.0);
			days[4] = date.AddDays(-1.0);
			days[5] = date;
			days[6] = date.AddDays(1.0);
			break;
		}
		return days;
	}

	/// <summary>
	/// Acts only in weekly mode. Rows 1 to 24 get the row index minus one passed to the header
	/// format, so row 1 is hour 0 and row 24 is hour 23.
	/// </summary>
	private void OnGridCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
	{
		if (mode == ScheduleMode.Weekly)
		{
			if (e.RowIndex > 0)
			{
				string hourText = string.Format(StringLookup.Lookup(653553444), e.RowIndex - 1);
				grid.Rows[e.RowIndex].HeaderCell.Value = hourText;
			}
			else
			{
				grid.Rows[e.RowIndex].HeaderCell.Value = StringLookup.Lookup(653553460);
				// Shows the day number on every format pass so it follows weekStart rather than
				// what BuildGrid stored.
				int day = weekStart.AddDays((double)e.ColumnIndex).Day;
				e.Value = day.ToString();
			}
		}
	}

	private Dictionary<int, System.Collections.Generic.List<DayTimeEntry>> GetEntries(DateTime startDate, int id)
	{
		// The key uses only year and month, so every date in a month maps to the same cache entry.
		string cacheKey = string.Format(StringLookup.Lookup(653580671), startDate.Year, startDate.Month);
		string oldestKey = string.Empty;
		// Weekly requests skip the cache and go straight to the resolver every time.
		if (mode == ScheduleMode.Weekly)
		{
			return dayPlanResolver(startDate, id, mode);
		}
		foreach (KeyValuePair<string, Dictionary<int, System.Collections.Generic.List<DayTimeEntry>>> cached in monthCache)
		{
			// Remembers the first key the scan visits; that key is the one removed below when the
			// cache is full.
			if (oldestKey == string.Empty)
			{
				oldestKey = cached.Key;
			}
			if (cached.Key.Equals(cacheKey))
			{
				return cached.Value;
			}
		}
		Dictionary<int, List<DayTimeEntry>> result = null;
		// With no resolver, result stays null and that null is still cached for the month.
		if (dayPlanResolver != null)
		{
			result = dayPlanResolver(startDate, id, mode);
		}
		// One entry is removed only when the count is above maxCachedMonths, so after the add the
		// cache can hold maxCachedMonths plus one.
		if (monthCache.Count > maxCachedMonths)
		{
			monthCache.Remove(oldestKey);
		}
		monthCache.Add(cacheKey, result);
		return result;
	}

	private void FillGrid()
	{
		if (mode == ScheduleMode.Weekly)
		{
			ClearWeekCells();
			for (int day = 0; day < 7; day++)
			{
				// Reads keys 0 to 6 directly, so a weekly result missing any of them throws
				// KeyNotFoundException. Each entry's column comes from the entry's own day, not
				// from this key.
				foreach (DayTimeEntry entry in entries[day])
				{
					AddWeekEntry(entry);
				}
			}
			return;
		}
		// Month cells keep their day numbers; only the colours are reset before marking each day
		// that has entries.
		ClearMonthCells();
		foreach (KeyValuePair<int, List<DayTimeEntry>> dayEntries in entries)
		{
			MarkDay(dayEntries.Key, dayEntries.Value);
		}
	}

	/// <summary>
	/// Finds the first cell whose value equals day, stores the list in its Tag and colours it, then
	/// returns. A null or empty list leaves that cell white.
	/// </summary>
	private void MarkDay(int day, List<DayTimeEntry> dayEntries)
	{
		foreach (object rowObject in grid.Rows)
		{
			DataGridViewRow row = (DataGridViewRow)rowObject;
			foreach (DataGridViewCell cell in row.Cells)
			{
				// Month cells hold either a boxed int or null, and this nullable cast accepts
				// both.
				int? cellDay = (int?)cell.Value;
				if (cellDay != null)
				{
					if (cellDay.Value == day)
					{
						if (dayEntries != null && dayEntries.Count > 0)
						{
							cell.Tag = dayEntries;
							ItemColorState state = ItemColorState.Init;
							// This is the same colour rule as AddWeekEntry. All entries with
							// comments give OrangeRed, none with comments gives LightGreen, and a
							// mix gives Yellow. For example, comment, no comment, comment moves
							// the state from Init to Bad to BadAndGood, where it stays.
							foreach (DayTimeEntry entry in dayEntries)
							{
								switch (state)
								{
								case ItemColorState.Init:
									if (entry.HasComment())
									{
										state = ItemColorState.Bad;
									}
									else
									{
										state = ItemColorState.Good;
									}
									break;
								case ItemColorState.Bad:
									if (!entry.HasComment())
									{
										state = ItemColorState.BadAndGood;
									}
									break;
								case ItemColorState.Good:
									if (entry.HasComment())
									{
										state = ItemColorState.BadAndGood;
									}
									break;
								}
							}
							switch (state)
							{
							case ItemColorState.Good:
								cell.Style.BackColor = Color.LightGreen;
								return;
							case ItemColorState.Bad:
								cell.Style.BackColor = Color.OrangeRed;
								return;
							case ItemColorState.BadAndGood:
								cell.Style.BackColor = Color.Yellow;
								return;
							default:
								return;
							}
						}
						return;
					}
				}
			}
		}
	}

	private void ClearWeekCells()
	{
		// Clears rows 0 to 23; OnGridCellFormatting shows the day numbers of row 0, and hour
		// row 24 is left untouched.
		for (int row = 0; row < 24; row++)
		{
			foreach (DataGridViewCell cell in grid.Rows[row].Cells)
			{
				cell.Style.BackColor = Color.White;
				cell.Value = string.Empty;
			}
		}
	}

	private void ClearMonthCells()
	{
		foreach (object rowObject in grid.Rows)
		{
			DataGridViewRow row = (DataGridViewRow)rowObject;
			foreach (object cellObject in row.Cells)
			{
				DataGridViewCell cell = (DataGridViewCell)cellObject;
				cell.Style.BackColor = Color.White;
			}
		}
	}

	/// <summary>
	/// Places one entry in the weekly grid, then redraws that cell's colour and text from every
	/// entry collected there so far.
	/// </summary>
	private void AddWeekEntry(DayTimeEntry entry)
	{
		// Monday maps to column 0. Sunday, whose enum value is 0, would give -1, so it is set to
		// 6.
		int column = (int)(entry.GetDay() - DayOfWeek.Monday);
		if (entry.GetDay() == DayOfWeek.Sunday)
		{
			column = 6;
		}
		// Row 0 holds day numbers, so hour h sits in row h+1: 570 minutes gives row 10, the hour-9
		// row.
		int row = entry.GetMinutes() / 60 + 1;
		System.Collections.Generic.List<DayTimeEntry> cellEntries = null;
		// Entries for the same day and hour accumulate in the cell's Tag list. That list starts
		// fresh for each ShowPeriod because BuildGrid recreates the rows.
		if (grid.Rows[row].Cells[column].Tag != null)
		{
			cellEntries = (grid.Rows[row].Cells[column].Tag as System.Collections.Generic.List<DayTimeEntry>);
		}
		else
		{
			cellEntries = new List<DayTimeEntry>();
		}
		cellEntries.Add(entry);
		grid.Rows[row].Cells[column].Tag = cellEntries;
		string cellText = string.Empty;
		ItemColorState state = ItemColorState.Init;
		foreach (DayTimeEntry cellEntry in cellEntries)
		{
			switch (state)
			{
			case ItemColorState.Init:
				if (cellEntry.HasComment())
				{
					state = ItemColorState.Bad;
				}
				else
				{
					state = ItemColorState.Good;
				}
				break;
			case ItemColorState.Bad:
				if (!cellEntry.HasComment())
				{
					state = ItemColorState.BadAndGood;
				}
				break;
			case ItemColorState.Good:
				if (cellEntry.HasComment())
				{
					state = ItemColorState.BadAndGood;
				}
				break;
			}
			string entryText = string.Format(StringLookup.Lookup(653568315), cellEntry);
			// The first entry starts the text and each later one is appended with a second format
			// string. The finished text also becomes the tooltip.
			if (cellText == string.Empty)
			{
				cellText = string.Format(StringLookup.Lookup(653568315), entryText);
			}
			else
			{
				cellText = string.Format(StringLookup.Lookup(653553418), cellText, entryText);
			}
		}
		switch (state)
		{
		case ItemColorState.Good:
			grid.Rows[row].Cells[column].Style.BackColor = Color.LightGreen;
			break;
		case ItemColorState.Bad:
			grid.Rows[row].Cells[column].Style.BackColor = Color.OrangeRed;
			break;
		case ItemColorState.BadAndGood:
			grid.Rows[row].Cells[column].Style.BackColor = Color.Yellow;
			break;
		}
		grid.Rows[row].Cells[column].Value = cellText;
		grid.Rows[row].Cells[column].ToolTipText = cellText;
	}

	/// <summary>
	/// Fills the details box from the entered cell's Tag list; a cell with no list leaves the box
	/// empty.
	/// </summary>
	private void OnGridCellEnter(object sender, DataGridViewCellEventArgs e)
	{
		System.Collections.Generic.List<DayTimeEntry> cellEntries = (sender as DataGridView).CurrentCell.Tag as System.Collections.Generic.List<DayTimeEntry>;
		details.Text = string.Empty;
		if (cellEntries == null)
		{
			return;
		}
		// Sorts the Tag list in place by minutes, which changes the cell's stored order as well;
		// the cell's text is not rebuilt.
		cellEntries.Sort((DayTimeEntry x, DayTimeEntry y) => x.GetMinutes().CompareTo(y.GetMinutes()));
		foreach (DayTimeEntry entry in cellEntries)
		{
			if (details.Text != string.Empty)
			{
				details.Text = string.Format(StringLookup.Lookup(653553433), details.Text, entry.BuildShortText());
			}
			else
			{
				details.Text = string.Format(StringLookup.Lookup(653568315), entry.BuildShortText());
			}
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Puts the grid in the split container's first panel and the details box in the second. The
	/// grid is read-only with single-cell selection and has seven columns, matching the
	/// seven-element rows built above. CellEnter and CellFormatting are wired here.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(CalendarView));
		DataGridViewCellStyle columnHeaderStyle = new DataGridViewCellStyle();
		DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
		DataGridViewCellStyle rowHeaderStyle = new DataGridViewCellStyle();
		panel = new Panel();
		splitContainer = new SplitContainer();
		grid = new DataGridView();
		dayColumn1 = new DataGridViewTextBoxColumn();
		dayColumn2 = new DataGridViewTextBoxColumn();
		dayColumn3 = new DataGridViewTextBoxColumn();
		dayColumn4 = new DataGridViewTextBoxColumn();
		dayColumn5 = new DataGridViewTextBoxColumn();
		dayColumn6 = new DataGridViewTextBoxColumn();
		dayColumn7 = new DataGridViewTextBoxColumn();
		details = new RichTextBox();
		panel.SuspendLayout();
		splitContainer.Panel1.SuspendLayout();
		splitContainer.Panel2.SuspendLayout();
		splitContainer.SuspendLayout();
		((ISupportInitialize)grid).BeginInit();
		SuspendLayout();
		panel.Controls.Add(splitContainer);
		resources.ApplyResources(panel, StringLookup.Lookup(653568566));
		panel.Name = StringLookup.Lookup(653568566);
		resources.ApplyResources(splitContainer, StringLookup.Lookup(653553519));
		splitContainer.Name = StringLookup.Lookup(653553519);
		splitContainer.Panel1.Controls.Add(grid);
		splitContainer.Panel2.Controls.Add(details);
		grid.AllowUserToAddRows = false;
		grid.AllowUserToDeleteRows = false;
		grid.AllowUserToOrderColumns = true;
		grid.AllowUserToResizeColumns = false;
		grid.AllowUserToResizeRows = false;
		columnHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		columnHeaderStyle.BackColor = SystemColors.Control;
		columnHeaderStyle.Font = new Font(StringLookup.Lookup(653580620), 7.8f, FontStyle.Regular, GraphicsUnit.Point, 238);
		columnHeaderStyle.ForeColor = SystemColors.WindowText;
		columnHeaderStyle.SelectionBackColor = SystemColors.Highlight;
		columnHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
		columnHeaderStyle.WrapMode = DataGridViewTriState.True;
		grid.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
		grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		grid.Columns.AddRange(new DataGridViewColumn[]
		{
			dayColumn1,
			dayColumn2,
			dayColumn3,
			dayColumn4,
			dayColumn5,
			dayColumn6,
			dayColumn7
		});
		defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		defaultCellStyle.BackColor = SystemColors.Window;
		defaultCellStyle.Font = new Font(StringLookup.Lookup(653580620), 7.8f, FontStyle.Regular, GraphicsUnit.Point, 238);
		defaultCellStyle.ForeColor = SystemColors.ControlText;
		defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
		defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
		defaultCellStyle.WrapMode = DataGridViewTriState.False;
		grid.DefaultCellStyle = defaultCellStyle;
		resources.ApplyResources(grid, StringLookup.Lookup(653553525));
		grid.MultiSelect = false;
		grid.Name = StringLookup.Lookup(653553525);
		grid.ReadOnly = true;
		rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		rowHeaderStyle.BackColor = SystemColors.Control;
		rowHeaderStyle.Font = new Font(StringLookup.Lookup(653580620), 7.8f, FontStyle.Regular, GraphicsUnit.Point, 238);
		rowHeaderStyle.ForeColor = SystemColors.WindowText;
		rowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
		rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
		rowHeaderStyle.WrapMode = DataGridViewTriState.True;
		grid.RowHeadersDefaultCellStyle = rowHeaderStyle;
		grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
		grid.RowTemplate.Height = 24;
		grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
		grid.CellEnter += OnGridCellEnter;
		grid.CellFormatting += OnGridCellFormatting;
		dayColumn1.FillWeight = 120f;
		resources.ApplyResources(dayColumn1, StringLookup.Lookup(653553473));
		dayColumn1.Name = StringLookup.Lookup(653553473);
		dayColumn1.ReadOnly = true;
		resources.ApplyResources(dayColumn2, StringLookup.Lookup(653553495));
		dayColumn2.Name = StringLookup.Lookup(653553495);
		dayColumn2.ReadOnly = true;
		resources.ApplyResources(dayColumn3, StringLookup.Lookup(653553573));
		dayColumn3.Name = StringLookup.Lookup(653553573);
		dayColumn3.ReadOnly = true;
		resources.ApplyResources(dayColumn4, StringLookup.Lookup(653553595));
		dayColumn4.Name = StringLookup.Lookup(653553595);
		dayColumn4.ReadOnly = true;
		resources.ApplyResources(dayColumn5, StringLookup.Lookup(653553545));
		dayColumn5.Name = StringLookup.Lookup(653553545);
		dayColumn5.ReadOnly = true;
		resources.ApplyResources(dayColumn6, StringLookup.Lookup(653553567));
		dayColumn6.Name = StringLookup.Lookup(653553567);
		dayColumn6.ReadOnly = true;
		resources.ApplyResources(dayColumn7, StringLookup.Lookup(653553645));
		dayColumn7.Name = StringLookup.Lookup(653553645);
		dayColumn7.ReadOnly = true;
		resources.ApplyResources(details, StringLookup.Lookup(653553635));
		details.Name = StringLookup.Lookup(653553635);
		details.ReadOnly = true;
		resources.ApplyResources(this, StringLookup.Lookup(653568535));
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(panel);
		Name = StringLookup.Lookup(653553604);
		panel.ResumeLayout(false);
		splitContainer.Panel1.ResumeLayout(false);
		splitContainer.Panel2.ResumeLayout(false);
		splitContainer.ResumeLayout(false);
		((ISupportInitialize)grid).EndInit();
		ResumeLayout(false);
	}
}
