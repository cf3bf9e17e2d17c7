// Joined from the EvteTix utilities (016 WaitForm.cs) into the IXRIREL family.
using System;
using UdPluginApi.Utilities;
using System.Threading;
using System.Windows.Forms;


namespace IXRIREL.Utilities
{
    /// <summary>
    /// Modal dialog that runs a delegate on a worker thread and closes itself when the work ends.
    /// </summary>
    public class WaitForm : Form
    {
        private readonly Thread _Thread;
        private Exception _Exception;
        private volatile bool _Abort;
        private Thread _Thread2;
        private System.ComponentModel.IContainer components = null;
        private Label label1;

        private WaitForm(IUdFailureLog failureLog, string title, StartDelegate start)
        {
            InitializeComponent();

            Text = title;
            _Abort = false;
            ThreadStart startTrapper = delegate()
            {
                try
                {
                    start();
                }
                catch (Exception error)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("failed to translate {0} because of exception:\r\n{1}",
                            title, error));
                    }

                    _Exception = error;
                }
                finally
                {
                    _Thread2 = null;
                    // Close is marshalled to the UI thread; without a window handle there is
                    // nothing to close.
                    if (IsHandleCreated)
                        BeginInvoke(new MethodInvoker(Close));
                }
            };

            _Thread = _Thread2 = new Thread(startTrapper);
        }

        public WaitForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Blocks until the work ends. Returns true on success and throws when it failed.
        /// </summary>
        public static bool Run(IUdFailureLog failureLog, string title, StartDelegate start)
        {
            WaitForm run = new WaitForm(failureLog, title, start);
            try
            {
                run.ShowDialog();

                if (run._Exception is ThreadAbortException)
                    return false;

                if (run._Exception != null)
                    throw new Exception();
            }
            finally
            {
                run.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Starting the worker on Shown ensures the handle exists before the worker's finally block
        /// can close the form.
        /// </summary>
        private void WaitForm_Shown(object sender, EventArgs e)
        {
            _Thread.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitForm));
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // WaitForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitForm";
            this.Shown += new System.EventHandler(this.WaitForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
