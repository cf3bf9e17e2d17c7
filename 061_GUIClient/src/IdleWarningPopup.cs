/*
 * Shows a warning dialog that counts down the idle warning time from the settings. If that time
 * runs out, the dialog closes with the Disconnect button's result; Prolong gives Yes. The
 * countdown runs from construction and is read through Environment.TickCount, but the timer only
 * starts once the form is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GUIClient.Api;

namespace GUIClient
{
    internal partial class IdleWarningPopup : Form
    {
        private readonly TimeSpan warningPopupTime;
        /// <summary>
        /// The tick count is taken at construction, so time spent before the form appears also
        /// counts down.
        /// </summary>
        private readonly int startTime;
        private readonly string timeFormat;

        internal IdleWarningPopup(IApplicationSettings applicationSettings)
        {
            warningPopupTime = applicationSettings.GetIdleWarningPopupTime();
            timeFormat = $@"mm'{System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.TimeSeparator ?? ":"}'ss";

            startTime = Environment.TickCount;
            InitializeComponent();

            pictureBox.Image = SystemIcons.Warning.ToBitmap();
            labelTimeLeft.Text = warningPopupTime.ToString(timeFormat);
        }

        private void IdleWarningPopup_Shown(object sender, EventArgs e)
        {
            timerLeft.Enabled = true;
        }

        private void timerLeft_Tick(object sender, EventArgs e)
        {
            var timeUsed = TimeSpan.FromMilliseconds(Environment.TickCount - startTime);
            var timeLeft = warningPopupTime - timeUsed;
            if (timeLeft > TimeSpan.Zero)
            {
                // Adding a second rounds the display up. With 4.3 s left, the label reads 00:05,
                // and it never reads 00:00 while time remains.
                timeLeft += TimeSpan.FromSeconds(1);
                labelTimeLeft.Text = timeLeft.ToString(timeFormat);
            }
            else
            {
                timerLeft.Enabled = false;
                labelTimeLeft.Text = string.Empty;
                // A timeout counts as Disconnect, so callers get Cancel.
                DialogResult = buttonDisconnect.DialogResult;
                Close();
            }
        }
    }
}
