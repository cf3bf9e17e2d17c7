using BraleNix.CommandControl;
using BraleNix.CommandControl.PirCam;
using BraleNix.CommandControl.Views;
using BraleNix.Config;
using BraleNix.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;

/// <summary>
/// Manage a collection of control views created by the device plug-in.
/// </summary>
/// <remarks>
/// The host indicates which device and operation the operator has chosen, and asks the plug-in to
/// identify the view that should handle that operation, based on the specific device and operation chosen.
/// </remarks>
internal sealed class ControlViewRouter
{
    // One factory per device type and command identifier; each creates its view when it is first needed.
    private readonly Dictionary<KeyValuePair<ATSDevices, int>, Func<ColumnSettings>> m_Views;

    // Passed on to each view, so that it can ask the host to perform an operation.
    private EventHandler<EventUdDevicePerformOperationParameters> m_OnOverrides;
    /// <summary>
    /// Host log callback; null until Initialize runs, and Log does nothing while it is null.
    /// </summary>
    private EventHandler<EventUdDeviceLog> m_OnLog;
    /// <summary>
    /// Set only under m_InitializationLock, after the view factories are registered, so a second
    /// Initialize call changes nothing.
    /// </summary>
    private bool m_Initialized;
    /// <summary>
    /// Also taken around most view calls in HandleViewChanged, so those calls never overlap each
    /// other or initialization.
    /// </summary>
    private readonly object m_InitializationLock = new object();
    /// <summary>
    /// Read by the CommandListView factory when that view is built, not when it is registered.
    /// </summary>
    private ICollection<KeyValuePair<short, string>> m_Devices;
    /// <summary>
    /// Null until SetTimeConverter is called; GetTimeConverter returns whatever was last set.
    /// </summary>
    private Func<DateTime, DateTime> m_Localize;
    private readonly UdPluginApi.Utilities.IUdFailureLog m_FailureLog;
    private readonly ZalvaRel.Configuration.TypeMaker m_Maker;

    internal ControlViewRouter(
        UdPluginApi.Utilities.IUdFailureLog failureLog,
        ZalvaRel.Configuration.TypeMaker maker)
    {
        m_FailureLog = failureLog;
        m_Maker = maker;
        m_Views = new Dictionary<KeyValuePair<ATSDevices, int>, Func<ColumnSettings>>();
    }

    internal Func<DateTime, DateTime> GetTimeConverter()
    {
        return m_Localize;
    }

    internal void SetTimeConverter(Func<DateTime, DateTime> f)
    {
        m_Localize = f;
    }

    /// <summary>
    /// Get the host's failure log interface pointer object, that can be used to report failures to the
    /// host's failure log.
    /// </summary>
    /// <returns>The IUdFailureLog instance set out in the constructor.</returns>
    private UdPluginApi.Utilities.IUdFailureLog FailureLog()
    {
        return m_FailureLog;
    }

    /// <summary>
    /// Get the plugin user-interface IOC framework object.
    /// </summary>
    /// <returns>Our TypeMaker callback object.</returns>
    private ZalvaRel.Configuration.TypeMaker GetTypeMaker()
    {
        return m_Maker;
    }

    /// <summary>
    /// Look up the view registered for the device and command that the host has chosen.
    /// </summary>
    /// <param name="deviceType">The device that the operator chose from the toolbar.</param>
    /// <param name="commandIdentifier"> identifier for the command in the toolbar to show and control the devicce.</param>
    /// <returns><c>null</c> if the user selected an unknown command, else an instance of the viwer .</returns>
    private ColumnSettings GetView(ATSDevices deviceType, int commandIdentifier)
    {
        Func<ColumnSettings> f;
        // The factory runs on every lookup, so an unknown pair gives null and a known pair always
        // returns a live view, creating it if needed.
        return m_Views.TryGetValue(
            new KeyValuePair<ATSDevices, int>(deviceType, commandIdentifier),
            out f)
            ? f()
            : null;
    }

    /// <summary>
    /// Create and register factory delegate that will create the type of view indicated by the T argument.
    /// </summary>
    /// <typeparam name="T">A Windows.Forms.Control that implements the view interface.</typeparam>
    /// <param name="deviceType">The identifier of the device being controlled by the plug-in.</param>
    /// <param name="commandIdentifier">A device operation performed by the plug-in that has a View.</param>
    /// <param name="factory">Creates and returns the view.</param>
    /// <remarks>
    /// The view is created on its first request, and created again once the previous instance has been disposed.
    /// </remarks>
    private void CreateView<T>(
        ATSDevices deviceType,
        int commandIdentifier,
        Func<T> factory)
        where T : Control, ColumnSettings
    {
        // Dictionary.Add throws on a duplicate device and command pair, so each pair may be
        // registered only once.
        m_Views.Add(
            new KeyValuePair<ATSDevices, int>(deviceType, commandIdentifier),
            new ViewHolder<T>(factory).StartControl);
    }

