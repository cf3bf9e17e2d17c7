using System.Drawing;
using System.Windows.Forms;

namespace GUIClient
{
    /// <summary>
    /// Asks for the description of a new restore point.
    /// </summary>
    internal sealed class CreateDeviceRestorePoint : Form
    {
        private readonly TextBox nameTextBox;

        private CreateDeviceRestorePoint()
        {
            this.Text = Properties.Resources.RestorePoint;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(360, 80);

            this.nameTextBox = new TextBox { Location = new Point(12, 12), Width = 336 };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 45) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 45) };

            this.Controls.AddRange(new Control[] { this.nameTextBox, okButton, cancelButton });
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
        }

        /// <summary>
        /// The description entered, or null when the dialog was cancelled.
        /// </summary>
        internal static string GetName()
        {
            using (var form = new CreateDeviceRestorePoint())
            {
                return form.ShowDialog() == DialogResult.OK ? form.nameTextBox.Text : null;
            }
        }
    }
}
