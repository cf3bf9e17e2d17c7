using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;

namespace Tests.Zenbeza
{
    /// <summary>
    /// The command and control view as the host joins it to its router: the view (whose designer stops at
    /// its hidden form resource) holds the host's context, its router (ControlHost2 over that context, as the
    /// view's constructor makes it) and its operation handler, which its model set-up hands the router; the
    /// controller's view changes reach it as the client passes them on (UpdateDeviceControlView). A window's
    /// unhandled error goes to the host's handler (061 GuiClientApp's Application.ThreadException), kept here.
    /// </summary>
    internal sealed class JoinedView : IDisposable
    {
        private static readonly Assembly CommandControl = typeof(CommandControlView).Assembly;
        internal readonly CommandControlView View = (CommandControlView)FormatterServices.GetUninitializedObject(typeof(CommandControlView));
        internal readonly List<Exception> Errors = new List<Exception>();
        private readonly object router;

        /// <summary>
        /// The host's context for the device (7): its services are the provider's.
        /// </summary>
        private sealed class HostContext : IUdContext, IUdContextInfo
        {
            private readonly IServiceProvider services;

            internal HostContext(IServiceProvider services) => this.services = services;

            public int DeviceIdentifier => 7;
            public string GetDeviceDescription(bool full) => "device";
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : services.GetService(serviceType);
        }

        internal JoinedView(IServiceProvider services, EventHandler<EventUdDevicePerformOperationParameters> performOperation)
        {
            var context = new HostContext(services);
            Type routerType = CommandControl.GetType("ControlHost2", true);
            router = Activator.CreateInstance(routerType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { context }, null);
            SetField("optionalContext", context);
            SetField("eventRouter", router);
            View.PerformOperationHandler = performOperation;
            routerType.GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(router, new object[] { View.DeviceLogHandler, View.PerformOperationHandler, null });
            System.Windows.Forms.Application.ThreadException += OnThreadException;
        }

        private void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            lock (Errors)
                Errors.Add(e.Exception);
        }

        public void Dispose() => System.Windows.Forms.Application.ThreadException -= OnThreadException;

        private void SetField(string name, object value) =>
            typeof(CommandControlView).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(View, value);

        /// <summary>
        /// The window the router registers for the device type and command.
        /// </summary>
        internal object Window(ZENBEZADevices device, int command) =>
            router.GetType().GetMethod("ResolveControl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(router, new object[] { device, command });

        /// <summary>
        /// The window's operation (IUserEditView.GetOperation), null until it is started.
        /// </summary>
        internal static object Operation(object window) =>
            CommandControl.GetType("IUserEditView", true).GetMethod("GetOperation").Invoke(window, null);

        internal static object Value(object owner, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo property = owner.GetType().GetProperty(name, all);
            return property != null ? property.GetValue(owner) : owner.GetType().GetField(name, all).GetValue(owner);
        }
    }

    /// <summary>
    /// A control the controller starts reports its start to the view, whose router gives the control's window
    /// its context and operation (StartOperation, on the router's Initialize).
    /// </summary>
    public sealed class ControlWindowStartTests : IDisposable, IServiceProvider
    {
        private readonly FailureLog failureLog = new FailureLog();
        private readonly CommandControlControllerTests.Database database = new CommandControlControllerTests.Database();
        private readonly EventHandler<EventUdDevicePerformOperationParameters> performOperation = (sender, e) => { };
        private readonly ZENBEZA.CommandControl.CommandControlController controller;
        private readonly JoinedView joined;

        private sealed class FailureLog : IUdFailureLog
        {
            public bool LogOn => false;
            public void Write(string message) { }
        }

        /// <summary>
        /// A panel control of the interface asked for: each call answers its type's plain value (true for
        /// a command), and its state is Created: an Unknown one ends the started control from the pool thread,
        /// whose error its start returns when that thread runs first.
        /// </summary>
        private sealed class PanelControl : System.Runtime.Remoting.Proxies.RealProxy
        {
            internal PanelControl(Type type) : base(type)
            {
            }

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object value = type == typeof(bool) ? true : type == typeof(ControlState) ? ControlState.Created : type == typeof(string) ? string.Empty : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new System.Runtime.Remoting.Messaging.ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class Panel : IActiveSystemControl
        {
            public bool IsActive => true;
            public void StartCommandAndControl(IPanelStatusObserver observer) { }
            public void StopCommandAndControl() { }
            public T BeginControl<T>(params int[] areas) where T : IPanelControl => (T)new PanelControl(typeof(T)).GetTransparentProxy();
            public T BeginControl<T>(params string[] privileges) where T : IPanelControl => (T)new PanelControl(typeof(T)).GetTransparentProxy();
            public void RequestStatus(int deviceType, int[] indexes) { }
            public IDictionary<string, bool> UpdateDeviceStatus(int deviceType, int index) => null;
            public IList<IDictionary<string, bool>> UpdateDeviceStatuses(KeyValuePair<int, int>[] devices) => null;
            public DateTime GetPanelDateTime() => DateTime.Now;
        }

