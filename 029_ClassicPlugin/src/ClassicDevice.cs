/*
 * Binds one host device context to a ClassicConnection and exposes it to the host through device,
 * progress, event and command-and-control interfaces. Most state changes go through
 * SetDeviceState. It turns any state into offline when there is no connection or the connection
 * has no Info, raises OnConnectionStateChanged, and pushes changed menu-command availability to
 * the callback given at construction. Transfers require the connected state: they call Start on
 * the progress side, switch state, and queue a connection method onto the thread pool through
 * RunDatabaseAction, whose finally block sets connected again and finishes progress. Views are
 * swapped into a single host UserControl, and most view switches and transfers first stop command
 * and control. Host events live in private delegate fields and are raised with a null sender.
 */
using Ace;
using Ace.Ats;
using Ace.Messages;
using Classic.CommandControl;
using Classic.ConfigurationControl.GUI;
using Classic.Log;
using Classic.Panel.Connection;
using Classic.Utilities;
using ClassicPlugin;
using ClassicPlugin.GUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;

internal sealed partial class ClassicDevice : IUdDevice, IDisposable, IUdProcess, IUdProgressData, IUdDeviceEvents, IPanelConnectionEvents, IUdCommandAndControl, CommandContext, IUdProgressIndicator
{
    /// <summary>
    /// Local names for numeric values of the host's enums. Every comparison in this class relies on
    /// these exact numbers, so changing one makes the code match a different state.
    /// </summary>
    private const UdDeviceState DeviceStateUnknown = (UdDeviceState)0;
    private const UdDeviceState DeviceStateOffline = (UdDeviceState)1;
    private const UdDeviceState DeviceStateConnected = (UdDeviceState)2;
    private const UdDeviceState DeviceStateCommandControl = (UdDeviceState)3;
    private const UdDeviceState DeviceStateTransfer = (UdDeviceState)5;
    private const UdDeviceState DeviceStateLogTransfer = (UdDeviceState)6;

    /// <summary>
    /// Idle is what ResetProgress leaves. Running makes IUdProgressData.Active true and Canceled
    /// makes IUdProgressData.Canceled true, so these two derived flags can never both be true.
    /// </summary>
    private const ProgressState ProgressIdle = (ProgressState)0;
    private const ProgressState ProgressRunning = (ProgressState)1;
    private const ProgressState ProgressCanceled = (ProgressState)2;
    private const ProgressState ProgressFinished = (ProgressState)3;

    /// <summary>
    /// Progress resets the error state to None on every report, while Warn and AppendProgressError
    /// set it to Failed; a later Progress call therefore clears an earlier failure.
    /// </summary>
    private const UdProgressError ProgressErrorNone = (UdProgressError)0;
    private const UdProgressError ProgressErrorFailed = (UdProgressError)1;

    private const UdLogSeverity SeverityNotice = (UdLogSeverity)0;
    private const UdLogSeverity SeverityInfo = (UdLogSeverity)1;
    private const UdLogSeverity SeverityWarning = (UdLogSeverity)2;
    private const UdLogSeverity SeverityError = (UdLogSeverity)3;

    /// <summary>
    /// Compared with IUdConnection.Mode. Any mode other than this one is treated as online and
    /// leads to an attempt to open the connection.
    /// </summary>
    private const UdConnectionMode ConnectionModeOffline = (UdConnectionMode)0;
    /// <summary>
    /// Checked by AdjustCommandIdentifier for commands 7 and 9; without it those identifiers get
    /// the 0x10000 bit.
    /// </summary>
    private const UdPermissionType EditMessagePermission = (UdPermissionType)2004;
    /// <summary>
    /// Passed to LockedDeviceActivity once a connection reports Info; ActivityUpload is used by the
    /// three upload work methods.
    /// </summary>
    private const ActivityType ActivityDevicePanel = (ActivityType)303;
    private const ActivityType ActivityUpload = (ActivityType)304;
    private const ContentType ReportContentType = (ContentType)1;
    private const DocumentType RestorePointComparisonDocument = (DocumentType)8;
    private const ConnectionOpenResult ConnectionOpenSuccess = (ConnectionOpenResult)0;

    /// <summary>
    /// Device-type values that GetSelectedDeviceParams and ParseSelection branch on. PanelDevice
    /// gets the fixed index 1, NodeDevice names the derived node section, and the three skipped
    /// types make ParseSelection return null.
    /// </summary>
    private const ATSDevices PanelDevice = (ATSDevices)1;
    private const ATSDevices NodeDevice = (ATSDevices)4;
    private const ATSDevices ZoneDeviceA = (ATSDevices)14;
    private const ATSDevices ZoneDeviceB = (ATSDevices)15;
    private const ATSDevices AddressableDeviceA = (ATSDevices)25;
    private const ATSDevices AddressableDeviceB = (ATSDevices)26;
    private const ATSDevices SkippedDeviceA = (ATSDevices)28;
    private const ATSDevices SkippedDeviceB = (ATSDevices)36;
    private const ATSDevices SkippedDeviceC = (ATSDevices)47;

    /// <summary>
    /// Static, so every instance shares one loaded message driver. It is weak, so the driver can be
    /// collected once no connection holds it, and it is then loaded again on the next request.
    /// </summary>
    private static readonly WeakReference messageDriverReference = new WeakReference(null);

    /// <summary>
    /// Holds at most one child view at a time; ShowControl replaces it, and GetSelectedDeviceParams
    /// reads its first child.
    /// </summary>
    private readonly UserControl hostControl;
    /// <summary>
    /// Last availability pushed for each command identifier. The constructor fills it with every
    /// command, because SetDeviceState and ConnectionStateChanged index it directly and would throw
    /// KeyNotFoundException for a missing identifier.
    /// </summary>
    private readonly Dictionary<int, bool> commandStates;
    private ClassicConnection connection;
    private readonly Action<int, bool> commandStateCallback;
    private ConfigurationControl configurationControl;
    private ConfigPresenter configPresenter;
    private CommandControlController commandController;
    private LogControl logControl;
    /// <summary>
    /// Starts as DeviceStateUnknown (0) until the constructor assigns it; the transfer methods test
    /// for Unknown and drop the connection in that case.
    /// </summary>
    private UdDeviceState deviceState;
    private bool readOnly;
    private readonly IUdContext udContext;
    private readonly int deviceIdentifier;
    private readonly IUdContextLog deviceLog;
    private readonly IUdFailureLog failureLog;
    /// <summary>
    /// When this is null, each IPanelConnectionEvents getter builds a fresh builder from the host
    /// connection parameters on every call.
    /// </summary>
    private AuthorizationConfigurationBuilder authorizationBuilder;
    private Diagnostics diagnostics;

    /// <summary>
    /// Backing fields for the explicit IUdDeviceEvents accessors. Some of them are also handed to
    /// the command controller and the configuration control as delegate snapshots.
    /// </summary>
    private EventHandler<EventUdProgressParameters> progressChanged;
    private EventHandler<EventUdConnectionStateChangedParameters> connectionStateChanged;
    private EventHandler<EventUdConfigurationParametersChangedParameters> connectionStringChanged;
    private EventHandler<EventUdFileParameters> fileReceived;
    private EventHandler<EventUdDeviceFlagsChangedParameters> deviceFlagsChanged;
    private EventHandler<EventUdDeviceTimeChangedParameters> deviceTimeChanged;
    private EventHandler<EventUdDeviceAlarmsChangedParameters> deviceAlarmsChanged;
    private EventHandler<EventUdDeviceLiveLogChangedParameters> deviceLiveLogChanged;
    private EventHandler<EventUdDeviceFlagsChangedParameters> selectedDeviceFlagsChanged;
    private EventHandler<EventUdDevicePerformOperationParameters> devicePerformOperation;
    private EventHandler<EventUdReconnectCommandParameters> deviceReconnectControl;
    private EventHandler<EventUdDeviceControlProgressChangedParameters> deviceControlProgressChanged;
    private EventHandler<EventUdDeviceControlViewChangedParameters> deviceControlViewChanged;
    private EventHandler<EventUdDeviceReportParameters> devicePerformReport;
    private EventHandler<EventUdExecuteCommand> executeCommand;
    private EventHandler<EventUdConfigurationChanged> configurationChanged;
    private RequestDeviceResetCodeDelegate requestResetCode;

    /// <summary>
    /// RaiseProgress compares the current message and value with these to suppress repeats. The
    /// starting value of -1 makes sure the first report after Start, with progress 0, is raised.
    /// </summary>
    private string lastProgressMessage;
    private int lastProgressValue;
    /// <summary>
    /// Storage behind the explicit IUdProgressData properties, which Start, Progress, Warn, Finish
    /// and Cancel drive.
    /// </summary>
    private int progressCompleteCommandIdentifier;
    private UdProgressError progressErrorState;
    private bool progressExceptions;
    private string progressMessage;
    private string progressName;
    private int progressValue;
    private ProgressState progressState;

    /// <summary>
    /// The same two dictionary instances are passed to every ConfigurationControl that
    /// ShowConfigurationView builds, so whatever a control stores in them outlives that control.
    /// </summary>
    private readonly Dictionary<TabDeviceIdentifier, string> configurationTabs;
    private readonly Dictionary<TabDeviceIdentifier, string> configurationTabHelp;

