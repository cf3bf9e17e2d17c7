using System.Drawing;
using System.Windows.Forms;

namespace CommunicationMonitor
{
    /// <summary>
    /// Shows the details of one device of the panels view, as <see cref="DeviceItem.ToString"/> writes them.
    /// </summary>
    internal sealed class DetailsForm : Form
    {
        private DetailsForm(DeviceItem item)
        {
            this.Text = item.Info.DisplayIdentifier;
            this.ClientSize = new Size(520, 260);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;

            var details = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Text = item.ToString(),
            };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            this.AcceptButton = okButton;
            this.CancelButton = okButton;

            this.Controls.Add(details);
            this.Controls.Add(okButton);
        }

        /// <summary>
        /// Modal; closed with OK or Escape.
        /// </summary>
        internal static DialogResult DisplayDialog(DeviceItem item)
        {
            using (var form = new DetailsForm(item))
            {
                return form.ShowDialog();
            }
        }
    }
}
