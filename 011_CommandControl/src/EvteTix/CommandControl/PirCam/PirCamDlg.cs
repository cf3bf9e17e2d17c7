using System;
using EvteTix.Utilities;
using UdPluginApi.Utilities;

namespace EvteTix.CommandControl.PirCam
{
    /// <summary>
    /// The PIR camera window. The picture viewer of the other families (PirCamView, picture cache,
    /// view binder) is not in this family's tree, so it lists what the camera sends.
    /// </summary>
    internal sealed class PirCamDlg : DeviceControlForm
    {
        private readonly IUdFailureLog logger;
        private readonly Func<DateTime, DateTime> toLocalTime;

        internal PirCamDlg(IUdFailureLog logger, Func<DateTime, DateTime> toLocalTime)
            : base(ATSDevices.PIRCam.ToString())
        {
            this.logger = logger;
            this.toLocalTime = toLocalTime;
        }
    }
}
