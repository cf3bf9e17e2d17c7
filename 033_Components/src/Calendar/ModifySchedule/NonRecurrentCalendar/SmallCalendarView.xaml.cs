/*
 * Renders one month as a Monday-first grid of day cells, with a header showing the month name and
 * year. The constructor and the shared ValueChanged callback both rebuild the header and the day
 * list from Value, SecondValue and Type, so the grid always shows Value's month. CreateDayList
 * lays out whole weeks starting from the Monday returned by GetLastMonday. SetIsHighLighted then
 * decides for each cell whether it falls in the selected part of the month for the current display
 * type.
 */
namespace Components.Calendar.ModifySchedule.NonRecurrentCalendar
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Services;
    using Components.Framework.Extensions;

    internal partial class SmallCalendarView 
    {
        /// <summary>
        /// Value sets the displayed month and one end of the highlighted days: the start for
        /// StartValue and ranges, the end for EndValue. Changing it rebuilds the grid.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(DateTime), 
            typeof(SmallCalendarView),
            new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChanged));

        public static readonly DependencyProperty SecondValueProperty = DependencyProperty.Register(
            "SecondValue",
            typeof(DateTime?),
            typeof(SmallCalendarView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChanged));

        /// <summary>
        /// Type has no change callback, so changing only Type leaves the grid as it was until Value
        /// or SecondValue changes.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
           "Type",
           typeof(DisplayType),
           typeof(SmallCalendarView),
           new FrameworkPropertyMetadata(DisplayType.StartValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DateTime Value
        {
            get { return (DateTime)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        public DateTime? SecondValue
        {
            get { return (DateTime?)this.GetValue(SecondValueProperty); }
            set { this.SetValue(SecondValueProperty, value); }
        }

        public DisplayType Type
        {
            get { return (DisplayType)this.GetValue(TypeProperty); }
            set { this.SetValue(TypeProperty, value); }
        }

        public SmallCalendarView()
        {
            InitializeComponent();

            this.HeaderTextBlock.Text = DateToString(this.Value);
            this.DaysItemControl.ItemsSource = CreateDayList(this.Value, this.SecondValue, this.Type);
            // The header reads the static list that ModifyScheduleService fills in its
            // constructor, so a ModifyScheduleService instance must exist before this view is
            // built.
            this.DaysOfWeekHeader.ItemsSource = ModifyScheduleService.DayOfWeekAbbreviations.Select(x => x.Name).ToList();
        }
        
        private static void ValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            var calendarView = (SmallCalendarView)dependencyObject;
            var value = calendarView.Value;
            var secondValue = calendarView.SecondValue;

            calendarView.HeaderTextBlock.Text = DateToString(value);
            calendarView.DaysItemControl.ItemsSource = CreateDayList(value, secondValue, calendarView.Type);
        }

        private static IEnumerable<Day> CreateDayList(DateTime value, DateTime? secondValue, DisplayType type)
        {
            var dayList = new List<Day>();

            var month = value.Month;
            var monthStart = new DateTime(value.Year, month, 1);
            var firstMonday = monthStart.GetLastMonday();
            var numberOfDaysInMonth = DateTime.DaysInMonth(monthStart.Year, month);
            var daysDifferenceBetweenFirstMondayAndMonthStart = (monthStart - firstMonday).Days;
            // The cell count is a whole number of weeks covering the leading days before the 1st
            // plus the month itself. For a 31-day month starting four days after that Monday, 35 /
            // 7 gives 5 weeks, or 35 cells; starting five days after, 36 / 7 rounds up to 6 weeks,
            // or 42 cells.
            var numberOfRowsInCalendar = (int)Math.Ceiling((numberOfDaysInMonth + daysDifferenceBetweenFirstMondayAndMonthStart) / 7d) * 7;

            for (var i = 0; i < numberOfRowsInCalendar; i++)
            {
                var displayedDay = firstMonday.AddDays(i);
                var isHighlighted = SetIsHighLighted(value, secondValue, displayedDay, type);

                var isFromDisplayedMonth = displayedDay.Month == month;

                var dayItem = new Day
                                  {
                                      Number = displayedDay.Day.ToString(),
                                      IsFromSelectedMonth = isFromDisplayedMonth,
                                      IsHighlighted = isHighlighted
                                  };

                dayList.Add(dayItem);
            }

            return dayList;
        }

        private static bool SetIsHighLighted(DateTime value, DateTime? secondValue, DateTime dayToDisplay, DisplayType type)
        {
            // Cells from neighbouring months are never highlighted, whatever the type.
            if (value.Month != dayToDisplay.Month)
            {
                return false;
            }

            // StartValue marks Value's day and every later day of the month; for example, Value on
            // the 20th highlights the 20th to the month end.
            if (type == DisplayType.StartValue)
            {
                return value.Day <= dayToDisplay.Day;
            }

            // EndValue marks the 1st up to and including Value's day.
            if (type == DisplayType.EndValue)
            {
                return value.Day >= dayToDisplay.Day;
            }

            // Any other type shows a range and needs SecondValue; without it, nothing is
            // highlighted.
            if (secondValue == null)
            {
                return false;
            }

            // The range runs from Value's day through SecondValue's day, compared by day number
            // only. With Value on the 5th and SecondValue on the 12th, days 5 to 12 are marked;
            // SecondValue's month is not checked.
            if (value.Day <= dayToDisplay.Day)
            {
                return dayToDisplay.Day <= secondValue.Value.Day;
            }

            return false;
        }

        private static string DateToString(DateTime date)
        {
            // Uses the current culture's full month name followed by the four-digit year.
            return date.ToString("MMMM yyyy");
        }

        internal class Day
        {
            public bool IsHighlighted { get; set; }

            public string Number { get; set; }

            public bool IsFromSelectedMonth { get; set; }
        }
    }
}
