/*
 * Contract for the Windows Forms view: message boxes, progress percent, enabling, disabling and
 * releasing a job.
 */
using System.Windows.Forms;

namespace DbBackup
{
    internal interface IAppView
    {
        DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

        void SetupProgress(int percent);

        void Enable();

        void Disable();

        void ReleaseJob();
    }
}
