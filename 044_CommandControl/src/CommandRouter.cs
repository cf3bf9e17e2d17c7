/*
 * Routes control-view notifications from the plugin host to dialogs keyed by device type and
 * command identifier. Initialize runs once under syncRoot: it stores the host's log and operation
 * handlers and the entry collection, then builds the handler table. DispatchControlViewChange
 * looks up the view for each notification and maps the view action to one IAsyncControlView call.
 * Afterwards it resets the view to the operation step whenever that step is nonzero. Most handler
 * calls share syncRoot with initialization, so the locked calls never overlap, and progress and
 * lookup failures are reported through RaiseLog.
 */
using IXRIREL.CommandControl;
using IXRIREL.CommandControl.PirCam;
using IXRIREL.CommandControl.Views;
using IXRIREL.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

internal sealed partial class CommandRouter
{
    /// <summary>
    /// Assigned in Initialize and handed to each view in the AddingControl case, so a view raises
    /// operations through the delegate as it stood at that moment.
    /// </summary>
    internal EventHandler<EventUdDevicePerformOperationParameters> OperationRequested;
    internal EventHandler<EventUdDeviceLog> LogReceived;
    private bool initialized;
    private ICollection<KeyValuePair<short, string>> entries;
    private Func<DateTime, DateTime> timeProvider;
    private readonly object syncRoot = new object();
    /// <summary>
    /// Each key maps to its own view instance; for example, LOCALLINES commands 1, 2 and 3 each get
    /// a separate LineTestDialog object.
    /// </summary>
    private Dictionary<DeviceCommandKey, IAsyncControlView> handlers = new Dictionary<DeviceCommandKey, IAsyncControlView>();

    internal CommandRouter()
    {
    }

    public Func<DateTime, DateTime> GetTimeProvider()
    {
        return this.timeProvider;
    }

    /// <summary>
    /// Stored as given, including null.
    /// </summary>
    public void SetTimeProvider(Func<DateTime, DateTime> provider)
    {
        this.timeProvider = provider;
    }