    /// <summary>
    /// Register each control view from this plug-in that is accessed by the host via
    /// lookup through this object.
    /// </summary>
    private void CreateViews()
    {
        // Commands 1, 2 and 3 each get their own SelectionView holder, so they keep separate
        // instances.
        CreateView<SelectionView>(ATSDevices.Panel, 1,
            () => new SelectionView());
        CreateView<DeviceDetailView>(ATSDevices.Panel, 4,
            () => new DeviceDetailView());
        CreateView<SelectionView>(ATSDevices.Panel, 2,
            () => new SelectionView());
        CreateView<SelectionView>(ATSDevices.Panel, 3,
            () => new SelectionView());
        CreateView<EventLogView>(ATSDevices.Panel, 6,
            () => new EventLogView());
        CreateView<SensorTestForm>(ATSDevices.Panel, 5,
            () => new SensorTestForm());
        CreateView<DeviceOperationDialog>(ATSDevices.DeviceOperation, 1,
            () => new DeviceOperationDialog());
        // The lambda reads m_Devices when the view is first built, so a later Initialize with
        // other devices never reaches it.
        CreateView<CommandListView>(ATSDevices.CommandList, 1,
            () => new CommandListView(m_Devices));
        CreateView<FailureLogForm>(ATSDevices.FailureLog, 1,
            () => new FailureLogForm(FailureLog()));
        CreateView<AsyncControlUserEditView>(ATSDevices.AsyncControl, 6,
            () => new AsyncControlUserEditView());
        CreateView<AsyncControlUserMoveRegionView>(ATSDevices.AsyncControl, 7,
            () => new AsyncControlUserMoveRegionView());
        CreateView<CardUserForm>(ATSDevices.AsyncControl, 8,
            () => new CardUserForm());
        CreateView<CDCDiagnosticsForm>(ATSDevices.CardDataCrossCheck, 1,
            () => new CDCDiagnosticsForm(FailureLog()));
        // The second constructor argument is passed as null.
        CreateView<PirCamDlg>(ATSDevices.CameraControl, 1,
            () => new PirCamDlg(FailureLog(), null));
        CreateView<ServiceStatusForm>(ATSDevices.CameraControl, 2,
            () => new ServiceStatusForm());
        CreateView<TypeConfigView>(ATSDevices.TypeConfiguration, 1,
            () => new TypeConfigView(GetTypeMaker()));
        CreateView<TypeEditorView>(ATSDevices.TypeConfiguration, 2,
            () => new TypeEditorView(GetTypeMaker()));
        CreateView<TypeListView>(ATSDevices.TypeConfiguration, 5,
            () => new TypeListView(GetTypeMaker()));
        CreateView<AlertView>(ATSDevices.Panel, 11,
            () => new AlertView());
    }

    /// <summary>
    /// The format string and arguments go to string.Format, so a format with more placeholders than
    /// arguments throws FormatException.
    /// </summary>
    private void Log(string format, params object[] args)
    {
        if (null != m_OnLog)
        {
            // Severity is the enum default (its zero value) and the event code is the fixed
            // 0xC10300.
            m_OnLog(this, new EventUdDeviceLog(0, default(UdLogSeverity), 0xC10300, string.Format(format, args)));
        }
    }

    /// <summary>
    /// Store the host's callbacks and device list, and register the view factories, once.
    /// </summary>
    /// <param name="onLog">Root.OnLog event, so this object need not know anything about the root.</param>
    /// <param name="onOverrides">Root.OnOverrides event, so this object need not know anything about the root.</param>
    /// <param name="devices">Device identifiers and names known to the host.</param>
    internal void Initialize(
        EventHandler<EventUdDeviceLog> onLog,
        EventHandler<EventUdDevicePerformOperationParameters> onOverrides,
        ICollection<KeyValuePair<short, string>> devices)
    {
        // Only the first call stores the callbacks and devices; later calls with other values are
        // ignored.
        lock (m_InitializationLock)
        {
            if (!m_Initialized)
            {
                m_OnOverrides = onOverrides;
                m_OnLog = onLog;
                m_Devices = devices;
                // Must run before m_Initialized is set, because CreateView throws on a second
                // registration of the same pair.
                CreateViews();
                m_Initialized = true;
            }
        }
    }

