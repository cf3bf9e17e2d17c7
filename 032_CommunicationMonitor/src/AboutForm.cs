using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using CommunicationMonitor.Properties;

namespace CommunicationMonitor
{
    /// <summary>
    /// The about box: the product title and the version of the program.
    /// </summary>
    internal sealed class AboutForm : Form
    {
        private AboutForm()
        {
            this.Text = Resources.MonitorProductTitle;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(360, 140);

            var picture = new PictureBox { Dock = DockStyle.Left, Width = 80, Image = Resources.AboutImage, SizeMode = PictureBoxSizeMode.CenterImage };
            var text = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(8),
                Text = Resources.MonitorProductTitle + "\n" +
                    string.Format(Resources.ApplicationVersion, Assembly.GetExecutingAssembly().GetName().Version),
            };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            this.AcceptButton = okButton;
            this.CancelButton = okButton;

            this.Controls.Add(text);
            this.Controls.Add(picture);
            this.Controls.Add(okButton);
        }

        /// <summary>
        /// Modal; closed with OK or Escape.
        /// </summary>
        internal static void DisplayDialog()
        {
            using (var form = new AboutForm())
            {
                form.ShowDialog();
            }
        }
    }
}
