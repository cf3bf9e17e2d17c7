/*
 * Shows a modal dialog for editing the scheduler settings held in an IUdSysConfig, and the user
 * interface culture held in SchedulerControl.Settings. The constructor builds the controls and
 * then SetDialogOptions loads the stored values into them. Every editing control's change event
 * sets the shared modified flag. When OK is clicked, SaveOptions writes the values back, and it
 * does so only if that flag is set. The language list starts with a default entry at index 0,
 * which stands for "no explicit culture".
 */
using System;
using System.Windows.Forms;

using UdPluginApi.Framework;
using ZalvaRel;
using ZalvaRel.Settings;
using RalroLin.Api;

namespace Scheduler.Control
{
    /// <summary>
    /// Scheduler configuration form.
    /// </summary>
    public partial class SchedulerOptionsForm : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SchedulerOptionsForm"/> class.
        /// </summary>
        /// <param name="config">The configuration interface.</param>
        public SchedulerOptionsForm(IUdSysConfig config, ISupportedUILanguages supportedUILanguages)
        {
            // Both fields are set before SetDialogOptions runs, because loading the controls reads
            // them.
            sysConfig = config;

            this.supportedUILanguages = supportedUILanguages;
            // This must run before the help namespace is set and before SetDialogOptions, since
            // both use controls created here.
            InitializeComponent();

            helpProvider.HelpNamespace = SchedulerControl.HelpFilePath;

            SetDialogOptions();
        }

        /// <summary>
        /// Obtains the value of the selected culture.
        /// </summary>
        /// <returns>The name of the culture.</returns>
        internal string GetSelectedLanguage()
        {
            // Index 0 is the default entry that FillAvailableCultures adds first. Index -1 means
            // nothing is selected, which is the case when the list was never filled. Both return
            // null, meaning no explicit culture.
            if (cboLanguages.SelectedIndex <= 0)
            {
                return null;
            }

            object selectedItem = cboLanguages.SelectedItem;
            LanguageOption languageOption = selectedItem as LanguageOption;

            // A LanguageOption reports its culture name through GetCultureName. Any other item
            // falls back to its displayed text.
            return languageOption == null ? selectedItem.ToString() : languageOption.GetCultureName();
        }

        /// <summary>
        /// Displays the form.
        /// </summary>
        /// <param name="sysConfig">The system configuration.</param>
        public static DialogResult DisplayDialog(IUdSysConfig sysConfig, ISupportedUILanguages supportedUILanguages)
        {
            SchedulerOptionsForm form = new SchedulerOptionsForm(sysConfig, supportedUILanguages);

            // The result is OK or Cancel, taken from the DialogResult set on btnOk and btnCancel
            // in InitializeComponent.
            return form.ShowDialog();
        }

        /// <summary>
        /// Displays the folder browser dialog.
        /// </summary>
        private void BrowseFolders_Click(object sender, EventArgs e)
        {
            // If the user cancels the folder dialog, the text box and the flag are left unchanged.
            if (folderBrowserDialog.ShowDialog().Equals(DialogResult.OK))
            {
                outputFolderTextBox.Text = folderBrowserDialog.SelectedPath;

                modified = true;
            }
        }

