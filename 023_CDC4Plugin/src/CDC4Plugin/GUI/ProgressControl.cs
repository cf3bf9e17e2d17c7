/*
 * Shows a titled, read-only log, a progress bar and one button whose job changes during an
 * operation. BeginOperation stores a callback, clears the log, resets the bar and the finished
 * flag, and wires the button to MarkFinished. ReportProgress and ReportError run their updates on
 * the control's thread through Invoke and append lines to the log. ArmRunButtonOnUiThread takes
 * the stored callback, clears it so IsBusy returns false, and rewires the button to run that
 * callback. Calling BeginOperation again while a callback is still stored throws.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;


namespace CDC4Plugin.GUI
{
    /// <summary>
    /// Control to display the progress and the result of an
    /// operation.
    /// </summary>
    public class ProgressControl : UserControl
    {


        /// <summary>
        /// Set by BeginOperation and held until ArmRunButton takes it. While it is non-null, IsBusy
        /// is true and BeginOperation refuses to start.
        /// </summary>
        private Action pendingCallback;
        /// <summary>
        /// The handler that ArmRunButton attached last. It is kept so the next arming can detach it
        /// before attaching its own.
        /// </summary>
        private EventHandler armedHandler;
        /// <summary>
        /// Set only by MarkFinished and cleared only by BeginOperation.
        /// </summary>
        private bool finished;
        private IContainer components;
        private ProgressBar progressBar;
        private Button buttonCancel;
        private Label labelTitle;
        private TextBox textBoxResult;


        internal ProgressControl()
        {
            InitializeComponent();
        }


        internal bool IsFinished()
        {
            return finished;
        }


        internal bool IsBusy()
        {
            return pendingCallback != null;
        }


        internal string GetStatusText()
        {
            return labelTitle.Text;
        }


        internal int GetProgress()
        {
            return progressBar.Value;
        }


        internal void BeginOperation(
            string title,
            Action callback)
        {

            // Only one operation may be pending at a time. A callback that has not yet been armed
            // blocks any new one.
            if (pendingCallback != null)
                throw new InvalidOperationException(
                    ResourceStrings.GetString(-549370864));

            pendingCallback = callback;
            labelTitle.Text = title;
            textBoxResult.Text = string.Empty;
            finished = false;
            progressBar.Value = 0;
            buttonCancel.Text = ResourceStrings.GetString(-549371444);
            // The cancel handler added here is never removed, so each operation adds another
            // Click handler to the same button; ArmRunButton replaces its previous handler.
            buttonCancel.Click += OnCancelClick;
            buttonCancel.Enabled = true;

        }


        internal void ReportProgress(
            int percent,
            string message)
        {

            // The closure captures percent and message so the update can run on the control's
            // thread, and Invoke blocks the caller until it is done. ProgressBar.Value throws
            // outside Minimum..Maximum, which is 0..100 by default.
            MethodInvoker invoker = delegate
            {
                progressBar.Value = percent;
                AppendText(message);
            };

            if (InvokeRequired)
                Invoke(invoker);
            else
                invoker();

        }


        internal void ReportError(
            string message,
            Exception error)
        {

            // Appends the message, a blank line, and then the exception's ToString text, which
            // includes its type, message and stack trace.
            MethodInvoker invoker = delegate
            {
                textBoxResult.ForeColor = Color.Red;
                AppendText(
                    message + Environment.NewLine +
                    Environment.NewLine +
                    error);
                buttonCancel.Text = "Back";
            };

            if (InvokeRequired)
                Invoke(invoker);
            else
                invoker();
        }


        internal void MarkFinished()
        {
            finished = true;
            buttonCancel.Enabled = false;
        }


        internal void ArmRunButtonOnUiThread()
        {

            MethodInvoker invoker = ArmRunButton;

            if (InvokeRequired)
                Invoke(invoker);
            else
                invoker();

        }


        private void AppendText(
            string text)
        {

            // Rebuilds the whole text and puts a line break only between entries. For example,
            // appending "A" to empty text gives "A", and then appending "B" gives "A", a newline,
            // "B".
            var builder = new StringBuilder(textBoxResult.Text);

            if (builder.Length > 0)
                builder.AppendLine();
            builder.Append(text);

            textBoxResult.Text = builder.ToString();
            // Moves the caret to the end and scrolls there, so the newest entry stays visible.
            textBoxResult.SelectionStart = builder.Length;
            textBoxResult.SelectionLength = 0;
            textBoxResult.ScrollToCaret();
        }


        protected override void Dispose(
            bool disposing)
        {

            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);

        }


        private void InitializeComponent()
        {

            progressBar = new ProgressBar();
            buttonCancel = new Button();
            labelTitle = new Label();
            textBoxResult = new TextBox();

            SuspendLayout();

            progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            progressBar.Location = new Point(3, 156);
            progressBar.Name = ResourceStrings.GetString(-549370818);
            progressBar.Size = new Size(232, 23);
            progressBar.TabIndex = 0;

            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Location = new Point(241, 156);
            buttonCancel.Name = ResourceStrings.GetString(-549370836);
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = ResourceStrings.GetString(-549370661);
            buttonCancel.UseVisualStyleBackColor = true;

            labelTitle.AutoSize = true;
            labelTitle.Dock = DockStyle.Top;
            labelTitle.Location = new Point(0, 0);
            labelTitle.Name = ResourceStrings.GetString(-549370676);
            labelTitle.Size = new Size(35, 13);
            labelTitle.TabIndex = 2;
            labelTitle.Text = ResourceStrings.GetString(-549370640);

            textBoxResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxResult.Location = new Point(3, 16);
            textBoxResult.Multiline = true;
            textBoxResult.Name = ResourceStrings.GetString(-549370651);
            textBoxResult.ReadOnly = true;
            textBoxResult.Size = new Size(313, 134);
            textBoxResult.TabIndex = 3;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(textBoxResult);
            Controls.Add(labelTitle);
            Controls.Add(buttonCancel);
            Controls.Add(progressBar);
            Name = ResourceStrings.GetString(-549370729);
            Size = new Size(319, 182);

            ResumeLayout(false);
            PerformLayout();
        }

        private void OnCancelClick(object sender,
                           EventArgs e)
        {
            MarkFinished();
        }

        private void ArmRunButton()
        {

            // Keeps a local copy so the handler still runs this callback after pendingCallback is
            // cleared or replaced by a later BeginOperation.
            var callback = pendingCallback;
            pendingCallback = null;

            EventHandler handler = delegate
            {
                callback();
            };

            buttonCancel.Text = ResourceStrings.GetString(-549371608);
            // Detaches the previously armed handler so that repeated arming does not stack
            // handlers. On the first call armedHandler is null, and removing null does nothing.
            buttonCancel.Click -= armedHandler;
            armedHandler = handler;
            buttonCancel.Click += handler;
            buttonCancel.Enabled = true;

        }


    }


}