        public ControlWindowStartTests()
        {
            joined = new JoinedView(this, performOperation);
            controller = new ZENBEZA.CommandControl.CommandControlController(failureLog, new Panel(), 7, database)
            {
                DeviceControlViewActionCallback = (sender, e) => joined.View.UpdateDeviceControlView(sender, e),
            };
        }

        // The host's services the router resolves its windows' services from.
        object IServiceProvider.GetService(Type serviceType) => serviceType.IsInstanceOfType(failureLog) ? failureLog : serviceType.IsInstanceOfType(database) ? (object)database : null;

        public void Dispose()
        {
            ((ZalvaRel.Configuration.ICommandController)controller).Stop();
            ((System.Windows.Forms.Control)joined.Window(ZENBEZADevices.Clock, 1)).Dispose();
            joined.Dispose();
            if (Directory.Exists(database.Folder))
                Directory.Delete(database.Folder, true);
        }

        private void AssertStarted(object operation, ZENBEZADevices device, int command)
        {
            Assert.NotNull(operation);
            Assert.Equal(7, JoinedView.Value(operation, "DeviceIdentifier"));
            Assert.Equal((int)device, JoinedView.Value(operation, "DeviceType"));
            Assert.Equal(command, JoinedView.Value(operation, "CommandIdentifier"));
            Assert.Same(performOperation, JoinedView.Value(operation, "Action"));
        }

        /// <summary>
        /// The full set of area 1 starts its control (the security panel's command 1), whose start
        /// (StartControl) starts the router's window of that command, the area set dialog, with the view's
        /// operation handler.
        /// </summary>
        [Fact]
        public void StartedControlStartsItsWindowsOperation()
        {
            object window = joined.Window(ZENBEZADevices.SecurityPanel, (int)AreaCommand.Set);
            Assert.Null(JoinedView.Operation(window));

            controller.PerformOperation((int)ZENBEZADevices.AreasDev, (int)AreaCommand.Set, new[] { 1 }, 0);

            AssertStarted(JoinedView.Operation(window), ZENBEZADevices.SecurityPanel, (int)AreaCommand.Set);
        }

        /// <summary>
        /// The CDC view's version request runs the CDC device controller, whose start (Status) starts the
        /// CDC window (CdcDevicePanel, the CDC device type 44's 1) with the view's operation handler, which
        /// the window's CDC view sends its commands through. The window is shown: its CDC view's device list
        /// stops at the panel's CDC control definition, ControlForEUDC.xml, which is in no part.
        /// </summary>
        [Fact]
        public void CdcDeviceControllerStartsTheCdcWindowsOperation()
        {
            object window = joined.Window(ZENBEZADevices.Clock, 1);
            Assert.Null(JoinedView.Operation(window));

            controller.PerformOperation((int)ZENBEZADevices.Exit, 1, new int[0], 0, (int)ZENBEZADevices.Exit, true);

            object operation = JoinedView.Operation(window);
            AssertStarted(operation, ZENBEZADevices.Clock, 1);
            Assert.Same(operation, JoinedView.Value(JoinedView.Value(window, "_cdcList"), "operationSource"));
            lock (joined.Errors)
                Assert.Contains(joined.Errors, error => (error as FileNotFoundException)?.FileName == "ControlForEUDC.xml");
        }

        /// <summary>
        /// The firmware window (OperationProgressForm, the router's Firmware 1) shows a camera command's text
        /// (its params 2: command, camera type, value, text) in its row's last column from the row's first
        /// message on, as it shows the later ones.
        /// </summary>
        [Fact]
        public void FirmwareWindowShowsARowsFirstTextInItsLastColumn()
        {
            var locations = new ZalvaRel.Configuration.XmlLocationParser(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<Templates/>")), "urn:test", name => 0);
            var typeMaker = new ZalvaRel.Configuration.TypeMaker(failureLog, locations, new ZalvaRel.Configuration.DefaultLoaderContext(null, int.MaxValue, false, null), name => name, "urn:test");
            Assembly commandControl = typeof(CommandControlView).Assembly;
            using (var window = (System.Windows.Forms.Form)Activator.CreateInstance(commandControl.GetType("OperationProgressForm", true), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { failureLog, typeMaker }, null))
            {
                MethodInfo receive = commandControl.GetType("IUserEditView", true).GetMethod("ReceiveParams");
                var items = ((System.Windows.Forms.ListView)JoinedView.Value(window, "commandListView")).Items;

                receive.Invoke(window, new object[] { new object[] { 2, 3, 1, 0, "Moving" } });
                Assert.Equal("Moving", items[0].SubItems[3].Text);
                receive.Invoke(window, new object[] { new object[] { 2, 3, 1, 0, "Stopped" } });
                Assert.Equal(new[] { "Stopped", "3", "Stopped" }, new[] { items[0].SubItems[0].Text, items[0].SubItems[2].Text, items[0].SubItems[3].Text });
            }
        }
    }
}
