/*
 * Code-behind for the month grid: it fills the weekday header, marks grid mouse-downs as handled
 * and refreshes the special-days menu before the context menu opens.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.Calendar.ModifySchedule.Services;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month
{
    /// <summary>
    /// Interaction logic for MonthView.xaml
    /// </summary>
    internal partial class MonthView
    {

        public MonthView()
        {
            InitializeComponent();
            // The header shows the Name of each entry in
            // ModifyScheduleService.DayOfWeekAbbreviations, in that order.
            DaysOfWeekHeader.ItemsSource = ModifyScheduleService.DayOfWeekAbbreviations.Select(x => x.Name).ToList();
        }

        private void CalendarGridOnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // prevents a commanding error when an element with input bindings is unloaded
            e.Handled = true;
        }

        private void CalendarGrid_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // With any other data context, the context menu opens without being recalculated.
            if(DataContext is MonthViewModel monthViewModel)
                monthViewModel.RecalculateSpecialDaysMenu();
        }
    }
}
