using System.Windows.Controls;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList
{
  /// <summary>
  /// Interaction logic for ScheduleListView.xaml
  /// </summary>
  internal partial class ScheduleListView : UserControl
  {
    /// <summary>
    /// Builds the named ScheduleList items control from the XAML; it has no items until something
    /// fills it.
    /// </summary>
    public ScheduleListView()
    {
      InitializeComponent();
    }
  }
}
