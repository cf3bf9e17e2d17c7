/*
 * Shows the schedules of one month-grid day and reports how many of them do not fit. When the data
 * context becomes a DayOfTheMonthViewModel, its Schedules list feeds SchedulerItems. After each
 * layout pass, the item containers are measured from the top. Once their summed height exceeds the
 * list's height, the remaining count is shown in InvisibleItemsCount next to MoreTextBlock.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month
{
    /// <summary>
    /// Interaction logic for DayOfTheMonthView.xaml
    /// </summary>
    internal partial class DayOfTheMonthView
    {
        public DayOfTheMonthView()
        {
            // Hooked before InitializeComponent so that a data context applied while the XAML
            // loads is also handled.
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is DayOfTheMonthViewModel dayOfTheMonthViewModel)
            {
                SchedulerItems.ItemsSource = dayOfTheMonthViewModel.Schedules;
            }
            else
            {
                // Any other context clears the list, so schedules from a previous day are not left
                // showing.
                SchedulerItems.ItemsSource = null;
            }
        }

        private CollectionViewSource collectionViewSource;

        private void SchedulerItems_OnLayoutUpdated(object sender, EventArgs e)
        {
            RecalculateVisibility();
        }

        private void RecalculateVisibility()
        {
            var hiddenItemsCount = CountHiddenItems();
            if (hiddenItemsCount == 0)
            {
                MoreTextBlock.Visibility = Visibility.Collapsed;
                InvisibleItemsCount.Visibility = Visibility.Collapsed;
            }
            else
            {
                InvisibleItemsCount.Text=hiddenItemsCount.ToString(CultureInfo.InvariantCulture);
                MoreTextBlock.Visibility = Visibility.Visible;
                InvisibleItemsCount.Visibility = Visibility.Visible;
            }
        }

        private int CountHiddenItems()
        {
            if (SchedulerItems.Items == null) return 0;

            double minimalWidth=0;

            int i = 0;
            foreach (var item in SchedulerItems.Items)
            {
                var container = SchedulerItems.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                if (container != null)
                {
                    minimalWidth = minimalWidth + container.ActualHeight;
                    if (minimalWidth > SchedulerItems.ActualHeight)
                    {
                        // The overflowing item counts as hidden. For five items 20 high in a
                        // 50-high list, the sum reaches 60 at the third item while i is 2, giving
                        // 5 - 2 = 3.
                        return SchedulerItems.Items.Count - i;
                    }
                    i++;
                }
            }
            return 0;
        }
    }
}
