/*
 * Reacts to changes in the special-days item list by reading the view model's NavigateToSpecialDay
 * value. Depending on that value it resets the value, scrolls the list to the matching item, or
 * moves focus to the add button.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.Framework.Wpf.Extensions;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SpecialDays
{
    /// <summary>
    /// Interaction logic for SpecialDaysView.xaml
    /// </summary>
    internal partial class SpecialDaysView : UserControl
    {
        public SpecialDaysView()
        {
            // The Items control only exists after InitializeComponent, so its item collection can
            // be subscribed to only after this call.
            this.InitializeComponent();

            ((INotifyCollectionChanged)this.Items.Items).CollectionChanged += this.OnSpecialDaysCollectionChanged;
        }

        private void OnSpecialDaysCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!(this.DataContext is ISpecialDaysViewModel viewModel)) return;
            // A value of -1 is only reset to 0, with no scrolling or change of focus.
            if (viewModel.NavigateToSpecialDay == -1)
            {
                viewModel.NavigateToSpecialDay = 0;
            }
            else
            {
                // Any other value, including 0, is matched against item Index. For example, a
                // value of 5 finds the item whose Index is 5.
                var specialDayVm = viewModel.Items.FirstOrDefault(x => x.Index == viewModel.NavigateToSpecialDay);
                if (specialDayVm == null)
                {
                    // With no match the value is left unchanged, so the next collection change
                    // looks it up again.
                    AddSpecialDayButton.Focus();
                }
                else
                {
                    viewModel.NavigateToSpecialDay = 0;
                    this.Items.ScrollTo(specialDayVm);
                }
            }
        }
    }
}
