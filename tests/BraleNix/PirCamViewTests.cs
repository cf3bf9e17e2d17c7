extern alias BraleNixParts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BraleNixParts::BraleNix.CommandControl;
using BraleNixParts::BraleNix.CommandControl.PirCam;
using global::BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    // BraleNix's global-namespace types, by the assemblies' alias (other families' of the same names are visible too).
    using ControlViewRouter = BraleNixParts::ControlViewRouter;
    using ColumnSettings = BraleNixParts::ColumnSettings;
    using DeviceOperation = BraleNixParts::DeviceOperation;
    using PirCamCommand = BraleNixParts::PirCamCommand;

    /// <summary>
    /// The PIR camera window the router registers for the camera control's command 1 (PirCamDlg, joined from IXRIREL)
    /// as the camera handler (PirCamCommandHandler) talks to it.
    /// </summary>
    public sealed class PirCamViewTests : IUdFailureLog
    {
        public bool LogOn => false;

        public void Write(string message)
        {
        }

        private static string[] Items(PirCamDlg dialog, string list)
        {
            object view = typeof(PirCamDlg).GetField("pirCameraView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
            var box = (ListBox)view.GetType().GetField(list, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            return box.Items.Cast<object>().Select(item => item.ToString()).ToArray();
        }

        /// <summary>
        /// Each view the router registers (its CreateViews, without the #if it stood under) is made on the first change
        /// for its device and command and closed on the host's HiddenView, none is logged as a change with no view.
        /// </summary>
        [Fact]
        public void RouterMakesAndClosesEachRegisteredView()
        {
            var log = new List<string>();
            var router = new ControlViewRouter(this, null);
            router.Initialize((sender, e) => log.Add(e.Message), null, new KeyValuePair<short, string>[0]);
            var views = new[]
            {
                (ATSDevices.Panel, 1), (ATSDevices.Panel, 2), (ATSDevices.Panel, 3), (ATSDevices.Panel, 4), (ATSDevices.Panel, 11),
                (ATSDevices.AsyncControl, 6), (ATSDevices.AsyncControl, 7), (ATSDevices.AsyncControl, 8),
                (ATSDevices.CameraControl, 1), (ATSDevices.CameraControl, 2),
                (ATSDevices.TypeConfiguration, 1), (ATSDevices.TypeConfiguration, 2), (ATSDevices.TypeConfiguration, 5),
            };

            foreach (var (device, command) in views)
            {
                router.HandleViewChanged(null, new EventUdDeviceControlViewChangedParameters(7, (int)device, command, ControlViewAction.HiddenView));
            }

            Assert.Equal(Enumerable.Repeat("MessageViewChangedHiddenView", views.Length), log);
        }

        /// <summary>
        /// When the handler reports its state the window asks for the camera groups (the handler's GetPEPs); the
        /// handler's reply, each group after the "0" marker it writes, then its cameras, fills the window's group and
        /// camera lists.
        /// </summary>
        [Fact]
        public void StateReportAsksForTheGroupsAndTheirReplyFillsTheLists()
        {
            var sent = new List<int>();
            using (var dialog = new PirCamDlg(this, null))
            {
                ColumnSettings view = dialog;
                view.Data = new DeviceOperation(7, (int)ATSDevices.CameraControl, 1, (sender, e) => sent.Add(e.ActionType));
                dialog.Show();

                view.UpdateObjectIdentifier((int)PirCamCommand.Enabled);
                view.UpdateFailureData((int)PirCamCommand.GetPEPs, new object[] { "0", 1, "Hall", 10, "Door camera", 11, "Yard camera", "0", 2, "Garage" });

                Assert.Equal(new[] { (int)PirCamCommand.GetPEPs }, sent.ToArray());
                Assert.Equal(new[] { "Hall", "Garage" }, Items(dialog, "pebList"));
                Assert.Equal(new[] { "Door camera", "Yard camera" }, Items(dialog, "cameraList"));
            }
        }
    }
}
