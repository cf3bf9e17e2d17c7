/*
 * Shows a status line, a read-only log, a progress bar and one button that acts as Cancel while
 * work runs and as OK afterwards. Start arms it with a completion action and throws if one is
 * still pending. Worker code reports through ReportProgress and ReportError, which marshal onto
 * the UI thread with Invoke, and polls IsCancelRequested, which RequestCancel sets.
 * FinishOperation hands the pending action to the OK button and clears it, so Start can be called
 * again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ClassicPlugin.GUI
{
    public class ProgressControl : UserControl
    {
        private Action doneAction;
        private EventHandler okHandler;
        private bool taskCanceled;

        private IContainer components;
        private ProgressBar progressBar;
        private Button buttonOkCancel;
        private Label lblMessage;
        private TextBox textBox;

        internal ProgressControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// True once the Cancel button or RequestCancel has fired. Start resets it.
        /// </summary>
        internal bool IsCancelRequested()
        {
            return this.taskCanceled;
        }

        internal bool HasCompletionAction()
        {
            return this.doneAction != null;
        }

        internal string GetStatusText()
        {
            return this.lblMessage.Text;
        }

        internal int GetProgressValue()
        {
            return this.progressBar.Value;
        }

        /// <summary>
        /// Touches controls directly, so call it on the UI thread. The handler added by
        /// FinishOperation is removed first so an earlier completion action cannot run again.
        /// </summary>
        internal void Start(string message, Action doneAction)
        {
            if (this.doneAction != null)
                throw new InvalidOperationException("Already pending action");

            this.doneAction = doneAction;
            this.lblMessage.Text = message;
            this.textBox.Text = string.Empty;
            this.taskCanceled = false;
            this.progressBar.Value = 0;
            this.buttonOkCancel.Text = "Cancel";
            this.buttonOkCancel.Click -= this.okHandler;
            this.okHandler = null;
            this.buttonOkCancel.Click += buttonCancel_Click;
            this.buttonOkCancel.Enabled = true;
        }

        void buttonCancel_Click(object sender, EventArgs e)
        {
            RequestCancel();
        }

        /// <summary>
        /// A null message only moves the bar. The value must lie within the bar's range (0–100 by
        /// default here), or setting it throws. Invoke blocks the caller until the UI thread has
        /// run the update.
        /// </summary>
        internal void ReportProgress(int value, string message)
        {
            MethodInvoker mi = delegate
            {
                if (message != null)
                    LogSeparator(message);
                this.progressBar.Value = value;
            };

            if (this.InvokeRequired)
                this.Invoke(mi);
            else
                mi();
        }

        /// <summary>
        /// ex must not be null, because ex.ToString() is called inside the delegate.
        /// </summary>
        internal void ReportError(string message, Exception ex)
        {
            MethodInvoker mi = delegate
            {
                LogSeparator(message);
                LogSeparator(ex.ToString());
            };

            if (this.InvokeRequired)
                this.Invoke(mi);
            else
                mi();
        }

        /// <summary>
        /// Rebuilds the whole log text, adding a line break only between entries. It then moves the
        /// caret to the end and scrolls so the newest entry is visible.
        /// </summary>
        private void LogSeparator(string message)
        {
            StringBuilder sb = new StringBuilder(this.textBox.Text);

            if (sb.Length > 0)
                sb.AppendLine();

            sb.Append(message);

            this.textBox.Text = sb.ToString();
            this.textBox.SelectionStart = sb.Length;
            this.textBox.SelectionLength = 0;
            this.textBox.ScrollToCaret();
        }

        /// <summary>
        /// Disables the button so repeated clicks have no further effect.
        /// </summary>
        internal void RequestCancel()
        {
            this.taskCanceled = true;
            this.buttonOkCancel.Enabled = false;
        }

        /// <summary>
        /// The action is captured before doneAction is cleared, so HasCompletionAction turns false
        /// at once while each OK click still runs the captured action until the next Start removes
        /// that handler.
        /// </summary>
        internal void FinishOperation()
        {
            MethodInvoker mi = delegate
            {
                Action temp = this.doneAction;
                this.doneAction = null;
                this.buttonOkCancel.Text = "OK";
                this.okHandler = delegate { temp(); };
                this.buttonOkCancel.Click += this.okHandler;
                this.buttonOkCancel.Enabled = true;
            };

            if (this.InvokeRequired)
                this.Invoke(mi);
            else
                mi();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.progressBar = new ProgressBar();
            this.buttonOkCancel = new Button();
            this.lblMessage = new Label();
            this.textBox = new TextBox();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            this.progressBar.Location = new Point(3, 156);
            this.progressBar.Name = StringLookup.GetString(2076193092);
            this.progressBar.Size = new Size(232, 23);
            this.progressBar.TabIndex = 0;
            // 
            // buttonOkCancel
            // 
            this.buttonOkCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonOkCancel.Location = new Point(241, 156);
            this.buttonOkCancel.Name = StringLookup.GetString(2076193110);
            this.buttonOkCancel.Size = new Size(75, 23);
            this.buttonOkCancel.TabIndex = 1;
            this.buttonOkCancel.Text = StringLookup.GetString(2076193121);
            this.buttonOkCancel.UseVisualStyleBackColor = true;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.Dock = DockStyle.Top;
            this.lblMessage.Location = new Point(0, 0);
            this.lblMessage.Name = StringLookup.GetString(2076193142);
            this.lblMessage.Size = new Size(35, 13);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.Text = StringLookup.GetString(2076195823);
            // 
            // textBox
            // 
            this.textBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.textBox.Location = new Point(3, 16);
            this.textBox.Multiline = true;
            this.textBox.Name = StringLookup.GetString(2076193146);
            this.textBox.ReadOnly = true;
            this.textBox.Size = new Size(313, 134);
            this.textBox.TabIndex = 3;
            // 
            // ProgressControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.buttonOkCancel);
            this.Controls.Add(this.progressBar);
            this.Name = StringLookup.GetString(2076192904);
            this.Size = new Size(319, 182);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
