using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using EvteTix.CommandControl;
using EvteTix.CommandControl.PirCam;
using EvteTix.Utilities;
using EvteTix.Utilities.common;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// The PIR camera window the router opens for PIR camera command 1 (011 PirCamDlg, joined from
    /// IXRIREL 044), joined to the controller as the program joins them: the controller's view
    /// changes go to the router, the window's requests to the controller's PerformOperation.
    /// </summary>
    // A modal dialog disables every open form under Mono, so the other class's clicks would be lost: not in parallel.
    [Collection("EvteTix dialogs")]
    public sealed class PirCamTests : IUdFailureLog, IUdContext, IUdContextInfo
    {
        private readonly OutputTestTests.GrantingPanel panel = new OutputTestTests.GrantingPanel();
        private CommandControlController controller;
        private int pictureReports;

        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
        int IUdContextInfo.DeviceIdentifier => 7;
        string IUdContextInfo.GetDeviceDescription(bool full) => "panel 7";
        object IServiceProvider.GetService(Type serviceType) => serviceType == typeof(IUdContextInfo) ? this : null;

        /// <summary>
        /// Shows the window as the router's for PIR camera command 1 and starts the camera operation,
        /// until the window lists the boards and cameras; gives the window's lists. (The view can't be
        /// built here, its layout resources are hidden: the router gets it with only its context, and
        /// its window for PIR camera command 1 is the dialog shown.)
        /// </summary>
        private ListBox[] Open(PirCamDlg dialog)
        {
            var router = new DeviceControlRouter(this);
            var view = (CommandControlView)FormatterServices.GetUninitializedObject(typeof(CommandControlView));
            GC.SuppressFinalize(view);
            typeof(CommandControlView).GetField("optionalContext", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, this);
            controller = OutputTestTests.Controller(this, panel, (s, e) =>
            {
                router.HandleViewChanged(view, e);
                if (e.OperationStep == (int)PirCamCommand.GetPictureList)
                    Interlocked.Increment(ref pictureReports);
            });
            router.Initialize((s, e) => { }, (s, e) => controller.PerformOperation((ATSDevices)e.DeviceType, e.CommandId, e.DeviceList, panel, (ServiceActions)e.ActionType, e.Args), new List<KeyValuePair<short, string>>());
            var windows = (System.Collections.IDictionary)typeof(DeviceControlRouter).GetField("factories", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(router);
            windows[new KeyValuePair<ATSDevices, int>(ATSDevices.PIRCam, 1)] = new Func<ICommandExecutor>(() => dialog);
            dialog.Show();

            controller.PerformOperation(ATSDevices.PIRCam, 1, new int[0], panel, ServiceActions.None, null);
            ListBox[] lists = dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<ListBox>()).ToArray();
            Pump(() => lists.Sum(list => list.Items.Count) >= 2);
            return lists;
        }

        private static void Pump(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The camera operation starts the camera control; its first state report makes the window
        /// ask for the camera boards (GetPEPs), which the controller reads from the panel's camera
        /// and the window lists; closing the window releases the camera control.
        /// </summary>
        [Fact]
        public void PirCamWindowAsksTheCameraForItsBoardsListsThemAndReportsItsClose()
        {
            string[] listed;
            using (var dialog = new PirCamDlg(this, null))
            {
                listed = Open(dialog).SelectMany(list => list.Items.Cast<object>()).Select(item => item.ToString()).OrderBy(item => item).ToArray();
                dialog.Close();
            }

            Assert.Equal(new[] { "Door cam", "Hall" }, listed);
            Assert.Equal(new[] { "begin IControlCamera", "boards", "cameras 1", "released" }, panel.Calls);
        }

        /// <summary>
        /// A camera's pictures (the camera's directory, the window's request 8): each entry the
        /// controller reports is listed in the window once, however often it comes; the entry chosen
        /// there is fetched (the Video button asks for the picture, 5), which reaches the panel's
        /// camera. The fetch's progress window is modal: it is closed once the camera has the request.
        /// </summary>
        [Fact]
        public void APictureEntryFromTheControllerIsListedAndFetched()
        {
            using (var dialog = new PirCamDlg(this, null))
            {
                ListBox[] lists = Open(dialog);
                lists.First(list => list.Items.Cast<object>().Any(item => item.ToString() == "Door cam")).SelectedIndex = 0;
                for (int i = 0; i < 2; i++)
                    controller.PerformOperation(ATSDevices.PIRCam, 1, null, panel, (ServiceActions)PirCamCommand.GetPictureList, new object[] { 1, 10 });

                Pump(() => pictureReports >= 2);
                ListBox pictures = lists.Single(list => list.Items.OfType<PictureData>().Any());
                Assert.Equal(21, pictures.Items.Cast<PictureData>().Single().Id);
                pictures.SelectedIndex = 0;

                var progress = new System.Windows.Forms.Timer { Interval = 50 };
                progress.Tick += (sender, e) =>
                {
                    var shown = typeof(PirCamDlg).GetField("activeDownloadProgressDlg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog) as Form;
                    if (shown != null && shown.Visible && panel.Calls.Contains("picture 10 21"))
                    {
                        progress.Stop();
                        shown.Close();
                    }
                };
                progress.Start();
                dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).SelectMany(c => c.Controls.OfType<Button>()).Single(button => button.Text == "Video").PerformClick();
                Pump(() => !progress.Enabled);
                dialog.Close();
            }

            Assert.Contains("picture 10 21", panel.Calls);
        }
    }
}
