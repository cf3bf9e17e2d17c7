/*
 * A WPF user control whose code only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace Components.Calendar.ModifySchedule.NonRecurrentCalendar
{
    internal partial class NonRecurrentCalendarView : UserControl
    {
        public NonRecurrentCalendarView()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
