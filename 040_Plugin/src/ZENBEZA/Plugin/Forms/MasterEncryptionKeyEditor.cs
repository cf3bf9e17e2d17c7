/*
 * Edits three key-related values read from a connection-settings XML string and returns them only
 * when the user confirms. EditKey parses the XML, opens the dialog with the text boxes filled in,
 * and returns the edited texts if the result is OK. The OK button stays enabled only while all
 * three fields pass validation, and this check runs again on every text change.
 */
using System.Windows.Forms;

namespace ZENBEZA.Plugin.Forms
{
    public partial class MasterEncryptionKeyEditor : Form
    {
        private MasterEncryptionKeyEditor(string label, ConnectionSettings settings)
        {
            InitializeComponent();
            InitData(label, settings);
            // Runs after InitData so the OK button's state matches the prefilled values before the
            // user types anything.
            UpdateExplicitComponents();
        }

        internal static string[] EditKey(string label, string settingsXml)
        {
            ConnectionSettings settings = new ConnectionSettings(settingsXml);
            
            using MasterEncryptionKeyEditor form = new MasterEncryptionKeyEditor(label, settings);
            // Any result other than OK, including closing the window, returns null. Otherwise the
            // array holds current, new and hint, in that order.
            if(form.ShowDialog() != DialogResult.OK)
                return null;
            
            return new string[]
            {
                form.currentKeyTb.Text,
                form.newKeyTb.Text,
                form.hintTb.Text
            };
        }

        private void InitData(string label, ConnectionSettings settings)
        {
            labelTb.Text = label;
            currentKeyTb.Text = settings.GetToken();
            newKeyTb.Text = settings.GetPin();
            hintTb.Text = settings.GetAccountCode();
        }

        private void UpdateExplicitComponents()
        {
            // For example, prefilled values whose hint fails IsValidAccountCode leave OK disabled
            // until the hint is corrected.
            btOk.Enabled = ConnectionSettings.IsValidShortKey(currentKeyTb.Text) &&
                           ConnectionSettings.IsValidShortKey(newKeyTb.Text)    &&
                           ConnectionSettings.IsValidAccountCode(hintTb.Text);
        }

        private void ControlOnTextChanged(object sender, System.EventArgs e)
        {
            UpdateExplicitComponents();
        }
    }
}
