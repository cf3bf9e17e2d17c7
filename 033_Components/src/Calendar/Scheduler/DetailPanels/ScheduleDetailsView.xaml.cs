/*
 * Once the details view is built, queues a dispatcher call at Input priority that gives the back
 * button both logical and keyboard focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.Calendar.Scheduler.DetailPanels
{
    /// <summary>
    /// Interaction logic for ScheduleDetailsView.xaml
    /// </summary>
    internal partial class ScheduleDetailsView : UserControl
    {
        public ScheduleDetailsView()
        {
            InitializeComponent();

            // Deferring the focus call lets construction and layout finish first, because the
            // button cannot take keyboard focus while the view is still being built.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
            {
                this.BackButton.Focus();
                System.Windows.Input.Keyboard.Focus(this.BackButton);
            }));
        }
    }
}
