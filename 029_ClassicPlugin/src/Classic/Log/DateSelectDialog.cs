// Joined from SYTELOR 019 (src/UdPluginConfig/Ui/DateSelectDialog.cs): the log view's date dialog and icons, internal to this plug-in.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UdPluginConfig.Ui
{
    /// <summary>
    /// Asks for a date.
    /// </summary>
    internal class DateSelectDialog : Form
    {
        private readonly MonthCalendar calendar = new MonthCalendar { Dock = DockStyle.Fill, MaxSelectionCount = 1 };

        public DateSelectDialog(DateTime date)
        {
            calendar.SetDate(date);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(calendar);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 220);
        }

        public DateTime GetSelectedDate()
        {
            return calendar.SelectionStart;
        }
    }

    /// <summary>
    /// The icons of the log views; the images are not part of the sources, so each is a blank
    /// placeholder.
    /// </summary>
    internal static class IconLibrary
    {
        public static Image LogRefresh()
        {
            return new Bitmap(16, 16);
        }

        public static Image LogClear()
        {
            return new Bitmap(16, 16);
        }
    }
}
