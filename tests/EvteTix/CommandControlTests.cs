using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using EvteTix.CommandControl;
using EvteTix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.Configuration;

namespace Tests.EvteTix
{
    /// <summary>
    /// EvteTix command and control (011): the per-device control windows the view's router opens.
    /// The view itself can't be built here: its layout resources (hidden names) are missing.
    /// </summary>
    // A modal dialog disables every open form under Mono, so the other class's clicks would be lost: not in parallel.
    [Collection("EvteTix dialogs")]
    public sealed class CommandControlTests
    {
        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        private sealed class Context : IUdContext, IUdContextInfo
        {
            public int DeviceIdentifier => 7;

            public string GetDeviceDescription(bool full) => "panel 7";

            public object GetService(Type serviceType) => serviceType == typeof(IUdContextInfo) ? this : null;
        }

        private static EventUdDeviceControlViewChangedParameters Action(ATSDevices device, int command, ControlViewAction action)
        {
            return new EventUdDeviceControlViewChangedParameters(7, (int)device, command, action);
        }

        [Fact]
        public void SensorListWindowActivatedSendsTheHostAnActivateOperation()
        {
            EventUdDevicePerformOperationParameters sent = null;
            var done = new ManualResetEventSlim();
            using (var form = new DeviceListForm())
            {
                ICommandExecutor window = form;
                // What the router does on InitialValues and Enable for PIR camera command 2.
                window.Execute(new Context(), (int)ATSDevices.PIRCam, 2, (s, e) => { sent = e; done.Set(); });
                window.Execute((object)null);

                Assert.True(done.Wait(5000));
            }

            Assert.Equal(7, sent.DeviceIdentifier);
            Assert.Equal((int)ATSDevices.PIRCam, sent.DeviceType);
            Assert.Equal(2, sent.CommandId);
            Assert.Equal((int)ServiceActions.Activate, sent.ActionType);
        }

        /// <summary>
        /// The sensor list window is shown modelessly (the router's owner action); its cancel button
        /// sends the host a Close operation.
        /// </summary>
        [Fact]
        public void SensorListWindowCancelSendsTheHostAClose()
        {
            var sent = new List<int>();
            using (var form = new DeviceListForm())
            {
                ICommandExecutor window = form;
                window.Execute(new Context(), (int)ATSDevices.PIRCam, 2, (s, e) => sent.Add(e.ActionType));
                window.Execute((System.Windows.Forms.IWin32Window)null);

                ((System.Windows.Forms.Button)form.Controls["cancelButton"]).PerformClick();

                Assert.Equal(new[] { (int)ServiceActions.Close }, sent);
            }
        }

        [Fact]
        public void ActionForADeviceWithoutWindowIsLoggedAndSendsNothing()
        {
            var router = new DeviceControlRouter(new NoLog());
            var logged = new List<string>();
            bool sent = false;
            router.Initialize((s, e) => logged.Add(e.Message), (s, e) => sent = true, new List<KeyValuePair<short, string>>());

            router.HandleViewChanged(null, Action(ATSDevices.ZonesDev, 1, ControlViewAction.Enable));

            Assert.False(sent);
            Assert.Contains(logged, m => m.StartsWith("Missing factory entry", StringComparison.Ordinal));
        }

        /// <summary>
        /// The controller's entities definition finds a device type by the name its entry gives
        /// (DgpDev), whichever of the type's two names (DgpDev, Dgp) the runtime prints. (The
        /// definition file can't be parsed here, its query's m prefix is registered nowhere: the
        /// entry is set as ParseDevices makes it.)
        /// </summary>
        [Fact]
        public void EntitiesOfADeviceTypeWithTwoNamesAreFound()
        {
            var entities = (EntitiesDefinition)FormatterServices.GetUninitializedObject(typeof(EntitiesDefinition));
            typeof(EntitiesDefinition).GetField("_devices", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(entities, new[] { new TDeviceData { DeviceName = "DgpDev", TableName = "DGP", MaxRecordsLimit = 16 } });

            entities.GetDeviceInfo(ATSDevices.DgpDev, out string table, out int limit);

            Assert.Equal("DGP 16", table + " " + limit);
        }
    }
}
