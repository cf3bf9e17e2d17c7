/*
 * WPF user control code-behind that builds its XAML content and moves keyboard focus into the name
 * text box once that box has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.Calendar.SystemSpecialDays.AddEditSpecialDay
{
    /// <summary>
    /// Interaction logic for AddEditSpecialDayScreenView.xaml
    /// </summary>
    internal partial class AddEditSpecialDayScreenView : UserControl
    {
        public AddEditSpecialDayScreenView()
        {
            // Creates the XAML-declared elements, including SpecialDayNameTextBox, so it must run
            // before they are used.
            InitializeComponent();
        }

        private void SpecialDayNameTextBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(SpecialDayNameTextBox);
        }
    }
}
