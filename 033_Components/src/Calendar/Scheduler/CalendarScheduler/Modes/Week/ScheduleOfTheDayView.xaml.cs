/*
 * Places the time frames of one schedule vertically inside the enclosing day column. It maps
 * minutes of the day (0 to 1440) onto the height of the parent DayOfTheWeekView, and it does this
 * again on every layout pass of the time-frames list. Point-in-time frames get a fixed marker
 * height. Spans get a height proportional to their length but never less than that marker height,
 * and every top offset is clamped so the marker stays inside the column.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Week.Models;
using Components.Framework.Wpf.Extensions;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Week
{
    internal partial class ScheduleOfTheDayView : UserControl
    {
        /// <summary>
        /// Fixed height of a point-in-time marker. It is also the minimum height of a span and the
        /// space kept free at the bottom when clamping.
        /// </summary>
        private readonly double triangularHeight;

        public ScheduleOfTheDayView()
        {
            DataContextChanged += OnDataContextChanged;

            InitializeComponent();

            triangularHeight = 9;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (DataContext is ScheduleViewModel scheduleViewModel)
            {
                TimeFramesItemsControl.ItemsSource = scheduleViewModel.TimeFrames;
            }
            else
            {
                TimeFramesItemsControl.ItemsSource = null;
            }
        }

        private void TimeFramesItemsControl_OnLayoutUpdated(object sender, EventArgs e)
        {
            CalculateTimeFramesPositions();
        }

        private void CalculateTimeFramesPositions()
        {
            foreach (var item in TimeFramesItemsControl.Items)
            {
                var contentPresenter = (ContentPresenter)TimeFramesItemsControl.ItemContainerGenerator.ContainerFromItem(item);
                // The Grid is looked up by name inside each item's data template. The column it
                // must fit into is found by walking up to the DayOfTheWeekView.
                var grid = contentPresenter.ContentTemplate.FindName("TimeFrameGrid", contentPresenter) as Grid;
                var parent = grid.FindParent<DayOfTheWeekView>();
                SetTimeFrameGridPosition(grid, parent);
            }
        }

        private void SetTimeFrameGridPosition(Grid grid, FrameworkElement parent)
        {
            if (grid == null || grid.Visibility != Visibility.Visible)
            {
                return;
            }

            var parentHeight = parent.ActualHeight;
            var timeFrameViewModel = grid.DataContext as TimeFrameViewModel;

            if (timeFrameViewModel == null)
            {
                return;
            }

            var top = 0d;

            if (timeFrameViewModel.PointInTime)
            {
                grid.Height = triangularHeight;
                // Example: ActionStart 720 in a column 480 high gives a top offset of 720 / 1440 *
                // 480 = 240.
                top = (timeFrameViewModel.ActionStart / 1440d) * parentHeight;
                grid.Margin = new Thickness(0, top, 0, 0);
            }

            if (!timeFrameViewModel.PointInTime)
            {
                var height = (timeFrameViewModel.Length / 1440d) * parentHeight;
                // Example in a column 480 high: a 30-minute span is 10 high and is kept, while a
                // 15-minute span would be 5 high and is raised to 9.
                grid.Height = height > triangularHeight ? height : triangularHeight;

                top = (timeFrameViewModel.ActionStart / 1440d) * parentHeight;
            }

            // Keeps the top of the frame at most triangularHeight above the bottom. In a column
            // 480 high the largest top is 471, so ActionStart 1440, which maps to 480, is pulled
            // back to 471.
            if (top > parentHeight - triangularHeight)
            {
                top = parentHeight - triangularHeight;
            }

            if (top < 0)
            {
                top = 0;
            }

            grid.Margin = new Thickness(0, top, 0, 0);
        }
    }
}
