/*
 * Code-behind for the generic object screen control; its constructor only loads the XAML-defined
 * layout.
 */
namespace Components.Calendar.Scheduler.Actions.Objects.Generic
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class GenericObjectScreenView : UserControl
    {
        public GenericObjectScreenView()
        {
            this.InitializeComponent();
        }
    }
}