        /// <summary>
        /// Handles a click event on the OK button.
        /// </summary>
        /// <param name="sender">The source object.</param>
        /// <param name="e">Event arguments.</param>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // btnOk has DialogResult.OK, so the form closes after this handler returns. Saving
            // must therefore happen here.
            SaveOptions();
        }

        /// <summary>
        /// Example: with supported cultures {"en-US", "de-DE"} and current culture "fr-FR", the
        /// list becomes default=0, en-US=1, de-DE=2. Nothing matches, so "fr-FR" is appended at
        /// index 3 and selected. A current culture of "DE-de" would select index 2, because the
        /// match ignores case. A null or empty current culture selects index 0.
        /// </summary>
        private void FillAvailableCultures(string currentCultureName)
        {
            int selected = 0;
            // This plain string holds index 0, so no culture entry can ever get id 0.
            cboLanguages.Items.Add(string.Format(Localizer.Text(SchedulerLanguage.CultureManagerDefault), LocalizedResources.GetText02()));

            foreach (string culture in supportedUILanguages)
            {
                int id = cboLanguages.Items.Add(LanguageOption.FromCultureName(culture));

                if (StringComparer.InvariantCultureIgnoreCase.Equals(currentCultureName, culture))
                {
                    selected = id;
                }
            }

            // Because of that, selected == 0 reliably means "no supported culture matched". An
            // unsupported current culture is then still shown and kept rather than silently
            // replaced.
            if (selected == 0 && !string.IsNullOrEmpty(currentCultureName))
            {
                selected = cboLanguages.Items.Add(LanguageOption.FromCultureName(currentCultureName));
            }

            cboLanguages.SelectedIndex = selected;
        }

        /// <summary>
        /// Every value except the reports path falls back to a default constant when it is not
        /// stored. NumericUpDown.Value throws ArgumentOutOfRangeException outside the control's
        /// range. The ranges set in InitializeComponent are: retries 0–5, retry delay 30–120,
        /// callback delay 1–15, and max modems 1–65536.
        /// </summary>
        private void UpdateSchedulerSettings()
        {
            string reportsPath = sysConfig.GetString(Scheduler.Config.SysConfig.SCHEDULER_REPORTS_PATH);
            int retryDelay = sysConfig.GetInt(Scheduler.Config.SysConfig.SCHEDULER_CONNECTION_RETRIES_DELAY, Scheduler.Config.SysConfig.SCHEDULER_CONNECTION_RETRIES_DELAY_DEFAULT);
            int retries = sysConfig.GetInt(Scheduler.Config.SysConfig.SCHEDULER_CONNECTION_RETRIES, Scheduler.Config.SysConfig.SCHEDULER_CONNECTION_RETRIES_DEFAULT);
            int callbackDelay = sysConfig.GetInt(Scheduler.Config.SysConfig.SCHEDULER_CALLBACK_DELAY, Scheduler.Config.SysConfig.SCHEDULER_CALLBACK_DELAY_DEFAULT);
            int maxModems = sysConfig.GetInt(Scheduler.Config.SysConfig.SCHEDULER_MAX_MODEMS, Scheduler.Config.SysConfig.SCHEDULER_MAX_MODEMS_DEFAULT);
            bool logErrors = sysConfig.GetBool(Scheduler.Config.SysConfig.SCHEDULER_LOG_ERRORS, Scheduler.Config.SysConfig.SCHEDULER_LOG_ERRORS_DEFAULT);

            outputFolderTextBox.Text = reportsPath;
            retriesNumericUpDown.Value = retries;
            retryDelayNumericUpDown.Value = retryDelay;
            callbackDelayNumericUpDown.Value = callbackDelay;
            maxModemsNumericUpDown.Value = maxModems;
            chkLogErrors.Checked = logErrors;
        }

        private void SetDialogOptions()
        {
            // When the control is embedded, the language label and list are hidden and the list
            // stays empty, so GetSelectedLanguage returns null.
            if (SchedulerControl.EmbeddedControl)
            {
                lblLanguage.Visible = lblLanguage.Enabled = false;
                cboLanguages.Enabled = cboLanguages.Visible = false;
            }
            else
            {
                FillAvailableCultures(SchedulerControl.Settings.UserCulture);
            }

            UpdateSchedulerSettings();
        }

        private void SaveOptions()
        {
            // If no change event has fired since the form was created, nothing is written.
            if (modified)
            {
                // Changing the culture marks the shared settings object as modified through its
                // CommonSettings<UserSettings> base, then shows a warning message box.
                if (SchedulerControl.Settings.UserCulture != GetSelectedLanguage())
                {
                    SchedulerControl.Settings.UserCulture = GetSelectedLanguage();

                    ((CommonSettings<UserSettings>)SchedulerControl.Settings).Modified = true;

                    MessageBox.Show(LocalizedResources.GetText24(),
                                    LocalizedResources.GetText42(),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                }

                // Numbers are stored as the text of their decimal values, for example "3".
                // UpdateSchedulerSettings reads them back with GetInt.
                sysConfig.SetString(Scheduler.Config.SysConfig.SCHEDULER_REPORTS_PATH, outputFolderTextBox.Text);
                sysConfig.SetString(Scheduler.Config.SysConfig.SCHEDULER_CONNECTION_RETRIES, retriesNumericUpDown.Value.ToString());
                sysConfig.SetString(Scheduler.Config.SysConfig.SCHEDULER_CONNECTION_RETRIES_DELAY, retryDelayNumericUpDown.Value.ToString());
                sysConfig.SetString(Scheduler.Config.SysConfig.SCHEDULER_CALLBACK_DELAY, callbackDelayNumericUpDown.Value.ToString());
                sysConfig.SetString(Scheduler.Config.SysConfig.SCHEDULER_MAX_MODEMS, maxModemsNumericUpDown.Value.ToString());
                sysConfig.SetBool(Scheduler.Config.SysConfig.SCHEDULER_LOG_ERRORS, chkLogErrors.Checked);
            }
        }

        /// <summary>
        /// Handles an event that indicates that the dialog has been modified.
        /// </summary>
        /// <param name="sender">Source object.</param>
        /// <param name="e">Event arguments.</param>
        private void Modified_Event(object sender, EventArgs e)
        {
            // This handler is wired to SelectedIndexChanged, ValueChanged, TextChanged and
            // CheckedChanged in InitializeComponent.
            modified = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the ToolTip created in InitializeComponent, so disposing it releases
            // that component as well.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is used by the designer. Do not modify its content.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SchedulerOptionsForm));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.cboLanguages = new System.Windows.Forms.ComboBox();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.lblOutputFolder = new System.Windows.Forms.Label();
            this.lblRetryDelay = new System.Windows.Forms.Label();
            this.retryDelayNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblCallbackDelay = new System.Windows.Forms.Label();
            this.lblCallbackDelaySeconds = new System.Windows.Forms.Label();
            this.callbackDelayNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.lblMaxModems = new System.Windows.Forms.Label();
            this.maxModemsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblMaxConcurrentModems = new System.Windows.Forms.Label();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.outputFolderTextBox = new System.Windows.Forms.TextBox();
            this.uiButtonBrowse = new System.Windows.Forms.Button();
            this.retriesNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblRetries = new System.Windows.Forms.Label();
            this.lblRetriesSuffix = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.chkLogErrors = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.retryDelayNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.callbackDelayNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxModemsNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.retriesNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.btnCancel);
            this.flowLayoutPanel1.Controls.Add(this.btnOk);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cboLanguages
            // 
            this.cboLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLanguages.FormattingEnabled = true;
            resources.ApplyResources(this.cboLanguages, "cboLanguages");
            this.cboLanguages.Name = "cboLanguages";
            this.cboLanguages.SelectedIndexChanged += new System.EventHandler(this.Modified_Event);
            // 
            // lblLanguage
            // 
            resources.ApplyResources(this.lblLanguage, "lblLanguage");
            this.lblLanguage.Name = "lblLanguage";
            // 
            // lblOutputFolder
            // 
            resources.ApplyResources(this.lblOutputFolder, "lblOutputFolder");
            this.lblOutputFolder.Name = "lblOutputFolder";
            this.helpProvider.SetShowHelp(this.lblOutputFolder, ((bool)(resources.GetObject("lblOutputFolder.ShowHelp"))));
            // 
            // lblRetryDelay
            // 
            resources.ApplyResources(this.lblRetryDelay, "lblRetryDelay");
            this.lblRetryDelay.Name = "lblRetryDelay";
            this.helpProvider.SetShowHelp(this.lblRetryDelay, ((bool)(resources.GetObject("lblRetryDelay.ShowHelp"))));
            // 
            // retryDelayNumericUpDown
            // 
            resources.ApplyResources(this.retryDelayNumericUpDown, "retryDelayNumericUpDown");
            this.retryDelayNumericUpDown.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.retryDelayNumericUpDown.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.retryDelayNumericUpDown.Name = "retryDelayNumericUpDown";
            this.helpProvider.SetShowHelp(this.retryDelayNumericUpDown, ((bool)(resources.GetObject("retryDelayNumericUpDown.ShowHelp"))));
            this.retryDelayNumericUpDown.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.retryDelayNumericUpDown.ValueChanged += new System.EventHandler(this.Modified_Event);
            // 
            // lblCallbackDelay
            // 
            resources.ApplyResources(this.lblCallbackDelay, "lblCallbackDelay");
            this.lblCallbackDelay.Name = "lblCallbackDelay";
            this.helpProvider.SetShowHelp(this.lblCallbackDelay, ((bool)(resources.GetObject("lblCallbackDelay.ShowHelp"))));
            // 
            // lblCallbackDelaySeconds
            // 
            resources.ApplyResources(this.lblCallbackDelaySeconds, "lblCallbackDelaySeconds");
            this.lblCallbackDelaySeconds.Name = "lblCallbackDelaySeconds";
            this.helpProvider.SetShowHelp(this.lblCallbackDelaySeconds, ((bool)(resources.GetObject("lblCallbackDelaySeconds.ShowHelp"))));
            // 
            // callbackDelayNumericUpDown
            // 
            resources.ApplyResources(this.callbackDelayNumericUpDown, "callbackDelayNumericUpDown");
            this.callbackDelayNumericUpDown.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.callbackDelayNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.callbackDelayNumericUpDown.Name = "callbackDelayNumericUpDown";
            this.helpProvider.SetShowHelp(this.callbackDelayNumericUpDown, ((bool)(resources.GetObject("callbackDelayNumericUpDown.ShowHelp"))));
            this.callbackDelayNumericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.callbackDelayNumericUpDown.ValueChanged += new System.EventHandler(this.Modified_Event);
            // 
            // lblSeconds
            // 
            resources.ApplyResources(this.lblSeconds, "lblSeconds");
            this.lblSeconds.Name = "lblSeconds";
            this.helpProvider.SetShowHelp(this.lblSeconds, ((bool)(resources.GetObject("lblSeconds.ShowHelp"))));
            // 
            // lblMaxModems
            // 
            resources.ApplyResources(this.lblMaxModems, "lblMaxModems");
            this.lblMaxModems.Name = "lblMaxModems";
            this.helpProvider.SetShowHelp(this.lblMaxModems, ((bool)(resources.GetObject("lblMaxModems.ShowHelp"))));
            // 
            // maxModemsNumericUpDown
            // 
            resources.ApplyResources(this.maxModemsNumericUpDown, "maxModemsNumericUpDown");
            this.maxModemsNumericUpDown.Maximum = new decimal(new int[] {
            65536,
            0,
            0,
            0});
            this.maxModemsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.maxModemsNumericUpDown.Name = "maxModemsNumericUpDown";
            this.helpProvider.SetShowHelp(this.maxModemsNumericUpDown, ((bool)(resources.GetObject("maxModemsNumericUpDown.ShowHelp"))));
            this.maxModemsNumericUpDown.Value = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.maxModemsNumericUpDown.ValueChanged += new System.EventHandler(this.Modified_Event);
            // 
            // lblMaxConcurrentModems
            // 
            resources.ApplyResources(this.lblMaxConcurrentModems, "lblMaxConcurrentModems");
            this.lblMaxConcurrentModems.Name = "lblMaxConcurrentModems";
            this.helpProvider.SetShowHelp(this.lblMaxConcurrentModems, ((bool)(resources.GetObject("lblMaxConcurrentModems.ShowHelp"))));
            // 
            // outputFolderTextBox
            // 
            resources.ApplyResources(this.outputFolderTextBox, "outputFolderTextBox");
            this.outputFolderTextBox.Name = "outputFolderTextBox";
            this.toolTip.SetToolTip(this.outputFolderTextBox, resources.GetString("outputFolderTextBox.ToolTip"));
            this.outputFolderTextBox.TextChanged += new System.EventHandler(this.Modified_Event);
            // 
            // uiButtonBrowse
            // 
            resources.ApplyResources(this.uiButtonBrowse, "uiButtonBrowse");
            this.uiButtonBrowse.Name = "uiButtonBrowse";
            this.uiButtonBrowse.UseVisualStyleBackColor = true;
            this.uiButtonBrowse.Click += new System.EventHandler(this.BrowseFolders_Click);
            // 
            // retriesNumericUpDown
            // 
            resources.ApplyResources(this.retriesNumericUpDown, "retriesNumericUpDown");
            this.retriesNumericUpDown.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.retriesNumericUpDown.Name = "retriesNumericUpDown";
            this.retriesNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.retriesNumericUpDown.ValueChanged += new System.EventHandler(this.Modified_Event);
            // 
            // lblRetries
            // 
            resources.ApplyResources(this.lblRetries, "lblRetries");
            this.lblRetries.Name = "lblRetries";
            // 
            // lblRetriesSuffix
            // 
            resources.ApplyResources(this.lblRetriesSuffix, "lblRetriesSuffix");
            this.lblRetriesSuffix.Name = "lblRetriesSuffix";
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 8000;
            this.toolTip.InitialDelay = 100;
            this.toolTip.ReshowDelay = 100;
            // 
            // chkLogErrors
            // 
            resources.ApplyResources(this.chkLogErrors, "chkLogErrors");
            this.chkLogErrors.Name = "chkLogErrors";
            this.chkLogErrors.UseVisualStyleBackColor = true;
            this.chkLogErrors.CheckedChanged += new System.EventHandler(this.Modified_Event);
            // 
            // SchedulerOptionsForm
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.chkLogErrors);
            this.Controls.Add(this.lblMaxConcurrentModems);
            this.Controls.Add(this.lblSeconds);
            this.Controls.Add(this.lblMaxModems);
            this.Controls.Add(this.maxModemsNumericUpDown);
            this.Controls.Add(this.lblCallbackDelay);
            this.Controls.Add(this.lblCallbackDelaySeconds);
            this.Controls.Add(this.callbackDelayNumericUpDown);
            this.Controls.Add(this.lblRetriesSuffix);
            this.Controls.Add(this.lblRetryDelay);
            this.Controls.Add(this.retryDelayNumericUpDown);
            this.Controls.Add(this.lblRetries);
            this.Controls.Add(this.retriesNumericUpDown);
            this.Controls.Add(this.uiButtonBrowse);
            this.Controls.Add(this.lblOutputFolder);
            this.Controls.Add(this.outputFolderTextBox);
            this.Controls.Add(this.cboLanguages);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "SchedulerOptionsForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.flowLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.retryDelayNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.callbackDelayNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxModemsNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.retriesNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Wraps a culture so that it is listed by its native name.
        /// </summary>
        private sealed partial class LanguageOption
        {
            /// <summary>
            /// Holds the culture built from a name. The combo box displays each item through its
            /// ToString.
            /// </summary>
            readonly System.Globalization.CultureInfo cultureInfo;

            private LanguageOption(string culture)
            {
                // The CultureInfo constructor throws CultureNotFoundException for an unknown name.
                // That exception would surface from FillAvailableCultures.
                cultureInfo = new System.Globalization.CultureInfo(culture);
            }

            public override string ToString()
            {
                // The native name shows each language in its own script, for example "Deutsch
                // (Deutschland)" for "de-DE".
                return cultureInfo.NativeName;
            }
        }

        /// <summary>
        /// whether the settings have been modified
        /// </summary>
        bool modified;

        /// <summary>
        /// This is both the source read by UpdateSchedulerSettings and the target written by
        /// SaveOptions.
        /// </summary>
        private readonly IUdSysConfig sysConfig;
        /// <summary>
        /// This is enumerated once, by FillAvailableCultures, and only when the control is not
        /// embedded.
        /// </summary>
        private readonly ISupportedUILanguages supportedUILanguages;

        /// <summary>
        /// This is created first in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.ComboBox cboLanguages;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.TextBox outputFolderTextBox;
        private System.Windows.Forms.Label lblOutputFolder;
        private System.Windows.Forms.Button uiButtonBrowse;
        private System.Windows.Forms.NumericUpDown retriesNumericUpDown;
        private System.Windows.Forms.Label lblRetries;
        private System.Windows.Forms.Label lblRetryDelay;
        private System.Windows.Forms.NumericUpDown retryDelayNumericUpDown;
        private System.Windows.Forms.Label lblCallbackDelay;
        private System.Windows.Forms.Label lblCallbackDelaySeconds;
        private System.Windows.Forms.NumericUpDown callbackDelayNumericUpDown;
        private System.Windows.Forms.Label lblSeconds;
        private System.Windows.Forms.Label lblMaxModems;
        private System.Windows.Forms.NumericUpDown maxModemsNumericUpDown;
        private System.Windows.Forms.Label lblMaxConcurrentModems;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label lblRetriesSuffix;
        private System.Windows.Forms.CheckBox chkLogErrors;
    }
}