    /// <summary>
    /// Pass a change reported by the host on to the view registered for its device and command.
    /// </summary>
    /// <param name="ctl">The host's control view, currently visible in the host window.</param>
    /// <param name="e">The device, command, action and data of the change.</param>
    internal void HandleViewChanged(
        CommandControlView ctl,
        EventUdDeviceControlViewChangedParameters e)
    {
        // The host device type passes through int to reach ATSDevices, so a value with no matching
        // member just gives no view.
        var view = GetView(
            (ATSDevices)(int)e.DeviceType,
            e.CommandIdentifier);
        // An unknown device and command is logged and ignored rather than thrown.
        if (null == view)
        {
            Log(CultureResources.GetString("ViewFactoryNotFoundFormat"),
                (ATSDevices)(int)e.DeviceType,
                e.CommandIdentifier);
            return;
        }

        switch (e.ViewAction)
        {
            case ControlViewAction.DisplayingView:
                {
                    lock (m_InitializationLock)
                    {
                        Log(CultureResources.GetString("DebugMessageViewChangedDisplayedView"));
                        // The context, device, command and perform-operation handler are passed to
                        // the view before it is asked to display.
                        view.UpdateViewSetting(
                        ctl.GetContext(),
                        e.DeviceType,
                        e.CommandIdentifier,
                        m_OnOverrides);
                        view.ResetView();
                    }
                    break;
                }
            case ControlViewAction.DisplayingViewOnNewThread:
                {
                    lock (m_InitializationLock)
                    {
                        Log(CultureResources.GetString("DebugMessageViewChangedDisplayedViewOnNewThread"));
                        view.RefreshView();
                    }
                    break;
                }
            case ControlViewAction.HidingViewOnOldThread:
                {
                    lock (m_InitializationLock)
                    {
                        Log(CultureResources.GetString("DebugMessageViewChangedHiddenViewOnOldThread"));
                        view.UpdatePermissionAccess();
                    }
                    break;
                }
            // Unlike the other actions this one takes no lock; the form closes itself through
            // InvokeSafely.
            case ControlViewAction.HiddenView:
                Log(CultureResources.GetString("MessageViewChangedHiddenView"));
                view.CloseView();
                 break;
            case ControlViewAction.DeviceBits:
                lock (m_InitializationLock)
                {
                    Log(ResourceStrings.aze(366784214));
                    // ObjectValue must be an object array whose first item is a boxed short, or
                    // the unboxing cast throws InvalidCastException.
                    view.UpdateLanguageIdentifier((short)((object[])e.ObjectValue)[0]);
                }
                break;

            case ControlViewAction.Refresh:
                lock (m_InitializationLock)
                {
                    Log( CultureResources.GetString("DebugMessageViewChangedRefresh"),
                        ((object[])e.ObjectValue)[0]);
                    // Here the first item must be a boxed int; a boxed short or long would throw.
                    view.UpdateObjectIdentifier((int)((object[])e.ObjectValue)[0]);
                }
                break;

            case ControlViewAction.ForwardedObjectValue:
                lock (m_InitializationLock)
                {
                    Log(CultureResources.GetString("MessageViewChangedForwardedObjectValue"));
                    view.UpdateDeviceFlags((object[])e.ObjectValue);
                }
                break;

            case ControlViewAction.ByteStream:
                lock (m_InitializationLock)
                {
                    Log(CultureResources.GetString("MessageViewChangedByteStream"));
                    // The whole event parameters object is passed, not just its value.
                    view.SetControlValue((object)e);
                }
                break;

            case ControlViewAction.ContextMenuItemSelected:
                lock (m_InitializationLock)
                {
                    Log(CultureResources.GetString("MessageViewChangedContextMenuItemSelected"));
                    view.UpdateFailureData(e.OperationStep, (object)(object[])e.ObjectValue);
                }
                break;

            case ControlViewAction.ContextMenuItemSelectedWithFolder:
                lock (m_InitializationLock)
                {
                    Log(CultureResources.GetString("MessageViewChangedContextMenuItemSelectedWithFolder"));
                    view.UpdateCmdResult(e.ResultType, (object[])e.ObjectValue, e.File);
                }
                break;

            default:
                break;
        }

        // Runs after any action, including an unknown one, whenever the host supplies a non-zero
        // operation step.
        if (0 != e.OperationStep)
        {
            lock (m_InitializationLock)
            {
                Log(CultureResources.GetString("MessageViewChangedUnknownViewActionFormat"),
                    e.OperationStep);
                view.UpdateStationIdentifier(e.OperationStep);
            }
        }
    }

    /// <summary>
    /// Hold the single live instance of a view, creating it again once it has been disposed.
    /// </summary>
    private sealed class ViewHolder<T> where T : Control, ColumnSettings
    {
        /// <summary>
        /// Called again each time the cached view is missing or disposed.
        /// </summary>
        private readonly Func<T> factory;
        private T cachedInstance;

        internal ViewHolder(Func<T> factory)
        {
            this.factory = factory;
            cachedInstance = null;
        }

        internal T StartControl()
        {
            T control = cachedInstance;
            // Two threads can both see no instance and both run the factory; only one result is
            // kept.
            if (null == control || control.IsDisposed)
            {
                control = factory();
                // Hooked before publishing, so disposal always clears the cache even if this
                // instance loses the race.
                control.Disposed += OnControlDisposed;
                // Publishes only if no other thread stored an instance first; on a loss the caller
                // gets the stored one and the new control is left unused.
                T existing = Interlocked.CompareExchange(ref cachedInstance, control, null);
                if (null == existing)
                {
                    existing = control;
                }
                control = existing;
            }
            return control;
        }

        private void OnControlDisposed(object sender, EventArgs e)
        {
            // Clears only if the cache still holds the disposed control, so a newer instance is
            // never dropped.
            Interlocked.CompareExchange(ref cachedInstance, null, sender as T);
        }
    }
}
