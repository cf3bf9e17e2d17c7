using System;
using System.Drawing;
using System.Windows.Forms;

namespace GUIClient.Forms
{
    /// <summary>
    /// Shows an exception nothing handled. Cancel keeps the application running (unless the
    /// runtime is terminating); OK quits it.
    /// </summary>
    internal sealed class UnhandledExceptionForm : Form
    {
        internal UnhandledExceptionForm(Exception exception, bool isTerminating)
        {
            this.Text = Properties.Resources.ErrorTitle;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(560, 320);

            var message = new Label { Dock = DockStyle.Top, Height = 40, Padding = new Padding(8), Text = exception.Message };
            var details = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Text = exception.ToString(),
            };

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var quitButton = new Button { Text = Properties.Resources.AppQuit, DialogResult = DialogResult.OK };
            var continueButton = new Button { Text = "Continue", DialogResult = DialogResult.Cancel, Enabled = !isTerminating };
            buttons.Controls.Add(quitButton);
            buttons.Controls.Add(continueButton);
            this.AcceptButton = quitButton;
            this.CancelButton = isTerminating ? quitButton : continueButton;

            this.Controls.Add(details);
            this.Controls.Add(message);
            this.Controls.Add(buttons);
        }
    }
}
