using System;
using System.Windows.Forms;
using UdPluginApi.Utilities;

namespace ZENBEZA.CommandControl.PirCam
{
    /// <summary>
    /// PirCamDlg's playback controller: the PEB unit's values the panel reports (its unit, stored
    /// pictures and free memory; PirCamCommand.GetPebStatus), shown for the operator, whose OK runs
    /// it and tells the completed handlers. Written from PirCamDlg's calls in its plainest form; the
    /// window was not in the tree (040's SettingsDialog is another class, the plug-in's options).
    /// </summary>
    internal sealed class SettingsDialog : Form, IActivationController
    {
        private readonly IUdFailureLog log;
        private readonly Label valuesLabel = new Label { Dock = DockStyle.Fill };
        private readonly Button okButton = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
        private EventHandler completed;

        internal SettingsDialog(IUdFailureLog log)
        {
            this.log = log;
            Controls.Add(valuesLabel);
            Controls.Add(okButton);
            AcceptButton = okButton;
            okButton.Click += (sender, e) => ((IActivationController)this).Run();
        }

        void IActivationController.AddCompletedHandler(EventHandler handler) => completed += handler;

        void IActivationController.RemoveCompletedHandler(EventHandler handler) => completed -= handler;

        void IActivationController.Configure(int adrConcDev, int adrInDev, int valueToWrite)
        {
            this.InvokeSafely(log, () => valuesLabel.Text = string.Format("{0} {1} {2}", adrConcDev, adrInDev, valueToWrite));
        }

        void IActivationController.Run() => completed?.Invoke(this, EventArgs.Empty);
    }
}
