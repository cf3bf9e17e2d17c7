using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Components.Framework.Wpf.Controls
{
    /// <summary>
    /// Time entry of the time frame rows: Value holds minutes since midnight (null when empty),
    /// typed as hh:mm in the "TextInput" part, to which the list view moves focus.
    /// </summary>
    public class TimePicker : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(TimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly IValueConverter MinutesConverter = new MinutesToTextConverter();

        static TimePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePicker), new FrameworkPropertyMetadata(typeof(TimePicker)));
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private sealed class MinutesToTextConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var minutes = value as int?;
                return minutes == null ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", minutes / 60, minutes % 60);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var text = (value as string ?? string.Empty).Trim();
                if (text.Length == 0)
                {
                    return null;
                }
                TimeSpan time;
                if (TimeSpan.TryParseExact(text, new[] { @"h\:mm", @"hh\:mm" }, CultureInfo.InvariantCulture, out time))
                {
                    return (int)time.TotalMinutes;
                }
                int minutes;
                if (text == "24:00")
                {
                    return 1440;
                }
                return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out minutes) ? (object)minutes : Binding.DoNothing;
            }
        }
    }
}
