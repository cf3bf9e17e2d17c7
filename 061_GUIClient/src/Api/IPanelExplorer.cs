using System;
using System.Windows.Forms;

namespace GUIClient.Api
{
    /// <summary>
    /// The main window as other parts of the client use it, also as the owner of their dialogs.
    /// </summary>
    internal interface IPanelExplorer : IWin32Window
    {
        event EventHandler<DeviceArrivedEventArgs> DeviceArrived;

        void CallDeviceCommand(int deviceIdentifier, int commandIdentifier, params object[] args);

        void IdleDetector_OnWarningPopup(object sender, EventArgs e);

        void ShowUnhandledException(Exception e, bool isTerminating);
    }
}
