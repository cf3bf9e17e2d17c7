using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Classic.CommandControl;
using Classic.Utilities;
using Classic.Utilities.Common;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using Xunit;
using ConfigResources = Classic.Config.Resources;
using CommandControlView = Classic.CommandControl.CommandControl;

namespace Classic.Tests
{
    /// <summary>
    /// Classic's walk test as command and control runs it: the view's walk-test command (device kind Transit,
    /// command 10: the user walk test) reaches the command and control controller (024 CommandControlController, as
    /// the device hands on the view's operations), which starts the walk-test controller on the panel's walk-test
    /// control; the controller's view changes reach the view (024 CommandControl, as the host hands on the device's
    /// view changes, on the view's thread), whose router opens the walk-test form (WalkTestForm) and hands it the replies.
    /// The controller is built past its own stop (the control definition's hidden XPath, DeviceJobTests), the view
    /// past its hidden resource name, with its router initialized as InitControl does at its end; the panel's
    /// walk-test control is scripted here (026's PanelControl names its panel messages by hidden strings).
    /// </summary>
    // A modal dialog disables every open form under Mono, so the other class's clicks would be lost: not in parallel.
    [Collection("Classic dialogs")]
    public sealed class WalkTestTests
    {
        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;
            public void Write(string message) { }
        }

        /// <summary>
        /// A panel whose walk-test control has areas 1 and 2, zones 3 and 4 in area 1 and zone 5 in area 2, and reports
        /// the walk-test states given (state, zone), the last one repeating.
        /// </summary>
        private sealed class ScriptedPanel : IPanelConnection, IControlWalkTest
        {
            public readonly List<string> Calls = new List<string>();
            public int[] ControlAreas;
            public bool Released;
            public bool Failed;
            private readonly Queue<int[]> walk;
            private int[] current = { 0, 0 };

            public ScriptedPanel(params int[][] walk)
            {
                this.walk = new Queue<int[]>(walk);
            }

            private void Call(string call)
            {
                lock (Calls) Calls.Add(call);
            }

            public T BeginControl<T>(params int[] areas) where T : IPanelControl
            {
                ControlAreas = areas;
                return (T)(object)this;
            }

            public IList<object> GetAreas(int starting, int ending) => starting == 1 ? new List<object> { 1, 2 } : new List<object>();

            public Dictionary<object, IList<int>> GetZones(int areaIndex, SetOperation walkTestType, int starting, int ending, int maxAreaCount)
            {
                Call("GetZones " + areaIndex + " " + walkTestType + " " + starting);
                return starting == 1
                    ? new Dictionary<object, IList<int>> { { 3, new[] { 1 } }, { 4, new[] { 1 } }, { 5, new[] { 2 } } }
                    : new Dictionary<object, IList<int>>();
            }

            public void StartUserWalkTest(object[] areasToTest) => Call("StartUserWalkTest " + string.Join(",", areasToTest));
            public void CancelUserWalkTest() => Call("CancelUserWalkTest");
            public void StartEngWalkTest(object[] areasToTest) => Call("StartEngWalkTest " + string.Join(",", areasToTest));
            public void CancelEngWalkTest() => Call("CancelEngWalkTest");
            public object[] GetAreasArmedStatuses() => Enumerable.Repeat((object)false, 16).ToArray();

            public int GetWalkTestStatus()
            {
                lock (walk)
                {
                    if (walk.Count > 0)
                        current = walk.Dequeue();
                    return current[0];
                }
            }

            public int GetEventSourceZone() => current[1];
            public bool GetWalkTestFailed() => Failed;
            public void ResetWalkTestFailed() => Call("ResetWalkTestFailed");
            public bool GetEnabledLiveLog() => true;
            public void Dispose() => Released = true;

            public IFlagsUpdater CreateFlagsUpdater() => null;
            public void PerformOperation(ATSDevices deviceType, int commandId, int[] deviceList, Action<int, string> info, Action<Exception> warn, object[] args) { }
            public bool PerformSetOperation(SetOperation operation, object value) => false;
            public object PerformGetOperation(GetOperation operation) => null;
            public void AddLiveEventListener(ILiveEventListener liveEvent) { }
            public void SetLiveEventLog(bool enabled) { }
        }

