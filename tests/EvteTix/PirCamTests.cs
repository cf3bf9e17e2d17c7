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
    public sealed class PirCamTests : IUdFailureLog, IUdContext, IUdContextInfo
    {
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
        int IUdContextInfo.DeviceIdentifier => 7;
        string IUdContextInfo.GetDeviceDescription(bool full) => "panel 7";
        object IServiceProvider.GetService(Type serviceType) => serviceType == typeof(IUdContextInfo) ? this : null;

        /// <summary>
        /// The camera operation starts the camera control; its first state report makes the window
        /// ask for the camera boards (GetPEPs), which the controller reads from the panel's camera
        /// and the window lists; closing the window releases the camera control. (The view can't be
        /// built here, its layout resources are hidden: the router gets it with only its context,
        /// and its window for PIR camera command 1 is the dialog the test shows.)
        /// </summary>
        [Fact]
        public void PirCamWindowAsksTheCameraForItsBoardsListsThemAndReportsItsClose()
        {
            var panel = new OutputTestTests.GrantingPanel();
            var router = new DeviceControlRouter(this);
            var view = (CommandControlView)FormatterServices.GetUninitializedObject(typeof(CommandControlView));
            GC.SuppressFinalize(view);
            typeof(CommandControlView).GetField("optionalContext", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, this);
            CommandControlController controller = OutputTestTests.Controller(this, panel, (s, e) => router.HandleViewChanged(view, e));
            router.Initialize((s, e) => { }, (s, e) => controller.PerformOperation((ATSDevices)e.DeviceType, e.CommandId, e.DeviceList, panel, (ServiceActions)e.ActionType, e.Args), new List<KeyValuePair<short, string>>());

            string[] listed;
            using (var dialog = new PirCamDlg(this, null))
            {
                var windows = (System.Collections.IDictionary)typeof(DeviceControlRouter).GetField("factories", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(router);
                windows[new KeyValuePair<ATSDevices, int>(ATSDevices.PIRCam, 1)] = new Func<ICommandExecutor>(() => dialog);
                dialog.Show();

                controller.PerformOperation(ATSDevices.PIRCam, 1, new int[0], panel, ServiceActions.None, null);
                Func<string[]> items = () => dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<ListBox>()).SelectMany(list => list.Items.Cast<object>()).Select(item => item.ToString()).OrderBy(item => item).ToArray();
                for (int i = 0; i < 200 && items().Length < 2; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }

                listed = items();
                dialog.Close();
            }

            Assert.Equal(new[] { "Door cam", "Hall" }, listed);
            Assert.Equal(new[] { "begin IControlCamera", "boards", "cameras 1", "released" }, panel.Calls);
        }
    }
}
