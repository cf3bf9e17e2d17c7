/*
 * Code-behind for the special days view: it listens to the SystemSpecialDays list's items and
 * scrolls to a special day when one is added. PreventBubblingEvent marks mouse button events
 * handled so they go no further.
 */
using Components.Calendar.SystemSpecialDays.Models;
using Components.Framework.Wpf.Extensions;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;

namespace Components.Calendar.SystemSpecialDays
{
    internal partial class SystemSpecialDaysView
    {
        public SystemSpecialDaysView()
        {
            // Must run before subscribing, since it creates SystemSpecialDays.
            InitializeComponent();

            ((INotifyCollectionChanged)SystemSpecialDays.Items).CollectionChanged += Actions_CollectionChanged;
        }

        private void Actions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first added item is used, and a non-SpecialDayViewModel becomes null.
                var newSpecialDayViewModel = e.NewItems[0] as SpecialDayViewModel;
                SystemSpecialDays.ScrollTo(newSpecialDayViewModel);
            }
        }

        private void PreventBubblingEvent(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
