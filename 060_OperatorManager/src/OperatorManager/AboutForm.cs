using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using OperatorManager.Properties;
using RalroLin.Api;

namespace OperatorManager
{
    /// <summary>
    /// The about box: product title, image and application version.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm(IAppType appType)
        {
            Text = Resources.AboutTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 150);

            // Any value other than "3" gets the operator manager title.
            string productTitle = appType.Value == "3" ? Resources.ATS8520ProductTitle : Resources.OperatorManagerProductTitle;

            PictureBox picture = new PictureBox { Image = Resources.AboutImage, Location = new Point(12, 12), Size = new Size(64, 64), SizeMode = PictureBoxSizeMode.Zoom };
            Label title = new Label { Text = productTitle, Location = new Point(90, 12), AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            Label version = new Label
            {
                Text = string.Format(Resources.ApplicationVersion, Assembly.GetExecutingAssembly().GetName().Version),
                Location = new Point(90, 40),
                AutoSize = true
            };
            Button okButton = new Button { Text = Resources.AboutOKButton, DialogResult = DialogResult.OK, Location = new Point(273, 115) };

            Controls.AddRange(new Control[] { picture, title, version, okButton });
            AcceptButton = okButton;
            CancelButton = okButton;
        }

        /// <summary>
        /// Shows the about box modally.
        /// </summary>
        public static DialogResult DisplayDialog(IAppType appType)
        {
            using (AboutForm form = new AboutForm(appType))
            {
                return form.ShowDialog();
            }
        }
    }
}