    /// <summary>
    /// Scans the table linearly, comparing each key's device type and command identifier. It
    /// returns the first match, or null when no key matches, which the dispatcher logs as an
    /// unknown command.
    /// </summary>
    public IAsyncControlView FindHandler(ATSDevices device, int commandIdentifier)
    {
        foreach (KeyValuePair<DeviceCommandKey, IAsyncControlView> ex in this.handlers)
        {
            if (ex.Key.GetDeviceType() == device && ex.Key.GetCommandIdentifier() == commandIdentifier)
            {
                return ex.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds thirteen views that all share the same failure log. The FILEXFER view receives the
    /// entries collection, so entries must be assigned before this runs, and PIRCAM command 1 gets
    /// null as its second argument. Dictionary.Add throws ArgumentException if two keys compare
    /// equal.
    /// </summary>
    public void RegisterHandlers(IUdFailureLog failureLog, IUdEnvironmentInfo environment)
    {
        this.handlers.Add(new DeviceCommandKey(ATSDevices.LOCALLINES, 1), new LineTestDialog(failureLog));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.LOCALLINES, 4), new LineStatusDialog(failureLog));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.LOCALLINES, 2), new LineTestDialog(failureLog));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.LOCALLINES, 3), new LineTestDialog(failureLog));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.LOCALLINES, 6), new LineSettingsDialog(failureLog));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.LOCALLINES, 5), new OperationProgressForm(failureLog));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.ECCSAPPLICATION, 1), new CallResultDialog(failureLog));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.FILEXFER, 1), new OperationDialog2(failureLog, this.entries));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.DIALEDAUDIO, 1), new OperationDialog(failureLog));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.ASYNCCTRL, 6), new AsyncControlUserEditView(failureLog));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.ASYNCCTRL, 8), new AsyncControlSettingsView(failureLog, environment));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.PIRCAM, 1), new PirCamDlg(failureLog, null));
        this.handlers.Add(new DeviceCommandKey(ATSDevices.PIRCAM, 2), new DeviceServiceForm(failureLog));
    }

    /// <summary>
    /// Copies LogReceived to a local so that the null test and the call see the same delegate. Each
    /// entry uses source 0, the default severity and the fixed code 0xc10300. The message comes
    /// from string.Format, which throws if the format refers to more arguments than were supplied.
    /// </summary>
    public void RaiseLog(string format, object[] args)
    {
        EventHandler<EventUdDeviceLog> handler = this.LogReceived;
        if (handler != null)
        {
            handler(this, new EventUdDeviceLog(0, default(UdLogSeverity), 0xc10300, string.Format(format, args)));
        }
    }

    /// <summary>
    /// Only the first call has any effect; later calls, even with different arguments, are ignored
    /// because initialized is set inside the same lock. Entries is stored before RegisterHandlers
    /// because the file-transfer view is built from it.
    /// </summary>
    internal void Initialize(IUdFailureLog failureLog, IUdEnvironmentInfo environment, EventHandler<EventUdDeviceLog> logHandler, EventHandler<EventUdDevicePerformOperationParameters> operationHandler, ICollection<KeyValuePair<short, string>> entries)
    {
        lock (this.syncRoot)
        {
            if (!this.initialized)
            {
                this.OperationRequested = operationHandler;
                this.LogReceived = logHandler;
                this.entries = entries;
                this.RegisterHandlers(failureLog, environment);
                this.initialized = true;
            }
        }
    }

    /// <summary>
    /// The device type from the arguments is cast to ATSDevices for the lookup. An unknown pair is
    /// logged with that device and command and nothing else happens, not even the step reset.
    /// </summary>
    internal void DispatchControlViewChange(IUdFailureLog failureLog, CommandControlView view, EventUdDeviceControlViewChangedParameters args)
    {
        DispatchContext context = new DispatchContext {
            Owner = this,
            Args = args,
            View = view
        };
        context.Handler = this.FindHandler((ATSDevices) context.Args.DeviceType, context.Args.CommandIdentifier);
        IAsyncControlView handler = context.Handler;
        if (handler == null)
        {
            this.RaiseLog(ManifestStringTable.ResolveString(-1378810273), new object[] { (ATSDevices) context.Args.DeviceType, context.Args.CommandIdentifier });
        }
        else
        {
            // Example: a DelayValue notification whose ObjectValue is an object[] holding a boxed
            // 5 logs 5 and calls SetOperationState(5). If ObjectValue is not an object[], or
            // element 0 is not a boxed int, the cast throws. Actions with no case here reach no
            // handler call.
            switch (context.Args.ViewAction)
            {
                case ControlViewAction.AddingControl:
                    lock (this.syncRoot)
                    {
                        this.RaiseLog(ManifestStringTable.ResolveString(-1378810490), new object[0]);
                        handler.ConfigureAction(context.Args.DeviceIdentifier, context.Args.DeviceType, context.Args.CommandIdentifier, this.OperationRequested);
                        handler.ResetForm();
                    }
                    break;

                case ControlViewAction.ListViewSelectionChanged:
                    lock (this.syncRoot)
                    {
                        this.RaiseLog(ManifestStringTable.ResolveString(-1378810331), new object[0]);
                        handler.ClearState();
                    }
                    break;

                case ControlViewAction.AddingFilenames:
                    lock (this.syncRoot)
                    {
                        this.RaiseLog(ManifestStringTable.ResolveString(-1378810350), new object[0]);
                        handler.ResetFields();
                    }
                    break;

                // Unlike the other handler calls, CloseView runs without taking syncRoot.
                case ControlViewAction.UserFinished:
                    this.RaiseLog(ManifestStringTable.ResolveString(-1378810114), new object[0]);
                    handler.CloseView();
                    break;

                case ControlViewAction.DelayValue:
                    lock (this.syncRoot)
                    {
                        this.RaiseLog(ManifestStringTable.ResolveString(-1378810134), new object[] { ((object[]) context.Args.ObjectValue)[0] });
                        handler.SetOperationState((int) ((object[]) context.Args.ObjectValue)[0]);
                    }
                    break;

                case ControlViewAction.SecondsValueArray:
                    lock (this.syncRoot)
                    {
                        this.RaiseLog(ManifestStringTable.ResolveString(-1378810166), new object[0]);
                        handler.HandleDataArray((object[]) context.Args.ObjectValue);
                    }
                    break;

                case ControlViewAction.EditedClass1PriValue:
                    lock (this.syncRoot)
                    {
                        this.RaiseLog(ManifestStringTable.ResolveString(-1378810190), new object[0]);
                        // Unboxing requires element 0 to be exactly a boxed short; a boxed int
                        // here throws InvalidCastException.
                        handler.HandleShortValue((short) ((object[]) context.Args.ObjectValue)[0]);
                    }
                    break;

                // Runs LaunchView through UiDispatcher on the host's CommandControlView rather
                // than on the handler, outside syncRoot. The context supplies the handler,
                // arguments and view.
                case ControlViewAction.MakeVisibleToLaunchContext:
                {
                    Action launch = new Action(context.LaunchView);
                    UiDispatcher.Invoke(context.View, failureLog, launch);
                    break;
                }
                case ControlViewAction.OperationComplete:
                    lock (this.syncRoot)
                    {
                        this.RaiseLog(ManifestStringTable.ResolveString(-1378810217), new object[0]);
                        // The operation step serves as the identifier, and the whole array is
                        // passed as a single value.
                        handler.HandleIdentifiedValue((int) context.Args.OperationStep, (object[]) context.Args.ObjectValue);
                    }
                    break;

                case ControlViewAction.TestComplete:
                    lock (this.syncRoot)
                    {
                        this.RaiseLog(ManifestStringTable.ResolveString(-1378809985), new object[0]);
                        // ResultType becomes the identifier, the array is passed as the values and
                        // the arguments' File bytes as the payload.
                        handler.HandleBinaryPayload((int) context.Args.ResultType, (object[]) context.Args.ObjectValue, context.Args.File);
                    }
                    break;
            }
            // Runs after any action, including those with no case. For example, an
            // OperationComplete with step 3 first calls HandleIdentifiedValue(3, array) and then
            // ResetToIdentifier(3).
            if (context.Args.OperationStep != 0)
            {
                lock (this.syncRoot)
                {
                    this.RaiseLog(ManifestStringTable.ResolveString(-1378810011), new object[] { context.Args.OperationStep });
                    handler.ResetToIdentifier((int) context.Args.OperationStep);
                }
            }
        }
    }

    private sealed partial class DispatchContext
    {
        /// <summary>
        /// Captures the router, the resolved handler, the arguments and the host view so that
        /// LaunchView can use them when it is invoked later.
        /// </summary>
        public CommandRouter Owner;
        public IAsyncControlView Handler;
        public EventUdDeviceControlViewChangedParameters Args;
        public CommandControlView View;

        public DispatchContext()
        {
        }
    }
}
