extern alias BraleNixParts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using BraleNixParts::BraleNix.CommandControl;
using global::BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    // BraleNix's global-namespace types, by the assemblies' alias (other families' of the same names are visible too).
    using ControlViewRouter = BraleNixParts::ControlViewRouter;
    using AreaCommandControl = BraleNixParts::AreaCommandControl;
    using IDeviceControl = BraleNixParts::IDeviceControl;
    using ReportExporter = BraleNixParts::ReportExporter;
    using RunMode = BraleNixParts::RunMode;

    /// <summary>
    /// BraleNix's command and control (003) as the device class (009) uses it.
    /// </summary>
    public sealed class CommandControlTests : IUdDbConnectionFactory, IUdFailureLog
    {
        private readonly List<string> log = new List<string>();

        public bool LogOn => false;

        public void Write(string message)
        {
        }

        public System.Data.IDbConnection CreateConnection()
        {
            throw new InvalidOperationException("no database is read before the stop");
        }

        /// <summary>
        /// The command and control view (the panel's command) and the controller the device class
        /// starts the live session with (which builds a view to load the status devices) stop in
        /// the view's form layout: the help provider's settings are read from the form's resources
        /// by hidden keys (ResourceStrings 366783552, 366783501), and the form's .resx is not in the
        /// tree, so the navigator unboxes null. The panel's row and its control definition
        /// (Versions.xml) would come next.
        /// </summary>
        [Fact]
        public void ViewAndControllerStopAtTheFormsHiddenResourceKeys()
        {
            Exception view = Record.Exception(() => new CommandControlView(this, null, this, 7, permission => true, null).Dispose());
            Exception controller = Record.Exception(() => new CommandControlController(this, null, 7, this));

            Assert.IsType<NullReferenceException>(view);
            Assert.Contains("CommandControlView.InitializeComponent", view.StackTrace);
            Assert.IsType<NullReferenceException>(controller);
            Assert.Contains("LoadDeviceStatusList", controller.StackTrace);
        }

        /// <summary>
        /// The view passes the host's view changes to its router: a change for a device and command
        /// with a view reaches that view (the area list, closed here), one with no view is logged
        /// and dropped.
        /// </summary>
        [Fact]
        public void RouterPassesChangesToTheRegisteredViewAndLogsAnUnknownOne()
        {
            var router = new ControlViewRouter(this, null);
            router.Initialize((sender, e) => log.Add(e.Message), null, new[] { new KeyValuePair<short, string>(1, "Area 1") });

            router.HandleViewChanged(null, new EventUdDeviceControlViewChangedParameters(7, (int)ATSDevices.CommandList, 1, ControlViewAction.HiddenView));
            router.HandleViewChanged(null, new EventUdDeviceControlViewChangedParameters(7, (int)ATSDevices.CommandList, 99, ControlViewAction.HiddenView));

            Assert.Equal(new[] { "MessageViewChangedHiddenView", "ViewFactoryNotFoundFormat" }, log);
        }

        /// <summary>
        /// The unset lists the panel's events to confirm (one here); the view's Confirm confirms them on a
        /// worker, and the view is told the control runs while the worker confirms.
        /// </summary>
        [Fact]
        public void ConfirmingTheUnsetsEventsReportsTheControlRunning()
        {
            var panel = new UnsetPanel();
            var runModes = new List<int>();
            var control = (IDeviceControl)new AreaCommandControl(this, panel, 7, new[] { 1 }, null, (sender, e) =>
            {
                if (e.ViewAction == ControlViewAction.SelectedIndicators)
                    lock (runModes) runModes.Add((int)e.ObjectValue[0]);
            }, null);
            try
            {
                control.Start();
                DateTime end = DateTime.UtcNow.AddSeconds(10);
                while (!RunModes(runModes).Contains((int)RunMode.Running) && DateTime.UtcNow < end)
                    Thread.Sleep(20);

                control.ExecuteServiceAction(ServiceActions.Confirm, null);

                Assert.True(panel.Confirming.Wait(10000));
                Assert.Equal((int)RunMode.Running, RunModes(runModes).Last());
            }
            finally
            {
                panel.Release.Set();
                control.Stop();
            }
        }

        /// <summary>
        /// A diagnostics report the panel's diagnostics control writes reaches the file handler when the
        /// pass completes, as the XML written.
        /// </summary>
        [Fact]
        public void DiagnosticsReportReachesTheFileHandlerWhenThePassCompletes()
        {
            var files = new List<EventUdFileParameters>();

            ReportExporter.RunDiagnosticsReport(new DiagnosticsPass(), this, DiagnosticsReportType.Devices, (sender, e) => files.Add(e), 7, "Devices");

            EventUdFileParameters file = Assert.Single(files);
            Assert.Equal(UdPluginApi.DocumentType.DeviceReport, file.DocumentType);
            Assert.Equal("device", XDocument.Load(new MemoryStream(file.Content)).Root.Elements().Single().Name.LocalName);
        }

        private static int[] RunModes(List<int> runModes)
        {
            lock (runModes)
                return runModes.ToArray();
        }

        /// <summary>
        /// A panel whose unset control lists one event to confirm (3) and holds its confirmation until released.
        /// </summary>
        private sealed class UnsetPanel : IActiveSystemControl, IControlUnsetArea
        {
            internal readonly ManualResetEventSlim Confirming = new ManualResetEventSlim();
            internal readonly ManualResetEventSlim Release = new ManualResetEventSlim();

            public event Action ConnectionLost { add { } remove { } }
            public bool IsActive => true;
            public T BeginControl<T>(params int[] areas) where T : UdPluginApi.Controls.IPanelControl => (T)(object)this;
            public T BeginControl<T>(params string[] privileges) where T : UdPluginApi.Controls.IPanelControl => (T)(object)this;
            public ControlState Status() => ControlState.Deactivated;
            public bool UnsetAreas() => true;
            public ControlAreaAlarm GetEvent(bool getFirst) => getFirst ? new ControlAreaAlarm(new ControlAreaAlarm.Kind(default, default, 1), new ControlAreaAlarm.Details(3, new[] { 1 }, default)) : null;

            public bool ConfirmEvent(short eventId)
            {
                Confirming.Set();
                Release.Wait(10000);
                return true;
            }

            public BitArray GetValidObjects(ATSDevices deviceType) => new BitArray(0);
            public string GetObjectName(ATSDevices deviceType, int index) => string.Empty;
            public void StartCommandAndControl(IPanelStatusObserver observer) { }
            public void StopCommandAndControl() { }
            public void RequestStatus(int deviceType, int[] indexes) { }
            public IDictionary<string, bool> UpdateDeviceStatus(int deviceType, int index) => null;
            public IList<IDictionary<string, bool>> UpdateDeviceStatuses(KeyValuePair<int, int>[] devices) => null;
            public DateTime GetPanelDateTime() => DateTime.Now;
            public void Dispose() { }
        }

        /// <summary>
        /// A diagnostics control whose pass writes one device and completes at once.
        /// </summary>
        private sealed class DiagnosticsPass : IDiagnostics
        {
            public IDisposable StartDiagnostics(DiagnosticsReportType type, XmlWriter report, Action<int> progress, Action<int> completed)
            {
                report.WriteStartElement("devices");
                report.WriteElementString("device", "1");
                report.WriteEndElement();
                completed(0);
                return this;
            }

            public void Dispose() { }
        }
    }
}
