/*
 * Code-behind for the parameters matrix control, whose constructor only loads its XAML layout.
 */
namespace Components.Calendar.Scheduler.Actions.Objects
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class ParametersMatrix : UserControl
    {
        public ParametersMatrix()
        {
            this.InitializeComponent();
        }
    }
}
