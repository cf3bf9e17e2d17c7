/*
 * Code-behind for the action list view: whenever the Actions items control gains an item, it
 * passes that item to ScrollTo, and it supplies a handler that marks mouse button events as
 * handled.
 */
using System.Collections.Specialized;
using System.Windows.Input;
using Components.Framework.Wpf.Extensions;
namespace Components.Calendar.ModifySchedule.Actions
{
    /// <summary>
    /// Interaction logic for ActionListView.xaml
    /// </summary>
    partial class ActionListView
    {
        public ActionListView()
        {
            InitializeComponent();

            ((INotifyCollectionChanged)Actions.Items).CollectionChanged += Actions_CollectionChanged;
        }

        private void Actions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first new item is used, and an item that is not an ActionViewModel
                // becomes null here.
                var actionViewModel = e.NewItems[0] as ActionViewModel;
                Actions.ScrollTo(actionViewModel);
            }
        }

        private void PreventBubblingEvent(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
