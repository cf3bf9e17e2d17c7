/*
 * Shows a window with backup and restore tabs and runs the chosen operation as a job on a
 * thread-pool thread. The job reports back through the IAppView methods. Those that touch controls
 * marshal onto the UI thread with Invoke, while the progress percent is only stored and then
 * pulled onto the controls by the form's timer. The job field stays set from a button click until
 * ReleaseJob, and while it is set, closing the window asks for confirmation.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DbBackup.Properties;

namespace DbBackup
{
    internal partial class AppForm : Form, IAppView
    {
        /// <summary>
        /// Default extension and filter shared by both file dialogs, so backups are created and
        /// picked up under the same pattern.
        /// </summary>
        private const string BackupDefaultExt = ".udd";
        private readonly ProcessTasks processTasks;
        private int progressPercent;
        /// <summary>
        /// Holds the running backup or restore job and is cleared by ReleaseJob. FormClosing treats
        /// any non-null value as an operation still in progress.
        /// </summary>
        private object? job;
        private readonly string BackupFileFilter = $"{Resources.FilterBackupFileName} (*.udd)|*.udd|{Resources.FilterAllFiles} (*.*)|*.*";

        internal AppForm(ProcessTasks processTasks)
        {
            this.processTasks = processTasks;
            // The button-state checks run after InitializeComponent so the buttons start out
            // matching whatever the text boxes hold.
            this.InitializeComponent();            
            this.UpdateBackupAction(this, EventArgs.Empty);
            this.UpdateRestoreAction(this, EventArgs.Empty);            
        }

        /// <summary>
        /// Invoke is used because the job calls these view methods from a pool thread, and controls
        /// may only be changed on the UI thread.
        /// </summary>
        void IAppView.Disable() => this.Invoke(new Action(() => this.tabControl.Enabled = false));

        void IAppView.Enable() => this.Invoke(new Action(() => 
        {
            this.tabControl.Enabled = true;
            // Re-enabling re-runs both checks rather than leaving the buttons enabled.
            this.UpdateBackupAction(this, EventArgs.Empty);
            this.UpdateRestoreAction(this, EventArgs.Empty);
        }));

        void IAppView.ReleaseJob() => this.job = null;

        /// <summary>
        /// Only stores the value, without touching any control, so it is callable from any thread;
        /// timer_Tick copies it to the status strip.
        /// </summary>
        void IAppView.SetupProgress(int percent) => this.progressPercent = percent;            

        DialogResult IAppView.ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            DialogResult result = DialogResult.None;
            // Invoke blocks until the box is closed, so result is filled in before it is returned.
            this.Invoke(new Action(() =>
            {
                result = MessageBox.Show(this, text, caption, buttons, icon);
            }));
            return result;
        }       
       
        /// <summary>
        /// Rejects blank passwords and any with leading or trailing whitespace, then applies the
        /// policy. For example, " Abc12345" fails on its first character.
        /// </summary>
        private static bool AcceptPassword(string password) => !string.IsNullOrWhiteSpace(password) &&
                                                              !char.IsWhiteSpace(password[0]) &&
                                                              !char.IsWhiteSpace(password[password.Length - 1]) &&
                                                              CheckPasswordPolicy(password);

        /// <summary>
        /// Needs at least 8 characters and at least two of four classes. Each class is a 0/1 flag,
        /// so repeats don't add up: "password" scores 1 and fails, while "password1" scores 2 and
        /// passes.
        /// </summary>
        private static bool CheckPasswordPolicy(string password)
        {
            if (password.Length < 8)
                return false;

            int lower = 0;
            int upper = 0;
            int number = 0;
            int other = 0;

            foreach (char c in password)
            {
                if (char.IsLower(c))
                    lower = 1;
                else if (char.IsUpper(c))
                    upper = 1;
                else if (char.IsNumber(c))
                    number = 1;
                else if (!char.IsWhiteSpace(c))
                    other = 1;
            }

            int result = lower + upper + number + other;
            return result >= 2;
        }

        private void SetupProgress(int percent)
        {                    
            // Value must lie within the bar's Minimum and Maximum, or the setter throws.
            this.toolStripProgressBar.Value = percent;
#pragma warning disable CA1304 // Especificar CultureInfo
            this.toolStripStatusLabelPercent.Text = $"{percent}%";
#pragma warning restore CA1304 // Especificar CultureInfo
        }     

        private void UpdateBackupAction(object? sender, EventArgs e) =>
            this.buttonBackup.Enabled = !string.IsNullOrWhiteSpace(this.textBoxBackupFile.Text) && AcceptPassword(this.textBoxBackupPassword.Text) && StringComparer.Ordinal.Equals(this.textBoxBackupPassword.Text, this.textBoxBackupConfirmPassword.Text);

        private void UpdateRestoreAction(object? sender, EventArgs e) =>
            this.buttonRestore.Enabled = !string.IsNullOrWhiteSpace(this.textBoxRestoreFile.Text) && !string.IsNullOrWhiteSpace(this.textBoxRestorePassword.Text);

        private void buttonBackup_ClickAsync(object sender, EventArgs e)
        {
            try
            {                
                this.job = new BackupJob(this, processTasks, textBoxBackupFile.Text, textBoxBackupPassword.Text);
                // The job is passed as the work-item state and cast back. The try covers creating
                // and queuing it; Run executes later on a pool thread, outside this handler.
                ThreadPool.QueueUserWorkItem(async o => await ((BackupJob)o).Run(), this.job);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonRestore_ClickAsync(object sender, EventArgs e)
        {
            try
            {                
                this.job = new RestoreJob(this, processTasks, textBoxRestoreFile.Text, textBoxRestorePassword.Text, checkBoxDryRun.Checked);
                ThreadPool.QueueUserWorkItem(async o => await ((RestoreJob)o).Run(), this.job);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonBackupBrowse_Click(object sender, EventArgs e)
        {
            // OverwritePrompt asks before an existing file is chosen.
            using (SaveFileDialog dialog = new SaveFileDialog { DefaultExt = BackupDefaultExt, Filter = BackupFileFilter, OverwritePrompt = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.textBoxBackupFile.Text = dialog.FileName;
                }
            }
        }

        private void buttonRestoreBrowse_Click(object sender, EventArgs e)
        {
            // CheckFileExists refuses names of files that don't exist.
            using (OpenFileDialog dialog = new OpenFileDialog { DefaultExt = BackupDefaultExt, Filter = BackupFileFilter, CheckFileExists = true, Multiselect = false })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.textBoxRestoreFile.Text = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread at the designer's 300 ms interval.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e) => this.SetupProgress(this.progressPercent);

        private void AppForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.job is not null)
            {
                // No is the default button, and closing is cancelled unless the user picks Yes.
                e.Cancel = MessageBox.Show(this, Resources.ConfirmAbortOperation, Resources.WarningTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes;
            }
        }
    }
}
