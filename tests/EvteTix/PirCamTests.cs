using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvteTix.CommandControl;
using EvteTix.CommandControl.PirCam;
using EvteTix.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// The PIR camera window the router opens for PIR camera command 1 (011 PirCamDlg, joined from
    /// IXRIREL 044), driven as the router drives it.
    /// </summary>
    public sealed class PirCamTests : IUdFailureLog, IUdContext, IUdContextInfo
    {
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
        int IUdContextInfo.DeviceIdentifier => 7;
        string IUdContextInfo.GetDeviceDescription(bool full) => "panel 7";
        object IServiceProvider.GetService(Type serviceType) => serviceType == typeof(IUdContextInfo) ? this : null;

        /// <summary>
        /// A state report asks the host for the camera boards (GetPEPs); the boards and cameras the
        /// host sends back fill the window (the board marker is a hidden string, StringResolver
        /// -1378811322, IXRIREL's number kept); closing the window tells the host.
        /// </summary>
        [Fact]
        public void PirCamWindowAsksForTheBoardsListsThemAndReportsItsClose()
        {
            var sent = new List<EventUdDevicePerformOperationParameters>();
            using (var dialog = new PirCamDlg(this, null))
            {
                ICommandExecutor window = dialog;
                window.Execute(this, (int)ATSDevices.PIRCam, 1, (s, e) => sent.Add(e));
                dialog.Show();

                window.Execute(2);
                window.Execute(3, new object[] { "#-1378811322", 1, "Hall", 10, "Door cam", "#-1378811322", 2, "Yard" });
                dialog.Close();
            }

            Assert.Equal(new[] { 3, (int)ServiceActions.Close }, sent.Select(e => e.ActionType).ToArray());
            Assert.All(sent, e => Assert.Equal(7, e.DeviceIdentifier));
        }
    }
}
