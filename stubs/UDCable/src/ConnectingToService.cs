// Stand-in for the UDCable library, which is not in the tree and not served: the wait dialog only.

using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace UDCable
{
    /// <summary>
    /// A wait notice with a message and, when a cancel handler is given, a cancel button. It runs
    /// its own message loop on the thread that calls ShowWaitDialog; the other members may be
    /// called from any thread.
    /// </summary>
    public class ConnectingToService : Form
    {
        private readonly object sync = new object();
        private readonly Label messageLabel;
        private bool closeRequested;

        public ConnectingToService(SynchronizationContext context, EventHandler cancelHandler, string message)
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(360, cancelHandler != null ? 110 : 70);

            this.messageLabel = new Label { Location = new Point(12, 12), Size = new Size(336, 48), Text = message ?? string.Empty };
            this.Controls.Add(this.messageLabel);

            if (cancelHandler != null)
            {
                var cancelButton = new Button { Text = "Cancel", Location = new Point(273, 72) };
                cancelButton.Click += (sender, e) =>
                {
                    if (context != null)
                        context.Post(_ => cancelHandler(this, EventArgs.Empty), null);
                    else
                        cancelHandler(this, EventArgs.Empty);
                };
                this.Controls.Add(cancelButton);
            }

            this.Shown += (sender, e) =>
            {
                lock (this.sync)
                {
                    if (this.closeRequested)
                        this.Close();
                }
            };
        }

        /// <summary>
        /// Shows the notice and runs its message loop until it is closed.
        /// </summary>
        public void ShowWaitDialog()
        {
            Application.Run(this);
        }

        public void CloseWaitDialog()
        {
            lock (this.sync)
            {
                this.closeRequested = true;
                if (this.IsHandleCreated)
                    this.BeginInvoke(new Action(this.Close));
            }
        }

        public void SetWaitMessage(string message)
        {
            lock (this.sync)
            {
                if (this.IsHandleCreated)
                    this.BeginInvoke(new Action(() => this.messageLabel.Text = message));
                else
                    this.messageLabel.Text = message;
            }
        }
    }
}
