using System;
using System.Windows.Forms;
using UdPluginApi.Utilities;

namespace ATS1000APlugin
{
    /// <seealso cref="System.Windows.Forms.Form" />
    public partial class PINView : Form
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PINView" /> class.
        /// </summary>
        public PINView()
        {
            InitializeComponent();
        }
        #endregion Constructor
        #region Static Show

        /// <summary>
        /// A single shared dialog instance is reused for every call. Its fields are reset on each
        /// Show, so no earlier state carries over.
        /// </summary>
        private static PINView form = new PINView();
        public static string Show(IUdFailureLog failureLog, string pin)
        {
            // The box is preloaded with the current PIN and always reopens masked, since the
            // toggle is cleared here.
            form.pinTextBox.Text = pin;            
            form.toggleCheckBox.Checked = false;
            // If the dialog is cancelled, the PIN passed in is returned unchanged.
            if (form.ShowDialog().Equals(DialogResult.OK))
            {
                try
                {
                    return pin = form.pinTextBox.Text;
                }
                catch (Exception exc)
                {
                    if (failureLog.LogOn)
                        failureLog.Write(string.Format(IXRIREL.Config.CultureResources.GetString("FailureReportPinLog"),
                            "****", exc));
                    MessageBox.Show(exc.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return pin;
        }
 
        private void TogglePinMode(object sender, EventArgs e)
        {
            // A PasswordChar of '\0' shows the text in plain form; '*' masks it again.
            if (toggleCheckBox.Checked)
                pinTextBox.PasswordChar = '\0';
            else
                pinTextBox.PasswordChar = '*';
        }
        #endregion Static Show

        #region Protected methods

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control" /> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Protected methods

        #region Event handlers

        private void InputRejected(object sender, MaskInputRejectedEventArgs e)
        {
        }
        #endregion Event handlers
    }
}
