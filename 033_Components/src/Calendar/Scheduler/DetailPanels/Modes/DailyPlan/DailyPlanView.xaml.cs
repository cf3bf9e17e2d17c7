using System.Windows.Controls;
using System.Windows.Input;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for DailyPlanView.xaml
    /// </summary>
    internal partial class DailyPlanView : UserControl
    {
        public DailyPlanView()
        {
            // Wires the Grid's MouseLeftButtonDown handler declared in XAML.
            InitializeComponent();
        }

        /// <summary>
        /// Deselect appointments when user clicks on empty panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveSelection(object sender, MouseButtonEventArgs e)
        {
            // The DataContext may be unset or of another type; the as-cast then yields null and
            // the click is ignored instead of throwing.
            var viewModel = this.DataContext as IDailyPlanViewModel;
            
            if (viewModel != null)
            {
                viewModel.RequestResettingSelection();
            }
        }
    }
}
