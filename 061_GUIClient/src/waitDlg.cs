using System;
using System.Windows.Forms;
using System.Threading;
using UDCable;
using ZalvaRel;

namespace GUIClient
{
    /// <summary>
    /// Shows at most one wait notice at a time, each on its own STA background thread, so it stays
    /// responsive while the calling thread is busy connecting.
    /// </summary>
    static public class waitDlg
    {
        static ConnectingToService m_WaitDialog;

        static void _Start(object ParamObj)
        {
            object[] Params = (object[])ParamObj;
            // Checked again because Start only tests the field before the thread runs, so two
            // quick calls could both get here.
            if (m_WaitDialog == null)
            {
                m_WaitDialog = new ConnectingToService((SynchronizationContext)Params[0],
                                                       (EventHandler)Params[1],
                                                       (string)Params[2]);
                m_WaitDialog.ShowWaitDialog();
            }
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
            if (m_WaitDialog != null) return;
            Thread thread = new Thread(_Start);
            // A background thread does not keep the process alive if the notice is never closed.
            thread.IsBackground = true;
            // Windows Forms needs a single-threaded apartment to run the dialog's message loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start(new object[] { Context, CancelHandler, Message });
        }
        static public void Stop()
        {
            if (m_WaitDialog == null) return;
            m_WaitDialog.CloseWaitDialog();
            // Clearing the field lets a later Start show a new notice.
            m_WaitDialog = null;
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
