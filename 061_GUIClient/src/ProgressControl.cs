using System;
using System.Drawing;
using System.Windows.Forms;

namespace GUIClient
{
    /// <summary>
    /// The panel tab shown while the communication service runs an operation on a panel: the
    /// operation's name, its progress and message, a cancel button while it runs, and a button to
    /// open the finished command's view.
    /// </summary>
    internal sealed class ProgressControl : UserControl
    {
        private readonly Label nameLabel;
        private readonly ProgressBar progressBar;
        private readonly Label messageLabel;
        private readonly Button cancelButton;
        private readonly Button showButton;

        private int deviceIdentifier;
        private int completeCommandIdentifier;
        private Action<int, int> showCommand;
        private Action<int> cancelCommand;

        internal ProgressControl()
        {
            this.nameLabel = new Label { Location = new Point(16, 16), AutoSize = true, Font = new Font(this.Font, FontStyle.Bold) };
            this.progressBar = new ProgressBar { Location = new Point(16, 44), Size = new Size(360, 20), Minimum = 0, Maximum = 100 };
            this.messageLabel = new Label { Location = new Point(16, 72), Size = new Size(360, 40) };
            this.cancelButton = new Button { Location = new Point(16, 120), Text = "Cancel" };
            this.showButton = new Button { Location = new Point(100, 120), Text = "Show", Enabled = false };
            this.cancelButton.Click += (sender, e) => this.cancelCommand?.Invoke(this.deviceIdentifier);
            this.showButton.Click += (sender, e) => this.showCommand?.Invoke(this.deviceIdentifier, this.completeCommandIdentifier);
            this.Controls.AddRange(new Control[] { this.nameLabel, this.progressBar, this.messageLabel, this.cancelButton, this.showButton });
        }

        /// <summary>
        /// True from Start until Finish.
        /// </summary>
        internal bool Active { get; private set; }

        internal int Progress => this.progressBar.Value;

        internal void Start(string name, int deviceIdentifier, Action<int, int> showCommand, Action<int> cancelCommand, int completeCommandIdentifier)
        {
            this.deviceIdentifier = deviceIdentifier;
            this.showCommand = showCommand;
            this.cancelCommand = cancelCommand;
            this.completeCommandIdentifier = completeCommandIdentifier;
            this.nameLabel.Text = name;
            this.messageLabel.ForeColor = SystemColors.ControlText;
            this.messageLabel.Text = string.Empty;
            this.progressBar.Value = 0;
            this.cancelButton.Enabled = true;
            this.showButton.Enabled = false;
            this.Active = true;
        }

        internal void SetupProgress(int progress, string message)
        {
            this.progressBar.Value = Math.Max(this.progressBar.Minimum, Math.Min(this.progressBar.Maximum, progress));
            this.messageLabel.ForeColor = SystemColors.ControlText;
            this.messageLabel.Text = message;
        }

        internal void SetupMessageException(string message)
        {
            this.messageLabel.ForeColor = Color.Red;
            this.messageLabel.Text = message;
        }

        internal void Finish()
        {
            this.Active = false;
            this.cancelButton.Enabled = false;
            this.showButton.Enabled = true;
        }
    }
}
