using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using OperatorManager.Properties;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace OperatorManager
{
    /// <summary>
    /// The operator manager options: UI language and whether the last login is shown.
    /// </summary>
    public class ConfigOptionsForm : Form
    {
        private readonly IUdFailureLog failureLog;
        private readonly ISettingsLocations settingsLocations;
        private readonly string initialLang;
        private readonly bool initialShowLastLogin;
        private readonly ComboBox langCombo;
        private readonly CheckBox checkBoxShowLastLogin;

        public ConfigOptionsForm(IUdFailureLog failureLog, ISettingsLocations settingsLocations, ISupportedUILanguages supportedUILanguages,
            string userCulture, bool showLastLogin)
        {
            this.failureLog = failureLog;
            this.settingsLocations = settingsLocations;
            initialLang = string.IsNullOrEmpty(userCulture) ? null : userCulture;
            initialShowLastLogin = showLastLogin;

            Text = Resources.OperatorManagerProductTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 120);

            langCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Width = 296 };
            checkBoxShowLastLogin = new CheckBox { Location = new Point(12, 48), AutoSize = true, Checked = showLastLogin, Text = "Show last login" };
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 85) };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 85) };
            Controls.AddRange(new Control[] { langCombo, checkBoxShowLastLogin, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;

            FillLanguages(supportedUILanguages, userCulture);
        }

        /// <summary>
        /// Index 0 is the system-default entry, which SelectedLang maps to null. A saved language
        /// outside the supported list is appended and selected so it is kept.
        /// </summary>
        private void FillLanguages(ISupportedUILanguages supportedUILanguages, string selectedLang)
        {
            int idx = 0;
            langCombo.Items.Add(string.Format("<{0}>", Resources.DefaultSystemCultureItemName));

            foreach (string lang in supportedUILanguages)
            {
                int i = langCombo.Items.Add(LanguageInfo.GetItemForComboBox(failureLog, lang));
                if (StringComparer.InvariantCultureIgnoreCase.Equals(selectedLang, lang))
                    idx = i;
            }
            if (idx == 0 && !string.IsNullOrEmpty(selectedLang))
                idx = langCombo.Items.Add(LanguageInfo.GetItemForComboBox(failureLog, selectedLang));
            langCombo.SelectedIndex = idx;
        }

        /// <summary>
        /// Null for the default entry, otherwise the culture name or the raw tag.
        /// </summary>
        public string SelectedLang
        {
            get
            {
                if (langCombo.SelectedIndex <= 0)
                    return null;
                object item = langCombo.SelectedItem;
                return item is LanguageInfo li ? li.LanguageTag : item.ToString();
            }
        }

        public bool ShowLastLogin => checkBoxShowLastLogin.Checked;

        /// <summary>
        /// Both settings are read at start-up, so a change takes effect only after a restart.
        /// </summary>
        public bool RestartIsNeeded => !StringComparer.InvariantCultureIgnoreCase.Equals(SelectedLang, initialLang) || ShowLastLogin != initialShowLastLogin;

        private class LanguageInfo
        {
            private readonly CultureInfo cultureInfo;

            private LanguageInfo(string languageTag)
            {
                cultureInfo = new CultureInfo(languageTag);
            }

            /// <summary>
            /// An unparseable tag is still listed as its raw string.
            /// </summary>
            internal static object GetItemForComboBox(IUdFailureLog failureLog, string languageTag)
            {
                try
                {
                    return new LanguageInfo(languageTag);
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                        failureLog.Write(string.Format("OperatorManager.ConfigOptionsForm.LanguageInfo.GetItemForComboBox( {0} ) FAILED. Exception: {1}", languageTag, ex));
                }
                return languageTag;
            }

            internal string LanguageTag => cultureInfo.Name;

            public override string ToString() => cultureInfo.NativeName;
        }
    }
}
