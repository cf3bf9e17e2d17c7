/*
 * Dialog for the monitor's refresh interval, UI language and last-login display option. The
 * constructor builds the controls and fills them from Program.Settings and Program.UserSettings.
 * OK calls SaveData, which writes back only when the changed flag was set by the interval or
 * language control's change event. A language or last-login change marks the user settings
 * modified and brings up a restart warning, and the interval is also written to the system
 * configuration.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using RalroLin.Api;

namespace CommunicationMonitor
{
    public partial class OptionsForm : Form
    {
        /// <summary>
        /// Set by the interval spinner's ValueChanged and the language list's SelectedValueChanged,
        /// which share one handler; read by SaveData.
        /// </summary>
        private bool changed;
        private readonly IUdFailureLog failureLog;
        private readonly IUdSysConfig config;
        private readonly ISupportedUILanguages supportedUILanguages;

        public OptionsForm(IUdFailureLog failureLog, IUdSysConfig config, ISupportedUILanguages supportedUILanguages)
        {
            this.failureLog = failureLog;
            this.config = config;
            this.supportedUILanguages = supportedUILanguages;
            InitializeComponent();
            LoadData();
            helpProvider.HelpNamespace = Program.HelpFilePath;
        }

        /// <summary>
        /// Index 0 is always the system-default placeholder, so idx staying 0 means no supported
        /// language matched. A saved tag missing from the supported list is appended as an extra
        /// item and selected; a null or empty tag selects the placeholder.
        /// </summary>
        private void FillLanguages(string selectedLang)
        {
            int idx = 0;
            this.langCombo.Items.Add(string.Format("<{0}>", Properties.Resources.DefaultSystemCultureItemName));

            foreach (string lang in supportedUILanguages)
            {
                int i = this.langCombo.Items.Add(LanguageInfo.GetItemForComboBox(failureLog, lang));
                // Tags compare ignoring case, so en-us matches en-US.
                if (StringComparer.InvariantCultureIgnoreCase.Equals(selectedLang, lang))
                    idx = i;
            }
            if (idx == 0 && !string.IsNullOrEmpty(selectedLang))
                idx = this.langCombo.Items.Add(LanguageInfo.GetItemForComboBox(failureLog, selectedLang));
            this.langCombo.SelectedIndex = idx;
        }

        public static DialogResult DisplayDialog(IUdFailureLog failureLog, IUdSysConfig config, ISupportedUILanguages supportedUILanguages)
        {
            OptionsForm form = new OptionsForm(failureLog, config, supportedUILanguages);
            return form.ShowDialog();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            SaveData();
        }

        private void LoadData()
        {
            FillLanguages(Program.UserSettings.UserCulture);
            checkBoxShowLastLogin.Checked = Program.UserSettings.ShowLastLogin;
            FillValues();
        }

        private void FillValues()
        {
            config.GetInt(SysConfig.MONITOR_REFRESH_DELAY, SysConfig.MONITOR_REFRESH_DELAY_DEFAULT);
            // The spinner accepts 10 to 120, and NumericUpDown throws ArgumentOutOfRangeException
            // for a stored interval outside that range.
            nUpdateInterval.Value = Program.Settings.UpdateInterval;
        }

        private void nUpdateInterval_ValueChanged(object sender, EventArgs e)
        {
            changed = true;
        }

        private void SaveData()
        {
            if (changed)
            {
                Program.Settings.UpdateInterval = (int)this.nUpdateInterval.Value;
                // Languages
                if (Program.UserSettings.UserCulture != SelectedLang)
                {
                    Program.UserSettings.UserCulture = SelectedLang;
                    Program.UserSettings.Modified = true;
                }

                // LastLogin
                if (Program.UserSettings.ShowLastLogin != checkBoxShowLastLogin.Checked)
                {
                    Program.UserSettings.ShowLastLogin = checkBoxShowLastLogin.Checked;
                    Program.UserSettings.Modified = true;
                }

                //User settings
                if (Program.UserSettings.Modified)
                {
                    // Shows whenever Modified is set, including when it was already set before
                    // this dialog.
                    MessageBox.Show(CommunicationMonitor.Properties.Resources.RestartApplicationToApplySettingsChange, CommunicationMonitor.Properties.Resources.WarningTitle,
                       MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                // The interval is also stored as text in the system configuration, e.g. 30 becomes
                // "30".
                config.SetString(SysConfig.MONITOR_REFRESH_DELAY, this.nUpdateInterval.Value.ToString());
            }
        }

        class LanguageInfo
        {
            private readonly CultureInfo cultureInfo;

            private LanguageInfo(string languageTag)
            {
                cultureInfo = new CultureInfo(languageTag);
            }

            /// <summary>
            /// Returns a LanguageInfo, shown by its native name. If CultureInfo rejects the tag, it
            /// logs the failure and returns the raw tag string so the item still appears.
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
                        failureLog.Write(string.Format("CommunicationMonitor.OptionsForm.LanguageInfo.GetItemForComboBox( {0} ) FAILED. Exception: {1}", languageTag, ex));
                }
                return languageTag;
            }

            internal string LanguageTag { get { return this.cultureInfo.Name; } }

            public override System.String ToString()
            {
                return this.cultureInfo.NativeName;
            }
        }

        /// <summary>
        /// Maps the selection back to a tag: the placeholder or no selection gives null, a
        /// LanguageInfo gives its culture name, and a raw string item gives itself.
        /// </summary>
        internal string SelectedLang
        {
            get
            {
                if (this.langCombo.SelectedIndex <= 0)
                    return null;
                object objectTag = this.langCombo.SelectedItem;
                LanguageInfo li = objectTag as LanguageInfo;
                return li != null ? li.LanguageTag : objectTag.ToString();
            }
        }
    }
}
