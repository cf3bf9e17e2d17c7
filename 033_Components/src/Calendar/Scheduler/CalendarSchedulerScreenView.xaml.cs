/*
 * Code-behind for the WPF scheduler view. A mouse handler asks the inner scheduler's view model to
 * clear the selected day.
 */
using System.Windows.Input;
using Components.Calendar.Scheduler.CalendarScheduler;

namespace Components.Calendar.Scheduler
{
    internal partial class CalendarSchedulerScreenView
    {
        public CalendarSchedulerScreenView()
        {
            InitializeComponent();
        }

        private void RemoveDaySelection(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // If the DataContext is null or of another type, the click is ignored.
            if (this.SchedulerViewModel.DataContext is ICalendarSchedulerViewModel viewModel)
            {
                viewModel.RequestResettingDaySelection();
            }
        }
    }
}