    /// <summary>
    /// Creates the connection, opens it if the host is online, and picks the starting state from
    /// whether the connection reports Info. It then pushes availability for every command
    /// synchronously, whether or not it changed.
    /// </summary>
    public ClassicDevice(IUdContext context, Action<int, bool> commandStateCallback)
    {
        hostControl = new UserControl();
        commandStates = MenuCommand.GetAllCommands().ToDictionary(command => command.Identifier, command => false);
        lastProgressMessage = string.Empty;
        lastProgressValue = -1;
        configurationTabs = new Dictionary<TabDeviceIdentifier, string>();
        configurationTabHelp = new Dictionary<TabDeviceIdentifier, string>();
        udContext = context;
        // The device identifier is resolved once, so the log entries, the database rows and the
        // events of this instance all use the same value.
        deviceIdentifier = ServiceProviderExtensions.Resolve<IUdContextInfo>((IServiceProvider)context).DeviceIdentifier;
        deviceLog = ServiceProviderExtensions.Resolve<IUdContextLog>((IServiceProvider)context);
        failureLog = ServiceProviderExtensions.Resolve<IUdFailureLog>((IServiceProvider)context);
        this.commandStateCallback = commandStateCallback;
        // The connection object exists before the online check; only OpenConnection below talks to
        // the device.
        connection = new ClassicConnection(GetFailureLog(), ServiceProviderExtensions.Resolve<IUdPocketCipher>((IServiceProvider)this.GetContext()), GetMessageDriver(), GetDeviceIdentifier(), (IPanelConnectionEvents)this);
        IUdConnection udConnection;
        // Without an IUdConnection service the device starts offline and nothing is opened.
        if (ServiceProviderExtensions.TryResolve<IUdConnection>((IServiceProvider)context, out udConnection))
        {
            try
            {
                if (udConnection.Mode != ConnectionModeOffline)
                {
                    if (connection == null)
                    {
                        connection = new ClassicConnection(GetFailureLog(), ServiceProviderExtensions.Resolve<IUdPocketCipher>((IServiceProvider)this.GetContext()), GetMessageDriver(), GetDeviceIdentifier(), (IPanelConnectionEvents)this);
                    }
                    Action<string> action = new Action<string>(LogOpenConnectionWarning);
                    // Warnings from opening the connection reach the host log through
                    // LogOpenConnectionWarning instead of being thrown.
                    connection.OpenConnection(action);
                    // deviceState is still Unknown here, so SetDeviceState sees a change and
                    // raises OnConnectionStateChanged. If Info is null, the state is coerced to
                    // offline instead.
                    this.SetDeviceState(DeviceStateConnected);
                    if (connection.Info != null)
                    {
                        // Fills the localized message with the first four characters of Info and
                        // the whole of Info. An Info shorter than four characters throws
                        // ArgumentOutOfRangeException, which the catch below logs.
                        string message = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.GetStringResource43(), (object)connection.Info.Substring(0, 4), (object)connection.Info);
                        GetLog().Log(SeverityInfo, 11871232, message);
                        // A short-lived database connection that is used only to look up the
                        // custom identifier and is disposed in the finally block.
                        IDbConnection dbConnection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider)this.GetContext()).CreateConnection();
                        string customIdentifier;
                        try
                        {
                            customIdentifier = AccCode.GetCustomIdentifier(GetDeviceIdentifier(), dbConnection.CreateCommand());
                        }
                        finally
                        {
                            if (dbConnection != null)
                            {
                                dbConnection.Dispose();
                            }
                        }
                        ServiceProviderExtensions.Resolve<IUdContextActivity>((IServiceProvider)this.GetContext()).LockedDeviceActivity(customIdentifier, ActivityDevicePanel);
                    }
                }
            }
            catch (Exception ex)
            {
                // No failure escapes the constructor: each one is written to the failure log when
                // logging is on, then logged as a warning followed by an info entry.
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(string.Format(StringLookup.kt(2076192475), (object)context, (object)commandStateCallback.Method.Name, (object)ex));
                }
                GetLog().Log(SeverityWarning, 11806213, ex.Message);
                GetLog().Log(SeverityInfo, 11805314, LocalizedStrings.GetStringResource40());
            }
            // The final state depends only on whether Info arrived, so a failed open still yields
            // a usable offline instance.
            if (connection == null)
            {
                deviceState = DeviceStateOffline;
            }
            else
            {
                deviceState = (connection.Info != null) ? DeviceStateConnected : DeviceStateOffline;
            }
        }
        else
        {
            deviceState = DeviceStateOffline;
        }
        // Reports every command once, on the constructing thread, so the host starts from a
        // complete set of command states.
        foreach (MenuCommand command in MenuCommand.GetAllCommands())
        {
            bool available = command.IsAvailable(deviceState);
            int identifier = command.Identifier;
            commandStates[identifier] = available;
            this.RaiseCommandStateChanged(identifier, available);
        }
    }

    public IUdContext GetContext()
    {
        return udContext;
    }

    private int GetDeviceIdentifier()
    {
        return deviceIdentifier;
    }

    private IUdContextLog GetLog()
    {
        return deviceLog;
    }

    private IUdFailureLog GetFailureLog()
    {
        return failureLog;
    }

    /// <summary>
    /// Double-checked lookup: a lock-free read first, then a second read under the lock, so that
    /// concurrent callers load the driver only once while no strong reference to it exists.
    /// </summary>
    private static IMessageDriver GetMessageDriver()
    {
        IMessageDriver messageDriver = messageDriverReference.Target as IMessageDriver;
        if (messageDriver == null)
        {
            // Locks on the static WeakReference itself, which all instances share.
            lock (messageDriverReference)
            {
                messageDriver = (messageDriverReference.Target as IMessageDriver);
                if (messageDriver == null)
                {
                    // A load failure or a protocol mismatch escapes as FileLoadException from
                    // LoadMessageDriver to whoever asked for the driver.
                    messageDriverReference.Target = (messageDriver = LoadMessageDriver(StringLookup.kt(2076192300), 1096045364));
                }
            }
        }
        return messageDriver;
    }

    private AuthorizationConfigurationBuilder GetAuthorizationBuilder()
    {
        return authorizationBuilder;
    }

    private void SetAuthorizationBuilder(AuthorizationConfigurationBuilder authorizationConfigurationBuilder)
    {
        authorizationBuilder = authorizationConfigurationBuilder;
    }

    /// <summary>
    /// Builds the parameter array that ParseSelection later reads. Element 0 is the ATSDevices
    /// name, and the remaining elements are indices. It returns null when no ConfigurationControl
    /// is the first hosted view or when the selected DevType is not a valid ATSDevices name.
    /// </summary>
    private object[] GetSelectedDeviceParams()
    {
        if (hostControl.Controls.Count <= 0)
        {
            return null;
        }

        if (!(hostControl.Controls[0] is ConfigurationControl control))
        {
            return null;
        }
        ATSDevices aTSDevices;
        try
        {
            // Enum.Parse throws on a null or unknown name; the catch turns that into null, so the
            // command receives no parameters.
            aTSDevices = (ATSDevices)Enum.Parse(typeof(ATSDevices), control.SelectedEntityData.DevType);
        }
        catch (Exception)
        {
            return null;
        }

        List<object> list = new List<object>();
        list.Add((object)aTSDevices.ToString());
        // For the panel type the index is always 1, so the result is the type name followed by 1,
        // whatever the list selection is.
        if (aTSDevices == PanelDevice)
        {
            list.Add((object)1);
        }
        else
        {
            // For every other type, the index of each selected list item is added in selection
            // order; ParseSelection sorts them later.
            foreach (DeviceItemData selectedItem in control.DeviceListControl.SelectedItems)
            {
                list.Add((object)selectedItem.Index);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Only commands 8, 9 and 65545 get the current selection. 65545 is 9 | 0x10000, the identifier
    /// AdjustCommandIdentifier produces for 9 without edit permission, so both variants receive the
    /// same parameters.
    /// </summary>
    object[] IUdDevice.PrepareCommandParams(int commandIdentifier)
    {
        if (commandIdentifier == 8 || commandIdentifier == 9 || commandIdentifier == 65545)
        {
            return GetSelectedDeviceParams();
        }
        return null;
    }

    /// <summary>
    /// Returns null until the connection has a non-empty Info, so the host sees no device
    /// information while offline.
    /// </summary>
    IUdDeviceInfo IUdDevice.Info
    {
        get
        {
            if (connection == null || string.IsNullOrEmpty(connection.Info))
            {
                return null;
            }
            return new DeviceInfo(connection.Version, connection.CSAcc, connection.SystemAcc);
        }
    }

    bool IUdDevice.ReadOnly
    {
        get
        {
            return readOnly;
        }
        set
        {
            readOnly = value;
        }
    }

    public MenuStrip GetMenuStrip()
    {
        return null;
    }

    public ToolStrip[] GetToolStrips()
    {
        return null;
    }

    /// <summary>
    /// Releases nothing; hosted views are released by DisposeControls.
    /// </summary>
    public void Dispose()
    {
    }

    public bool IsOfflineCapable()
    {
        return false;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public int GetDefaultPriority()
    {
        return 0;
    }

    /// <summary>
    /// Host cancellation only marks the progress as canceled; the running worker stops at its next
    /// Progress call.
    /// </summary>
    void IUdProcess.Cancel()
    {
        ((IUdProgressIndicator)this).Cancel();
    }

    UdDeviceState IUdDevice.DeviceState
    {
        get
        {
            return deviceState;
        }
    }

    /// <summary>
    /// Runs the account download synchronously on the caller's thread, and failures are logged with
    /// severity Error instead of being thrown.
    /// </summary>
    void IUdDevice.AdjustPanelCode()
    {
        Action<string> action = new Action<string>(LogPanelCodeError);
        this.DownloadAccountData(action);
    }

    /// <summary>
    /// An unknown identifier returns false without logging; a known one runs through RunCommand.
    /// </summary>
    bool IUdDevice.ExecuteCommand(int identifier, object[] parameters)
    {
        MenuCommand command = MenuCommand.GetCommand(identifier);
        if (command == null)
        {
            return false;
        }
        return this.RunCommand(command, parameters);
    }

    /// <summary>
    /// Reacts to a host mode change. Going offline closes and drops the connection. Going online
    /// reuses or creates a connection, opens it, and records device activity once Info is
    /// available.
    /// </summary>
    void IUdDevice.ConnectionStateChanged()
    {
        // After this branch the connection is null, so SetDeviceState coerces to offline anyway.
        if (ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Mode == ConnectionModeOffline)
        {
            if (connection != null)
            {
                connection.CloseConnection();
                connection = null;
            }
            this.SetDeviceState(DeviceStateOffline);
        }
        // Mode is resolved again, so the second branch sees the current mode.
        if (ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Mode != ConnectionModeOffline)
        {
            if (connection == null)
            {
                connection = new ClassicConnection(GetFailureLog(), ServiceProviderExtensions.Resolve<IUdPocketCipher>((IServiceProvider)this.GetContext()), GetMessageDriver(), GetDeviceIdentifier(), (IPanelConnectionEvents)this);
            }
            Action<string> action = new Action<string>(LogConnectionStateWarning);
            try
            {
                connection.OpenConnection(action);
            }
            catch (AtsFaultException ex)
            {
                if (GetFailureLog().LogOn)
                {
                    var logEditor = GetFailureLog();
                    logEditor.Write(string.Format("connection exception {0}", (object)ex));
                }
                GetLog().Log(SeverityError, 13000001, ex.Message);
            }
            // The state follows Info: a failed open leaves Info null and the device offline.
            this.SetDeviceState((connection.Info != null) ? DeviceStateConnected : DeviceStateOffline);
            if (connection.Info != null)
            {
                IDbConnection dbConnection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider)this.GetContext()).CreateConnection();
                string customIdentifier;

                try
                {
                    customIdentifier = AccCode.GetCustomIdentifier(GetDeviceIdentifier(), dbConnection.CreateCommand());
                }
                finally
                {
                    if (dbConnection != null)
                    {
                        dbConnection.Dispose();
                    }
                }
                ServiceProviderExtensions.Resolve<IUdContextActivity>((IServiceProvider)this.GetContext()).LockedDeviceActivity(customIdentifier, ActivityDevicePanel);
            }
        }
        // Compares availability under the current state with the cached values and raises only the
        // differences, each one queued to the thread pool.
        foreach (MenuCommand command in MenuCommand.GetAllCommands())
        {
            bool available = command.IsAvailable(deviceState);
            int identifier = command.Identifier;
            if (commandStates[identifier] != available)
            {
                commandStates[identifier] = available;
                ThreadPool.QueueUserWorkItem((WaitCallback)delegate
                {
                    this.RaiseCommandStateChanged(identifier, available);
                });
            }
        }
    }

    /// <summary>
    /// Logs the command caption when there is one, then executes the command with this instance as
    /// its context. Success is whatever IsExecutable reports after execution; any exception is
    /// logged and turns into false.
    /// </summary>
    public bool RunCommand(MenuCommand command, object[] parameters)
    {
        string caption = command.GetCaption();
        if (caption != null)
        {
            GetLog().Log(SeverityInfo, 11797760, caption);
        }
        try
        {
            command.Execute((CommandContext)this, parameters);
            return command.IsExecutable();
        }
        catch (Exception ex)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format("error executing {0} with {1}: {2}", (object)command, (object)parameters, (object)ex));
            }
            GetLog().Log(SeverityError, 12322560, ex.Message);
            return false;
        }
    }

    void IUdDevice.ExecuteFullUpload()
    {
        this.StartFullUpload();
    }

    /// <summary>
    /// For commands 7 and 9 without edit-message permission, the 0x10000 bit is set; for example, 9
    /// becomes 65545 and 7 becomes 65543. Any other identifier passes through unchanged.
    /// </summary>
    int IUdDevice.AdjustCommandIdentifier(int commandIdentifier)
    {
        if (commandIdentifier == 7 || commandIdentifier == 9)
        {
            if (ServiceProviderExtensions.Resolve<IUdContextAuthorization>((IServiceProvider)this.GetContext()).IsAuthorized(EditMessagePermission))
            {
                return commandIdentifier;
            }
            return commandIdentifier | 0x10000;
        }
        return commandIdentifier;
    }

    /// <summary>
    /// Does nothing if the control is already hosted. Otherwise the current child is removed, not
    /// disposed, because WinForms Clear does not dispose, and its owning field keeps it.
    /// </summary>
    protected void ShowControl(Control control)
    {
        if (!hostControl.Controls.Contains(control))
        {
            hostControl.Controls.Clear();
            hostControl.Controls.Add(control);
        }
    }

    /// <summary>
    /// Shared body of every queued transfer. It opens a database connection, runs the connection
    /// method with this instance as progress, logs the text, and records activity under the
    /// device's custom identifier. Whatever happens, it disposes the connection, returns to
    /// connected and raises a finished progress.
    /// </summary>
    private void RunDatabaseAction(Action<IDbConnection, IUdProgressIndicator> action, string text, ActivityType activityType)
    {
        IDbConnection dbConnection = null;
        try
        {
            dbConnection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider)this.GetContext()).CreateConnection();
            // A cancellation that Progress raises as OperationCanceledException leaves here and
            // lands in the catch below like any other failure.
            action(dbConnection, (IUdProgressIndicator)this);
            if (!string.IsNullOrEmpty(text))
            {
                GetLog().Log(SeverityInfo, 11804929, text);
            }
            // The activity is recorded only after the action succeeds, because an exception skips
            // straight to the catch.
            string customIdentifier = AccCode.GetCustomIdentifier(GetDeviceIdentifier(), dbConnection.CreateCommand());
            ServiceProviderExtensions.Resolve<IUdContextActivity>((IServiceProvider)this.GetContext()).LockedDeviceActivity(customIdentifier, activityType);
        }
        catch (Exception ex)
        {
            if (GetFailureLog().LogOn)
            {
                var logEditor = GetFailureLog();
                logEditor.Write(string.Format("{0}({1}, {2}) error: {3}", (object)action.Method.Name, (object)text, (object)activityType, (object)ex));
            }
            GetLog().Log(SeverityError, 11207680, ex.Message);
        }
        finally
        {
            if (dbConnection != null)
            {
                dbConnection.Dispose();
            }
            // Connected is still subject to coercion, so a connection that has lost its Info ends
            // up offline.
            this.SetDeviceState(DeviceStateConnected);
            ((IUdProgressIndicator)this).Finish();
        }
    }

    /// <summary>
    /// Sets the state and informs the host. A null connection, or a connection without Info, always
    /// forces the offline state, whatever is requested.
    /// </summary>
    private void SetDeviceState(UdDeviceState state)
    {
        if (connection == null)
        {
            state = DeviceStateOffline;
        }
        else if (connection.Info == null)
        {
            state = DeviceStateOffline;
        }
        // An unchanged state still raises OnConnectionStateChanged, but the command cache is left
        // alone.
        if (deviceState == state)
        {
            this.RaiseConnectionStateChanged(GetDeviceIdentifier(), state);
            return;
        }
        deviceState = state;
        this.RaiseConnectionStateChanged(GetDeviceIdentifier(), state);
        foreach (MenuCommand command in MenuCommand.GetAllCommands())
        {
            bool available = command.IsAvailable(state);
            int identifier = command.Identifier;
            if (commandStates[identifier] != available)
            {
                commandStates[identifier] = available;
                // Each changed command is raised on a thread-pool thread, so the callback runs off
                // the caller's thread and may run after this method has returned.
                ThreadPool.QueueUserWorkItem((WaitCallback)delegate
                {
                    this.RaiseCommandStateChanged(identifier, available);
                });
            }
        }
    }

    /// <summary>
    /// Opens a temporary panel over the host channel, runs a fixed sequence of queries, and returns
    /// the version, the system account and the engineering account. Each step must succeed or its
    /// result is turned into an exception; the three checkDevice queries only have to succeed.
    /// </summary>
    internal static IUdDeviceInfo ProbePanel(IUdFailureLog udFailureLog, IUdConnection udConnection, AuthorizationConfigurationBuilder authorizationConfigurationBuilder, bool checkDevice)
    {
        try
        {
            // Addressing, the encryption key and the multidrop setting come from the builder; the
            // two passwords are copied onto the probe data before the panel is created.
            ClassicConnection.UdProbeData udProbeData = new ClassicConnection.UdProbeData(udFailureLog, udConnection, new Func<bool, int>(authorizationConfigurationBuilder.GetPanelAddress), authorizationConfigurationBuilder.GetEncryptionKey(), authorizationConfigurationBuilder.IsMultidrop);
            udProbeData.OutgoingPassword = authorizationConfigurationBuilder.OutgoingPassword;
            udProbeData.IncomingPassword = authorizationConfigurationBuilder.ConnectionPassword;
            // The using block disposes the panel even when a step throws before Close.
            using (AtsClassicPanel atsClassicPanel = udProbeData.CreatePanel())
            {
                ClassicControlPanel obj = atsClassicPanel;
                obj.PingSettings = PingSettings.Disabled;
                obj.Open(udConnection.Channel as ICommunicationChannel, false);
                // The key is applied to the panel only for an encrypted probe, before any message
                // is exchanged.
                if (udProbeData.IsEncrypted)
                {
                    obj.SetEncryptionKey(udProbeData.EncryptionKey);
                }
                IMessageFactory messageFactory = GetMessageDriver().CreateFactory();
                ConnectionOpenResult connectionOpenResult;

                // Every step after this one follows the same pattern: a non-success result becomes
                // the exception built by PrepareErrorMessage.
                if ((connectionOpenResult = udProbeData.OpenConnection(atsClassicPanel, messageFactory)) != ConnectionOpenSuccess)
                {
                    throw udProbeData.PrepareErrorMessage(connectionOpenResult);
                }
                if (checkDevice)
                {
                    IMessage message;
                    if ((connectionOpenResult = udProbeData.CheckAtsDevice(atsClassicPanel, messageFactory, out message)) != ConnectionOpenSuccess)
                    {
                        throw udProbeData.PrepareErrorMessage(connectionOpenResult);
                    }
                    int computerAddress;
                    if ((connectionOpenResult = udProbeData.GetComputerAddress(atsClassicPanel, messageFactory, out computerAddress)) != ConnectionOpenSuccess)
                    {
                        throw udProbeData.PrepareErrorMessage(connectionOpenResult);
                    }
                    string panelName;
                    if ((connectionOpenResult = udProbeData.GetPanelName(atsClassicPanel, messageFactory, out panelName)) != ConnectionOpenSuccess)
                    {
                        throw udProbeData.PrepareErrorMessage(connectionOpenResult);
                    }
                }
                string caption;
                // The version query and the two account queries always run, whether or not
                // checkDevice is set.
                if ((connectionOpenResult = udProbeData.GetPanelVersion(atsClassicPanel, messageFactory, out caption)) != ConnectionOpenSuccess)
                {
                    throw udProbeData.PrepareErrorMessage(connectionOpenResult);
                }
                string systemAcc = null;
                if ((connectionOpenResult = udProbeData.GetSystemAcc(atsClassicPanel, messageFactory, out systemAcc)) != ConnectionOpenSuccess)
                {
                    throw udProbeData.PrepareErrorMessage(connectionOpenResult);
                }
                string engAcc = "0000";
                if ((connectionOpenResult = udProbeData.GetEngAcc(atsClassicPanel, messageFactory, out engAcc)) != ConnectionOpenSuccess)
                {
                    throw udProbeData.PrepareErrorMessage(connectionOpenResult);
                }
                obj.Close();
                return new DeviceInfo(caption, systemAcc, engAcc);
            }
        }
        catch (AtsFaultException ex)
        {
            // Fault exceptions keep their type; a timeout becomes a plain Exception with a
            // localized message, and anything else becomes an AtsFaultException that carries the
            // original message.
            throw ex;
        }
        catch (TimeoutException)
        {
            throw new Exception(LocalizedStrings.GetStringResource64());
        }
        catch (Exception ex2)
        {
            throw new AtsFaultException(ex2.Message);
        }
    }

    /// <summary>
    /// Failures in the host callback are logged and swallowed, so a faulty subscriber cannot break
    /// a state change or the constructor.
    /// </summary>
    private void RaiseCommandStateChanged(int identifier, bool enabled)
    {
        try
        {
            if (commandStateCallback != null)
            {
                commandStateCallback(identifier, enabled);
            }
        }
        catch (Exception ex)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format("error firing device state changed {0}, {1}: {2}", (object)identifier, (object)enabled, (object)ex));
            }
            GetLog().Log(SeverityInfo, 11272960, ex.Message);
        }
    }

    /// <summary>
    /// Returns every MODEL value stored for the first four characters of the account code, or an
    /// empty array when there are none. A code shorter than four characters throws
    /// ArgumentOutOfRangeException from Substring.
    /// </summary>
    internal static int[] QueryIdsByCode(IDbConnection connection, string accountCode)
    {
        if (connection == null)
        {
            throw new ArgumentNullException("context");
        }
        if (accountCode == null)
        {
            throw new ArgumentNullException("activationCode");
        }

        using (IDbCommand dbCommand = connection.CreateCommand())
        {
            dbCommand.CommandText = "\r\nSELECT MODEL\r\nFROM CSM_BELL_MODELS\r\nWHERE ACC_CD = :accCode\r\n";
            IDbDataParameter dbDataParameter = dbCommand.CreateParameter();
            dbDataParameter.ParameterName = "accCode";
            // Only the first four characters are matched; for example, a code of six characters
            // and one of eight that share their first four return the same models.
            dbDataParameter.Value = accountCode.Substring(0, 4);
            dbDataParameter.DbType = DbType.String;
            dbDataParameter.Size = 4;
            dbCommand.Parameters.Add(dbDataParameter);
            List<int> list = new List<int>();
            using (IDataReader dataReader = dbCommand.ExecuteReader())
            {
                while (dataReader.Read())
                {
                    list.Add(dataReader.GetInt32(0));
                }
                return list.ToArray();
            }
        }
    }

    /// <summary>
    /// Loads the driver file from the directory of this assembly and accepts it only if its
    /// ProtocolType matches the requested one; either failure is reported as FileLoadException.
    /// </summary>
    private static IMessageDriver LoadMessageDriver(string fileName, int protocolType)
    {
        IMessageDriver messageDriver;
        try
        {
            messageDriver = MessageDriverLoader.LoadDriver(Path.Combine(Path.GetDirectoryName(typeof(ClassicDevice).Assembly.Location), fileName), false);
        }
        catch (Exception innerException)
        {
            throw new FileLoadException("Error loading message driver", innerException);
        }
        // A driver that loads but reports another protocol type is rejected, so a wrong file
        // cannot be cached as the shared driver.
        if (messageDriver.ProtocolType != protocolType)
        {
            throw new FileLoadException("Loaded driver does not match specified protocol type");
        }
        return messageDriver;
    }

    internal Control GetHostControl()
    {
        return hostControl;
    }

    /// <summary>
    /// Releases the configuration presenter, the configuration control and the diagnostics view if
    /// they exist; the fields keep their references afterwards.
    /// </summary>
    public void DisposeControls()
    {
        configPresenter?.Dispose();
        ((Component)configurationControl)?.Dispose();
        diagnostics?.Dispose();
    }

    /// <summary>
    /// Returns null instead of throwing when the context has no connection service.
    /// </summary>
    IUdConnection IPanelConnectionEvents.GetConnection()
    {
        if (!ServiceProviderExtensions.TryResolve<IUdConnection>((IServiceProvider)this.GetContext(), out IUdConnection result))
        {
            return null;
        }
        return result;
    }

    /// <summary>
    /// These five getters fall back to a builder made from the current connection parameters. With
    /// no stored builder, each call builds and discards a new one.
    /// </summary>
    byte[] IPanelConnectionEvents.GetMasterEncryptionKey()
    {
        return (GetAuthorizationBuilder() ?? new AuthorizationConfigurationBuilder(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider)this.GetContext()), ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Parameters)).GetEncryptionKey();
    }

    string IPanelConnectionEvents.GetConnectionPassword()
    {
        return (GetAuthorizationBuilder() ?? new AuthorizationConfigurationBuilder(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider)this.GetContext()), ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Parameters)).ConnectionPassword;
    }

    string IPanelConnectionEvents.GetOutgoingPassword()
    {
        return (GetAuthorizationBuilder() ?? new AuthorizationConfigurationBuilder(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider)this.GetContext()), ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Parameters)).OutgoingPassword;
    }

    int IPanelConnectionEvents.GetPanelAddress(bool getBroadcastAddress)
    {
        return (GetAuthorizationBuilder() ?? new AuthorizationConfigurationBuilder(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider)this.GetContext()), ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Parameters)).GetPanelAddress(getBroadcastAddress);
    }

    bool IPanelConnectionEvents.IsMultiDrop()
    {
        return (GetAuthorizationBuilder() ?? new AuthorizationConfigurationBuilder(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider)this.GetContext()), ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Parameters)).IsMultidrop;
    }

    /// <summary>
    /// A timeout message, when there is one, is logged as a warning, then the host connection is
    /// disconnected, which the host presumably reports back through ConnectionStateChanged.
    /// </summary>
    void IPanelConnectionEvents.CommunicationTimeout(string message)
    {
        if (!string.IsNullOrEmpty(message))
        {
            GetLog().Log(SeverityWarning, 12650752, message);
        }
        ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Disconnect();
    }

    /// <summary>
    /// Writes the reported memory model into the PANEL row of this device using parameters; a
    /// missing row updates nothing without error.
    /// </summary>
    void IPanelConnectionEvents.UpdateMemoryModel(int memoryModel)
    {
        using (IDbConnection dbConnection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider)this.GetContext()).CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = "\r\nUPDATE PANEL SET MEMORY_MODEL = :model WHERE ID = :deviceId\r\n";
                dbCommand.AddParameter("model", DbType.Int32).Value = memoryModel;
                dbCommand.AddParameter("deviceId", DbType.Int32).Value = GetDeviceIdentifier();
                dbCommand.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Returns null both when the device has no PANEL row and when FIRMWARE is NULL.
    /// </summary>
    string IPanelConnectionEvents.GetFirmwareFromDb()
    {
        using (IDbConnection dbConnection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider)this.GetContext()).CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = "\r\nSELECT FIRMWARE FROM PANEL WHERE ID = :deviceId\r\n";
                dbCommand.AddParameter("deviceId", DbType.Int32).Value = GetDeviceIdentifier();
                using (IDataReader dataReader = dbCommand.ExecuteReader())
                {
                    // The ordinal is taken from the reader's schema before the first Read, so it
                    // is valid even when no row follows.
                    int ordinal = dataReader.GetOrdinal("FIRMWARE");
                    if (!dataReader.Read())
                    {
                        return null;
                    }
                    if (dataReader.IsDBNull(ordinal))
                    {
                        return null;
                    }
                    return dataReader.GetString(ordinal);
                }
            }
        }
    }

    IUdAccountValidatorHelper IPanelConnectionEvents.GetAccountCodeValidatorHelper()
    {
        return ServiceProviderExtensions.Resolve<IUdAccountValidatorHelper>((IServiceProvider)this.GetContext());
    }

    IUdAuthorizationParametersHelper IPanelConnectionEvents.GetAuthorizationHelper()
    {
        return ServiceProviderExtensions.Resolve<IUdAuthorizationParametersHelper>((IServiceProvider)this.GetContext());
    }

    /// <summary>
    /// Moves from connected to command control, then builds or reuses the controller, wires the
    /// host callbacks, and starts the status observer and the controller. On any failure it stops
    /// again and returns to connected.
    /// </summary>
    void IUdCommandAndControl.StartCommandAndControl()
    {
        if (deviceState == DeviceStateConnected)
        {
            this.SetDeviceState(DeviceStateCommandControl);
        }
        // Checked again because SetDeviceState may have coerced to offline, in which case nothing
        // is started.
        if (deviceState == DeviceStateCommandControl)
        {
            try
            {
                // The controller is reused while it exists; StopCommandAndControl clears it, so
                // the next start builds a new one with a new database connection.
                if (commandController == null)
                {
                    commandController = new CommandControlController(GetFailureLog(), (IPanelConnection)connection, GetDeviceIdentifier(), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider)this.GetContext()).CreateConnection());
                }
                // Delegates are immutable, so these assignments capture the subscribers present
                // now; handlers added later reach the controller only on the next start.
                commandController.UpdateFlagsCallback = deviceFlagsChanged;
                commandController.UpdateTimeCallback = deviceTimeChanged;
                commandController.UpdateLiveLogCallback = deviceLiveLogChanged;
                // The two timings default to 200 and 500 when the application settings do not
                // provide them.
                commandController.DelayBetweenFlag = AppSettings.GetAppSettingOrDefault(StringLookup.kt(2076189677), 200);
                commandController.StatusRefreshDueTime = AppSettings.GetAppSettingOrDefault(StringLookup.kt(2076189450), 500);
                commandController.DeviceLogCallback = new EventHandler<EventUdDeviceLog>(this.OnDeviceLog);
                commandController.DeviceControlProgressChangedCallback = deviceControlProgressChanged;
                commandController.DeviceReportCallback = fileReceived;
                commandController.DeviceControlViewActionCallback = deviceControlViewChanged;
                ((IActiveSystemControl)connection).StartCommandAndControl((IPanelStatusObserver)commandController);
                ((ICommandController)commandController).Start();
            }
            catch (Exception ex)
            {
                ((IUdCommandAndControl)this).StopCommandAndControl();
                // Stop only acts while in command control, so after a failed start it cleans up,
                // and this line then sets connected explicitly.
                this.SetDeviceState(DeviceStateConnected);
                if (GetFailureLog().LogOn)
                {
                    var logEditor = GetFailureLog();
                    logEditor.Write(string.Format("exception starting c&c {0}", (object)ex));
                }
                GetLog().Log(SeverityError, 11743488, ex.Message);
            }
        }
    }

    /// <summary>
    /// Acts only in the command-control state: it logs, stops the connection side and then the
    /// controller, returns to connected and drops the controller.
    /// </summary>
    void IUdCommandAndControl.StopCommandAndControl()
    {
        if (deviceState == DeviceStateCommandControl)
        {
            GetLog().Log(SeverityInfo, 0, LocalizedStrings.GetStringResource59());
            ((IActiveSystemControl)connection).StopCommandAndControl();
            // A start that failed building the controller stops here with none.
            if (commandController != null)
            {
                ((ICommandController)commandController).Stop();
            }
            this.SetDeviceState(DeviceStateConnected);
            // The controller is released after the state change, so the next start creates a fresh
            // one.
            commandController = null;
        }
    }

    void IUdCommandAndControl.ReconnectCommandAndControl(string accountCode)
    {
        throw new NotSupportedException();
    }

    void IUdCommandAndControl.LogCommandAndControl(UdLogSeverity severity, int code, string message)
    {
        GetLog().Log(severity, code, message);
    }

    /// <summary>
    /// Forwards controller log events into the host device log with their severity and code
    /// unchanged.
    /// </summary>
    private void OnDeviceLog(object sender, EventUdDeviceLog eventUdDeviceLog)
    {
        ((IUdCommandAndControl)this).LogCommandAndControl(eventUdDeviceLog.Severity, eventUdDeviceLog.Code, eventUdDeviceLog.Message);
    }

    /// <summary>
    /// Without a running controller the request is ignored silently; PerformOperation,
    /// PerformArmAll and PerformDisarmAll behave the same way.
    /// </summary>
    void IUdCommandAndControl.RequestDeviceFlags(int flags)
    {
        if (commandController != null)
        {
            commandController.RequestDeviceFlags(flags);
        }
    }

    int IUdCommandAndControl.RequestResetCode()
    {
        throw new NotSupportedException();
    }

    void IUdCommandAndControl.PerformOperation(int command, int operationType, int[] areas, int zone, object[] parameters)
    {
        if (commandController != null)
        {
            commandController.PerformOperation(command, operationType, areas, zone, parameters);
        }
    }

    void IUdCommandAndControl.PerformCommandReport(DocumentType documentType, object[] parameters)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Applies the same operation to every area the controller knows about; arm and disarm differ
    /// only in the second argument, 1 against 3.
    /// </summary>
    void IUdCommandAndControl.PerformArmAll()
    {
        if (commandController != null)
        {
            int[] allAreas = commandController.GetAllAreas();
            commandController.PerformOperation(5, 1, allAreas, 0, null);
        }
    }

    void IUdCommandAndControl.PerformDisarmAll()
    {
        if (commandController != null)
        {
            int[] allAreas = commandController.GetAllAreas();
            commandController.PerformOperation(5, 3, allAreas, 0, null);
        }
    }

    void IUdCommandAndControl.PerformArmWithZones()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Runs start, arm all, a progress of 100 and stop in order. If start fails there is no
    /// controller, so arming is skipped but progress 100 is still raised.
    /// </summary>
    public void RunArmAllScript(object[] parameters)
    {
        GetLog().Log(SeverityInfo, 0, LocalizedStrings.GetStringResource47());
        ((IUdCommandAndControl)this).StartCommandAndControl();
        ((IUdCommandAndControl)this).PerformArmAll();
        this.RaiseControlProgress(GetDeviceIdentifier(), 100);
        ((IUdCommandAndControl)this).StopCommandAndControl();
    }

    public void RunDisarmAllScript(object[] parameters)
    {
        GetLog().Log(SeverityInfo, 0, LocalizedStrings.GetStringResource48());
        ((IUdCommandAndControl)this).StartCommandAndControl();
        ((IUdCommandAndControl)this).PerformDisarmAll();
        this.RaiseControlProgress(GetDeviceIdentifier(), 100);
        ((IUdCommandAndControl)this).StopCommandAndControl();
    }

    /// <summary>
    /// Stops command and control, replaces any earlier diagnostics view with a new one, and wires
    /// its run action to raise OnExecuteCommand so the host executes the chosen command.
    /// </summary>
    public void ShowDiagnostics()
    {
        StopControl();
        if (diagnostics != null)
        {
            diagnostics.Dispose();
        }
        diagnostics = new Diagnostics();
        diagnostics.Dock = DockStyle.Fill;
        diagnostics.AddRunAction(new Action<int, object[]>(this.RaiseExecuteCommand));
        this.ShowControl(diagnostics);
    }

    /// <summary>
    /// In offline mode the connection is dropped and nothing runs. Otherwise, only the connected
    /// state starts the log upload, with 4 as the command to run on completion.
    /// </summary>
    public void StartBackgroundTransfer(object[] parameters)
    {
        if (ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Mode == ConnectionModeOffline)
        {
            connection = null;
            return;
        }
        StopControl();
        if (deviceState == DeviceStateConnected)
        {
            ((IUdProgressIndicator)this).Start(LocalizedStrings.GetStringResource28(), 4);
            this.SetDeviceState(DeviceStateLogTransfer);
            ThreadPool.QueueUserWorkItem(delegate
            {
                // The connection field is read when the work item runs, not when it is queued.
                this.RunDatabaseAction(new Action<IDbConnection, IUdProgressIndicator>(connection.UploadLog), LocalizedStrings.GetStringResource45(), ActivityType.DeviceLog);
            });
        }
    }

    /// <summary>
    /// Publishes a progress step and is also the cancellation point. The step is raised first, then
    /// OperationCanceledException is thrown if Cancel was called, which aborts the worker that
    /// reported it.
    /// </summary>
    void IUdProgressIndicator.Progress(int progress, string message)
    {
        if (message != null)
        {
            // Line breaks become spaces so that the message stays on one line; for example,
            // "a\r\nb" becomes "a  b".
            message = message.Replace('\r', ' ').Replace('\n', ' ');
        }
        ((IUdProgressData)this).Message = message;
        ((IUdProgressData)this).Progress = progress;
        ((IUdProgressData)this).ErrorState = ProgressErrorNone;
        RaiseProgress();

        if (((IUdProgressData)this).Canceled)
        {
            throw new OperationCanceledException();
        }
    }

    /// <summary>
    /// Records a non-fatal failure: the message is built from the localized prefix and the
    /// exception, the error state becomes Failed, and progress is raised without stopping the
    /// worker.
    /// </summary>
    void IUdProgressIndicator.Warn(string message, Exception ex)
    {
        // Dereferences the exception first, so a null ex throws NullReferenceException before any
        // state changes.
        _ = ex.Message;
        AppendProgressError(LocalizedStrings.GetStringResource51(), ex);
        ((IUdProgressData)this).ErrorState = ProgressErrorFailed;
        RaiseProgress();
    }

    /// <summary>
    /// Setting the state to Finished makes RaiseProgress send the event even when the message and
    /// value have not changed, and it replaces a Canceled state.
    /// </summary>
    void IUdProgressIndicator.Finish()
    {
        ((IUdProgressData)this).State = ProgressFinished;
        ((IUdProgressData)this).Progress = 100;
        ((IUdProgressData)this).Message = null;
        RaiseProgress();
    }

    /// <summary>
    /// Resets every progress field and marks the progress as running, but raises nothing; the first
    /// Progress call produces the first event.
    /// </summary>
    void IUdProgressIndicator.Start(string name, int completeCommandIdentifier)
    {
        ResetProgress();
        ((IUdProgressData)this).Name = name;
        ((IUdProgressData)this).CompleteCommandIdentifier = completeCommandIdentifier;
        ((IUdProgressData)this).State = ProgressRunning;
    }

    /// <summary>
    /// Only changes the state; RaiseProgress sends it only if the message or value differs from the
    /// last report, because Canceled is not the Finished state.
    /// </summary>
    void IUdProgressIndicator.Cancel()
    {
        ((IUdProgressData)this).State = ProgressCanceled;
        RaiseProgress();
    }

    /// <summary>
    /// Builds a multi-line message from the command name, the exception message and every entry of
    /// the exception's Data dictionary, and marks the progress as failed. It is ignored while no
    /// progress is active.
    /// </summary>
    internal void AppendProgressError(string command, Exception ex)
    {
        if (((IUdProgressData)this).State == ProgressIdle)
        {
            return;
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendFormat("{0}: {1}", command, ex.Message);
        // Each Data entry adds a line of the form key=value; for example, one entry with key
        // "node" and value 3 adds "node=3" below "cmd: msg".
        foreach (DictionaryEntry entry in ex.Data)
        {
            stringBuilder.AppendLine().AppendFormat("{0}={1}", entry.Key, entry.Value);
        }
        ((IUdProgressData)this).Message = stringBuilder.ToString();
        ((IUdProgressData)this).Exceptions = true;
        ((IUdProgressData)this).ErrorState = ProgressErrorFailed;
    }

    /// <summary>
    /// Builds a separate presenter around a new configuration control only to run the check. A null
    /// result means success; any other text is logged as an error and makes the result false.
    /// </summary>
    private bool VerifyConfiguration(string path)
    {
        ConfigPresenter presenter = new ConfigPresenter(this.GetContext(), new ConfigurationControl(ServiceProviderExtensions.Resolve<IUdDeviceExists>((IServiceProvider)this.GetContext()), ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider)this.GetContext()).IsMultiuser), new ConfigServiceExtra((IServiceProvider)this.GetContext()), readOnly);
        presenter.ConfigService.Initialize();
        string failure = ((ConfigService)presenter.ConfigService).VerifyConfiguration(path);
        if (failure == null)
        {
            return true;
        }
        GetLog().Log(SeverityError, 45491200, failure);
        return false;
    }

    /// <summary>
    /// Starts a full download in the background after a configuration check on the whole
    /// configuration, which is done by passing a null path. sectionMemory picks DownloadFull or
    /// DownloadFullButUsers.
    /// </summary>
    public void StartFullDownload(bool sectionMemory)
    {
        if (ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider)this.GetContext()).Mode == ConnectionModeOffline)
        {
            connection = null;
            return;
        }
        StopControl();
        if (deviceState == DeviceStateConnected)
        {
            if (!this.VerifyConfiguration(null))
            {
                return;
            }
            ((IUdProgressIndicator)this).Start(LocalizedStrings.GetStringResource35(), 0);
            this.SetDeviceState(DeviceStateTransfer);
            // The method group binds to the current connection when it is created, so the queued
            // work uses this connection even if the field changes later.
            Action<IDbConnection, IUdProgressIndicator> action = sectionMemory ? new Action<IDbConnection, IUdProgressIndicator>(connection.DownloadFull) : new Action<IDbConnection, IUdProgressIndicator>(connection.DownloadFullButUsers);
            ThreadPool.QueueUserWorkItem(delegate
            {
                this.RunDatabaseAction(action, null, ActivityType.DownloadFull);
            });
        }
    }

    /// <summary>
    /// Downloads only the selected entities. It parses the selection, stores it on the connection,
    /// checks the configuration of each section, then queues DownloadAll or DownloadAllButUsers.
    /// </summary>
    public void StartAllDownload(bool sectionMemory, object[] parameters)
    {
        // Only the Unknown state stops early here; offline mode is not tested, unlike
        // StartFullDownload.
        if (deviceState == DeviceStateUnknown)
        {
            connection = null;
            return;
        }
        KeyValuePair<string, IntegerIterator>[] selection = ParseSelection(parameters);
        if (selection == null)
        {
            return;
        }
        StopControl();
        // The selection is stored on the connection before the connected check, so it stays there
        // even when no download starts.
        connection.SelectedNode = selection;
        if (deviceState == DeviceStateConnected)
        {
            // The node section, which ParseSelection puts first, is checked before the device
            // section; the first failing check ends the method with nothing queued.
            for (int i = 0; i < selection.Length; i++)
            {
                KeyValuePair<string, IntegerIterator> keyValuePair = selection[i];
                if (!this.VerifyConfiguration(keyValuePair.Key))
                {
                    return;
                }
            }
            ((IUdProgressIndicator)this).Start(LocalizedStrings.GetStringResource38(), 0);
            this.SetDeviceState(DeviceStateTransfer);
            Action<IDbConnection, IUdProgressIndicator> action = sectionMemory ? new Action<IDbConnection, IUdProgressIndicator>(connection.DownloadAll) : new Action<IDbConnection, IUdProgressIndicator>(connection.DownloadAllButUsers);
            ThreadPool.QueueUserWorkItem(delegate
            {
                this.RunDatabaseAction(action, null, ActivityType.DownloadPartial);
            });
        }
    }

    /// <summary>
    /// Runs the account download synchronously with a new database connection. The selection is
    /// cleared first so that the whole account is read, and failures go to the caller's callback,
    /// not the log.
    /// </summary>
    public void DownloadAccountData(Action<string> exceptionMessage)
    {
        if (deviceState == DeviceStateUnknown)
        {
            connection = null;
            return;
        }
        StopControl();
        connection.SelectedNode = null;
        if (deviceState == DeviceStateConnected)
        {
            ((IUdProgressIndicator)this).Start(LocalizedStrings.GetStringResource35(), 0);
            this.SetDeviceState(DeviceStateTransfer);
            try
            {
                connection.DownloadAcc(ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider)this.GetContext()).CreateConnection(), (IUdProgressIndicator)this);
            }
            catch (Exception ex)
            {
                if (GetFailureLog().LogOn)
                {
                    var logEditor = GetFailureLog();
                    logEditor.Write(string.Format("Exception in ClassicDevice.downloadAcc: {0}", ex));
                }
                exceptionMessage(ex.Message);
            }
            // Connected and Finish run after both success and a caught failure.
            this.SetDeviceState(DeviceStateConnected);
            ((IUdProgressIndicator)this).Finish();
        }
    }

    /// <summary>
    /// Turns the parameters from GetSelectedDeviceParams into ordered sections: an optional node
    /// section derived from the indices, followed by the device-type section with the sorted
    /// indices. It returns null for missing parameters, an unparsable type or a skipped type.
    /// </summary>
    private static KeyValuePair<string, IntegerIterator>[] ParseSelection(object[] parameters)
    {
        if (parameters == null || parameters.Length == 0)
        {
            return null;
        }
        ATSDevices deviceType;
        try
        {
            // A non-string element 0 becomes null through the as cast; Enum.Parse then throws, and
            // the bare catch returns null.
            deviceType = (ATSDevices)Enum.Parse(typeof(ATSDevices), parameters[0] as string);
        }
        catch
        {
            return null;
        }
        StringBuilder stringBuilder = new StringBuilder();
        // With only the type name, no index is added and both iterators below are built from an
        // empty string.
        if (parameters.Length > 1)
        {
            List<int> list = new List<int>();
            list.Add(Convert.ToInt32(parameters[1]));
            for (int i = 2; i < parameters.Length; i++)
            {
                list.Add(Convert.ToInt32(parameters[i]));
            }
            // The indices are sorted before joining; for example, the parameters type, 21, 17, 20
            // give "17,20,21".
            list.Sort();
            stringBuilder.Append(list[0]);
            for (int j = 1; j < list.Count; j++)
            {
                stringBuilder.Append(',').Append(list[j]);
            }
        }
        IntegerIterator integerIterator = new IntegerIterator(stringBuilder.ToString(), ',', ':');
        HashSet<int> nodeIds = new HashSet<int>();
        List<KeyValuePair<string, IntegerIterator>> sections = new List<KeyValuePair<string, IntegerIterator>>();
        switch (deviceType)
        {
            case ZoneDeviceA:
            case ZoneDeviceB:
                // Zone indices below 17 add no node. The others map four to a node through integer
                // division; for example, 17 and 20 give node 1 and 21 gives node 2.
                foreach (int item in (IEnumerable<int>)integerIterator)
                {
                    if (item >= 17)
                    {
                        int zoneNode = (item - 17) / 4 + 1;
                        nodeIds.Add(zoneNode);
                    }
                }
                break;
            case AddressableDeviceA:
            case AddressableDeviceB:
                foreach (int addressIndex in (IEnumerable<int>)integerIterator)
                {
                    // Each block of sixteen addressable indices maps to a node, counting from 12;
                    // for example, 1 and 16 give 12 and 17 gives 13.
                    int addressableNode = (addressIndex - 1) / 16 + 12;
                    nodeIds.Add(addressableNode);
                }
                break;
            case SkippedDeviceA:
            case SkippedDeviceB:
            case SkippedDeviceC:
                return null;
        }
        // Node identifiers come from a HashSet, so duplicates collapse, and they are ordered
        // ascending before being joined.
        if (nodeIds.Count > 0)
        {
            IntegerIterator nodeIterator = new IntegerIterator(string.Join(StringLookup.kt(2076189435), nodeIds.OrderBy(nodeId => nodeId).Select(nodeId => nodeId.ToString()).ToArray()), ',', ':');
            sections.Add(new KeyValuePair<string, IntegerIterator>(NodeDevice.ToString(), nodeIterator));
        }
        // Every accepted type, including those that derive no nodes, ends with its own section
        // holding the sorted indices.
        sections.Add(new KeyValuePair<string, IntegerIterator>(deviceType.ToString(), integerIterator));
        return sections.ToArray();
    }

    /// <summary>
    /// Stops command and control and reuses one log view for the lifetime of this instance, showing
    /// it for this device each time.
    /// </summary>
    public void ShowLogView()
    {
        StopControl();
        if (logControl == null)
        {
            logControl = new LogControl(ServiceProviderExtensions.Resolve<IUdFailureLog>((IServiceProvider)this.GetContext()), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider)this.GetContext()));
        }
        logControl.Show(GetDeviceIdentifier(), null).Dock = DockStyle.Fill;
        this.ShowControl(logControl);
    }

    /// <summary>
    /// Only the connected state starts the upload; the progress carries 1 as the command to run on
    /// completion.
    /// </summary>
    public void StartLogUpload()
    {
        if (deviceState == DeviceStateUnknown)
        {
            connection = null;
            return;
        }
        StopControl();
        if (deviceState == DeviceStateConnected)
        {
            ((IUdProgressIndicator)this).Start(LocalizedStrings.GetStringResource69(), 1);
            this.SetDeviceState(DeviceStateTransfer);
            ThreadPool.QueueUserWorkItem(UploadLogWork);
        }
    }

    /// <summary>
    /// Uses the same selection parsing as StartAllDownload but queues UploadAllWork, so the
    /// connection uploads the selected sections.
    /// </summary>
    public void ShowFilteredLogView(object[] parameters)
    {
        if (deviceState == DeviceStateUnknown)
        {
            connection = null;
            return;
        }
        KeyValuePair<string, IntegerIterator>[] selection = ParseSelection(parameters);
        if (selection == null)
        {
            return;
        }
        StopControl();
        connection.SelectedNode = selection;
        if (deviceState == DeviceStateConnected)
        {
            ((IUdProgressIndicator)this).Start(LocalizedStrings.GetStringResource72(), 0);
            this.SetDeviceState(DeviceStateTransfer);
            ThreadPool.QueueUserWorkItem(UploadAllWork);
        }
    }

    /// <summary>
    /// Queues the full upload, with 0 as the command to run on completion; ExecuteFullUpload on
    /// IUdDevice routes here.
    /// </summary>
    public void StartFullUpload()
    {
        if (deviceState == DeviceStateUnknown)
        {
            connection = null;
            return;
        }
        StopControl();
        if (deviceState == DeviceStateConnected)
        {
            ((IUdProgressIndicator)this).Start(LocalizedStrings.GetStringResource69(), 0);
            this.SetDeviceState(DeviceStateTransfer);
            ThreadPool.QueueUserWorkItem(UploadFullWork);
        }
    }

    /// <summary>
    /// Explicit accessors store subscribers in private fields so that this class can snapshot them
    /// and pass them to the controller and the configuration control.
    /// </summary>
    event EventHandler<EventUdConfigurationChanged> IUdDeviceEvents.OnConfigurationChanged
    {
        add
        {
            configurationChanged += value;
        }
        remove
        {
            configurationChanged -= value;
        }
    }

    event EventHandler<EventUdConnectionStateChangedParameters> IUdDeviceEvents.OnConnectionStateChanged
    {
        add
        {
            connectionStateChanged += value;
        }
        remove
        {
            connectionStateChanged -= value;
        }
    }

    event EventHandler<EventUdConfigurationParametersChangedParameters> IUdDeviceEvents.OnConnectionStringChanged
    {
        add
        {
            connectionStringChanged += value;
        }
        remove
        {
            connectionStringChanged -= value;
        }
    }

    event EventHandler<EventUdProgressParameters> IUdDeviceEvents.OnProgress
    {
        add
        {
            progressChanged += value;
        }
        remove
        {
            progressChanged -= value;
        }
    }

    event EventHandler<EventUdFileParameters> IUdDeviceEvents.OnFile
    {
        add
        {
            fileReceived += value;
        }
        remove
        {
            fileReceived -= value;
        }
    }

    event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnDeviceFlagsChanged
    {
        add
        {
            deviceFlagsChanged += value;
        }
        remove
        {
            deviceFlagsChanged -= value;
        }
    }

    event EventHandler<EventUdDeviceTimeChangedParameters> IUdDeviceEvents.OnDeviceTimeChanged
    {
        add
        {
            deviceTimeChanged += value;
        }
        remove
        {
            deviceTimeChanged -= value;
        }
    }

    /// <summary>
    /// Stored and returned for the host; the reset-code request itself is not supported by
    /// RequestResetCode below.
    /// </summary>
    RequestDeviceResetCodeDelegate IUdDeviceEvents.RequestResetCode
    {
        get
        {
            return requestResetCode;
        }
        set
        {
            requestResetCode = value;
        }
    }

    event EventHandler<EventUdDeviceAlarmsChangedParameters> IUdDeviceEvents.OnDeviceAlarmsChanged
    {
        add
        {
            deviceAlarmsChanged += value;
        }
        remove
        {
            deviceAlarmsChanged -= value;
        }
    }

    event EventHandler<EventUdDeviceLiveLogChangedParameters> IUdDeviceEvents.OnDeviceLiveLogChanged
    {
        add
        {
            deviceLiveLogChanged += value;
        }
        remove
        {
            deviceLiveLogChanged -= value;
        }
    }

    event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnSelectedDeviceFlagsChanged
    {
        add
        {
            selectedDeviceFlagsChanged += value;
        }
        remove
        {
            selectedDeviceFlagsChanged -= value;
        }
    }

    event EventHandler<EventUdDevicePerformOperationParameters> IUdDeviceEvents.OnDevicePerformOperation
    {
        add
        {
            devicePerformOperation += value;
        }
        remove
        {
            devicePerformOperation -= value;
        }
    }

    event EventHandler<EventUdReconnectCommandParameters> IUdDeviceEvents.OnDeviceReconnectControl
    {
        add
        {
            deviceReconnectControl += value;
        }
        remove
        {
            deviceReconnectControl -= value;
        }
    }

    event EventHandler<EventUdDeviceControlProgressChangedParameters> IUdDeviceEvents.OnDeviceControlProgressChanged
    {
        add
        {
            deviceControlProgressChanged += value;
        }
        remove
        {
            deviceControlProgressChanged -= value;
        }
    }

    event EventHandler<EventUdDeviceControlViewChangedParameters> IUdDeviceEvents.OnDeviceControlViewChanged
    {
        add
        {
            deviceControlViewChanged += value;
        }
        remove
        {
            deviceControlViewChanged -= value;
        }
    }

    event EventHandler<EventUdDeviceReportParameters> IUdDeviceEvents.OnDevicePerformReport
    {
        add
        {
            devicePerformReport += value;
        }
        remove
        {
            devicePerformReport -= value;
        }
    }

    event EventHandler<EventUdExecuteCommand> IUdDeviceEvents.OnExecuteCommand
    {
        add
        {
            executeCommand += value;
        }
        remove
        {
            executeCommand -= value;
        }
    }

    /// <summary>
    /// Copies the delegate to a local first, so an unsubscribe between the null check and the call
    /// cannot cause a NullReferenceException; the other Raise and Update methods do the same.
    /// </summary>
    public void RaiseConnectionStateChanged(int identifier, UdDeviceState state)
    {
        EventHandler<EventUdConnectionStateChangedParameters> eventUdConnectionStateChanged = connectionStateChanged;
        if (eventUdConnectionStateChanged != null)
        {
            EventUdConnectionStateChangedParameters e = new EventUdConnectionStateChangedParameters(identifier, state);
            eventUdConnectionStateChanged(null, e);
        }
    }

    /// <summary>
    /// Re-announces the current state without changing anything, for a host that needs a fresh
    /// notification.
    /// </summary>
    public void NotifyDeviceState()
    {
        this.RaiseConnectionStateChanged(GetDeviceIdentifier(), deviceState);
    }

    /// <summary>
    /// Announces received file contents for this device; the first constructor argument is always
    /// 0.
    /// </summary>
    private void RaiseFile(byte[] contents, ContentType content, DocumentType document)
    {
        EventHandler<EventUdFileParameters> eventUdContentUpload = fileReceived;
        if (eventUdContentUpload != null)
        {
            EventUdFileParameters e = new EventUdFileParameters(0, this.GetDeviceIdentifier(), contents, content, document);
            eventUdContentUpload(null, e);
        }
    }

    /// <summary>
    /// Sends a progress event only when the message or value differs from the last one sent, or the
    /// state is Finished. For example, two Progress(40, "x") calls in a row produce one event.
    /// </summary>
    private void RaiseProgress()
    {
        EventHandler<EventUdProgressParameters> eventUdProgress = progressChanged;
        if (eventUdProgress != null && (lastProgressMessage != ((IUdProgressData)this).Message || ((IUdProgressData)this).Progress != lastProgressValue || ((IUdProgressData)this).State == ProgressFinished))
        {
            EventUdProgressParameters e = new EventUdProgressParameters(((IUdProgressData)this).Active, ((IUdProgressData)this).Name, ((IUdProgressData)this).Message, ((IUdProgressData)this).Progress, ((IUdProgressData)this).DeviceIdentifier, ((IUdProgressData)this).ErrorState, ((IUdProgressData)this).CompleteCommandIdentifier, ((IUdProgressData)this).Canceled);
            eventUdProgress(null, e);
            // The comparison values are updated only when an event is actually sent.
            lastProgressMessage = ((IUdProgressData)this).Message;
            lastProgressValue = ((IUdProgressData)this).Progress;
        }
    }

    private void RaiseConnectionStringChanged(ConfigurationParameter changedParameter, IUdConfigurationParameters changedValue)
    {
        EventHandler<EventUdConfigurationParametersChangedParameters> eventUdConfigurationStringChangedParameters = connectionStringChanged;
        if (eventUdConfigurationStringChangedParameters != null)
        {
            eventUdConfigurationStringChangedParameters(null, new EventUdConfigurationParametersChangedParameters(changedParameter, changedValue, 5));
        }
    }

    /// <summary>
    /// Shorthand that raises control progress with empty flag text and notice severity.
    /// </summary>
    private void RaiseControlProgress(int commandIdentifier, int flags)
    {
        this.RaiseControlProgress(commandIdentifier, flags, string.Empty, SeverityNotice);
    }

    private void RaiseControlProgress(int commandIdentifier, int flags, string commandFlagsText, UdLogSeverity severity)
    {
        EventHandler<EventUdDeviceControlProgressChangedParameters> eventUdDeviceControlProgressChangedParameters = deviceControlProgressChanged;
        if (eventUdDeviceControlProgressChangedParameters != null)
        {
            eventUdDeviceControlProgressChangedParameters(null, new EventUdDeviceControlProgressChangedParameters(commandIdentifier, flags, commandFlagsText, severity));
        }
    }

    /// <summary>
    /// Asks the host to execute a command for this device; diagnostics use this as its run action.
    /// </summary>
    private void RaiseExecuteCommand(int commandIdentifier, object[] parameters)
    {
        EventHandler<EventUdExecuteCommand> eventUdExecuteCommand = executeCommand;
        if (eventUdExecuteCommand != null)
        {
            EventUdExecuteCommand e = new EventUdExecuteCommand(this.GetDeviceIdentifier(), commandIdentifier, parameters);
            eventUdExecuteCommand(null, e);
        }
    }

    /// <summary>
    /// Requests a report document of the report content type for this device.
    /// </summary>
    private void RaiseReport(DocumentType documentType, object[] parameters)
    {
        EventHandler<EventUdDeviceReportParameters> eventUdDeviceReport = devicePerformReport;
        if (eventUdDeviceReport != null)
        {
            EventUdDeviceReportParameters e = new EventUdDeviceReportParameters(this.GetDeviceIdentifier(), documentType, ReportContentType, parameters);
            eventUdDeviceReport(null, e);
        }
    }

    /// <summary>
    /// These Update methods forward arguments from another source to the matching host event, with
    /// a null sender.
    /// </summary>
    public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters eventUdDeviceFlagsChangedParameters)
    {
        EventHandler<EventUdDeviceFlagsChangedParameters> handler = deviceFlagsChanged;
        if (handler != null)
        {
            handler(null, eventUdDeviceFlagsChangedParameters);
        }
    }

    public void UpdateDeviceTime(object sender, EventUdDeviceTimeChangedParameters eventUdDeviceTimeChangedParameters)
    {
        EventHandler<EventUdDeviceTimeChangedParameters> handler = deviceTimeChanged;
        if (handler != null)
        {
            handler(null, eventUdDeviceTimeChangedParameters);
        }
    }

    public void UpdateDeviceAlarms(object sender, EventUdDeviceAlarmsChangedParameters eventUdDeviceAlarmsChangedParameters)
    {
        EventHandler<EventUdDeviceAlarmsChangedParameters> handler = deviceAlarmsChanged;
        if (handler != null)
        {
            handler(null, eventUdDeviceAlarmsChangedParameters);
        }
    }

    public void UpdateDeviceLiveLog(object sender, EventUdDeviceLiveLogChangedParameters eventUdDeviceLiveLogChangedParameters)
    {
        EventHandler<EventUdDeviceLiveLogChangedParameters> handler = deviceLiveLogChanged;
        if (handler != null)
        {
            handler(
                null,
                eventUdDeviceLiveLogChangedParameters);
        }
    }

    public void UpdateDeviceViewState(object sender, EventUdDeviceControlViewChangedParameters eventUdDeviceControlViewChangedParameters)
    {
        EventHandler<EventUdDeviceControlViewChangedParameters> handler = deviceControlViewChanged;
        if (handler != null)
        {
            handler(null, eventUdDeviceControlViewChangedParameters);
        }
    }

    /// <summary>
    /// Both flags are derived from State alone, so setting State is enough to change them.
    /// </summary>
    bool IUdProgressData.Active
    {
        get
        {
            return ((IUdProgressData)this).State == ProgressRunning;
        }
    }

    bool IUdProgressData.Canceled
    {
        get
        {
            return ((IUdProgressData)this).State == ProgressCanceled;
        }
    }

    int IUdProgressData.CompleteCommandIdentifier
    {
        get
        {
            return progressCompleteCommandIdentifier;
        }
        set
        {
            progressCompleteCommandIdentifier = value;
        }
    }

    int IUdProgressData.DeviceIdentifier
    {
        get
        {
            return GetDeviceIdentifier();
        }
    }

    UdProgressError IUdProgressData.ErrorState
    {
        get
        {
            return progressErrorState;
        }
        set
        {
            progressErrorState = value;
        }
    }

    bool IUdProgressData.Exceptions
    {
        get
        {
            return progressExceptions;
        }
        set
        {
            progressExceptions = value;
        }
    }

    string IUdProgressData.Message
    {
        get
        {
            return progressMessage;
        }
        set
        {
            progressMessage = value;
        }
    }

    string IUdProgressData.Name
    {
        get
        {
            return progressName;
        }
        set
        {
            progressName = value;
        }
    }

    int IUdProgressData.Progress
    {
        get
        {
            return progressValue;
        }
        set
        {
            progressValue = value;
        }
    }

    ProgressState IUdProgressData.State
    {
        get
        {
            return progressState;
        }
        set
        {
            progressState = value;
        }
    }

    /// <summary>
    /// Returns every progress field to its starting value; only Start calls it, and it raises no
    /// event.
    /// </summary>
    private void ResetProgress()
    {
        ((IUdProgressData)this).State = ProgressIdle;
        ((IUdProgressData)this).Exceptions = false;
        ((IUdProgressData)this).CompleteCommandIdentifier = 0;
        ((IUdProgressData)this).ErrorState = ProgressErrorNone;
        ((IUdProgressData)this).Name = string.Empty;
        ((IUdProgressData)this).Message = string.Empty;
        ((IUdProgressData)this).Progress = 0;
    }

    /// <summary>
    /// Rebuilds the configuration view on each call, reusing the previously selected tree node and
    /// the shared tab dictionaries, and disposes the previous control and presenter after stopping
    /// command and control.
    /// </summary>
    public void ShowConfigurationView()
    {
        StopControl();
        if (configurationControl != null)
        {
            // The new view opens on the tree node the old one had selected.
            selectedTreeNode = configurationControl.SelectedTreeNode;
            ((Component)configurationControl).Dispose();
        }
        if (configPresenter != null)
        {
            configPresenter.Dispose();
        }
        // readOnly is read now, so a later change to IUdDevice.ReadOnly takes effect only when the
        // view is shown again.
        configurationControl = new ConfigurationControl(ServiceProviderExtensions.Resolve<IUdDeviceExists>((IServiceProvider)this.GetContext()), ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider)this.GetContext()).IsMultiuser, readOnly, Classic.Utilities.Extensions.HelpFilePath, selectedTreeNode, configurationTabs, configurationTabHelp);
        // A snapshot of the current subscribers, as with the controller callbacks; later
        // subscribers reach a control only after it is rebuilt.
        configurationControl.OnConfigChanged = configurationChanged;
        configPresenter = new ConfigPresenter(this.GetContext(), configurationControl, new ConfigServiceExtra((IServiceProvider)this.GetContext()), readOnly);
        ((IPluginControl)configurationControl).Show(GetDeviceIdentifier(), null);
        ((Control)configurationControl).Dock = DockStyle.Fill;
        this.ShowControl(configurationControl);
    }

    private void StopControl()
    {
        ((IUdCommandAndControl)this).StopCommandAndControl();
    }

    /// <summary>
    /// Unlike the other view methods, this one does not stop command and control before swapping
    /// the view.
    /// </summary>
    public void ShowPluginControl()
    {
        CreateCommandControl();
        IPluginControl pluginControl = commandControl;
        ((Control)commandControl).Dock = DockStyle.Fill;
        this.ShowControl(pluginControl.Show(GetDeviceIdentifier(), null));
    }

    /// <summary>
    /// Prepares an automatic restore point for this device and commits it. A failure in Prepare is
    /// logged and ends the method, while a failure in Commit is caught by the outer handler; Finish
    /// runs only on success.
    /// </summary>
    public void CreateRestorePoint(object[] parameters)
    {
        GetLog().Log(SeverityInfo, 0, LocalizedStrings.GetStringResource49());
        try
        {
            IUdTransaction udTransaction;
            try
            {
                udTransaction = ServiceProviderExtensions.Resolve<IUdAutomaticRestorePoint>((IServiceProvider)this.GetContext()).Prepare(GetDeviceIdentifier(), null);
            }
            catch (Exception ex)
            {
                if (GetFailureLog().LogOn)
                {
                    var logEditor = GetFailureLog();
                    logEditor.Write(string.Format("revertRestorePoint failed {0}", (object)ex));
                }
                GetLog().Log(SeverityError, 11994624, ex.Message);
                return;
            }
            udTransaction.Commit();
            ((IUdProgressIndicator)this).Finish();
        }
        catch (Exception ex2)
        {
            if (GetFailureLog().LogOn)
            {
                var logEditor = GetFailureLog();
                logEditor.Write(string.Format("revertRestorePoint failed {0}", (object)ex2));
            }
            GetLog().Log(SeverityError, 11994624, ex2.Message);
        }
    }

    /// <summary>
    /// Asks the comparison helper for the report bytes and publishes them as a restore-point
    /// comparison document; any failure is logged and no file event is raised.
    /// </summary>
    public void ShowRestorePointComparison(object[] parameters)
    {
        try
        {
            byte[] contents = ServiceProviderExtensions.Resolve<IUdComparisonReportHelper>((IServiceProvider)this.GetContext()).CompareOrDeleteRestorePoint(this.GetContext());
            this.RaiseFile(contents, ReportContentType, RestorePointComparisonDocument);
            ((IUdProgressIndicator)this).Finish();
        }
        catch (Exception ex)
        {
            if (GetFailureLog().LogOn)
            {
                var logEditor = GetFailureLog();
                logEditor.Write(string.Format("compareRestorePoint failed {0}", (object)ex));
            }
            GetLog().Log(SeverityError, 11994624, ex.Message);
        }
    }

    /// <summary>
    /// Warnings from opening the connection and from mode changes share one log code, and
    /// panel-code errors use a separate code.
    /// </summary>
    private void LogOpenConnectionWarning(string msg)
    {
        GetLog().Log(SeverityWarning, 13000001, msg);
    }

    private void LogPanelCodeError(string msg)
    {
        GetLog().Log(SeverityError, 13000000, msg);
    }

    private void LogConnectionStateWarning(string msg)
    {
        GetLog().Log(SeverityWarning, 13000001, msg);
    }

    /// <summary>
    /// Thread-pool entry points; each one reads the connection field when it runs and passes its
    /// bound method to RunDatabaseAction with the upload activity type.
    /// </summary>
    private void UploadLogWork(object state)
    {
        this.RunDatabaseAction(new Action<IDbConnection, IUdProgressIndicator>(connection.UploadLog), LocalizedStrings.GetStringResource45(), ActivityUpload);
    }

    private void UploadAllWork(object state)
    {
        this.RunDatabaseAction(new Action<IDbConnection, IUdProgressIndicator>(connection.UploadAll), LocalizedStrings.GetStringResource44(), ActivityUpload);
    }

    private void UploadFullWork(object state)
    {
        this.RunDatabaseAction(new Action<IDbConnection, IUdProgressIndicator>(connection.UploadFull), LocalizedStrings.GetStringResource44(), ActivityUpload);
    }
}
