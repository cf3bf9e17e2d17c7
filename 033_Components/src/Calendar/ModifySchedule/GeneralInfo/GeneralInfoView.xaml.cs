/*
 * Code-behind for a WPF control that builds its XAML interface and gives keyboard focus to the
 * schedule name box once it loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.Calendar.ModifySchedule.GeneralInfo
{
    internal partial class GeneralInfoView : UserControl
    {
        public GeneralInfoView()
        {
            InitializeComponent();
        }

        private void ScheduleNameTextBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Done on Loaded, since keyboard focus only takes effect once the element is in the
            // visual tree.
            Keyboard.Focus(ScheduleNameTextBox);
        }
    }
}
