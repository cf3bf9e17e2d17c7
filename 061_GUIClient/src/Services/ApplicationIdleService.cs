/*
 * Detects user inactivity in a Windows Forms application and raises a warning event before the
 * idle timeout ends. A message filter sees each message on the UI thread: input and window move or
 * size messages reset the last activity time, while a set of frequent messages is ignored. On each
 * Application.Idle event the elapsed time is compared with the timeout minus the warning lead.
 * Once that point is reached, the OnWarningPopup handlers run on a thread pool thread. Setup and
 * Cleanup register and remove the filter and idle handler, and Attach and Detach add and remove
 * panel explorer handlers.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GUIClient.Api;

namespace GUIClient.Services
{
    internal class ApplicationIdleService : IApplicationIdleService, IIdleDetector, IMessageFilter
    {
        // winuser.h
        private const int WM_MINIMUM = 0x0000;
        /// <summary>
        /// Window message ids from the Windows API. Only messages between the minimum and this
        /// maximum are examined.
        /// </summary>
        private const int WM_MAXIMUM = 0xBFFF;
        private const int WM_NCMOUSEMOVE = 0x00A0;
        private const int WM_NCMOUSELEAVE = 0x02A2;
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        private const int WM_NCRBUTTONDOWN = 0x00A4;
        private const int WM_NCMBUTTONDOWN = 0x00A7;
        private const int WM_NCXBUTTONDOWN = 0x00AB;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_XBUTTONDOWN = 0x020B;
        private const int WM_SIZING = 0x0214;
        private const int WM_MOVING = 0x0216;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_MOUSELEAVE = 0x02A3;
        private const int WM_MOUSEHOOVER = 0x02A1;
        private const int WM_ENTERSIZEMOVE = 0x0231;
        private const int WM_EXITSIZEMOVE = 0x0232;
        private const int WM_DROPFILES = 0x0233;
        private const int WM_PAINT = 0x000F;
        private const int WM_TIMECHANGE = 0x001E;
        private const int WM_TIMER = 0x0113;
        private const int WM_MOUSEWHEEL = 0x020A;
        private const int WM_MOUSEHWHEEL = 0x020E;
        private const int WM_HOTKEY = 0x0312;
        private const int WM_0118 = 0x0118;

        private readonly TimeSpan timeoutToWarning;
        private readonly bool logResets;

        private event EventHandler OnWarningPopup;
        /// <summary>
        /// Environment.TickCount at the last reset, in milliseconds.
        /// </summary>
        private int lastActiveTime;
        /// <summary>
        /// Set while the popup handlers run, so further idle events do not start a second popup.
        /// </summary>
        private bool warningPopupIsActive;

        internal ApplicationIdleService(IApplicationSettings applicationSettings)
        {
            // Hours from the settings minus the popup lead. For example, 2 hours minus 5 minutes
            // gives 1 hour 55 minutes, or 6,900,000 ms.
            this.timeoutToWarning = TimeSpan.FromHours(applicationSettings.GetIdleTimeoutHours())
                .Subtract(applicationSettings.GetIdleWarningPopupTime());
            this.logResets = applicationSettings.GetIdleLogReset();
            this.Reset();
        }

        void IApplicationIdleService.Setup()
        {
            Application.AddMessageFilter(this);
            Application.Idle += this.ApplicationIdle;
        }

        void IApplicationIdleService.Cleanup()
        {
            Application.Idle -= this.ApplicationIdle;
            Application.RemoveMessageFilter(this);
        }

        void IApplicationIdleService.Attach(IPanelExplorer panelExplorer)
        {
            this.OnWarningPopup += panelExplorer.IdleDetector_OnWarningPopup;
        }

        void IApplicationIdleService.Detach(IPanelExplorer panelExplorer)
        {
            this.OnWarningPopup -= panelExplorer.IdleDetector_OnWarningPopup;
        }

        void IIdleDetector.Reset()
        {
            this.Reset();
        }

        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            var messageId = m.Msg;
            // Messages outside this range pass through without being examined.
            if ((messageId < WM_MINIMUM) || (messageId > WM_MAXIMUM))
            {
                return false;
            }

            switch (messageId)
            {
                case WM_KEYDOWN:
                case WM_LBUTTONDOWN:
                case WM_MBUTTONDOWN:
                case WM_RBUTTONDOWN:
                case WM_XBUTTONDOWN:
                case WM_MOUSEWHEEL:
                case WM_MOUSEHWHEEL:
                case WM_NCLBUTTONDOWN:
                case WM_NCRBUTTONDOWN:
                case WM_NCMBUTTONDOWN:
                case WM_NCXBUTTONDOWN:
                case WM_SIZING:
                case WM_MOVING:
                case WM_ENTERSIZEMOVE:
                case WM_EXITSIZEMOVE:
                case WM_DROPFILES:
                case WM_HOTKEY:
                    // With reset logging on, the message and the tick count at its arrival are
                    // queued for writing on a thread pool thread, which keeps file access off the
                    // UI thread.
                    if (this.logResets)
                    {
                        ThreadPool.QueueUserWorkItem(LogResetReason, new Tuple<bool, int, Message>(true, Environment.TickCount, m));
                    }

                    this.Reset();
                    break;

                // Frequent messages that arrive without user action; they neither reset the timer
                // nor get logged.
                case WM_NCMOUSEMOVE:
                case WM_MOUSEMOVE:
                case WM_NCMOUSELEAVE:
                case WM_MOUSELEAVE:
                case WM_MOUSEHOOVER:
                case WM_PAINT:
                case WM_TIMER:
                case WM_TIMECHANGE:
                case WM_0118:
                    break;

                // Any other message leaves the timer running. With logging on, it is written to
                // the second log file.
                default:
                    if (this.logResets)
                    {
                        ThreadPool.QueueUserWorkItem(LogResetReason, new Tuple<bool, int, Message>(false, Environment.TickCount, m));
                    }
                    break;
            }

            // Returning false lets every message reach its window; the filter only observes.
            return false;
        }

        /// <summary>
        /// Item1 chooses the log file (true for messages that reset the timer), Item2 is the tick
        /// count when the message arrived, and Item3 is the message itself. Any failure is
        /// swallowed, so logging cannot disturb the application.
        /// </summary>
        private static void LogResetReason(object state)
        {
            try
            {
                var data = (Tuple<bool, int, Message>)state;

                var dataFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    data.Item1 ? "MINETECIdleReset.log" : "MINETECIdleTodo.log");

                {
                    var when = DateTime.Now;
                    // Item2 minus the current tick count is negative, so this moves the time back
                    // to when the message was seen. For a message queued 15 ms earlier, the logged
                    // time is now minus 15 ms.
                    when = when.AddMilliseconds(data.Item2 - Environment.TickCount);
                    var dateTime = when.ToString("O");

                    var message = data.Item3;
                    File.AppendAllText(dataFile, String.Format("{0}\t msg={1:X4}\thwnd={2:X8}\twparam={3:X8}\tlparam={4:X8}{5}",
                        dateTime, message.Msg, message.HWnd, message.WParam, message.LParam, Environment.NewLine));
                }
            }
            catch (Exception)
            {
            }
        }

        private void Reset()
        {
            this.lastActiveTime = Environment.TickCount;
        }

        private void ApplicationIdle(object sender, EventArgs e)
        {
            if (this.warningPopupIsActive)
            {
                return;
            }

            // For example, with a 6,900,000 ms threshold and 7,000,000 ms since the last reset,
            // the comparison is positive and the popup starts.
            if (TimeSpan.FromMilliseconds(Environment.TickCount - this.lastActiveTime).CompareTo(this.timeoutToWarning) < 0)
            {
                return;
            }

            this.warningPopupIsActive = true;

            // Handlers run off the UI thread. The flag is cleared in ShowPopup when they return or
            // throw.
            ThreadPool.QueueUserWorkItem(this.ShowPopup);
        }

        private void ShowPopup(object unused)
        {
            try
            {
                this.OnWarningPopup.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared even after a failure, so a later idle event can show the popup again.
                this.warningPopupIsActive = false;
            }
        }
    }
}
