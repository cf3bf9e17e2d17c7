/*
 * Starts and stops a separate communication-service process and coordinates with it through a
 * named system event. Start launches the executable unless a process whose name contains the
 * service name is already running, polls until a process with exactly that name appears, and then
 * polls for the named event to exist, up to a configured timeout; the event existing counts as the
 * service being ready. Stop sets the same named event, then gives each matching process five
 * seconds to exit before killing it. Failures are written to the failure log when logging is on,
 * and launch failures are also shown in a message box.
 */
using GUIClient.Api;
using GUIClient.Properties;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Threading;
using System.Windows.Forms;
using UdPluginApi.Utilities;

namespace GUIClient.Services
{
    internal sealed partial class CommServiceFactory : ICommServiceFactory
    {
        /// <summary>
        /// Process name used when checking for, waiting on and killing the service; the file
        /// launched in StartCommApp is written out separately.
        /// </summary>
        private const string CommServiceProcessName = "CommServiceApplication";
        /// <summary>
        /// Named event shared with the service: its existence tells WaitCommAppReady the service is
        /// ready, and setting it is how Stop asks the service to close.
        /// </summary>
        private const string CommServiceEventName = "CommServiceApplicationEvent";

        private readonly IUdFailureLog failureLog;
        private readonly IUserSettings userSettings;

        internal CommServiceFactory(IUdFailureLog failureLog, IUserSettings userSettings)
        {
            this.failureLog = failureLog;
            this.userSettings = userSettings;
        }

        void ICommServiceFactory.Start()
        {
            StartCommApp();

            // Milliseconds, because it is compared with Environment.TickCount; clamped to
            // 0..60000, with 8000 when the setting is missing or not an integer.
            var timeout = GetConfigurationSettings("MINETEC/CommService/Start/Timeout", 0, 8000, 60000);
            WaitCommAppReady(timeout);
        }

        void ICommServiceFactory.Stop()
        {
            try
            {
                // If the event cannot be opened, the error is logged and the wait for the
                // processes below still runs.
                var evenWaitHandle = EventWaitHandle.OpenExisting(CommServiceEventName);
                evenWaitHandle.Set();
            }
            catch (WaitHandleCannotBeOpenedException e)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.Program.KillProcess( {CommServiceProcessName} ) FAILED. WaitHandleCannotBeOpenedException: {e}");
            }

            waitDlg.Start(SynchronizationContext.Current, null, "closing...");
            // Exact-name match; each process gets up to 5000 ms, so with three processes the
            // dialog can stay up for about 15 seconds before any kills.
            foreach (var process in Process.GetProcessesByName(CommServiceProcessName))
                if (!process.WaitForExit(5000))
                    process.Kill();
            waitDlg.Stop();
        }

        private static int GetConfigurationSettings(string name, int minimum, int @default, int maximum)
        {
            // A missing setting or "abc" gives 8000, "-5" gives 0, "90000" gives 60000 and "15000"
            // stays 15000.
            return Math.Min(maximum, Math.Max(minimum, int.TryParse(ConfigurationManager.AppSettings[name], out int result) ? result : @default));
        }

        private void StartCommApp()
            {
                try
                {
                    // This is a substring match, so any process whose name contains the service
                    // name counts as running and nothing is launched; Start still waits for the
                    // event afterwards.
                    if (Process.GetProcesses().Any(p => p.ProcessName.Contains(CommServiceProcessName)))
                    {
                        return; // Already Running
                    }

                    ProcessStartInfo psi = new ProcessStartInfo
                    {
                        FileName = "CommServiceApplication.exe",
                        WindowStyle = ProcessWindowStyle.Normal,
                        CreateNoWindow = true,
                    };
                    if (userSettings.UserCulture != null)
                    {
                        // Forwards the stored culture to the service, e.g. "/culture:de-DE"; with
                        // no culture no arguments are passed.
                        psi.Arguments = "/culture:" + userSettings.UserCulture;
                    }

                    // Disposing the Process object only releases this side's handle; the launched
                    // service keeps running.
                    using (var proc = Process.Start(psi))
                    {

                        bool loop = false;
                        // Polls every 300 ms with no time limit until a process of that exact name
                        // appears or the started process exits.
                        while (!loop && (proc == null || !proc.HasExited))
                        {
                            foreach (Process pr in Process.GetProcesses())
                            {
                                if (pr.ProcessName == "CommServiceApplication")
                                {
                                    loop = true;
                                    break;
                                }
                            }
                            Thread.Sleep(300);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any launch error, such as a missing executable, is logged and shown with the
                    // file name, and Start then goes on to the readiness wait anyway.
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.Program.StartCommApp() FAILED. Exception: {ex}");
                    MessageBox.Show(ex.Message + ":  CommServiceApplication.exe");
                }
                finally
                {
                    waitDlg.Stop();
                }
            }

        private void WaitCommAppReady(int timeout)
        {
            var start_time = Environment.TickCount;
            // Do-while, so a timeout of 0 still makes one check.
            do
            {
                try
                {
                    // Opened only to prove that the event exists, then closed at once.
                    EventWaitHandle.OpenExisting(CommServiceEventName, EventWaitHandleRights.Modify).Close();
                    return; // communication service has been started
                }
                catch (WaitHandleCannotBeOpenedException e)
                {
                    // A missing event means the service is not ready yet; it is logged on every
                    // 300 ms retry.
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.Program.WaitCommAppReady( {timeout} ) FAILED. WaitHandleCannotBeOpenedException: {e}");
                }
                catch (Exception e)
                {
                    // Any other failure, such as denied access, ends the wait at once.
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.Program.WaitCommAppReady( {timeout} ) FAILED. Exception: {e}");

                    return; // Unknown environment error. Notify and exit
                }

                // After the timeout the method returns the same way as on success, so Start gives
                // no sign that the service never became ready.
                Thread.Sleep(300);
            } while (Environment.TickCount - start_time < timeout);
        }
    }
}
