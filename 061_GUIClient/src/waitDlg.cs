/*
 * Shows a wait dialog on its own background STA thread and closes it on request. Start reserves
 * the slot under the lock with a pending flag and then starts a thread. That thread builds and
 * shows the dialog only if the flag is still set. Stop clears the flag and detaches the dialog
 * before closing it.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using UDCable;
using ZalvaRel;

namespace GUIClient
{
    static public class waitDlg
    {
        static ConnectingToService m_WaitDialog;
        static readonly object m_Lock = new object();
        /// <summary>
        /// True from Start until the thread creates the dialog or Stop cancels it, so a second
        /// Start in that gap starts no extra thread.
        /// </summary>
        static bool m_Pending;

        static void _Start(object ParamObj)
        {
            object[] Params = (object[])ParamObj;
            // Checked again because a Stop, or a Stop and a new Start, may come before the
            // thread runs.
            ConnectingToService dialog = null;
            lock (m_Lock)
            {
                if (m_WaitDialog == null && m_Pending)
                {
                    m_Pending = false;
                    dialog = m_WaitDialog = new ConnectingToService((SynchronizationContext)Params[0],
                                                                    (EventHandler)Params[1],
                                                                    (string)Params[2]);
                }
            }
            // Called after the lock is released, so Stop can still take the lock while the dialog
            // is being shown.
            if (dialog != null) dialog.ShowWaitDialog();
        }

        static public void Start()
        {
            Start(null, null, string.Empty);
        }
        static public void Start(string Message)
        {
            Start(null, null, Message);
        }
        static public void Start(SynchronizationContext Context, EventHandler CancelHandler)
        {
            Start(Context, CancelHandler, string.Empty);
        }
        static public void Start(SynchronizationContext Context, EventHandler CancelHandler, string Message)
        {
            lock (m_Lock)
            {
                // A Start while a dialog is pending or open is ignored, not queued.
                if (m_WaitDialog != null || m_Pending) return;
                m_Pending = true;
            }
            Thread thread = new Thread(_Start);
            thread.IsBackground = true;
            // Windows Forms needs an STA thread, and as a background thread it does not keep the
            // process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start(new object[] { Context, CancelHandler, Message });
        }
        static public void Stop()
        {
            ConnectingToService dialog;
            lock (m_Lock)
            {
                // Clearing the flag makes a thread that has not yet run create nothing.
                m_Pending = false;
                dialog = m_WaitDialog;
                m_WaitDialog = null;
            }
            if (dialog == null) return;
            dialog.CloseWaitDialog();
        }
        static public void SetMessage(string Message)
        {
            if (m_WaitDialog != null)
            {
                m_WaitDialog.SetWaitMessage(Message);
            }
        }
    }
}
