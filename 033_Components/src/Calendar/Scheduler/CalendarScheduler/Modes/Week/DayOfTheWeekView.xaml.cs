/*
 * Code-behind for one day cell of the week view, which shows that day's schedules side by side. On
 * every layout pass of the schedules list, it measures the rendered item containers against the
 * cell width. It then shows a counter of how many items no longer fit, or hides the counter when
 * all fit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Week.Models;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Week
{
    internal partial class DayOfTheWeekView : UserControl
    {
        public DayOfTheWeekView()
        {
            // The handler is attached before InitializeComponent, so a DataContext set while the
            // XAML is being loaded also reaches the schedules list.
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is DayOfTheWeekViewModel dayOfTheWeekViewModel)
            {
                SchedulesItemsControl.ItemsSource = dayOfTheWeekViewModel.Schedules;
            }
            else
            {
                SchedulesItemsControl.ItemsSource = null;
            }
        }

        private void SchedulesItemsControl_OnLayoutUpdated(object sender, EventArgs e)
        {
            RecalculateVisibility();
        }

        private void RecalculateVisibility()
        {
            // The width budget is the cell width minus whatever width the counter badge currently
            // takes.
            var availableWidth = DayOfWeekContainer.ActualWidth;
            availableWidth -= InvisibleItemsCountContainer.ActualWidth;

            var outBoxedItemsCount = 0;
            if (SchedulesItemsControl.Items != null)
            {
                foreach (var item in SchedulesItemsControl.Items)
                {
                    var scheduleViewModel = item as ScheduleViewModel;
                    // Items that are not ScheduleViewModel are always measured, while schedules
                    // with IsVisible false are skipped and use no width. Items without a generated
                    // container are also skipped.
                    if (scheduleViewModel == null || scheduleViewModel.IsVisible)
                    {
                        var container = (FrameworkElement)SchedulesItemsControl.ItemContainerGenerator.ContainerFromItem(item);
                        if (container != null)
                        {
                            availableWidth -= container.ActualWidth;

                            // An item counts as not fitting once more than half of it lies past
                            // the cell edge. Example with a width of 100 and items 60 wide: the
                            // first leaves 40, the second leaves -20, which is not below -30, so
                            // it is not counted, and the third leaves -80 and is counted.
                            if (availableWidth < container.ActualWidth * -0.5)
                            {
                                outBoxedItemsCount++;
                            }
                        }
                    }
                }
            }

            if (outBoxedItemsCount == 0)
            {
                InvisibleItemsCountContainer.Visibility = Visibility.Collapsed;
            }
            else
            {
                InvisibleItemsCount.Text = outBoxedItemsCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
                InvisibleItemsCountContainer.Visibility = Visibility.Visible;
            }
        }
    }
}
