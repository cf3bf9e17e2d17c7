/*
 * Code-behind for the special-day list control. It watches the item collection so that a newly
 * added special day is scrolled into view. After the first non-Reset change, each later one also
 * sends keyboard focus back to the add button. PreventBubblingEvent marks mouse button events as
 * handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Specialized;

namespace Components.Calendar.ModifySchedule.SpecialDays
{
    internal partial class SpecialDayListView : UserControl
    {
        /// <summary>
        /// The first non-Reset change sets this flag and returns before the focus move. Every later
        /// change then refocuses the add button.
        /// </summary>
        private bool collectionSet;

        public SpecialDayListView()
        {
            InitializeComponent();

            ((INotifyCollectionChanged)SpecialDays.Items).CollectionChanged += SpecialDays_CollectionChanged;
        }

        private void SpecialDays_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var specialDayAdded = e.NewItems[0] as SpecialDayViewModel;
                if (specialDayAdded == null)
                {
                    return;
                }

                // Forcing layout makes the container for the new item available before
                // ContainerFromItem looks it up. Otherwise the lookup can return null and nothing
                // scrolls.
                UpdateLayout();

                BringIntoView(specialDayAdded);
            }

            if (!collectionSet)
            {
                collectionSet = true;
                return;
            }

            // Queuing at Input priority moves focus after the current collection change has been
            // processed.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new System.Action(() =>
            {
                AddSpecialDayButton.Focus();
            }));
        }

        private void BringIntoView(SpecialDayViewModel model)
        {
            var panel = SpecialDays.ItemContainerGenerator.ContainerFromItem(model) as FrameworkElement;

            if (panel != null)
            {
                panel.BringIntoView();
            }
        }

        private void PreventBubblingEvent(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