        /// <summary>
        /// Answers the view's and the form's texts past their hidden resource name (Resources2's resource name is hidden:
        /// StringResources 492849204): a blank icon, and each text's name.
        /// </summary>
        internal sealed class NamedTexts : ResourceManager
        {
            public override object GetObject(string name, CultureInfo culture) => SystemIcons.Application;
            public override string GetString(string name, CultureInfo culture) => name;
        }

        private static class SystemIcons
        {
            public static readonly System.Drawing.Icon Application = System.Drawing.SystemIcons.Application;
        }

        /// <summary>
        /// The command and control controller past its hidden stop, on the panel, with the view's operations and the
        /// view changes wired as the device and the host wire them.
        /// </summary>
        private static CommandControlController StartCommandAndControl(IPanelConnection panel, CommandControlView view, List<EventUdDeviceControlViewChangedParameters> changes)
        {
            var controller = (CommandControlController)FormatterServices.GetUninitializedObject(typeof(CommandControlController));
            typeof(CommandControlController).GetField("panelConnection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, panel);
            typeof(CommandControlController).GetField("deviceIdentifier", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, 7);
            controller.DeviceControlViewActionCallback = (sender, e) =>
            {
                lock (changes) changes.Add(e);
                view.BeginInvoke(new Action(() => view.UpdateState(sender, e)));
            };
            view.PerformOperationHandler = (sender, e) => controller.PerformOperation(e.DeviceType, e.CommandId, e.DeviceList, e.ActionType, e.Args);
            IntPtr handle = view.Handle;
            ((ViewRouter)typeof(CommandControlView).GetField("viewRouter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view)).Initialize(view.PerformOperationHandler);
            return controller;
        }

        /// <summary>
        /// The view's user walk test on areas 1 and 2 (its command, as the device hands it to command and control)
        /// opens the panel's walk-test control on them and asks the view to open the walk-test form (Transit,
        /// command 10). The view, and the form its router would open, stop at their hidden resource name (Resources2,
        /// StringResources 492849204).
        /// </summary>
        [Fact]
        public void TheWalkTestOpensThePanelControlAndItsViewStopsAtTheHiddenResourceName()
        {
            var panel = new ScriptedPanel();
            var changes = new List<EventUdDeviceControlViewChangedParameters>();
            var controller = (CommandControlController)FormatterServices.GetUninitializedObject(typeof(CommandControlController));
            typeof(CommandControlController).GetField("panelConnection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, panel);
            typeof(CommandControlController).GetField("deviceIdentifier", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, 7);
            controller.DeviceControlViewActionCallback = (sender, e) => changes.Add(e);

            controller.PerformOperation((int)ATSDevices.Transit, 10, new[] { 1, 2 }, 0);

            Assert.Equal(new[] { 1, 2 }, panel.ControlAreas);
            EventUdDeviceControlViewChangedParameters open = changes.Single();
            Assert.Equal(new[] { (int)ATSDevices.Transit, 10, 7 }, new[] { open.DeviceType, open.CommandIdentifier, open.DeviceIdentifier });
            Assert.Equal(ControlViewAction.Operation, open.ViewAction);
            Assert.Throws<MissingManifestResourceException>(() => new CommandControlView(new NoLog(), null, permission => true));
            Assert.Throws<MissingManifestResourceException>(() => new WalkTestForm(SetOperation.Setup));
        }

        /// <summary>
        /// Past the hidden resource name of the view's and the form's texts: the form lists the panel's areas, checking area 1 lists its zones (asked for the
        /// form's own walk-test kind), Start starts the user walk test on area 1 when no area is armed, the panel's
        /// reports of zones 3 and 4 walked mark them and bring the progress to 100 % and the completed text; closing the
        /// form cancels the test on the panel, releases the panel's control and closes the form.
        /// </summary>
        [Fact]
        public void TheUserWalkTestRunsInItsFormToItsResult()
        {
            var panel = new ScriptedPanel(new[] { 1, 3 }, new[] { 1, 4 }, new[] { 4, 4 });
            var changes = new List<EventUdDeviceControlViewChangedParameters>();
            FieldInfo texts = typeof(Resources2).GetField("ResMgr", BindingFlags.Static | BindingFlags.NonPublic);
            texts.SetValue(null, new NamedTexts());
            try
            {
                using (var view = new CommandControlView(new NoLog(), null, permission => true))
                using (var script = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    CommandControlController controller = StartCommandAndControl(panel, view, changes);
                    int step = 0;
                    string result = null, zones = null;
                    int progress = -1;
                    WalkTestForm form = null;
                    var clock = Stopwatch.StartNew();
                    script.Tick += (sender, e) =>
                    {
                        form = form ?? Application.OpenForms.OfType<WalkTestForm>().FirstOrDefault();
                        if (form == null)
                            return;
                        // The form is modal: a walk test that doesn't end is closed here, so that the test ends.
                        if (clock.Elapsed > TimeSpan.FromSeconds(30))
                        {
                            form.Close();
                            return;
                        }
                        ListView areas = Field<ListView>(form, "Lsv2"), walked = Field<ListView>(form, "Lsv1");
                        if (step == 0 && areas.Items.Count == 2)
                        {
                            step = 1;
                            areas.Items.Cast<ListViewItem>().Single(item => (int)item.Tag == 1).Checked = true;
                        }
                        else if (step == 1 && walked.Items.Count == 2)
                        {
                            step = 2;
                            Field<Button>(form, "BtnStart").PerformClick();
                        }
                        else if (step == 2 && Field<Button>(form, "BtnStart").Enabled && Field<ProgressBar>(form, "PrgTest").Value == 100)
                        {
                            step = 3;
                            progress = Field<ProgressBar>(form, "PrgTest").Value;
                            result = Field<Label>(form, "LblWt").Text;
                            zones = string.Join("|", walked.Items.Cast<ListViewItem>().Select(item => item.Text));
                            Field<Button>(form, "BtnStop").PerformClick();
                        }
                    };
                    script.Start();

                    controller.PerformOperation((int)ATSDevices.Transit, 10, new[] { 1, 2 }, 0);
                    while ((form == null || form.Visible) && clock.Elapsed < TimeSpan.FromSeconds(35))
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }

                    Assert.Equal(3, step);
                    Assert.Equal(100, progress);
                    Assert.Equal(Classic.Config.CultureResources.GetString(ConfigResources.FrmWta000), result);
                    Assert.Equal("FrmWta008 3 FrmWt012|FrmWta008 4 FrmWt012", zones);
                    Assert.False(form.Visible);
                    Assert.True(panel.Released);
                    Assert.Equal(new[] { "GetZones 1 Setup 1", "GetZones 1 Setup 6", "StartUserWalkTest 1", "ResetWalkTestFailed", "CancelUserWalkTest", "ResetWalkTestFailed" }, panel.Calls);
                }
            }
            finally
            {
                texts.SetValue(null, null);
            }
        }

        /// <summary>
        /// Command and control stopping while a user walk test polls the panel (started on area 1 of zones 3 and 4)
        /// ends the walk test: the view is told to close it (status 8) and its poll stops with it, so no poll reads
        /// the released panel control.
        /// </summary>
        [Fact]
        public void StoppingCommandAndControlEndsTheWalkTestsPoll()
        {
            var panel = new ScriptedPanel(new[] { 1, 3 });
            var changes = new List<EventUdDeviceControlViewChangedParameters>();
            var controller = (CommandControlController)FormatterServices.GetUninitializedObject(typeof(CommandControlController));
            typeof(CommandControlController).GetField("panelConnection", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, panel);
            controller.DeviceControlViewActionCallback = (sender, e) => { lock (changes) changes.Add(e); };
            controller.PerformOperation((int)ATSDevices.Transit, 10, new[] { 1 }, 0);
            controller.PerformOperation((int)ATSDevices.Transit, 10, null, (int)WalkTestAction.UserStart, new object[] { 1 }, new object[] { 3, 4 });
            Thread.Sleep(300);

            ((ZalvaRel.Configuration.ICommandController)controller).Stop();
            int reported;
            lock (changes) reported = changes.Count;
            Thread.Sleep(300);

            Assert.True(panel.Released);
            lock (changes)
            {
                Assert.Equal(reported, changes.Count);
                Assert.Equal(8, changes.Last().ObjectValue[0]);
            }
        }

        private static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }
}
