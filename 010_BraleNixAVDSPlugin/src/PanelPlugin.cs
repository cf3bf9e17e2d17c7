/*
 * Adapts a panel connection to the host plugin API. The host calls explicit interface members, and
 * the class turns them into device-state changes, queued background work and forwarded events.
 * Most long operations follow one order: stop command and control, require Idle, start the
 * progress indicator, set Busy or another state, then queue work whose finally block sets Idle and
 * finishes progress. State changes go through SetDeviceState, which raises the connection-state
 * event and then runs a pending full upload or pushes per-record enablement changes. One set of
 * progress fields backs both IUdProgressData and IUdProgressIndicator, and FireProgress limits how
 * often the host is notified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BraleNixAVDSPlugin;
using CheckCompatibility = BraleNixAVDSPlugin.CheckCompatibility;
using EvteTix.CommandControl;
using EvteTix.Config;
using EvteTix.ConfigurationControl;
using EvteTix.Log;
using EvteTix.Panel.Connection;
using EvteTix.Panel.Connection.Synchronization;
using EvteTix.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

#region PanelPlugin
sealed partial class PanelPlugin : IUdCommandAndControl, IStatusSink, IUdDeviceEvents, IUdDevice, IDisposable, IUdProcess, IUdProgressData, IUdPluginDataAccess, IPanelConnectionEvents, IUdProgressIndicator
{
    #region private fields

    /// <summary>
    /// Record identifier looked up for a full upload. FindDeviceById returns it only when the
    /// record accepts the current device state. Otherwise the upload stays pending until a later
    /// SetDeviceState call makes the record available.
    /// </summary>
    const int FullUploadCommandIdentifier = 3;

    /// <summary>
    /// Read when the configuration view and presenters are built, so a change applies only to views
    /// and presenters built after it.
    /// </summary>
    bool readOnly;
    /// <summary>
    /// Last enablement sent for each device record identifier. SetDeviceState compares against it
    /// so that work is queued only for records whose HasConnection result changed. It is seeded in
    /// the constructor as if the state were Closed.
    /// </summary>
    readonly IDictionary<int, bool> identifierState;
    /// <summary>
    /// Permanent host container returned by GetHostControl. SetDetailView swaps its single child to
    /// show the configuration, log or command view.
    /// </summary>
    readonly UserControl emptyView = new UserControl();
    /// <summary>
    /// Created once in the constructor with this instance as its callback target. It is rebound to
    /// a new channel in ConnectionStateChanged and disposed in Dispose.
    /// </summary>
    readonly PanelConnection panel;
    /// <summary>
    /// Invoked through FireUpdateUdContext with a record identifier and whether that record is
    /// enabled; it may be null, in which case nothing is called.
    /// </summary>
    readonly Action<int, bool> deviceStateAction;
    readonly Action<int, UdDeviceState> deviceStateChangedAction;
    /// <summary>
    /// Set by ExecuteFullUpload before it looks up the record. If the record is unavailable in the
    /// current state, the next changing SetDeviceState call runs the upload and clears the flag.
    /// </summary>
    bool pendingFullUpload;
    /// <summary>
    /// Current plugin state. Idle is the gate every long operation checks before starting, and each
    /// operation's cleanup returns the state to Idle.
    /// </summary>
    UdDeviceState deviceState;
    /// <summary>
    /// The same dictionary instance is handed to every ConfigPresenter built here, including the
    /// temporary one in ReadPanelForUpgrade.
    /// </summary>
    Dictionary<string, List<int>> activePages = new Dictionary<string, List<int>>();
    /// <summary>
    /// Both account-code maps are created empty and passed to every ConfigurationControl built in
    /// OnExecuteShowConfigurationView, so all views share the same two instances.
    /// </summary>
    Dictionary<TabDeviceIdentifier, string> commandAcceptsAccountCode = new Dictionary<TabDeviceIdentifier, string>();
    Dictionary<TabDeviceIdentifier, string> commandProvidesAccountCode = new Dictionary<TabDeviceIdentifier, string>();

    /// <summary>
    /// Becomes true once SetDeviceState sees any state other than Closed or Error.
    /// HandleEstablishCommandAndControlConnection uses it to log a disconnect message only after
    /// real activity, then clears it.
    /// </summary>
    bool panelModified;
    /// <summary>
    /// Cached configuration view, built lazily. DisposeShowConfigurationView clears it and saves
    /// its selected tree node into selectedDetailView before disposing it.
    /// </summary>
    ConfigurationControl configurationView;
    /// <summary>
    /// Presenter for the current configuration view; the previous presenter is disposed just before
    /// a new one is created, so only one is live.
    /// </summary>
    ConfigPresenter configPresenter;
    /// <summary>
    /// Built once on first show and refreshed from the database on every later show.
    /// </summary>
    LogControl logView;
    /// <summary>
    /// Rebuilt on each SetCommandView call, and building it replaces several of the handler fields
    /// below.
    /// </summary>
    CommandControlView commandView;
    /// <summary>
    /// Created on demand and set back to null when command and control stops or a report run ends,
    /// so the next start builds a fresh controller.
    /// </summary>
    CommandControlController commandController;
    /// <summary>
    /// Taken and cleared with Interlocked.Exchange in both FinishDeviceControlAndPerformCommit and
    /// ExecuteDbCommand cleanup, so only one of them acts on a given transaction: the first commits
    /// it, the second disposes what is left.
    /// </summary>
    IUdTransaction transaction;
    /// <summary>
    /// Tree node index saved when the configuration view is disposed and passed back when the view
    /// is rebuilt.
    /// </summary>
    int selectedDetailView;

    /// <summary>
    /// These fields back the IUdProgressData properties. Start resets them, Progress, Warn, Cancel
    /// and Finish update them, and FireProgress reads them to build the host event.
    /// </summary>
    UdProgressError progressError;
    bool progressExceptions;
    string progressMessage;
    string progressName;
    int progressValue;
    /// <summary>
    /// Sent to the host with every progress event. Resume starts its progress with 1; every other
    /// Start call here passes 0.
    /// </summary>
    int progressCompleteCommandId;
    ProgressState progressState;

    /// <summary>
    /// State that FireProgress uses to limit events: the tick, message and value of the last event
    /// it sent. The initial -1 differs from the initial progress of 0, so the first event is always
    /// sent.
    /// </summary>
    int lastFireProgressTick = Environment.TickCount;
    string lastFireProgressMessage = string.Empty;
    int lastFireProgressProgress = -1;

    readonly IUdContext udContext;
    /// <summary>
    /// Resolved once from the context in the constructor and used as DeviceId in every query and
    /// event.
    /// </summary>
    readonly int deviceIdentifier;
    readonly IUdContextLog udLog;
    readonly IUdFailureLog udFailureLog;
    /// <summary>
    /// Cached settings read by GetMasterEncryptionKey and GetPin. While the cache is null, both
    /// build new settings from the current connection parameters on every call.
    /// </summary>
    ConnectionSettings connectionSettings;

    /// <summary>
    /// Handler fields behind the explicit IUdDeviceEvents events. The Fire and Update methods copy
    /// a field into a local before testing it for null, so a handler removed on another thread
    /// between the test and the call cannot cause a null invocation.
    /// </summary>
    EventHandler<EventUdConfigurationChanged> onConfigurationChanged;
    EventHandler<EventUdConnectionStateChangedParameters> onConnectionStateChanged;
    EventHandler<EventUdConfigurationParametersChangedParameters> onConnectionStringChanged;
    EventHandler<EventUdProgressParameters> onProgress;
    EventHandler<EventUdFileParameters> onFile;

    // Display Device Event Handlers:
    EventHandler<EventUdDeviceFlagsChangedParameters> onDeviceFlagsChanged;
    EventHandler<EventUdDeviceTimeChangedParameters> onDeviceTimeChanged;
    /// <summary>
    /// Plain delegate rather than an event; the host sets it, and it is handed to each
    /// CommandControlView built afterwards.
    /// </summary>
    RequestDeviceResetCodeDelegate requestResetCode;

    // Display Zone Event Handlers:
    EventHandler<EventUdDeviceAlarmsChangedParameters> onDeviceAlarmsChanged;

    // Display System Event Handlers:
    EventHandler<EventUdDeviceLiveLogChangedParameters> onDeviceLiveLogChanged;

    // Command and Control Event Handlers:
    EventHandler<EventUdDeviceFlagsChangedParameters> onSelectedDeviceFlagsChanged;
    /// <summary>
    /// OnExecuteShowCommandView binds the Invoke methods of onSelectedDeviceFlagsChanged,
    /// onDevicePerformOperation, onDevicePerformReport and onDeviceReconnectControl. Each must
    /// therefore have a subscriber before that method runs, or taking Invoke on a null field
    /// throws.
    /// </summary>
    EventHandler<EventUdDevicePerformOperationParameters> onDevicePerformOperation;
    EventHandler<EventUdReconnectCommandParameters> onDeviceReconnectControl;
    EventHandler<EventUdDeviceControlProgressChangedParameters> onDeviceControlProgressChanged;
    EventHandler<EventUdDeviceControlViewChangedParameters> onDeviceControlViewChanged;

    // Report Event Handlers:
    EventHandler<EventUdDeviceReportParameters> onDevicePerformReport;

    /// <summary>
    /// Raised by FireExecuteCommand with this device's identifier and a null sender.
    /// </summary>
    EventHandler<EventUdExecuteCommand> onExecuteCommand;

    #endregion

    #region IUdDeviceEvents

    /// <summary>
    /// Each explicit event only adds to or removes from its private field. Host subscriptions and
    /// the direct assignments in OnExecuteShowCommandView therefore share one delegate chain, and
    /// an assignment there replaces whatever the host added to that event.
    /// </summary>
    event EventHandler<EventUdConfigurationChanged> IUdDeviceEvents.OnConfigurationChanged
    {
        add { onConfigurationChanged += value; }
        remove { onConfigurationChanged -= value; }
    }

    event EventHandler<EventUdConnectionStateChangedParameters> IUdDeviceEvents.OnConnectionStateChanged
    {
        add { onConnectionStateChanged += value; }
        remove { onConnectionStateChanged -= value; }
    }

    event EventHandler<EventUdConfigurationParametersChangedParameters> IUdDeviceEvents.OnConnectionStringChanged
    {
        add { onConnectionStringChanged += value; }
        remove { onConnectionStringChanged -= value; }
    }

    event EventHandler<EventUdProgressParameters> IUdDeviceEvents.OnProgress
    {
        add { onProgress += value; }
        remove { onProgress -= value; }
    }

    event EventHandler<EventUdFileParameters> IUdDeviceEvents.OnFile
    {
        add { onFile += value; }
        remove { onFile -= value; }
    }

    event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnDeviceFlagsChanged
    {
        add { onDeviceFlagsChanged += value; }
        remove { onDeviceFlagsChanged -= value; }
    }

    event EventHandler<EventUdDeviceTimeChangedParameters> IUdDeviceEvents.OnDeviceTimeChanged
    {
        add { onDeviceTimeChanged += value; }
        remove { onDeviceTimeChanged -= value; }
    }

    /// <summary>
    /// Setting this replaces the delegate outright; only CommandControlView instances created after
    /// the set receive the new value.
    /// </summary>
    RequestDeviceResetCodeDelegate IUdDeviceEvents.RequestResetCode
    {
        get { return requestResetCode; }
        set { requestResetCode = value; }
    }

    event EventHandler<EventUdDeviceAlarmsChangedParameters> IUdDeviceEvents.OnDeviceAlarmsChanged
    {
        add { onDeviceAlarmsChanged += value; }
        remove { onDeviceAlarmsChanged -= value; }
    }

    event EventHandler<EventUdDeviceLiveLogChangedParameters> IUdDeviceEvents.OnDeviceLiveLogChanged
    {
        add { onDeviceLiveLogChanged += value; }
        remove { onDeviceLiveLogChanged -= value; }
    }

    event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnSelectedDeviceFlagsChanged
    {
        add { onSelectedDeviceFlagsChanged += value; }
        remove { onSelectedDeviceFlagsChanged -= value; }
    }

    event EventHandler<EventUdDevicePerformOperationParameters> IUdDeviceEvents.OnDevicePerformOperation
    {
        add { onDevicePerformOperation += value; }
        remove { onDevicePerformOperation -= value; }
    }

    event EventHandler<EventUdReconnectCommandParameters> IUdDeviceEvents.OnDeviceReconnectControl
    {
        add { onDeviceReconnectControl += value; }
        remove { onDeviceReconnectControl -= value; }
    }

    event EventHandler<EventUdDeviceControlProgressChangedParameters> IUdDeviceEvents.OnDeviceControlProgressChanged
    {
        add { onDeviceControlProgressChanged += value; }
        remove { onDeviceControlProgressChanged -= value; }
    }

    event EventHandler<EventUdDeviceControlViewChangedParameters> IUdDeviceEvents.OnDeviceControlViewChanged
    {
        add { onDeviceControlViewChanged += value; }
        remove { onDeviceControlViewChanged -= value; }
    }

    event EventHandler<EventUdDeviceReportParameters> IUdDeviceEvents.OnDevicePerformReport
    {
        add { onDevicePerformReport += value; }
        remove { onDevicePerformReport -= value; }
    }

    event EventHandler<EventUdExecuteCommand> IUdDeviceEvents.OnExecuteCommand
    {
        add { onExecuteCommand += value; }
        remove { onExecuteCommand -= value; }
    }

    #endregion

    #region internal methods

    /// <summary>
    /// Raises the event with a null sender. A handler exception goes to the failure log when it is
    /// on and to the user log, and it is not rethrown. A failing subscriber therefore cannot stop
    /// SetDeviceState from continuing its follow-up work.
    /// </summary>
    public void RaiseConnectionStateChanged(int deviceIdentifier, UdDeviceState deviceState)
    {
        var handler = onConnectionStateChanged;
        if (handler != null)
        {
            try
            {
                var args = new EventUdConnectionStateChangedParameters(deviceIdentifier, deviceState);
                handler(null, args);
            }
            catch (Exception hanndlerEx)
            {
                if (UdFailureLog.LogOn)
                    UdFailureLog.Write(String.Format("ConnectionStateChanged Failure, deviceIdentifier: '{0}',  deviceState: '{1}': {2}", deviceIdentifier, deviceState, hanndlerEx));

                UdLog.Log(UdLogSeverity.Error, 600320, hanndlerEx.Message);
            }
        }
    }

    /// <summary>
    /// Re-raises the current state through the same path as SetDeviceState, without changing the
    /// state or queuing any status updates.
    /// </summary>
    public void NotifyDeviceState()
    {
        RaiseConnectionStateChanged(DeviceId, deviceState);
    }

    /// <summary>
    /// Publishes a generated file to the host with partition 0 and this device's identifier;
    /// nothing happens when no one is subscribed.
    /// </summary>
    void FireFile(byte[] fileContent, ContentType contentType, DocumentType documentType)
    {
        var handler = onFile;
        if (handler != null)
            handler(null, new EventUdFileParameters(/*Partition number*/0, DeviceId, fileContent, contentType, documentType));
    }

    /// <summary>
    /// Sends a progress event only when the message or value changed, more than 5000 ms have passed
    /// since the last send, or the run is Finished. For example, with the same message and value, a
    /// call 3000 ms after the last send raises nothing, while a call after 5001 ms re-sends.
    /// Because Finished always passes, the final event is never suppressed.
    /// </summary>
    void FireProgress()
    {
        var handler = onProgress;
        if (handler != null)
        {
            int tick = Environment.TickCount;
            // int subtraction wraps along with Environment.TickCount, so the elapsed time stays
            // correct across the counter's rollover for gaps shorter than about 24 days.
            if (tick - lastFireProgressTick > 5000 || lastFireProgressMessage != progressMessage || progressValue != lastFireProgressProgress || progressState == ProgressState.Finished)
            {
                lastFireProgressTick = tick;

                // Reading through the interface derives Active and Canceled from progressState
                // exactly as the host sees them.
                IUdProgressData data = this;
                EventUdProgressParameters ea = new EventUdProgressParameters(data.Active, data.Name, data.Message, data.Progress, data.DeviceIdentifier, data.ErrorState, data.CompleteCommandIdentifier, data.Canceled);
                handler(null, ea);
                // The last message and value are recorded only after the handler returns. If the
                // handler throws, the exception propagates and the next call sends again.
                lastFireProgressMessage = progressMessage;
                lastFireProgressProgress = progressValue;
            }
        }
    }

    /// <summary>
    /// Raises the execute-command event for this device; nothing happens without a subscriber.
    /// </summary>
    void FireExecuteCommand(int commandIdentifier, object[] args)
    {
        var handler = onExecuteCommand;
        if (handler != null)
            handler(null, new EventUdExecuteCommand(DeviceId, commandIdentifier, args));
    }

    /// <summary>
    /// Asks the host to produce a report of the given type; the content type is always Text here.
    /// </summary>
    void FireDeviceReport(DocumentType documentType, object[] args)
    {
        var handler = onDevicePerformReport;
        if (handler != null)
            handler(null, new EventUdDeviceReportParameters(DeviceId, documentType, ContentType.Text, args));
    }

    /// <summary>
    /// Relays flag changes to the current onDeviceFlagsChanged handler with a null sender. After
    /// OnExecuteShowCommandView runs, that handler is the command view's own method.
    /// </summary>
    public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters e)
    {
        var handler = onDeviceFlagsChanged;
        if (handler != null)
            handler(null, e);
    }

    /// <summary>
    /// Same relay for device time changes, with the sender replaced by null.
    /// </summary>
    public void UpdateDeviceTime(object sender, EventUdDeviceTimeChangedParameters e)
    {
        var handler = onDeviceTimeChanged;
        if (handler != null)
            handler(null, e);
    }

    /// <summary>
    /// Same relay for alarm changes; onDeviceAlarmsChanged is filled only by host subscriptions.
    /// </summary>
    public void UpdateDeviceAlarms(object sender, EventUdDeviceAlarmsChangedParameters e)
    {
        var handler = onDeviceAlarmsChanged;
        if (handler != null)
            handler(null, e);
    }

    /// <summary>
    /// Same relay for live log changes; after a command view is shown, this handler points at that
    /// view.
    /// </summary>
    public void UpdateDeviceLiveLog(object sender, EventUdDeviceLiveLogChangedParameters e)
    {
        var handler = onDeviceLiveLogChanged;
        if (handler != null)
            handler(null, e);
    }

    /// <summary>
    /// Same relay for device control view changes.
    /// </summary>
    public void UpdateDeviceViewState(object sender, EventUdDeviceControlViewChangedParameters e)
    {
        var handler = onDeviceControlViewChanged;
        if (handler != null)
            handler(null, e);
    }

    #region Device Control view progress

    /// <summary>
    /// The overloads default the text to empty and the severity to Debug before raising the
    /// progress-changed event.
    /// </summary>
    void FireDeviceControlProgress(int taskIndex, int progressValue)
    {
        FireDeviceControlProgress(taskIndex, progressValue, string.Empty);
    }

    void FireDeviceControlProgress(int taskIndex, int progressValue, string Text)
    {
        FireDeviceControlProgress(taskIndex, progressValue, Text, UdLogSeverity.Debug);
    }

    void FireDeviceControlProgress(int taskIndex, int progressValue, string Text, UdLogSeverity Severity)
    {
        var handler = onDeviceControlProgressChanged;
        if (handler != null)
            handler(null, new EventUdDeviceControlProgressChangedParameters(taskIndex, progressValue, Text, Severity));
    }
    #endregion

    #endregion

    #region internal methods

    /// <summary>
    /// Resolves the context services once and keeps them for the plugin's lifetime. identifierState
    /// is seeded from every device record as if the state were Closed. The panel connection
    /// receives this instance, so its callbacks arrive in the IPanelConnectionEvents members.
    /// </summary>
    internal PanelPlugin(IUdContext udContext, Action<int, bool> identifierStateAction, Action<int, UdDeviceState> connectionStateAction)
    {
        this.udContext      = udContext;
        this.deviceIdentifier = udContext.Resolve<IUdContextInfo>().DeviceIdentifier;
        this.udLog          = udContext.Resolve<IUdContextLog>();
        this.udFailureLog   = udContext.Resolve<IUdFailureLog>();
        // ToDictionary throws ArgumentException if two records share an Identifier, which makes
        // the constructor fail.
        this.identifierState = DeviceRecord.GetDevices(UdFailureLog, udContext.Resolve<IUdDbConnectionFactory>()).ToDictionary(i => i.Identifier, i => i.HasConnection(UdDeviceState.Closed));
        this.deviceStateAction = identifierStateAction;
        this.deviceStateChangedAction = connectionStateAction;
        this.panel = new PanelConnection(UdFailureLog, udContext.Resolve<IValueTranslator>(), udContext.Resolve<IUdPocketCipher>(), this.DeviceId, this);
    }

    /// <summary>
    /// Recomputes every record's enablement for the current state and pushes each result through
    /// FireUpdateUdContext on the calling thread. Unlike SetDeviceState, it sends unchanged values
    /// too and does not queue work.
    /// </summary>
    internal void RefreshDeviceStates()
    {
        foreach (DeviceRecord identifier in DeviceRecord.GetDevices(UdFailureLog, UdContext.Resolve<IUdDbConnectionFactory>()))
        {
            bool hasConnection = identifier.HasConnection(this.deviceState);
            int identifierValue = identifier.Identifier;
            identifierState[identifierValue] = hasConnection;
            this.FireUpdateUdContext(identifierValue, hasConnection);
        }
    }

    /// <summary>
    /// Read-only aliases for the values resolved in the constructor.
    /// </summary>
    IUdContext UdContext => udContext;
    int DeviceId => deviceIdentifier;
    IUdContextLog UdLog => udLog;
    IUdFailureLog UdFailureLog => udFailureLog;

    /// <summary>
    /// Backing for the cached settings used in key and PIN lookups; nothing in the class sets it to
    /// a value other than what callers assign.
    /// </summary>
    ConnectionSettings CachedConnectionSettings
    {
        get { return connectionSettings; }
        set { connectionSettings = value; }
    }

    /// <summary>
    /// Returns the list of device indexes with the given custom string.
    /// If no indexes uses the custom string the array returned should be empty.
    /// </summary>
    /// <param name="conn">
    /// An open database connection.
    /// </param>
    /// <param name="customIdentifier">
    /// The custom identifier to look for.
    /// </param>
    /// <returns></returns>
    internal static int[] QueryDeviceIds(IDbConnection conn, string customIdentifier)
    {
        if (conn == null)
            throw new ArgumentNullException("conn");
        if (customIdentifier == null)
            throw new ArgumentNullException("customString");

        using (IDbCommand cmd = conn.CreateCommand())
        {
            cmd.CommandText = "SELECT t.DEVICE_IDENTIFIER FROM BRALENIX_DEVICES t WHERE t.CUSTOM_STRING = @CustomString";
            var CustomStringParam = cmd.CreateParameter();
            CustomStringParam.ParameterName = "@CustomString";
            // Only the text before the first '#', '@' or '$' is matched; for example, "ABC#2" and
            // "ABC@x" both search for "ABC". The parameter is declared as a 16-character string.
            CustomStringParam.Value = customIdentifier.Split(new char[] { '#', '@', '$' })[0];
            CustomStringParam.DbType = DbType.String;
            CustomStringParam.Size = 16;
            cmd.Parameters.Add(CustomStringParam);
            List<int> result = new List<int>();
            // When no row matches, the loop adds nothing and an empty array is returned; rows are
            // returned in reader order without removing duplicates.
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    result.Add(reader.GetInt32(0));
                return result.ToArray();
            }
        }
    }

    /// <summary>
    /// Asks where to save a report file.
    /// </summary>
    /// <param name="fileName">the prefix of the proposed file name</param>
    /// <param name="filter">the description of the file type</param>
    /// <param name="fileExtension">the extension of the file</param>
    /// <returns>the path of the file chosen or null if the user cancel</returns>
    static string SaveTextReportIntoAFile(string fileName, string filter, string fileExtension)
    {
        // The proposed name is prefix, then local time, then extension. The hh part is the 12-hour
        // hour, so 15:05:09 contributes -030509 after the date digits.
        StringBuilder builder = new StringBuilder(fileName);
        builder.Append(DateTime.Now.ToString("yyyyMMdd-hhmmss"));
        builder.Append(fileExtension);
        using (var sfd = new SaveFileDialog())
        {
            // The suggestion is placed in the user's Personal folder; the dialog still lets the
            // user choose another location.
            sfd.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), builder.ToString());
            sfd.AddExtension = true;
            sfd.DefaultExt = fileExtension;
            // The filter text comes from formatting a string-table entry with the description and
            // the extension.
            sfd.Filter = string.Format(StringTable.Get(-1373205000), filter, fileExtension);
            // ShowDialog blocks the calling thread until the dialog closes. Any result other than
            // OK returns null, which callers treat as a cancel.
            return sfd.ShowDialog() == DialogResult.OK ? sfd.FileName : null;
        }
    }

    /// <summary>
    /// Method called to build a synchronization report in XML format.
    /// </summary>
    /// <param name="writer">The writer that receives the XML.</param>
    /// <param name="construction">The construction target of the synchronization.</param>
    /// <param name="reports">A synchronization report to build from.</param>
    static void BuildXmlSyncReport(XmlWriter writer, string construction, IList<SynchronizeReport> reports)
    {
        // Writes a standalone document. The header block and every element name come from the
        // string table, and the construction text is written twice: once in the header and once at
        // the start of the report body.
        writer.WriteStartDocument(true);
        writer.WriteStartElement(StringTable.Get(-1373205106));
        writer.WriteStartElement(StringTable.Get(-1373205095));
        writer.WriteStartElement(StringTable.Get(-1373205084));
        writer.WriteAttributeString(StringTable.Get(-1373205073), StringTable.Get(-1373208000));
        writer.WriteAttributeString(StringTable.Get(-1373207981), StringTable.Get(-1373207967));
        writer.WriteEndElement();

        writer.WriteStartElement(StringTable.Get(-1373208064));
        writer.WriteAttributeString(StringTable.Get(-1373208052), StringTable.Get(-1373208041));
        writer.WriteAttributeString(StringTable.Get(-1373208026), StringTable.Get(-1373208014));
        // WriteRaw emits the table string without escaping, so the string must already be
        // well-formed markup.
        writer.WriteRaw(StringTable.Get(-1373207866));
        writer.WriteEndElement();
        writer.WriteElementString(StringTable.Get(-1373207817), construction);
        writer.WriteEndElement();

        // begin report
        writer.WriteStartElement(StringTable.Get(-1373198274));
        writer.WriteElementString(StringTable.Get(-1373207933), construction);

        string syncAdded = CultureResources.GetString(StringTable.Get(-1373207723));
        string syncUpdated = CultureResources.GetString(StringTable.Get(-1373207806));
        string syncDeleted = CultureResources.GetString(StringTable.Get(-1373207758));
        // Becomes false once any report has items. If no report has items, a single placeholder
        // element with the no-changes message is written instead of any report sections.
        bool noData = true;
        foreach (var report in reports)
        {
            // A report with Count 0 writes nothing, not even its heading element.
            if (report.Count > 0)
            {
                noData = false;
                writer.WriteElementString(StringTable.Get(-1373207586), CultureResources.GetString(String.Format(StringTable.Get(-1373207577), report.RecordType)));

                writer.WriteStartElement(StringTable.Get(-1373207667));
                foreach (var item in report.GetItems())
                {
                    // Statuses other than Addition, Update and Deletion write no item element at
                    // all.
                    switch (item.Status)
                    {
                        case RecordChangedStatus.Addition:
                            // Each localized format receives the record index as its only
                            // argument.
                            writer.WriteElementString(StringTable.Get(-1373207658), String.Format(syncAdded, item.Index));
                            break;
                        case RecordChangedStatus.Update:
                            writer.WriteElementString(StringTable.Get(-1373207658), String.Format(syncUpdated, item.Index));
                            break;
                        case RecordChangedStatus.Deletion:
                            writer.WriteElementString(StringTable.Get(-1373207658), String.Format(syncDeleted, item.Index));
                            break;
                    }
                } // foreach item
                writer.WriteEndElement();
            }
        }
        if (noData)
        {
            writer.WriteElementString(StringTable.Get(-1373207649), MessageTexts.NoSynchronizationChanges());
        }
        // These close the report element and the root. Because both callers set CloseOutput, Close
        // also closes the underlying stream or StreamWriter. MemoryStream.ToArray still works
        // after close, which BuildXmlReport relies on.
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Flush();
        writer.Close();
    }

    /// <summary>
    /// Builds the synchronization report and writes the XML into the given file.
    /// </summary>
    /// <param name="fileName">The path of the file to write.</param>
    /// <param name="construction">The construction protected by the panel.</param>
    /// <param name="reports">The synchronization report to use</param>
    static void SaveXmlReportIntoAFile(string fileName, string construction, IList<SynchronizeReport> reports)
    {
        // StreamWriter creates or overwrites the file. The XmlWriter closes it inside
        // BuildXmlSyncReport, and the using block's later Dispose of an already closed
        // StreamWriter has no further effect.
        using (var writer = new StreamWriter(fileName))
        {
            var xmlws = new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = "\t",
                CloseOutput = true
            };

            BuildXmlSyncReport(XmlWriter.Create(writer, xmlws), construction, reports);
        }
    }

    /// <summary>
    /// Builds the synchronization report and returns the XML compressed.
    /// </summary>
    /// <param name="log">The failure log used by the compression.</param>
    /// <param name="construction">The construction protected by the panel.</param>
    /// <param name="reports">The synchronization report to use</param>
    static byte[] BuildXmlReport(IUdFailureLog log, string construction, IList<SynchronizeReport> reports)
    {
        // Builds the same XML in memory and returns it compressed by UdFiles.ZipByteArray. The
        // text is UTF-8 because that is the XmlWriterSettings default encoding.
        using (var stream = new MemoryStream())
        {
            var xmlws = new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = "\t",
                CloseOutput = true
            };

            BuildXmlSyncReport(XmlWriter.Create(stream, xmlws), construction, reports);

            return UdFiles.ZipByteArray(log, stream.ToArray());
        }
    }

    /// <summary>
    /// Compares protocol numbers only: the stored version is supported when its protocol is not
    /// newer than the connected panel's. For example, stored 3 with connected 4 passes, and stored
    /// 5 with connected 4 fails.
    /// </summary>
    private static bool IsSupported(PanelVersion panelVersion, PanelVersion installedVersion)
    {
        return panelVersion.Protocol <= installedVersion.Protocol;
    }

    /// <summary>
    /// Loads an XML document through LoaderStream and maps each node selected for the given index
    /// name from a numeric attribute to its inner text.
    /// </summary>
    static IDictionary<int, string> BuildIndexResourceHashTable(string indexName)
    {
        var document = new XmlDocument();
        var names = new Dictionary<int, string>();

        using (LoaderStream stream = new LoaderStream(StringTable.Get(-1373207630)))
        {
            document.Load(stream);
        }

        var manager = new XmlNamespaceManager(document.NameTable);
        manager.AddNamespace(StringTable.Get(-1373206066), StringTable.Get(-1373208506));
        string Path = string.Format(StringTable.Get(-1373208478), indexName);
        foreach (XmlNode nod in document.SelectNodes(Path, manager))
        {
            // index identifier
            int index = int.Parse(nod.Attributes.GetNamedItem(StringTable.Get(-1373208567)).Value);

            // resource identifier
            string identifier = nod.InnerText;

            // int.Parse throws on a non-numeric attribute, and Add throws if two nodes carry the
            // same index, so either case fails the whole build.
            names.Add(index, identifier);
        }

        return names;
    }

    /// <summary>
    /// Static, so it is built on the first call from any instance and then shared by all of them.
    /// </summary>
    static IDictionary<int, string> maskInputNames;

    /// <summary>
    /// Falls back to the number itself when the index has no entry; for example, 7 with no mapping
    /// returns "7".
    /// </summary>
    static string MaskInputToString(int panelIdentifier)
    {
        if (maskInputNames == null)
            maskInputNames = BuildIndexResourceHashTable(StringTable.Get(-1373208552));

        if (!maskInputNames.TryGetValue(panelIdentifier, out string resourceIdentifier))
            return panelIdentifier.ToString();

        return CultureResources.GetString(resourceIdentifier);
    }

    /// <summary>
    /// Exceptions from the callback are logged at Info level and swallowed, so RefreshDeviceStates
    /// continues with the next record.
    /// </summary>
    private void FireUpdateUdContext(int deviceIdentifier, bool hasConnection)
    {
        try
        {
            if (this.deviceStateAction != null)
                this.deviceStateAction(deviceIdentifier, hasConnection);
        }
        catch (Exception updateContextExceptionException)
        {
            if (UdFailureLog.LogOn)
                UdFailureLog.Write(String.Format("SetDeviceIdentifierState deviceIdentifier: '{0}',  change: '{1}': {2}", deviceIdentifier, hasConnection, updateContextExceptionException));

            UdLog.Log(UdLogSeverity.Info, 11272960, updateContextExceptionException.Message);
        }
    }

    /// <summary>
    /// Central state transition. Without panel Info, the requested state is forced to Closed. An
    /// unchanged state still raises the event but skips all follow-up work. A changed state is
    /// stored and raised, then either the pending full upload is launched as the only follow-up, or
    /// one status-update work item is queued per record whose enablement changed.
    /// </summary>
    private void SetDeviceState(UdDeviceState value)
    {
        if (this.panel.Info == null)
            value = UdDeviceState.Closed; // connection error
        // remember if activity was made to clean it if panel connection fails
        this.panelModified |= value != UdDeviceState.Closed && value != UdDeviceState.Error;
        if (this.deviceState == value)
        {
            this.RaiseConnectionStateChanged(this.DeviceId, value);
            return;
        }
        this.deviceState = value;
        this.RaiseConnectionStateChanged(this.DeviceId, value);
        // A full fence pairing with the one in ExecuteFullUpload, so that pendingFullUpload,
        // written on another thread, is read only after the new deviceState has been published.
        Thread.MemoryBarrier();
        if (pendingFullUpload)
        {
            var fullUpload = new FullUploadState();
            fullUpload.owner = this;
            // FindDeviceById checks HasConnection against the newly stored deviceState, which is
            // why the state is assigned before this point.
            fullUpload.device = FindDeviceById(FullUploadCommandIdentifier);
            if (fullUpload.device != null)
            {
                pendingFullUpload = false;
                ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373208447), fullUpload.Run, null);
                // Returning here skips the per-record updates for this transition; identifierState
                // keeps its old values until a later state change compares again.
                return;
            }
        }
        foreach (DeviceRecord access in DeviceRecord.GetDevices(UdFailureLog, UdContext.Resolve<IUdDbConnectionFactory>()))
        {
            var update = new StatusUpdateState();
            update.owner = this;
            update.enabled = access.HasConnection(value);
            update.identifier = access.Identifier;
            // A record identifier that was not present when the dictionary was filled is treated
            // as changed.
            bool knownEnabled;
            if (!this.identifierState.TryGetValue(update.identifier, out knownEnabled) || knownEnabled != update.enabled)
            {
                // Recorded on the calling thread before the item is queued, so the next transition
                // compares against the value just sent even if the queued item has not run yet.
                this.identifierState[update.identifier] = update.enabled;
                ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373208431), update.Run, null);
            }
        }
    }
    #endregion

    #region private methods

    /// <summary>
    /// Shows the view as emptyView's only child. When it is already a child nothing changes, so
    /// showing the same view again does not clear and re-add it.
    /// </summary>
    private void SetDetailView(Control detailView)
    {
        if (!emptyView.Controls.Contains(detailView))
        {
            emptyView.Controls.Clear();
            emptyView.Controls.Add(detailView);
        }
    }

    /// <summary>
    /// Asks the view to build its control for this device and makes that control fill its parent;
    /// callers then use the Control overload to attach the view.
    /// </summary>
    private void SetDetailView(IPluginControl detailView)
    {
        detailView.Show(DeviceId, null).Dock = DockStyle.Fill;
    }

    private void OnViewUnavailable()
    {
    }

    /// <summary>
    /// Builds a view only when none is cached, disposing the previous presenter first so each view
    /// has one live presenter; a cached view is simply shown again.
    /// </summary>
    private void OnExecuteShowConfigurationView()
    {
        if (configurationView == null)
        {
            // The help path sits next to the host executable, and selectedDetailView restores the
            // tree node saved when the previous view was disposed.
            configurationView = new ConfigurationControl(UdContext.Resolve<IUdDeviceExists>(), UdContext.Resolve<IUdEnvironmentInfo>().IsMultiuser, this.readOnly, Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), EvteTix.Utilities.Extensions.HelpFilePath), this.selectedDetailView, this.commandAcceptsAccountCode, this.commandProvidesAccountCode);
            // The view receives the delegate value current at this moment, so host subscriptions
            // added later do not reach this view.
            configurationView.OnConfigChanged = this.onConfigurationChanged;
            IDisposable last = configPresenter;
            if (last != null)
                last.Dispose();
            configPresenter = new ConfigPresenter(UdContext, configurationView, new ConfigServiceExtra(UdContext), this.readOnly, activePages);
            SetDetailView((IPluginControl)configurationView);
        }
        SetDetailView((Control)configurationView);
    }

    /// <summary>
    /// Exchange takes and clears the field in one step, so only one caller disposes a given view.
    /// The presenter stays in place until the next build disposes it.
    /// </summary>
    private void DisposeShowConfigurationView()
    {
        var cacheView = Interlocked.Exchange(ref configurationView, null);
        if (cacheView != null)
        {
            selectedDetailView = cacheView.SelectedTreeNode;
            cacheView.Dispose();
        }
    }

    /// <summary>
    /// The log view is built once, then re-read from the database every time it is shown.
    /// </summary>
    private void OnExecuteShowLogView()
    {
        if (logView == null)
        {
            SetDetailView((IPluginControl)(logView = new LogControl(UdFailureLog, UdContext.Resolve<IUdDbConnectionFactory>())));
        }
        logView.RefreshLog();
        SetDetailView((Control)logView);
    }

    /// <summary>
    /// Builds a fresh command view and points four handler fields directly at its methods,
    /// replacing any host subscriptions on those events. The remaining host events are bound
    /// through their current Invoke methods, so later host subscriptions on those events do not
    /// reach this view.
    /// </summary>
    private void OnExecuteShowCommandView(Predicate<UdPermissionType> permissions)
    {
        commandView = new CommandControlView(UdFailureLog, UdContext.Resolve<IUdDbConnectionFactory>(), DeviceId, permissions, UdContext);
        onDeviceFlagsChanged = new EventHandler<EventUdDeviceFlagsChangedParameters>(commandView.UpdateDeviceFlags);
        onDeviceLiveLogChanged = new EventHandler<EventUdDeviceLiveLogChangedParameters>(commandView.UpdateLiveLog);
        onDeviceTimeChanged = new EventHandler<EventUdDeviceTimeChangedParameters>(commandView.UpdateTime);
        onDeviceControlViewChanged = new EventHandler<EventUdDeviceControlViewChangedParameters>(commandView.UpdateDeviceControlView);
        commandView.UpdateSelectedFlagsHandler = new EventHandler<EventUdDeviceFlagsChangedParameters>(onSelectedDeviceFlagsChanged.Invoke);
        commandView.PerformOperationHandler = new EventHandler<EventUdDevicePerformOperationParameters>(onDevicePerformOperation.Invoke);
        commandView.DeviceLogHandler = OnDeviceLog;
        commandView.DevicesReportHandler = new EventHandler<EventUdDeviceReportParameters>(onDevicePerformReport.Invoke);
        commandView.RequestResetCodeAction = this.requestResetCode;
        commandView.ReconnectCommandAndControlHandler = new EventHandler<EventUdReconnectCommandParameters>(onDeviceReconnectControl.Invoke);
    }

    /// <summary>
    /// The order is fixed: build the view and its handler wiring, let it create its control, attach
    /// it to the container, and only then start it.
    /// </summary>
    private void SetCommandView(Predicate<UdPermissionType> permissions)
    {
        OnExecuteShowCommandView(permissions);
        CommandControlView view = commandView;

        SetDetailView((IPluginControl)view);
        SetDetailView((Control)view);

        view.Start();
    }

    /// <summary>
    /// Runs one panel-database action on a fresh connection. On success it logs the message and
    /// records full device activity. On failure it logs, puts progress into the error state (Warn
    /// also commits any held transaction) and calls the commit step. Cleanup disposes the
    /// connection and any transaction still held, sets Idle and finishes progress, which returns
    /// the caller's Busy or LogUpload state to Idle.
    /// </summary>
    private void ExecuteDbCommand(Action<IDbConnection, IUdProgressIndicator> databaseAction, string postActionLogMessage, IUdProgressIndicator progress)
    {
        IDbConnection connection = null;

        IUdProgressIndicator progressIndicator = this;

        try
        {
            connection = UdContext.Resolve<IUdDbConnectionFactory>().CreateConnection();

            // The identifier is captured before the action runs. Afterwards the current Info
            // identifier is preferred, and the captured one is used when Info has become null.
            var id = panel.Info?.CustomIdentifier;
            // A null progress argument falls back to this plugin's own indicator; every caller
            // shown here passes null.
            databaseAction(connection, progress ?? progressIndicator);

            UdLog.Log(UdLogSeverity.Info, 11804929, postActionLogMessage);
            UdContext.Resolve<IUdContextActivity>().LockedDeviceActivity(panel.Info?.CustomIdentifier ?? id, ActivityType.DeviceFull);
        }
        catch (Exception ex)
        {
            if (UdFailureLog.LogOn)
            {
                UdFailureLog.Write(String.Format("Execute Database Command:\nAction={0}\nResult={1}\nProgress={2}\nException={3}", databaseAction.Method.Name, postActionLogMessage, progress, ex) + ex.ToString());
            }

            progressIndicator.Warn(MessageTexts.ProgressFatalError(), ex);

            UdLog.Log(UdLogSeverity.Error, 11207680, ex.Message);

            FinishDeviceControlAndPerformCommit();
        }
        finally
        {
            if (connection != null)
                connection.Dispose();
            // Any transaction still held at this point is disposed without a commit.
            var transaction = Interlocked.Exchange(ref this.transaction, null);
            if (transaction != null)
                transaction.Dispose();
            this.SetDeviceState(UdDeviceState.Idle);
            progressIndicator.Finish();
        }
    }

    /// <summary>
    /// Sets Idle, then pulses the wait object that ConnectionStateChanged is blocked on. A null
    /// state skips the pulse.
    /// </summary>
    private void SetDeviceClosedState(object state)
    {
        this.SetDeviceState(UdDeviceState.Idle);
        if (state != null)
        {
            lock (state)
                Monitor.Pulse(state);
        }
    }

    /// <summary>
    /// This method is called in a separate thread.
    /// </summary>
    /// <param name="state">
    /// The wait object.
    /// </param>
    private void HandleEstablishCommandAndControlConnection(object state)
    {
        // The early returns below release the waiting caller directly. The accept path releases it
        // from HandleBeginAcceptConnection's finally block, where state comes back as the async
        // state.
        IUdConnection connection;
        if (!UdContext.TryResolve<IUdConnection>(out connection) || connection.Mode == UdConnectionMode.Disconnected)
        {
            if (panelModified)
                UdLog.Log(UdLogSeverity.Info, 11805314, MessageTexts.PanelDisconnected());
            panelModified = false;
            SetDeviceClosedState(state);
            return;
        }

        if (connection.Mode != UdConnectionMode.ClientMode)
        {
            UdLog.Log(UdLogSeverity.Error, 14883072, MessageTexts.PanelReadOnlyNotSupported());
            panelModified = false;
            SetDeviceClosedState(state);
            return;
        }

        PanelConnection.ConnectionFlags connectionFlags = PanelConnection.ConnectionFlags.Default;

        // Speeds at or below 115200 add a low-speed flag chosen by reliability. For example, an
        // unreliable 9600 link gets UnreliableLowSpeed, while a faster link keeps Default.
        if (connection.Speed <= 115200)
        {
            connectionFlags |= connection.IsReliable ? PanelConnection.ConnectionFlags.ReliableLowSpeed : PanelConnection.ConnectionFlags.UnreliableLowSpeed;
        }

        // Timeout and resend count come from app settings, with defaults of 20000 and 0 for
        // reliable links and 3000 and 3 otherwise.
        int commTimeout = connection.IsReliable 
            ? AppSettings2.GetAppSettingOrDefault(StringTable.Get(-1373208279), 20000)   // TCP connection
            : AppSettings2.GetAppSettingOrDefault(StringTable.Get(-1373208194), 3000);   // Serial connection
        
        int resendCount = connection.IsReliable 
            ? AppSettings2.GetAppSettingOrDefault(StringTable.Get(-1373208191), 0)     // TCP/IP connection
            : AppSettings2.GetAppSettingOrDefault(StringTable.Get(-1373208106), 3);  // Serial connection
        
        // FindPanelInstanceToMatch is passed as the callback that receives the discovered panel
        // data, and HandleBeginAcceptConnection completes the attempt.
        this.panel.BeginAcceptConnection(commTimeout, resendCount, connectionFlags, FindPanelInstanceToMatch, HandleBeginAcceptConnection, state);
    }

    /// <summary>
    /// Completes the accept. An IncorrectPanelException disconnects the host connection, while
    /// timeouts and other failures are only logged and leave the connection up. In every case the
    /// finally sets Idle and releases the waiter.
    /// </summary>
    private void HandleBeginAcceptConnection(IAsyncResult ar)
    {
        try
        {
            this.panel.EndAcceptConnection(ar);

            DeviceDiscoveryData d = panel.Info;

            // The connected message is formatted with model, version and name, in that order.
            String panelMessage = String.Format(CultureInfo.CurrentCulture, MessageTexts.PanelConnected(),
                    d.Model, d.Version, d.Name);

            UdLog.Log(UdLogSeverity.Info, 11871232, panelMessage);

            UdContext.Resolve<IUdContextActivity>().LockedDeviceActivity(d.CustomIdentifier, ActivityType.DeviceCommandAndControl);
        }
        catch (IncorrectPanelException ill)
        {
            if (UdFailureLog.LogOn)
            {
                UdFailureLog.Write(String.Format("Catch an IncorrectPanelException in:\nAR={0}\nException={1}", ar, ill));
            }
            
            UdLog.Log(UdLogSeverity.Error, 12658176, ill.Message);

            // Disconnect the client only if the panel is incorrect.
            UdContext.Resolve<IUdConnection>().Disconnect();
        }
        catch (TimeoutException timeoutException)
        {
            if (UdFailureLog.LogOn)
            {
                UdFailureLog.Write(String.Format("Catch an Timeout Exception in:\nAR={0}\nException={1}", ar, timeoutException));
            }

            UdLog.Log(UdLogSeverity.Warning, 15345408, MessageTexts.PanelConnectionTimeout());
        }
        catch (Exception ex)
        {
            if (UdFailureLog.LogOn)
            {
                UdFailureLog.Write(String.Format("Catch an Exception in:\nAR={0}\nException={1}", ar, ex));
            }
            UdLog.Log(UdLogSeverity.Warning, 14883073, ex.Message);
        }
        finally
        {
            this.SetDeviceClosedState(ar.AsyncState);
        }
    }

    /// <summary>
    /// Compares the stored panel row for this device with what the connected panel reports. Model,
    /// serial number and language mismatches only log warnings, and null serial or language columns
    /// skip their checks. Only a stored version whose protocol is newer than the connected panel's
    /// throws IncorrectPanelException.
    /// </summary>
    void FindPanelInstanceToMatch(DeviceDiscoveryData data)
    {
        using (var dbConn = UdContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
        {
            using (var cmd = dbConn.CreateCommand())
            {
                cmd.CommandText = "select MODEL, NSERIE, IDIOMA, PANELVERSION  FROM BRALENIX_PANELS WHERE DEVICE_IDENTIFIER = @DeviceIdentifier";

                cmd.AddParameter("@DeviceIdentifier", DbType.Int32).Value = DeviceId;

                using (var reader = cmd.ExecuteReader())
                {
                    int iModel, iSerialNumber, iIdioma, iPanelVersion;
                    iModel = reader.GetOrdinal("MODEL");
                    iSerialNumber = reader.GetOrdinal("NSERIE");
                    iPanelVersion = reader.GetOrdinal("PANELVERSION");
                    iIdioma = reader.GetOrdinal("IDIOMA");

                    reader.Read();

                    // Compared ordinally and case-insensitively, so "ABC" and "abc" count as the
                    // same model.
                    if (!StringComparer.OrdinalIgnoreCase.Equals(reader.GetString(iModel), data.Model))
                    {
                        string Message = string.Format(CultureInfo.CurrentCulture, MessageTexts.WarningConnectingDifferentModel(), data.Model, reader.GetString(iModel));
                        UdLog.Log(UdLogSeverity.Warning, 28575745, Message);
                    }

                    if (!reader.IsDBNull(iSerialNumber) && !StringComparer.OrdinalIgnoreCase.Equals(reader.GetString(iSerialNumber), data.SerialNumber))
                    {
                        string Message = string.Format(CultureInfo.CurrentCulture, MessageTexts.WarningDifferentSerialNumber(), data.SerialNumber, reader.GetString(iSerialNumber));
                        UdLog.Log(UdLogSeverity.Warning, 28575746, Message);
                    }

                    if (!reader.IsDBNull(iIdioma) && reader.GetInt32(iIdioma) != data.Language)
                    {
                        // Both languages are shown by name through MaskInputToString, falling back
                        // to the raw number when no name is mapped.
                        string Message = string.Format(CultureInfo.CurrentCulture, MessageTexts.WarningDifferentLanguage(), MaskInputToString(data.Language), MaskInputToString(reader.GetInt32(iIdioma)));
                        UdLog.Log(UdLogSeverity.Warning, 28575747, Message);
                    }

                    if (!reader.IsDBNull(iPanelVersion))
                    {
                        var panelVersion = reader.GetString(iPanelVersion);
                        if (!IsSupported(new PanelVersion(panelVersion), data.PanelVersion))
                            throw new IncorrectPanelException(CultureResources.Format(StringTable.Get(-1373206535), data.Version, panelVersion));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a temporary presenter over a new control that is never attached to the container,
    /// only to initialize and verify the configuration; a null message means valid. It gates every
    /// download, refresh and synchronization before the state leaves Idle.
    /// </summary>
    private bool ReadPanelForUpgrade()
    {
        // Need to get control over the access/version and at the read of the configuration.
        ConfigPresenter configPresenter = new ConfigPresenter(UdContext, new ConfigurationControl(UdContext.Resolve<IUdDeviceExists>(), UdContext.Resolve<IUdEnvironmentInfo>().IsMultiuser),
                                                                new ConfigServiceExtra(UdContext), readOnly, activePages);
        configPresenter.ConfigService.Initialize();

        string errorMessage = configPresenter.ConfigService.VerifyConfiguration();
        if (errorMessage == null)
            return true;

        UdLog.Log(UdLogSeverity.Error, 45491200, errorMessage);
        return false;
    }

    /// <summary>
    /// Takes the transaction in one atomic step, so it is committed at most once even when Warn and
    /// ExecuteDbCommand both call here. Commit failures are logged and swallowed.
    /// </summary>
    private void FinishDeviceControlAndPerformCommit()
    {
        try
        {
            var transaction = Interlocked.Exchange(ref this.transaction, null);
            if (transaction != null)
                transaction.Commit();
        }
        catch (Exception connectionException)
        {
            if (UdFailureLog.LogOn)
            {
                UdFailureLog.Write(String.Format("Commit Transaction Exception:{0}", connectionException));
            }
            UdLog.Log(UdLogSeverity.Error, 11937536, connectionException.Message);
        }
    }

    /// <summary>
    /// Returns the record only when it exists and accepts the current deviceState; null covers both
    /// cases, so callers cannot tell them apart.
    /// </summary>
    DeviceRecord FindDeviceById(int deviceIdentifier)
    {
        DeviceRecord retVal = DeviceRecord.GetDevice(UdFailureLog, UdContext.Resolve<IUdDbConnectionFactory>(), deviceIdentifier);
        if (retVal == null)
        {
            return null;
        }

        if (!retVal.HasConnection(this.deviceState))
        {
            return null;
        }

        return retVal;
    }

    /// <summary>
    /// Logs the record's action message when it has one, runs the record with this plugin as
    /// context and reports IsExecuted. An exception is logged and turned into false instead of
    /// propagating.
    /// </summary>
    private bool ExecuteDeviceCommand(DeviceRecord device, object[] args)
    {
        string actionMessage = device.GetActionMessage();
        if (actionMessage != null)
            UdLog.Log(UdLogSeverity.Info, 11797760, actionMessage);

        try
        {
            device.Execute(this, args);
            return device.IsExecuted();
        }
        catch (Exception ex)
        {
            if (UdFailureLog.LogOn)
                UdFailureLog.Write(String.Format(StringTable.Get(-1373207457), device, args, ex));

            UdLog.Log(UdLogSeverity.Error, 12322560, ex.Message);
            return false;
        }
    }

    /// <summary>
    /// The same container for the plugin's whole life; only its child changes as views are shown.
    /// </summary>
    internal Control GetHostControl()
    {
        return emptyView;
    }

    internal void DisposeViews()
    {
        ((IDisposable)configPresenter)?.Dispose();
        // Disposes the presenter and the configuration view; the log and command views are not
        // touched here.
        configurationView?.Dispose();
    }
    #endregion

    /// <summary>
    /// Takes the four characters after the last dot as a number and compares them with
    /// majorVersion; for example, "2.1.0123" gives 123, which is true for 100. Fewer than four
    /// characters, a non-number, a leading dot, no dot at all or null all give false.
    /// </summary>
    private bool IsAtsPanel(int majorVersion, string panelVersion)
    {
        if (panelVersion != null)
        {
            var lastDotIndex = panelVersion.LastIndexOf('.');
            if (lastDotIndex > 0)
            {
                try
                {
                    panelVersion = panelVersion.Substring(lastDotIndex + 1, 4);
                    if (Convert.ToInt32(panelVersion) >= majorVersion)
                        return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        return false;
    }

    #region IUdCommandAndControl

    /// <summary>
    /// Moves Idle to CommandAndControl; in any other state except CommandAndControl the call does
    /// nothing. The controller is built and started only when the panel is not already active, so a
    /// repeated call does nothing more. On failure it stops command and control, forces Idle and
    /// logs.
    /// </summary>
    void IUdCommandAndControl.StartCommandAndControl()
    {
        if (deviceState == UdDeviceState.Idle)
            SetDeviceState(UdDeviceState.CommandAndControl);

        if (deviceState == UdDeviceState.CommandAndControl)
        {
            try
            {
                if (!((IActiveSystemControl)panel).IsActive)
                {
                    UdLog.Log(UdLogSeverity.Info, 12651776, MessageTexts.CommandAndControlStarting());
                    // Callbacks are wired before the panel is started, so the first status updates
                    // already reach the handlers.
                    PrepareCommandController();
                    ((IActiveSystemControl)panel).StartCommandAndControl((IPanelStatusObserver)commandController);
                    ((ICommandController)commandController).Start();
                }
            }
            catch (Exception ex)
            {
                ((IUdCommandAndControl)this).StopCommandAndControl();
                SetDeviceState(UdDeviceState.Idle);
                if (UdFailureLog.LogOn)
                    UdFailureLog.Write(String.Format(StringTable.Get(-1373207502), ex));
                UdLog.Log(UdLogSeverity.Error, 11743488, ex.Message);
            }
        }
    }

    /// <summary>
    /// Reuses an existing controller but always copies the callbacks from the current handler
    /// fields, which OnExecuteShowCommandView may have replaced.
    /// </summary>
    private void PrepareCommandController()
    {
        if (commandController == null)
            commandController = new CommandControlController(UdFailureLog, (IActiveSystemControl)panel, DeviceId, UdContext.Resolve<IUdDbConnectionFactory>());

        commandController.UpdateFlagsCallback = onDeviceFlagsChanged;
        commandController.UpdateTimeCallback = onDeviceTimeChanged;
        commandController.UpdateLiveLogCallback = onDeviceLiveLogChanged;
        commandController.DeviceLogCallback = OnDeviceLog;
        commandController.DeviceControlProgressChangedCallback = onDeviceControlProgressChanged;
        commandController.DeviceReportCallback = onFile;
        commandController.DeviceControlViewActionCallback = onDeviceControlViewChanged;
    }

    /// <summary>
    /// Acts only in CommandAndControl, so the long operations can call it first without checking.
    /// It stops the panel side before the controller and drops the controller, so the next start
    /// builds a new one.
    /// </summary>
    void IUdCommandAndControl.StopCommandAndControl()
    {
        if (deviceState == UdDeviceState.CommandAndControl)
        {
            UdLog.Log(UdLogSeverity.Info, 11797761, MessageTexts.CommandAndControlStopping());
            ((IActiveSystemControl)panel).StopCommandAndControl();
            // A start that failed building the controller stops here with none.
            if (commandController != null)
                ((ICommandController)commandController).Stop();
            SetDeviceState(UdDeviceState.Idle);
            commandController = null;
        }
    }

    /// <summary>
    /// Uses the same state gating as StartCommandAndControl. It builds a controller only when none
    /// exists, reuses an existing one without re-wiring it, and never calls the panel's
    /// StartCommandAndControl; the controller reconnects with the host's parameters and starts
    /// again.
    /// </summary>
    void IUdCommandAndControl.ReconnectCommandAndControl(string reconnectParameters)
    {
        UdLog.Log(UdLogSeverity.Info, 12651776, MessageTexts.CommandAndControlStarting());
        if (deviceState == UdDeviceState.Idle)
            SetDeviceState(UdDeviceState.CommandAndControl);

        if (deviceState == UdDeviceState.CommandAndControl)
        {
            try
            {
                if (commandController == null)
                    PrepareCommandController();
                ((ICommandController)commandController).Reconnect(reconnectParameters);
                ((ICommandController)commandController).Start();
            }
            catch (Exception ex)
            {
                ((IUdCommandAndControl)this).StopCommandAndControl();
                SetDeviceState(UdDeviceState.Idle);
                if (UdFailureLog.LogOn)
                    UdFailureLog.Write(String.Format(StringTable.Get(-1373207502), ex));
                UdLog.Log(UdLogSeverity.Error, 35923200, ex.Message);
            }
        }
    }

    /// <summary>
    /// Ignored unless the panel is active and a controller exists; the int is cast directly to
    /// ATSDevices without range checks.
    /// </summary>
    void IUdCommandAndControl.RequestDeviceFlags(int device)
    {
        if (((IActiveSystemControl)panel).IsActive && commandController != null)
            commandController.RequestDeviceFlags((ATSDevices)device);
    }

    /// <summary>
    /// Same gating; device and action are cast directly to their enums, and the active panel itself
    /// is passed to the controller.
    /// </summary>
    void IUdCommandAndControl.PerformOperation(int device, int operation, int[] indexes, int action, object[] args)
    {
        IActiveSystemControl activeControl = panel;
        if (activeControl.IsActive && commandController != null)
            commandController.PerformOperation((ATSDevices)device, operation, indexes, activeControl, (ServiceActions)action, args);
    }

    /// <summary>
    /// Forwards straight to the user log; OnDeviceLog routes controller and view log events through
    /// here.
    /// </summary>
    void IUdCommandAndControl.LogCommandAndControl(UdLogSeverity severity, int code, string message)
    {
        UdLog.Log(severity, code, message);
    }

    private void OnDeviceLog(object sender, EventUdDeviceLog e)
    {
        ((IUdCommandAndControl)this).LogCommandAndControl(e.Severity, e.Code, e.Message);
    }

    /// <summary>
    /// Returns 0 whenever command and control is not running or no controller exists.
    /// </summary>
    int IUdCommandAndControl.RequestResetCode()
    {
        if (!((IActiveSystemControl)panel).IsActive || commandController == null)
            return 0;
        return commandController.GetResetCode();
    }

    /// <summary>
    /// DeviceReport and DiagnosticsData go only to a running controller and are otherwise ignored.
    /// LocalReport is built directly without changing the state. Every other type runs a temporary
    /// session: live callbacks are cleared, the panel is started if needed, the report is fired as
    /// a file, and the finally stops everything, sets Idle and drops the controller.
    /// </summary>
    void IUdCommandAndControl.PerformCommandReport(DocumentType documentType, object[] args)
    {
        if (documentType == DocumentType.DeviceReport)
        {
            if (((IActiveSystemControl)panel).IsActive && commandController != null)
            {
                commandController.RequestDeviceReport();
                return;
            }
        }
        else if (documentType == DocumentType.DiagnosticsData)
        {
            if (((IActiveSystemControl)panel).IsActive && commandController != null)
            {
                commandController.RequestDiagnosticsDataReport();
                return;
            }
        }
        else
        {
            if (documentType == DocumentType.LocalReport)
            {
                // LocalReport works with or without a controller and leaves the device state and
                // progress untouched.
                byte[] localContent = CommandControlReporter.GetReport(UdFailureLog, UdContext.Resolve<IUdAccountCodeHelper>(), (IActiveSystemControl)panel, DeviceId, commandController, args, this, documentType, panel.UserInfoName);
                FireFile(localContent, ContentType.Text, documentType);
                return;
            }

            try
            {
                UdLog.Log(UdLogSeverity.Info, 12651776, MessageTexts.CommandAndControlStarting());
                ((IUdProgressIndicator)this).Start(MessageTexts.ReportGenerating(), 0);
                ((IUdProgressIndicator)this).Progress(1, MessageTexts.ReportGenerating());
                SetDeviceState(UdDeviceState.Reporting);

                bool created = false;
                if (commandController == null)
                {
                    commandController = new CommandControlController(UdFailureLog, (IActiveSystemControl)panel, DeviceId, UdContext.Resolve<IUdDbConnectionFactory>());
                    created = true;
                }
                commandController.DeviceLogCallback = OnDeviceLog;
                // Clearing these stops a report run from pushing live updates into the views; only
                // log output still flows.
                commandController.UpdateFlagsCallback = null;
                commandController.UpdateTimeCallback = null;
                commandController.UpdateLiveLogCallback = null;
                commandController.DeviceControlProgressChangedCallback = null;
                commandController.DeviceReportCallback = null;
                commandController.DeviceControlViewActionCallback = null;

                // A reused controller on a panel that is already active is not restarted.
                if (created || !((IActiveSystemControl)panel).IsActive)
                {
                    ((IActiveSystemControl)panel).StartCommandAndControl((IPanelStatusObserver)commandController);
                    ((ICommandController)commandController).Start();
                }

                byte[] content = CommandControlReporter.GetReport(UdFailureLog, UdContext.Resolve<IUdAccountCodeHelper>(), (IActiveSystemControl)panel, DeviceId, commandController, args, this, documentType, panel.UserInfoName);
                FireFile(content, ContentType.Text, documentType);
            }
            catch (Exception ex)
            {
                ((IUdProgressIndicator)this).Warn(MessageTexts.ProgressFatalError(), ex);
                if (UdFailureLog.LogOn)
                    UdFailureLog.Write(String.Format(StringTable.Get(-1373207379), documentType, args, ex));
                UdLog.Log(UdLogSeverity.Error, 11743488, ex.Message);
            }
            finally
            {
                ((IActiveSystemControl)panel).StopCommandAndControl();
                ((ICommandController)commandController).Stop();
                ((IUdProgressIndicator)this).Finish();
                // Because the finally always stops the panel and controller, a command-and-control
                // session that was running before the report also ends here, and the plugin
                // returns to Idle.
                SetDeviceState(UdDeviceState.Idle);
                commandController = null;
            }
        }
    }

    /// <summary>
    /// The arm and disarm members always throw NotSupportedException.
    /// </summary>
    void IUdCommandAndControl.PerformArmAll()
    {
        throw new NotSupportedException();
    }

    void IUdCommandAndControl.PerformDisarmAll()
    {
        throw new NotSupportedException();
    }

    void IUdCommandAndControl.PerformArmWithZones()
    {
        throw new NotSupportedException();
    }

    #endregion

    #region IStatusSink

    /// <summary>
    /// Stops command and control, refuses while Busy or Reporting, and disposes any existing view
    /// before building a new one, so the current readOnly and selected node are applied. A
    /// NotSupportedException during the build disposes the partial view and is rethrown.
    /// </summary>
    public void Write5()
    {
        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState == UdDeviceState.Busy || deviceState == UdDeviceState.Reporting)
        {
            // OnViewUnavailable has an empty body, so this just returns and leaves the previous
            // view in place.
            OnViewUnavailable();
            return;
        }

        try
        {
            if (configurationView != null)
                DisposeShowConfigurationView();
            OnExecuteShowConfigurationView();
        }
        catch (NotSupportedException)
        {
            DisposeShowConfigurationView();
            throw;
        }
    }

    /// <summary>
    /// Shows the log view unless a log upload is running. On NotSupportedException the
    /// configuration view is disposed and the exception is rethrown.
    /// </summary>
    public void Log4()
    {
        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState == UdDeviceState.LogUpload)
        {
            OnViewUnavailable();
            return;
        }

        try
        {
            OnExecuteShowLogView();
        }
        catch (NotSupportedException)
        {
            DisposeShowConfigurationView();
            throw;
        }
    }

    /// <summary>
    /// Runs only from Idle. Busy is set before queuing, so a second request arriving before the
    /// work starts finds a non-Idle state and does nothing. The queued panel.Upload goes through
    /// ExecuteDbCommand, whose finally returns the state to Idle.
    /// </summary>
    void IStatusSink.Start2()
    {
        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState == UdDeviceState.Idle)
        {
            ((IUdProgressIndicator)this).Start(MessageTexts.UploadTitle(), 0);
            SetDeviceState(UdDeviceState.Busy);
            ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373207063), OnExecuteDeviceCommandDownload, null);
        }
    }

    /// <summary>
    /// withUsers selects a full download or one without users. The state object is built before the
    /// state check, but it is queued only from Idle and only after the configuration verifies.
    /// </summary>
    void IStatusSink.Write4(bool withUsers)
    {
        var downloadState = new DownloadState();
        downloadState.owner = this;
        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState == UdDeviceState.Idle)
        {
            if (!ReadPanelForUpgrade())
                return;

            ((IUdProgressIndicator)this).Start(MessageTexts.DownloadTitle(), 0);
            SetDeviceState(UdDeviceState.Busy);
            downloadState.download = withUsers
                ? new Action<IDbConnection, IUdProgressIndicator>(panel.Download)
                : new Action<IDbConnection, IUdProgressIndicator>(panel.DownloadWithoutUsers);
            ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373207047), downloadState.Run, null);
        }
    }

    /// <summary>
    /// Same gating as the download, but the queued action is panel.DownloadUsers.
    /// </summary>
    void IStatusSink.Stop2()
    {
        var downloadState = new UsersDownloadState();
        downloadState.owner = this;
        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState == UdDeviceState.Idle)
        {
            if (!ReadPanelForUpgrade())
                return;

            ((IUdProgressIndicator)this).Start(MessageTexts.DownloadUsersTitle(), 0);
            SetDeviceState(UdDeviceState.Busy);
            downloadState.download = new Action<IDbConnection, IUdProgressIndicator>(panel.DownloadUsers);
            ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373207159), downloadState.Run, null);
        }
    }

    /// <summary>
    /// Same gating; the queued work runs SynchronizationPanelMaster through ExecuteDbCommand.
    /// </summary>
    void IStatusSink.Pause()
    {
        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState == UdDeviceState.Idle)
        {
            if (!ReadPanelForUpgrade())
                return;

            ((IUdProgressIndicator)this).Start(MessageTexts.RefreshTitle(), 0);
            SetDeviceState(UdDeviceState.Busy);
            ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373207143), OnExecuteRefreshConfiguration, null);
        }
    }

    /// <summary>
    /// withUsers selects synchronization with or without users; queued only from Idle and after the
    /// configuration verifies.
    /// </summary>
    void IStatusSink.Log3(bool withUsers)
    {
        var synchronizationState = new SynchronizationState();
        synchronizationState.owner = this;
        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState == UdDeviceState.Idle)
        {
            if (!ReadPanelForUpgrade())
                return;

            ((IUdProgressIndicator)this).Start(MessageTexts.SynchronizationTitle(), 0);
            SetDeviceState(UdDeviceState.Busy);
            synchronizationState.synchronize = withUsers
                ? new Action<IDbConnection, IUdProgressIndicator>(panel.SynchronizationDLMaster)
                : new Action<IDbConnection, IUdProgressIndicator>(panel.SynchronizationDLMasterWithoutUsers);
            ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373207127), synchronizationState.Run, null);
        }
    }

    /// <summary>
    /// Uses LogUpload instead of Busy, which is the state Log4 checks to refuse the log view.
    /// Completion reports command identifier 1, and ReadPanelForUpgrade is skipped.
    /// </summary>
    void IStatusSink.Resume()
    {
        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState == UdDeviceState.Idle)
        {
            ((IUdProgressIndicator)this).Start(MessageTexts.LogRequestTitle(), 1);
            SetDeviceState(UdDeviceState.LogUpload);
            ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373207111), OnExecuteDeviceCommandRequestLog, null);
        }
    }

    /// <summary>
    /// Asks for the file first, on the calling thread. Cancelling the dialog or finding a non-Idle
    /// state falls back to showing the configuration view; otherwise progress starts, the state
    /// becomes Busy and the save runs in the background.
    /// </summary>
    void IStatusSink.SaveReport()
    {
        var saveState = new SaveReportState();
        saveState.owner = this;
        saveState.filePath = SaveTextReportIntoAFile(MessageTexts.SaveReportFileName(), MessageTexts.XmlFileFilter(), StringTable.Get(-1373201847));
        if (saveState.filePath == null)
        {
            Write5();
            return;
        }

        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState != UdDeviceState.Idle)
        {
            Write5();
            return;
        }

        WaitCallback callback = saveState.Run;
        ((IUdProgressIndicator)this).Start(MessageTexts.SynchronizationReportTitle(), 0);
        SetDeviceState(UdDeviceState.Busy);
        ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373201835), callback, null);
    }

    /// <summary>
    /// Builds the synchronization report in the background; a non-Idle state makes the call
    /// silently do nothing.
    /// </summary>
    void IStatusSink.Reset()
    {
        ((IUdCommandAndControl)this).StopCommandAndControl();
        if (deviceState != UdDeviceState.Idle)
            return;

        WaitCallback callback = OnExecuteDeviceCommandReport;
        ((IUdProgressIndicator)this).Start(MessageTexts.SynchronizationReportTitle(), 0);
        SetDeviceState(UdDeviceState.Busy);
        ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373201819), callback, null);
    }

    /// <summary>
    /// Queues RunReport without any state check; RunReport sets Reporting itself on the worker
    /// thread.
    /// </summary>
    void IStatusSink.Write3(object[] args)
    {
        WaitCallback callback = _ => RunReport(args);
        ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373201803), callback, null);
    }

    /// <summary>
    /// Diagnostics is not one of the controller-only types, so PerformCommandReport runs its
    /// temporary session and resets Idle and progress in its own finally. The second Idle here is
    /// then an unchanged state, which only re-raises the event.
    /// </summary>
    private void RunReport(object[] commandParams)
    {
        try
        {
            UdLog.Log(UdLogSeverity.Info, 0, MessageTexts.ReportGenerating());
            SetDeviceState(UdDeviceState.Reporting);
            ((IUdCommandAndControl)this).PerformCommandReport(DocumentType.Diagnostics, commandParams);
        }
        catch (Exception ex)
        {
            ((IUdProgressIndicator)this).Warn(MessageTexts.ProgressFatalError(), ex);
            if (UdFailureLog.LogOn)
                UdFailureLog.Write(String.Format(StringTable.Get(-1373205346), commandParams, ex));
            UdLog.Log(UdLogSeverity.Error, 11994624, ex.Message);
        }
        finally
        {
            SetDeviceState(UdDeviceState.Idle);
            ((IUdProgressIndicator)this).Finish();
        }
    }

    /// <summary>
    /// Runs synchronously on the caller's thread, with no progress indicator and no state change.
    /// </summary>
    void IStatusSink.Close()
    {
        UdLog.Log(UdLogSeverity.Info, 0, MessageTexts.LocalReportRequested());
        ((IUdCommandAndControl)this).PerformCommandReport(DocumentType.LocalReport, Array.Empty<object>());
    }

    /// <summary>
    /// Nothing is generated here. The chosen items are converted by ObjectToByteArray and sent as a
    /// one-element args array on the host's report event.
    /// </summary>
    void IStatusSink.Cancel2()
    {
        DiagnosticsView view = new DiagnosticsView(UdFailureLog, DeviceId, UdContext.Resolve<IUdDbConnectionFactory>(), DiagnosticReportElement.All);
        if (view.ShowDialog() == DialogResult.OK)
        {
            int selectedItems = (int)view.SelectedReportItems;
            object[] args = new object[] { ZalvaRel.Utilities.ObjectToByteArray(selectedItems) };
            FireDeviceReport(DocumentType.Diagnostics, args);
        }
    }

    /// <summary>
    /// Generates the compatibility report, unzips it to the path chosen in the dialog and opens it
    /// with Process.Start. Cancelling either dialog ends the call quietly.
    /// </summary>
    void IStatusSink.Refresh()
    {
        using (CompatibilityReportView view = new CompatibilityReportView())
        {
            if (view.ShowDialog() == DialogResult.OK)
            {
                CheckCompatibility.CompatibilityCheckReportElement selectedItems = view.SelectedReportItems;
                // Only VdSTypeA gets the first title; every other selection uses the second.
                string title = selectedItems == CheckCompatibility.CompatibilityCheckReportElement.VdSTypeA
                    ? CultureResources.GetString(StringTable.Get(-1373200374))
                    : CultureResources.GetString(StringTable.Get(-1373200332));

                using (VdsCompatibilityReport report = new VdsCompatibilityReport(UdFailureLog, UdContext.Resolve<TypeMaker>(), UdContext.Resolve<IUdAccountCodeHelper>(), DeviceId, panel.UserInfoName, UdContext.Resolve<IUdDbConnectionFactory>().CreateConnection()))
                {
                    report.AreasWithZonesOnly = view.AreasWithZones;
                    byte[] content = report.GetCheckCompatibilityReport(selectedItems, title);
                    string filePath = SaveTextReportIntoAFile(MessageTexts.CompatibilityReportFileName(), MessageTexts.XmlFileFilter(), StringTable.Get(-1373201847));
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        UdFiles.UnzipByteArrayToFile(UdFailureLog, content, filePath);
                        Process.Start(filePath);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A failure in Prepare is logged and returns before any commit, and a failure in Commit or
    /// Finish is caught by the outer handler. Finish is reached only after a successful commit.
    /// </summary>
    void IStatusSink.Log2(object[] args)
    {
        UdLog.Log(UdLogSeverity.Info, 0, MessageTexts.RestorePointCreating());
        try
        {
            IUdTransaction restorePoint;
            try
            {
                restorePoint = UdContext.Resolve<IUdAutomaticRestorePoint>().Prepare(DeviceId, null);
            }
            catch (Exception prepareException)
            {
                if (UdFailureLog.LogOn)
                    UdFailureLog.Write(String.Format(StringTable.Get(-1373201915), args, prepareException));
                UdLog.Log(UdLogSeverity.Error, 11994624, prepareException.Message);
                return;
            }

            restorePoint.Commit();
            ((IUdProgressIndicator)this).Finish();
        }
        catch (Exception ex)
        {
            if (UdFailureLog.LogOn)
                UdFailureLog.Write(String.Format(StringTable.Get(-1373201692), args, ex));
            UdLog.Log(UdLogSeverity.Error, 11994624, ex.Message);
        }
    }

    /// <summary>
    /// Publishes the comparison bytes as a file and finishes progress. On failure progress is left
    /// as it was and only the logs are written.
    /// </summary>
    void IStatusSink.Notify(object[] args)
    {
        try
        {
            byte[] content = UdContext.Resolve<IUdComparisonReportHelper>().CompareOrDeleteRestorePoint(UdContext);
            FireFile(content, ContentType.Text, DocumentType.RestorePointComparison);
            ((IUdProgressIndicator)this).Finish();
        }
        catch (Exception ex)
        {
            if (UdFailureLog.LogOn)
                UdFailureLog.Write(String.Format(StringTable.Get(-1373201737), args, ex));
            UdLog.Log(UdLogSeverity.Error, 11994624, ex.Message);
        }
    }

    #endregion

    #region IUdDevice

    bool IUdDevice.ReadOnly
    {
        get { return readOnly; }
        set { readOnly = value; }
    }

    /// <summary>
    /// Builds a new adapter on each read and returns null while panel.Info is null.
    /// </summary>
    IUdDeviceInfo IUdDevice.Info
    {
        get
        {
            DeviceDiscoveryData info = panel.Info;
            if (info == null)
                return null;
            return new DeviceInfoAdapter(info);
        }
    }

    UdDeviceState IUdDevice.DeviceState
    {
        get { return deviceState; }
    }

    /// <summary>
    /// No command needs prepared parameters, so the host always receives null.
    /// </summary>
    object[] IUdDevice.PrepareCommandParams(int commandIdentifier)
    {
        return null;
    }

    /// <summary>
    /// Drops the old link and binds the new channel even if dropping fails, then blocks the calling
    /// thread until the background connect logic pulses the wait object.
    /// </summary>
    void IUdDevice.ConnectionStateChanged()
    {
        try
        {
            panel.DropConnection();
        }
        finally
        {
            IUdConnection connection;
            // Binding is skipped when no connection can be resolved. The cast through object
            // converts the channel at run time and throws InvalidCastException if the types do not
            // match.
            if (UdContext.TryResolve<IUdConnection>(out connection))
                panel.BindConnection((Ace.ICommunicationChannel)(object)connection.Channel);
        }

        object waitObject = new object();
        lock (waitObject)
        {
            // The lock is held while the work item is queued, and the worker's Pulse needs the
            // same lock. The pulse therefore cannot happen before Wait releases the lock, and it
            // cannot be lost.
            ZalvaRel.Utilities.FireAndForget(UdFailureLog, StringTable.Get(-1373201641), HandleEstablishCommandAndControlConnection, waitObject);
            Monitor.Wait(waitObject);
        }
    }

    /// <summary>
    /// Unlike FindDeviceById, this does not check the record against the current state; a missing
    /// record returns false.
    /// </summary>
    bool IUdDevice.ExecuteCommand(int commandIdentifier, object[] args)
    {
        DeviceRecord device = DeviceRecord.GetDevice(UdFailureLog, UdContext.Resolve<IUdDbConnectionFactory>(), commandIdentifier);
        if (device == null)
            return false;
        return ExecuteDeviceCommand(device, args);
    }

    /// <summary>
    /// Sets the pending flag before the lookup, so if the record is unavailable now, the next
    /// changing SetDeviceState call runs it. When the record is available, the upload runs
    /// synchronously and the flag is cleared. When it is not, the warning is logged while the
    /// upload stays pending.
    /// </summary>
    void IUdDevice.ExecuteFullUpload()
    {
        pendingFullUpload = true;
        // A full fence pairing with the one in SetDeviceState, so the flag is visible before the
        // lookup reads deviceState.
        Thread.MemoryBarrier();
        DeviceRecord device = FindDeviceById(FullUploadCommandIdentifier);
        if (device != null)
        {
            pendingFullUpload = false;
            ExecuteDeviceCommand(device, Array.Empty<object>());
            return;
        }
        UdLog.Log(UdLogSeverity.Warning, 11272961, MessageTexts.FeatureNotAvailable());
    }

    void IUdDevice.AdjustPanelCode()
    {
        UdLog.Log(UdLogSeverity.Warning, 11272961, MessageTexts.FeatureNotAvailable());
    }

    /// <summary>
    /// Identifiers 4 and 6 get bit 0x10000 set when the user lacks ManageUsers; for example, 4
    /// becomes 65540 and 6 becomes 65542. Authorized users and all other identifiers pass through
    /// unchanged.
    /// </summary>
    int IUdDevice.AdjustCommandIdentifier(int commandIdentifier)
    {
        if (commandIdentifier == 4 || commandIdentifier == 6)
        {
            if (UdContext.Resolve<IUdContextAuthorization>().IsAuthorized(UdPermissionType.ManageUsers))
                return commandIdentifier;
            return commandIdentifier | 0x10000;
        }
        return commandIdentifier;
    }

    /// <summary>
    /// Marks progress as canceled; running work notices at its next Progress call, which throws
    /// OperationCanceledException.
    /// </summary>
    void IUdProcess.Cancel()
    {
        ((IUdProgressIndicator)this).Cancel();
    }

    /// <summary>
    /// Only the panel connection is disposed here; views are released through DisposeViews.
    /// </summary>
    void IDisposable.Dispose()
    {
        ((IDisposable)panel).Dispose();
        GC.SuppressFinalize(this);
    }

    #endregion

    #region IUdPluginDataAccess

    /// <summary>
    /// Returns data for one string-table key only; any other key returns null.
    /// </summary>
    object IUdPluginDataAccess.this[string key]
    {
        get
        {
            List<CSReportingData> result = new List<CSReportingData>();
            if (key == StringTable.Get(-1373201411))
            {
                string account = null;
                string line = null;
                string receiver = null;
                string reportingCode = null;
                string label = null;
                using (IDbConnection connection = UdContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = StringTable.Get(-1373201510);
                        IDbDataParameter parameter = command.CreateParameter();
                        parameter.DbType = DbType.Int32;
                        parameter.ParameterName = StringTable.Get(-1373202342);
                        parameter.Value = DeviceId;
                        command.Parameters.Add(parameter);
                        using (IDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                                reader.GetString(0);
                        }
                    }

                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = StringTable.Get(-1373202326);
                        IDbDataParameter parameter = command.CreateParameter();
                        parameter.DbType = DbType.Int32;
                        parameter.ParameterName = StringTable.Get(-1373202342);
                        parameter.Value = DeviceId;
                        command.Parameters.Add(parameter);
                        using (IDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                try
                                {
                                    receiver = reader.GetString(0);
                                    line = reader.GetString(1);
                                    account = reader.GetString(2);
                                    label = reader.GetString(3);
                                    // Receiver, line and account are zero-padded to 4, 4 and 6
                                    // characters; for example, "1", "23" and "456" become "0001",
                                    // "0023" and "000456" before they are placed into the table
                                    // format.
                                    reportingCode = string.Format(StringTable.Get(-1373202146), receiver.PadLeft(4, '0'), line.PadLeft(4, '0'), account.PadLeft(6, '0'));
                                }
                                catch (Exception)
                                {
                                    // A row whose reads or formatting throw is skipped without
                                    // logging, and the remaining rows are still collected.
                                    continue;
                                }
                                result.Add(new CSReportingData(label, reportingCode));
                            }
                            // Returning inside the using blocks still disposes the reader, command
                            // and connection.
                            return result;
                        }
                    }
                }
            }
            return null;
        }
    }

    #endregion

    #region IUdProgressData

    /// <summary>
    /// True only while Started; Finished, Canceled and Inactive all read as inactive.
    /// </summary>
    bool IUdProgressData.Active
    {
        get { return progressState == ProgressState.Started; }
    }

    bool IUdProgressData.Canceled
    {
        get { return progressState == ProgressState.Canceled; }
    }

    int IUdProgressData.CompleteCommandIdentifier
    {
        get { return progressCompleteCommandId; }
        set { progressCompleteCommandId = value; }
    }

    int IUdProgressData.DeviceIdentifier
    {
        get { return DeviceId; }
    }

    UdProgressError IUdProgressData.ErrorState
    {
        get { return progressError; }
        set { progressError = value; }
    }

    bool IUdProgressData.Exceptions
    {
        get { return progressExceptions; }
        set { progressExceptions = value; }
    }

    string IUdProgressData.Message
    {
        get { return progressMessage; }
        set { progressMessage = value; }
    }

    string IUdProgressData.Name
    {
        get { return progressName; }
        set { progressName = value; }
    }

    int IUdProgressData.Progress
    {
        get { return progressValue; }
        set { progressValue = value; }
    }

    ProgressState IUdProgressData.State
    {
        get { return progressState; }
        set { progressState = value; }
    }

    /// <summary>
    /// Returns every progress field to its default. Start calls this first, so nothing from a
    /// previous run carries into the next one.
    /// </summary>
    private void ResetProgress()
    {
        progressState = ProgressState.Inactive;
        progressExceptions = false;
        progressCompleteCommandId = 0;
        progressError = UdProgressError.None;
        progressName = string.Empty;
        progressMessage = string.Empty;
        progressValue = 0;
    }

    #endregion

    #region IPanelConnectionEvents

    /// <summary>
    /// Only AES mode gets a key, built from the primary and secondary keys of the cached or current
    /// connection settings; every other mode returns null.
    /// </summary>
    byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode)
    {
        ConnectionSettings settings = CachedConnectionSettings ?? new ConnectionSettings(UdContext.Resolve<IUdConnection>().Parameters);
        if (mode == EncryptionMode.Aes)
            return Ace.Ats.AdvancedControlPanel.MakeEncryptionKey((int)mode, new string[] { settings.GetPrimaryKey(), settings.GetSecondaryKey() });
        return null;
    }

    /// <summary>
    /// Reads the expected PIN length for this device. It prefers the login of a running command
    /// controller, otherwise the PIN from the connection settings.
    /// </summary>
    string IPanelConnectionEvents.GetPin(Action<Exception> onError)
    {
        int pinLength;
        using (IDbConnection connection = UdContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringTable.Get(-1373202124);
                command.AddParameter("@DeviceIdentifier", DbType.Int32).Value = DeviceId;
                pinLength = Convert.ToInt32(command.ExecuteScalar());
            }
        }

        string pin = null;
        // A controller login wins only while the panel is active; an empty login falls through to
        // the settings PIN.
        if (((IActiveSystemControl)panel).IsActive && commandController != null)
            pin = commandController.UserLogin;

        if (string.IsNullOrEmpty(pin))
            pin = (CachedConnectionSettings ?? new ConnectionSettings(UdContext.Resolve<IUdConnection>().Parameters)).GetPin();

        // A null PIN counts as length 0. A mismatch is reported through onError, but the PIN is
        // still returned and the caller decides what follows.
        if (pinLength != (pin ?? string.Empty).Length)
            onError(new Exception(MessageTexts.PinLengthMismatch()));

        return pin;
    }

    /// <summary>
    /// Compares the stored version with the connected panel's version. When an upgrade is required,
    /// the method sends a warning, commits a restore point and then upgrades the device, in that
    /// order.
    /// </summary>
    void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData data, Action<Exception> onWarning, bool allowUpgrade, bool strict)
    {
        string installedVersion = null;
        using (IDbConnection connection = UdContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringTable.Get(-1373201935);
                command.AddParameter("@DeviceIdentifier", DbType.Int32).Value = DeviceId;
                installedVersion = command.ExecuteScalar().ToString();
            }
        }

        // With strict set or upgrades disallowed, CheckForUpgrade receives a prepared
        // NotSupportedException; otherwise it receives null.
        NotSupportedException notSupported = strict || !allowUpgrade
            ? new NotSupportedException(string.Format(StringTable.Get(-1373202004), installedVersion, data.Version))
            : null;

        if (PanelModelData.ValueOf(data.Model).CheckForUpgrade(installedVersion, data.Version, notSupported))
        {
            string message = string.Format(CultureInfo.CurrentCulture, MessageTexts.PanelUpgradeRequired(), installedVersion, data.Version);
            onWarning(new WarningException(message));
            // The restore point is committed before UpgradeDevice runs, so the pre-upgrade
            // configuration is saved even if the upgrade fails.
            UdContext.Resolve<IUdContextBackup>().RestorePoint(MessageTexts.RestorePointBeforeUpgrade()).Commit();
            new EvteTix.PanelManager.PanelManager(UdContext).UpgradeDevice(data);
        }
    }

    /// <summary>
    /// A null message falls back to the standard timeout text, and an empty message logs nothing.
    /// The host connection is disconnected either way.
    /// </summary>
    void IPanelConnectionEvents.CommunicationTimeout(string message)
    {
        string text = message ?? MessageTexts.CommunicationTimeout();
        if (!string.IsNullOrEmpty(text))
            UdLog.Log(UdLogSeverity.Error, 12650752, text);
        UdContext.Resolve<IUdConnection>().Disconnect();
    }

    /// <summary>
    /// Reads an integer app setting, returning defaultValue when the key is absent.
    /// </summary>
    int IPanelConnectionEvents.ReadConfigurationSetting(string key, int defaultValue)
    {
        return AppSettings2.GetAppSettingOrDefault(key, defaultValue);
    }

    /// <summary>
    /// Wraps the discovery data in an adapter and passes it to the context update service.
    /// </summary>
    void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData data)
    {
        IUdDeviceInfo info = new DeviceInfoAdapter(data);
        UdContext.Resolve<IUdContextUpdate>().ChangeSystemIdentifier(info);
    }

    /// <summary>
    /// True only when the context can resolve common-users settings; the resolved object itself is
    /// not used.
    /// </summary>
    bool IPanelConnectionEvents.CommonUsers()
    {
        IUdCommonUsersSettings settings;
        return UdContext.TryResolve<IUdCommonUsersSettings>(out settings);
    }

    string IPanelConnectionEvents.ReadConfigurationSetting(string key)
    {
        return AppSettings2.GetAppSetting(key);
    }

    #endregion

    #region IUdProgressIndicator

    /// <summary>
    /// Only records the cancel and notifies; running work stops when it next calls Progress.
    /// </summary>
    void IUdProgressIndicator.Cancel()
    {
        progressState = ProgressState.Canceled;
        FireProgress();
    }

    /// <summary>
    /// Update the progress notification.
    /// </summary>
    void IUdProgressIndicator.Finish()
    {
        // Forcing 100 and Finished makes FireProgress send this event whatever the throttle state.
        // A null message also differs from any non-null last message.
        progressState = ProgressState.Finished;
        progressValue = 100;
        progressMessage = null;

        FireProgress();
    }

    /// <summary>
    /// Updates the progress notification.
    /// </summary>
    /// <param name="percent">The new value for the progress value.</param>
    /// <param name="message">The new message for the notification.</param>
    void IUdProgressIndicator.Progress(int percent, string message)
    {
        // Line breaks become spaces, so "a\r\nb" becomes "a  b". Any error state is cleared. After
        // notifying, a canceled run throws OperationCanceledException, which is how Cancel
        // interrupts background work.
        if (!string.IsNullOrEmpty(message))
        {
            message = message.Replace('\r', ' ').Replace('\n', ' ');
        }
        progressMessage = message;
        progressValue = percent;
        progressError = UdProgressError.None;
        FireProgress();
        if (((IUdProgressData)this).Canceled)
            throw new OperationCanceledException();
    }

    /// <summary>
    /// Start the progress notification.
    /// </summary>
    /// <param name="name">The title of the progress notification.</param>
    /// <param name="completeCommandIdentifier">The command identifier to report on completion.</param>
    void IUdProgressIndicator.Start(string name, int completeCommandIdentifier)
    {
        // No event is fired here; the host first sees the new run at its next Progress, Warn,
        // Cancel or Finish call.
        ResetProgress();

        progressName = name;
        progressCompleteCommandId = completeCommandIdentifier;
        progressState = ProgressState.Started;
    }

    /// <summary>
    /// Updates the progress indicator to an error state.
    /// </summary>
    /// <param name="message">A message that describes the error to provide to the user.</param>
    void IUdProgressIndicator.Warn(string message, Exception exception)
    {
        // The error details replace the message, so the message argument only decides severity:
        // Fatal normally, Critical when it is empty. AppendErrorDetails also sets Critical, but
        // that is overwritten here. Warn then commits any transaction still held.
        this.AppendErrorDetails(MessageTexts.ProgressException(), exception);

        progressError = UdProgressError.Fatal;
        if (String.IsNullOrEmpty(message))
            progressError = UdProgressError.Critical;
        FireProgress();
        FinishDeviceControlAndPerformCommit();
    }

    internal void AppendErrorDetails(string Reason, Exception exception)
    {
        var progress = this as IUdProgressData;
        // Without a progress run (Inactive), nothing is recorded. A Finished or Canceled run still
        // accepts details.
        if (progress.State == ProgressState.Inactive)
            return;

        StringBuilder builder = new StringBuilder();

        // The message becomes the reason and the exception message, followed by one line per entry
        // in exception.Data.
        builder.AppendFormat(StringTable.Get(-1373200794), Reason, exception.Message);
        foreach (DictionaryEntry entry in exception.Data)
        {
            builder.AppendLine().AppendFormat(StringTable.Get(-1373200779), entry.Key, entry.Value);
        }

        progress.Message = builder.ToString();
        progress.Exceptions = true;
        progress.ErrorState = UdProgressError.Critical;
    }

    #endregion

    #region thread actions

    /// <summary>
    /// Work-item entry point that ignores its argument and hands panel.Upload to ExecuteDbCommand
    /// with its success message.
    /// </summary>
    private void OnExecuteDeviceCommandDownload(object notUsed)
    {
        this.ExecuteDbCommand(this.panel.Upload, MessageTexts.PluginCommandDownload(), null);
    }

    /// <summary>
    /// Same pattern for the configuration refresh from the panel.
    /// </summary>
    private void OnExecuteRefreshConfiguration(object notUsed)
    {
        this.ExecuteDbCommand(this.panel.SynchronizationPanelMaster, MessageTexts.RefreshConfiguration(), null);
    }

    /// <summary>
    /// Same pattern for the log upload; the progress was started with complete command identifier
    /// 1.
    /// </summary>
    private void OnExecuteDeviceCommandRequestLog(object state)
    {
        this.ExecuteDbCommand(this.panel.UploadLog, MessageTexts.LogRequestSucceeded(), null);
    }

    /// <summary>
    /// Builds the synchronization report, fires it as a file, then reports 100 percent before the
    /// finally sets Idle and finishes. If the run was canceled, that last Progress call throws
    /// OperationCanceledException, and the catch turns it into a warning even though the file was
    /// already sent.
    /// </summary>
    private void OnExecuteDeviceCommandReport(object state)
    {
        IDbConnection connection = null;
        try
        {
            connection = UdContext.Resolve<IUdDbConnectionFactory>().CreateConnection();
            IList<SynchronizeReport> reports = panel.SynchronizeReport(connection, this);
            byte[] content = BuildXmlReport(UdFailureLog, MessageTexts.SynchronizationReportConstruction(), reports);

            this.FireFile(content, ContentType.Text, DocumentType.SynchronizationReport);

            ((IUdProgressIndicator)this).Progress(100, StringTable.Get(-1373200891));
        }
        catch (Exception ex)
        {
            ((IUdProgressIndicator)this).Warn(MessageTexts.ProgressFatalError(), ex);

            if (UdFailureLog.LogOn)
            {
                UdFailureLog.Write(String.Format("GetPanelDifference Exception:{0}", ex));
            }

            UdLog.Log(UdLogSeverity.Error, 11994624, ex.Message);
        }
        finally
        {
            if (connection != null)
                connection.Dispose();

            this.SetDeviceState(UdDeviceState.Idle);

            ((IUdProgressIndicator)this).Finish();
        }
    }
    #endregion

    #region work item states

    private sealed partial class FullUploadState
    {
        /// <summary>
        /// Each holder carries its owner and the data copied in before its Run method is queued.
        /// </summary>
        public DeviceRecord device;
        public PanelPlugin owner;
    }

    private sealed partial class StatusUpdateState
    {
        /// <summary>
        /// identifier and enabled match the values already stored in identifierState when the item
        /// was queued.
        /// </summary>
        public int identifier;
        public bool enabled;
        public PanelPlugin owner;
    }

    private sealed partial class UsersDownloadState
    {
        public PanelPlugin owner;
        /// <summary>
        /// Set to panel.DownloadUsers before the holder is queued.
        /// </summary>
        public Action<IDbConnection, IUdProgressIndicator> download;
    }

    private sealed partial class DownloadState
    {
        public PanelPlugin owner;
        /// <summary>
        /// Set to the full or user-less download chosen by withUsers.
        /// </summary>
        public Action<IDbConnection, IUdProgressIndicator> download;
    }

    private sealed partial class SynchronizationState
    {
        public PanelPlugin owner;
        /// <summary>
        /// Set to the synchronization with or without users, as chosen by withUsers.
        /// </summary>
        public Action<IDbConnection, IUdProgressIndicator> synchronize;
    }

    private sealed partial class SaveReportState
    {
        public PanelPlugin owner;
        /// <summary>
        /// Path chosen in the save dialog; it is never null when the holder is queued, because a
        /// cancelled dialog returns before that.
        /// </summary>
        public string filePath;
    }

    #endregion
}
#endregion
