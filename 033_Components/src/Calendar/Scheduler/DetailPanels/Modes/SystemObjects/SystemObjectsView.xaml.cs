/*
 * Forwards toggle and expander events to the view model set as DataContext, asking it to recount
 * selections or re-evaluate command availability. Both handlers do nothing when the DataContext is
 * null or not an ISystemObjectsViewModel.
 */
using System.Windows;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects
{
  /// <summary>
  /// Interaction logic for SystemObjectsView.xaml
  /// </summary>
  internal partial class SystemObjectsView
  {
    public SystemObjectsView()
    {
      this.InitializeComponent();
    }

    private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
    {
      this.RecalculateSelectionCount();
    }

    /// <summary>
    /// Unchecking shares the recount with checking, so the count follows both directions.
    /// </summary>
    private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
    {
      this.RecalculateSelectionCount();
    }

    private void RecalculateSelectionCount()
    {
      if (this.DataContext is ISystemObjectsViewModel viewModel)
      {
        viewModel.RecalculateSelectionCount();
      }
    }

    private void Expander_OnExpandedChange(object sender, RoutedEventArgs e)
    {
      if (this.DataContext is ISystemObjectsViewModel viewModel)
      {
        viewModel.NotifyCanExecuteChanged();
      }
    }
  }
}
