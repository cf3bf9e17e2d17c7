/*
 * Code-behind for the schedule-editing control: it loads its XAML and, on a lost-focus event, asks
 * the ModifyScheduleViewModel in its DataContext to validate timeframes, unless keyboard focus has
 * moved under a TimeFrameListView.
 */
namespace Components.Calendar.ModifySchedule
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using global::Components.Calendar.ModifySchedule.GeneralInfo;
    using global::Components.Calendar.ModifySchedule.TimeFrames;
    using global::Components.Framework.Wpf.Extensions;

    internal partial class ModifyScheduleView : UserControl
    {
        public ModifyScheduleView()
        {
            this.InitializeComponent();
        }

        private void LostFocusIgnoreChildren()
        {
            (this.DataContext as ModifyScheduleViewModel).ValidateTimeframes();
        }

        private void UIElement_OnLostFocus(object sender, RoutedEventArgs e)
        {
            IInputElement currentFocusElement = Keyboard.FocusedElement;
            // If no element holds keyboard focus, validation is skipped.
            if (currentFocusElement == null)
            {
                return;
            }

            // Validation runs only when FindParent finds no TimeFrameListView for the newly
            // focused element.
            if ((currentFocusElement as FrameworkElement).FindParent<TimeFrameListView>() == null)
            {
                this.LostFocusIgnoreChildren();
            }
        }
    }
}
