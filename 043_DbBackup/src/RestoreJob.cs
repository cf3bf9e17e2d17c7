/*
 * Restores an encrypted backup file in two stages. The header tasks first read the leading
 * sections in a fixed order. Then, after the user agrees to wipe any existing data, each transfer
 * task restores the section whose header line it recognises. All tasks share one KeyTranslators,
 * so later tables can remap keys produced by earlier ones. Progress is the share of the decrypted
 * stream read so far. The view stays disabled while the job runs, and if a real import fails, the
 * tables are cleared again.
 */
using DbBackup.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DbBackup
{
    internal class RestoreJob : IDisposable
    {
        internal RestoreJob(IAppView view, ProcessTasks processTasks, string filename, string password, bool dry)
        {
            this.view = view;
            this.processTasks = processTasks;
            this.backupStream = new BackupStream(filename, password, CryptoStreamMode.Read);
            this.dry = dry;
            // totalCount comes from the stream header and is the 100% mark for NotifyProgress.
            this.totalCount = this.backupStream.GetHeaderLength();
        }

        public void Dispose()
        {
            this.backupStream.Dispose();
        }

        internal async Task Run()
        {
            bool importing = false;
            bool badPassword = false;
            try
            {
                view.SetupProgress(0);
                view.Disable();
                using (this.backupStream)
                {
                    using (StreamReader reader = new StreamReader(backupStream))
                    {
                        IBackupTask[] headerTasks = this.processTasks.HeaderTasks().ToArray();
                        KeyTranslators translators = new KeyTranslators();
                        // This stays true only until the first line has been read, so a failure on
                        // that first read is reported as a bad password instead of with its own
                        // message.
                        badPassword = true;
                        foreach (IBackupTask task in headerTasks)
                        {
                            string headerLine = await reader.ReadLineAsync();
                            badPassword = false;
                            if (headerLine == null)
                            {
                                throw new InvalidDataException();
                            }
                            // Header sections must appear in the order that HeaderTasks returns;
                            // any other line is reported as a version mismatch.
                            if (!task.Probe(headerLine))
                            {
                                throw new InvalidDataException(Resources.ErrorRestoreVersionMismatch);
                            }
                            await task.Restore(translators, reader, this.dry);
                        }
                        // Dry runs never clear anything, so they skip both the confirmation and
                        // the deletion.
                        IEnumerable<IBackupTask> clearTasks = !this.dry ? this.processTasks.ClearTasks().ToArray() : Enumerable.Empty<IBackupTask>();
                        List<IBackupTask> transferTasks = this.processTasks.TransferTasks().ToList();
                        if (clearTasks.Any(t => t.Amount() > 0L))
                        {
                            if (view.ShowMessageBox(Resources.ConfirmClearDatabase,
                                Resources.ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                            {
                                // Declining ends the job with no success or error message, and
                                // finally still re-enables the view.
                                return;
                            }
                            foreach (IBackupTask task in clearTasks)
                            {
                                task.Clear();
                            }
                        }
                        // Each restored task is removed from the list, so sections may come in any
                        // order, and the loop ends when every task is done or the file ends.
                        while (transferTasks.Any())
                        {
                            NotifyProgress();
                            string headerLine = await reader.ReadLineAsync();
                            if (headerLine == null)
                            {
                                break;
                            }
                            // SingleOrDefault throws if two tasks claim the same header, and a
                            // header that no task claims is treated as corrupt data.
                            IBackupTask task = transferTasks.SingleOrDefault(t => t.Probe(headerLine));
                            if (task == null)
                            {
                                throw new InvalidDataException();
                            }
                            transferTasks.Remove(task);
                            // From this point a failure may leave partial data, which the catch
                            // block clears.
                            importing = true;
                            // The callback is attached only while this task restores.
                            task.UpdateProgress = NotifyProgress;
                            await task.Restore(translators, reader, dry);
                            task.UpdateProgress = null;
                        }
                    }
                }
                view.ShowMessageBox(Resources.InfoRestoreSucceeded,
                        Resources.InfoTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                // A real import that failed part way is wiped, and any error during the wipe is
                // ignored so that the original message is still shown.
                if (this.dry == false && importing)
                {
                    try
                    {
                        foreach (IBackupTask task in this.processTasks.ClearTasks())
                        {
                            task.Clear();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                view.ShowMessageBox(badPassword ? Resources.ErrorBadRestorePassword : e.Message,
                        Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.view.ReleaseJob();
                this.view.Enable();
            }
        }

        private void NotifyProgress()
        {
            // Multiplying before dividing keeps integer precision; for example, 2500 plain bytes
            // read out of 10000 gives 25.
            long percentage = this.backupStream.GetPlainLength() * 100 / this.totalCount;
            this.view.SetupProgress((int)percentage);
        }

        private readonly IAppView view;
        private readonly ProcessTasks processTasks;
        private readonly BackupStream backupStream;
        private readonly bool dry;
        private readonly long totalCount;
    }
}
