using System;
using System.Windows.Forms;

internal static partial class WindowMessaging
{
    /// <summary>
    /// EM_SETCUEBANNER: the grey hint text of an edit box, also shown while it has focus (wParam 1).
    /// </summary>
    private const int EditSetCueBanner = 0x1501;

    /// <summary>
    /// CB_SETCUEBANNER: the grey hint text of a combo box.
    /// </summary>
    private const int ComboSetCueBanner = 0x1703;

    private sealed partial class SendMessageState
    {
        public void OnEvent(object sender, EventArgs e)
        {
            SendMessage(((Control)sender).Handle, EditSetCueBanner, 1, Message);
        }
    }

    private sealed partial class PostMessageState
    {
        public void OnEvent(object sender, EventArgs e)
        {
            SendMessage(((Control)sender).Handle, ComboSetCueBanner, 0, Message);
        }
    }
}
