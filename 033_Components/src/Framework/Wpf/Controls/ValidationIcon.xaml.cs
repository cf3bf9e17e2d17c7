/*
 * Shows an error icon that follows a bindable message string. Each change to the message runs a
 * callback that sets the icon's visibility and tooltip from the new text.
 */
using System.Windows;
using System.Windows.Controls;

namespace Components.Framework.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for ValidationIcon.xaml
    /// </summary>
    internal partial class ValidationIcon : UserControl
    {
        /// <summary>
        /// The callback runs only when the value changes, so the icon keeps its markup state until
        /// a message is first set.
        /// </summary>
        public static readonly DependencyProperty ValidationMessageProperty = DependencyProperty.Register("ValidationMessage", typeof(string), typeof(ValidationIcon), new FrameworkPropertyMetadata(new PropertyChangedCallback(Callback)));

        public ValidationIcon()
        {
            InitializeComponent();
        }

        public string ValidationMessage
        {
            get { return (string)GetValue(ValidationMessageProperty); }
            set { SetValue(ValidationMessageProperty, value); }
        }

        private static void Callback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ValidationIcon control = d as ValidationIcon;
            if (control != null)
            {
                var val = e.NewValue as string;
                // For example, null or "" collapses the icon, while "Required" shows it with that
                // tooltip.
                control.ErrorIcon.Visibility = string.IsNullOrEmpty(val) ? Visibility.Collapsed : Visibility.Visible;
                control.ErrorIcon.ToolTip = val;
            }
        }
    }
}
