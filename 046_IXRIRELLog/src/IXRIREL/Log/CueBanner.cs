using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IXRIREL.Log
{
    /// <summary>
    /// Grey hint text shown in an empty box (Win32 cue banner), set when the box's handle is
    /// created. Where user32 is not there (Mono on Linux) the box simply shows no hint.
    /// </summary>
    internal static class CueBanner
    {
        private const int EM_SETCUEBANNER = 0x1501;
        private const int CB_SETCUEBANNER = 0x1703;

        internal static EventHandler ForTextBox(string text)
        {
            return (sender, e) => Send((Control)sender, EM_SETCUEBANNER, text);
        }

        internal static EventHandler ForComboBox(string text)
        {
            return (sender, e) => Send((Control)sender, CB_SETCUEBANNER, text);
        }

        private static void Send(Control control, int message, string text)
        {
            try
            {
                SendMessage(control.Handle, message, IntPtr.Zero, text);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);
    }
}
