/*
 * WPF code-behind for a user control whose layout lives in XAML; it adds no logic.
 */
using System.Windows.Controls;

namespace Components.Calendar.Scheduler.Actions
{
    /// <summary>
    /// Interaction logic for AddEditActionScreenView.xaml
    /// </summary>
    internal partial class AddEditActionScreenView : UserControl
    {
        public AddEditActionScreenView()
        {
            // Builds the XAML-defined content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
