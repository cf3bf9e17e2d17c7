/*
 * Adapts a panel connection to the host's plugin interfaces, turning host commands, dialogs and
 * connection changes into panel operations and host events. Most ICommandSink entry points stop
 * command and control, require the Connected state, start the progress indicator, switch to
 * ProcessingLargeData and queue the work on a fire-and-forget worker; that worker's finally block
 * returns the device to Connected and finishes progress. ChangeDeviceState is the only method that
 * assigns deviceState, and it also re-raises the connection state and pushes changed command
 * availability to the host. Connection setup runs AcceptConnection on a worker while
 * ConnectionStateChanged waits on a monitor until CompleteConnectionAttempt pulses it. The
 * progress fields, pendingParameters, pendingTransaction and the CDC upgrade queue are shared
 * between the calling threads and these workers.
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
using BraleNix.Config;
using BraleNix.Panel.Connection;
using BraleNix.Panel.Connection.Synchronization;
using BraleNix.Utilities;
using BraleNixPlugin;
using Newtonsoft.Json;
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

internal sealed partial class DevicePlugin : IUdCommandAndControl, ICommandSink, IUdDeviceEvents, IUdDevice, IDisposable, IUdProcess, IUdProgressData,
  IUdPluginDataAccess, IPanelConnectionEvents, IUdProgressIndicator
{
  /// <summary>
  /// The single UserControl returned by GetHostControl. ShowControl replaces its children with
  /// whichever view is being shown: configuration, log or command.
  /// </summary>
  private readonly UserControl hostControl = new UserControl();
  /// <summary>
  /// Set through IUdDevice.ReadOnly and copied into each ConfigurationControl and ConfigPresenter
  /// when they are built, so a change reaches the UI only when ShowConfiguration rebuilds the view.
  /// </summary>
  private bool readOnly;
  /// <summary>
  /// Last known availability per command identifier, seeded in the constructor. ChangeDeviceState
  /// compares each entry's new availability against it and notifies the host only for entries that
  /// differ; UpdateCommandStates overwrites and notifies all of them.
  /// </summary>
  private readonly IDictionary<int, bool> commandStates;
  /// <summary>
  /// Owns the panel session. It is constructed with this object as its IPanelConnectionEvents, so
  /// it calls back here for keys, credentials, configuration checks, settings and timeouts;
  /// IDisposable.Dispose disposes it.
  /// </summary>
  private readonly PanelConnection panelConnection;

  /// <summary>
  /// Passed by reference to every ConfigPresenter built here, including the temporary one in
  /// ValidateConfiguration, so all presenters share one map.
  /// </summary>
  private Dictionary<string, List<int>> deviceRanges =
    new Dictionary<string, List<int>>();

  /// <summary>
  /// Passed together with tabDescriptions into each ConfigurationControl built by
  /// ShowConfigurationControl; both maps are handed over by reference.
  /// </summary>
  private Dictionary<TabDeviceIdentifier, string> tabValues =
    new Dictionary<TabDeviceIdentifier, string>();

  private Dictionary<TabDeviceIdentifier, string> tabDescriptions =
    new Dictionary<TabDeviceIdentifier, string>();

  /// <summary>
  /// Host callback for command availability, called only through NotifyCommandState; when it is
  /// null, notifications are dropped.
  /// </summary>
  private readonly Action<int, bool> commandStateCallback;
  private readonly Action<int, UdDeviceState> deviceStateCallback;
  /// <summary>
  /// Set by ExecuteFullUpload when command 3 cannot run in the current state. After each real state
  /// change ChangeDeviceState checks it and, once the command is available, clears it and queues
  /// the upload, so the upload runs once.
  /// </summary>
  private bool fullUploadPending;
  /// <summary>
  /// Current device state, assigned only in ChangeDeviceState. Long operations start from Connected
  /// and move to ProcessingLargeData, Uploading or ExecutingOperation; command and control runs in
  /// Idle; their cleanup paths move back to Connected.
  /// </summary>
  private UdDeviceState deviceState;
  /// <summary>
  /// Latched true by ChangeDeviceState once any state other than Disconnected or Unknown is seen.
  /// AcceptConnection reads it to decide whether to log a loss of connection, then clears it.
  /// </summary>
  private bool wasConnected;
  private ConfigurationControl configurationControl;
  private BraleNix.ConfigurationControl.ConfigPresenter configPresenter;
  private BraleNix.Log.LogControl logControl;
  private BraleNix.CommandControl.CommandControlView commandControlView;
  private BraleNix.CommandControl.CDCDiagnosticsForm diagnosticsForm;
  private BraleNix.CommandControl.CommandControlController commandController;
  /// <summary>
  /// Both CommitPendingTransaction, which commits it, and the finally block of RunOperation, which
  /// disposes it, take it with Interlocked.Exchange. Whichever runs first gets the transaction and
  /// the other sees null.
  /// </summary>
  private IUdTransaction pendingTransaction;
  /// <summary>
  /// Tree selection saved by CloseConfigurationControl and handed to the next ConfigurationControl,
  /// so the selection survives the rebuild done by ShowConfiguration.
  /// </summary>
  private int selectedTreeNode;
  private readonly IUdContext context;
  private readonly int deviceIdentifier;
  private readonly IUdContextLog contextLog;
  private readonly IUdFailureLog failureLog;
  /// <summary>
  /// Connection parameters in force before a key or account-code change. While it is non-null,
  /// GetMasterEncryptionKey, GetCredentials and AdjustPanelCode use it instead of the host's
  /// current parameters, so the panel keeps being addressed with the old secrets until a change
  /// callback clears it just before the new ones are committed.
  /// </summary>
  private ConfigurationParameters pendingParameters;
  /// <summary>
  /// Map from language number to resource key. GetLanguageName loads it on first use, and every
  /// instance of the class shares it.
  /// </summary>
  private static IDictionary<int, string> languageNames;
  /// <summary>
  /// True while a CDC upgrade worker is scheduled or draining. Rewind sets it when it schedules a
  /// worker; TakePendingCdcUpgrades clears it, under the queue lock, when it finds the queue empty.
  /// </summary>
  private bool cdcUpgradeRunning;
  /// <summary>
  /// Queued CDC upgrades, keyed by blob identifier with the CDC slot as value. All access is under
  /// a lock on this dictionary; queuing the same blob identifier twice makes Dictionary.Add throw
  /// out of Rewind.
  /// </summary>
  private Dictionary<int, int> pendingCdcUpgrades = new Dictionary<int, int>();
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
  /// Throttle state for RaiseProgress: the tick, message and value of the last event actually
  /// raised. The value starts at -1, so the first report differs from it even at progress 0 and is
  /// raised.
  /// </summary>
  private int lastProgressTick = Environment.TickCount;
  private string lastProgressMessage = string.Empty;
  private int lastProgressValue = -1;
  /// <summary>
  /// Backing fields for the IUdProgressData members. ResetProgress clears them; Start, Progress,
  /// Warn, Cancel and Finish update them before RaiseProgress publishes a snapshot.
  /// </summary>
  private int completeCommandIdentifier;
  private UdProgressError errorState;
  private bool hasExceptions;
  private string progressMessage;
  private string progressName;
  private int progressValue;
  private ProgressState progressState;

  /// <summary>
  /// Resolves the per-device services from the context once and keeps them. commandStates is seeded
  /// from every DeviceEntry so later lookups by identifier find a key, and ToDictionary throws if
  /// two entries share an identifier. PanelConnection is created last and receives this object as
  /// its event sink, after the services its callbacks use are already assigned.
  /// </summary>
  internal DevicePlugin(IUdContext context, Action<int, bool> commandStateCallback, Action<int, UdDeviceState> deviceStateCallback)
  {
    this.commandStates = (IDictionary<int, bool>) DeviceEntry.GetEntries((IServiceProvider) context).ToDictionary<DeviceEntry, int, bool>(new Func<DeviceEntry, int>(SharedDelegates.Instance.GetIdentifier), new Func<DeviceEntry, bool>(SharedDelegates.Instance.GetState));
    this.context = context;
    this.deviceIdentifier = ServiceProviderExtensions.Resolve<IUdContextInfo>((IServiceProvider) context).DeviceIdentifier;
    this.contextLog = ServiceProviderExtensions.Resolve<IUdContextLog>((IServiceProvider) context);
    this.failureLog = ServiceProviderExtensions.Resolve<IUdFailureLog>((IServiceProvider) context);
    this.commandStateCallback = commandStateCallback;
    this.deviceStateCallback = deviceStateCallback;
    this.panelConnection = new PanelConnection(this.GetFailureLog(), ServiceProviderExtensions.Resolve<IValueTranslator>((IServiceProvider) context), ServiceProviderExtensions.Resolve<IUdPocketCipher>((IServiceProvider) context), this.GetDeviceIdentifier(), (IPanelConnectionEvents) this);
  }

  /// <summary>
  /// Recomputes every command's availability for the current state and notifies the host of each
  /// one on the calling thread, whether or not it changed. ChangeDeviceState, by contrast, reports
  /// only differences, on worker threads.
  /// </summary>
  internal void UpdateCommandStates()
  {
    foreach (DeviceEntry entry in DeviceEntry.GetEntries((IServiceProvider) this.GetContext()))
    {
      bool available = entry.IsAvailable(this.deviceState);
      int identifier = entry.Identifier;
      this.commandStates[identifier] = available;
      this.NotifyCommandState(identifier, available);
    }
  }

  internal IUdContext GetContext() => this.context;

  private int GetDeviceIdentifier() => this.deviceIdentifier;

  private IUdContextLog GetContextLog() => this.contextLog;

  private IUdFailureLog GetFailureLog() => this.failureLog;

  private ConfigurationParameters GetPendingParameters() => this.pendingParameters;

  private void SetPendingParameters(ConfigurationParameters parameters) => this.pendingParameters = parameters;

  /// <summary>
  /// Returns the first-column integers of every row the fixed query yields for the key taken from
  /// cn, or an empty array when there are none. Both arguments are required.
  /// </summary>
  internal static int[] QueryDeviceIds(IDbConnection db, string cn)
  {
    if (db == null)
      throw new ArgumentNullException(StringDecoder.Decode(-721633208));
    if (cn == null)
      throw new ArgumentNullException(StringDecoder.Decode(-721633155));
    using (IDbCommand command = db.CreateCommand())
    {
      command.CommandText = StringDecoder.Decode(-721633162);
      IDbDataParameter parameter = command.CreateParameter();
      parameter.ParameterName = StringDecoder.Decode(-721633100);
      // Only the text before the first '#', '@' or '$' is used; for example "AB12#x@y" becomes
      // "AB12". Split yields at least one element, so First does not throw, and a string with no
      // separator is used whole.
      parameter.Value = (object) ((IEnumerable<string>) cn.Split(new char[3]
      {
        '#',
        '@',
        '$'
      })).First<string>();
      parameter.DbType = DbType.String;
      parameter.Size = 16;
      command.Parameters.Add((object) parameter);
      List<int> intList = new List<int>();
      using (IDataReader dataReader = command.ExecuteReader())
      {
        while (dataReader.Read())
          intList.Add(dataReader.GetInt32(0));
        return intList.ToArray();
      }
    }
  }

  /// <summary>
  /// Asks the user for a save path and returns it, or null when the dialog is not confirmed. The
  /// suggested name is project, then the current local time in a fixed format, then ext, placed in
  /// My Documents; any and ext fill the filter text.
  /// </summary>
  private static string SelectSaveFile(string project, string any, string ext)
  {
    StringBuilder stringBuilder = new StringBuilder(project);
    stringBuilder.Append(DateTime.Now.ToString(StringDecoder.Decode(-721633109)));
    stringBuilder.Append(ext);
    using (SaveFileDialog saveFileDialog = new SaveFileDialog())
    {
      saveFileDialog.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), stringBuilder.ToString());
      saveFileDialog.AddExtension = true;
      saveFileDialog.DefaultExt = ext;
      saveFileDialog.Filter = string.Format(StringDecoder.Decode(-721633071), (object) any, (object) ext);
      return saveFileDialog.ShowDialog() != DialogResult.OK ? (string) null : saveFileDialog.FileName;
    }
  }

  /// <summary>
  /// Writes the synchronization report to xw as one document: a fixed header block carrying un,
  /// then a body with one group per report whose Count is above zero. Each item becomes one
  /// element, formatted by status with its Index; statuses other than Added, Removed and Modified
  /// produce nothing. At the end the writer is flushed and closed, which also closes its output
  /// because both callers set CloseOutput.
  /// </summary>
  private static void WriteSynchronizeReport(XmlWriter xw, string un, IList<SynchronizeReport> sr)
  {
    xw.WriteStartDocument(true);
    xw.WriteStartElement(StringDecoder.Decode(-721633025));
    xw.WriteStartElement(StringDecoder.Decode(-721633040));
    xw.WriteStartElement(StringDecoder.Decode(-721633051));
    xw.WriteAttributeString(StringDecoder.Decode(-721632482), StringDecoder.Decode(-721632503));
    xw.WriteAttributeString(StringDecoder.Decode(-721632454), StringDecoder.Decode(-721632472));
    xw.WriteEndElement();
    xw.WriteStartElement(StringDecoder.Decode(-721632439));
    xw.WriteAttributeString(StringDecoder.Decode(-721632387), StringDecoder.Decode(-721632394));
    xw.WriteAttributeString(StringDecoder.Decode(-721632409), StringDecoder.Decode(-721632357));
    xw.WriteRaw(StringDecoder.Decode(-721632377));
    xw.WriteEndElement();
    xw.WriteElementString(StringDecoder.Decode(-721632298), un);
    xw.WriteEndElement();
    xw.WriteStartElement(StringDecoder.Decode(-721632310));
    xw.WriteElementString(StringDecoder.Decode(-721632257), un);
    CultureResources.GetString(StringDecoder.Decode(-721632266));
    CultureResources.GetString(StringDecoder.Decode(-721632752));
    string format1 = CultureResources.GetString(StringDecoder.Decode(-721632727));
    string format2 = CultureResources.GetString(StringDecoder.Decode(-721632644));
    string format3 = CultureResources.GetString(StringDecoder.Decode(-721632628));
    // Stays 1 until some report has items. If it is still 1 after the loop, a single element with
    // the localized empty-result text is written in place of any group.
    int num = 1;
    foreach (SynchronizeReport synchronizeReport in (IEnumerable<SynchronizeReport>) sr)
    {
      if (synchronizeReport.Count > 0)
      {
        num = 0;
        // The group title is a resource looked up with a key built from the record type.
        xw.WriteElementString(StringDecoder.Decode(-721632608), CultureResources.GetString(string.Format(StringDecoder.Decode(-721632549), (object) synchronizeReport.RecordType)));
        xw.WriteStartElement(StringDecoder.Decode(-721632527));
        foreach (SynchronizeReportItem reportItem in synchronizeReport.GetItems())
        {
          switch (reportItem.Status)
          {
            case RecordChangedStatus.Added:
              xw.WriteElementString(StringDecoder.Decode(-721632536), string.Format(format1, (object) reportItem.Index));
              continue;
            case RecordChangedStatus.Removed:
              xw.WriteElementString(StringDecoder.Decode(-721632536), string.Format(format2, (object) reportItem.Index));
              continue;
            case RecordChangedStatus.Modified:
              xw.WriteElementString(StringDecoder.Decode(-721632536), string.Format(format3, (object) reportItem.Index));
              continue;
            default:
              continue;
          }
        }
        xw.WriteEndElement();
      }
    }
    if (num != 0)
      xw.WriteElementString(StringDecoder.Decode(-721632541), ResourceStrings.LocalizedText152());
    xw.WriteEndElement();
    xw.WriteEndElement();
    xw.WriteEndDocument();
    xw.Flush();
    xw.Close();
  }

  /// <summary>
  /// Writes the indented XML report to fileName through a StreamWriter, which creates the file or
  /// overwrites an existing one. The XML writer closes the stream itself, so the using block's
  /// Dispose has no further effect.
  /// </summary>
  private static void SaveSynchronizeReport(string fileName, string un, IList<SynchronizeReport> sr)
  {
    using (StreamWriter stream = new StreamWriter(fileName))
    {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.IndentChars = StringDecoder.Decode(-721634028);
      settings.CloseOutput = true;
      DevicePlugin.WriteSynchronizeReport(XmlWriter.Create((TextWriter) stream, settings), un, sr);
    }
  }

  /// <summary>
  /// Builds the same XML report in memory and returns it compressed by UdFiles.ZipByteArray,
  /// passing uv along. MemoryStream.ToArray still works after the XML writer has closed the stream.
  /// </summary>
  private static byte[] CreateSynchronizeReport(
    IUdFailureLog uv,
    string un,
    IList<SynchronizeReport> sr)
  {
    using (MemoryStream memoryStream = new MemoryStream())
    {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.IndentChars = StringDecoder.Decode(-721634028);
      settings.CloseOutput = true;
      DevicePlugin.WriteSynchronizeReport(XmlWriter.Create((Stream) memoryStream, settings), un, sr);
      return UdFiles.ZipByteArray(uv, memoryStream.ToArray());
    }
  }

  /// <summary>
  /// A stored version is compatible when its protocol is not newer than the one the panel reports.
  /// ValidateDiscoveredDevice passes the database version as device and the panel's version as
  /// restore, so a panel reporting an older protocol than the one on record is rejected.
  /// </summary>
  private static bool IsProtocolCompatible(PanelVersion device, PanelVersion restore)
  {
    return device.Protocol <= restore.Protocol;
  }

  /// <summary>
  /// Reads the embedded XML, selects the nodes matched by a fixed expression built around xpath,
  /// and maps each node's numeric attribute to its inner text. A non-numeric attribute makes
  /// int.Parse throw and a repeated number makes Dictionary.Add throw, so the resource needs unique
  /// integer keys.
  /// </summary>
  private static IDictionary<int, string> LoadNameMap(string xpath)
  {
    Dictionary<int, string> dictionary = new Dictionary<int, string>();
    XmlDocument xmlDocument = new XmlDocument();
    using (LoaderStream loaderStream = new LoaderStream(StringDecoder.Decode(-721634036)))
      xmlDocument.Load((Stream) loaderStream);
    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDocument.NameTable);
    nsmgr.AddNamespace(StringDecoder.Decode(-721630638), StringDecoder.Decode(-721633992));
    string xpath1 = string.Format(StringDecoder.Decode(-721633956), (object) xpath);
    foreach (XmlNode selectNode in xmlDocument.SelectNodes(xpath1, nsmgr))
    {
      int num = int.Parse(selectNode.Attributes.GetNamedItem(StringDecoder.Decode(-721633931)).Value);
      string innerText = selectNode.InnerText;
      dictionary.Add(num, innerText);
    }
    return (IDictionary<int, string>) dictionary;
  }

  /// <summary>
  /// Returns the localized name for a panel language number. When the map has no entry it returns
  /// the number itself as text, so 42 becomes "42". The map value serves as a resource key and is
  /// not shown directly.
  /// </summary>
  private static string GetLanguageName(int language)
  {
    if (DevicePlugin.languageNames == null)
      DevicePlugin.languageNames = DevicePlugin.LoadNameMap(StringDecoder.Decode(-721633942));
    string name;
    if (!DevicePlugin.languageNames.TryGetValue(language, out name))
      return language.ToString();
    return CultureResources.GetString(name);
  }

  /// <summary>
  /// Forwards one availability change to the host. An exception from the host callback is caught,
  /// written to the failure log and logged to the context, so it does not stop other notifications
  /// or the state change that triggered this one.
  /// </summary>
  private void NotifyCommandState(int id, bool value)
  {
    try
    {
      if (this.commandStateCallback == null)
        return;
      this.commandStateCallback(id, value);
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721633894), (object) id, (object) value, (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Information, 11272960, ex.Message);
    }
  }

  /// <summary>
  /// Moves deviceState and tells the host. Without panel info the state is forced to Disconnected,
  /// whatever was asked. The connection-state event is raised even when the state is unchanged, so
  /// calling this also refreshes the host. On a real change, a pending full upload whose command is
  /// now available is queued and the method returns without diffing command availability; otherwise
  /// each command whose availability changed is updated and reported on its own worker.
  /// </summary>
  private void ChangeDeviceState(UdDeviceState ds)
  {
    if (this.panelConnection.Info == null)
      ds = UdDeviceState.Disconnected;
    // Example: moving from Disconnected to Idle sets it true, and a later move back to
    // Disconnected leaves it true; only AcceptConnection clears it.
    this.wasConnected = this.wasConnected || ds != UdDeviceState.Disconnected && ds != UdDeviceState.Unknown;
    if (this.deviceState == ds)
    {
      this.RaiseConnectionStateChanged(this.GetDeviceIdentifier(), ds);
      return;
    }
    this.deviceState = ds;
    this.RaiseConnectionStateChanged(this.GetDeviceIdentifier(), ds);
    // Orders the state write before the read of fullUploadPending. ExecuteFullUpload puts a
    // matching barrier between setting the flag and reading the state, so at least one side sees
    // the other's write and the upload is not lost.
    Thread.MemoryBarrier();
    if (this.fullUploadPending)
    {
      DeviceEntry fullUpload = this.GetAvailableCommand(3);
      if (fullUpload != null)
      {
        this.fullUploadPending = false;
        // The flag is cleared before queuing, so a later state change cannot queue the upload a
        // second time.
        ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721633856), (WaitCallback) (unused => this.RunCommand(fullUpload, Array.Empty<object>())), (object) null);
        return;
      }
    }
    foreach (DeviceEntry entry in DeviceEntry.GetEntries((IServiceProvider) this.GetContext()))
    {
      bool available = entry.IsAvailable(ds);
      int identifier = entry.Identifier;
      // identifier and available are declared inside the loop, so each queued lambda captures its
      // own pair and not the values from the last iteration.
      if (this.commandStates[identifier] != available)
      {
        this.commandStates[identifier] = available;
        ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721633808), (WaitCallback) (unused => this.NotifyCommandState(identifier, available)), (object) null);
      }
    }
  }

  /// <summary>
  /// Shows control as the only child of hostControl. If it is already a child, nothing happens.
  /// Otherwise the current children are removed, which does not dispose them, so the cached views
  /// can be shown again later.
  /// </summary>
  private void ShowControl(Control control)
  {
    if (this.hostControl.Controls.Contains(control))
      return;
    this.hostControl.Controls.Clear();
    this.hostControl.Controls.Add(control);
  }

  /// <summary>
  /// Has the plugin control build its visual for this device, then docks the returned control to
  /// fill its parent.
  /// </summary>
  private void AttachPluginControl(IPluginControl cp)
  {
    cp.Show(this.GetDeviceIdentifier(), (string) null).Dock = DockStyle.Fill;
  }

  private void IgnoreRequest()
  {
  }

  /// <summary>
  /// Builds the configuration view and its presenter only when no view exists, disposing any
  /// presenter left from an earlier view before replacing it, and then shows the view. readOnly,
  /// selectedTreeNode and the tab maps are read only at this build.
  /// </summary>
  private void ShowConfigurationControl()
  {
    if (this.configurationControl == null)
    {
      this.configurationControl = new ConfigurationControl(ServiceProviderExtensions.Resolve<IUdDeviceExists>((IServiceProvider) this.GetContext()), ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider) this.GetContext()).IsMultiuser, this.readOnly, Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), BraleNix.Utilities.Extensions.HelpFilePath), this.selectedTreeNode, this.tabValues, this.tabDescriptions);
      // The control gets the configurationChanged subscribers present at this moment; later
      // subscriptions do not reach it.
      this.configurationControl.OnConfigChanged = this.configurationChanged;
      ((IDisposable) this.configPresenter)?.Dispose();
      // The presenter receives ConvertDgps as its conversion callback and the shared deviceRanges
      // map.
      this.configPresenter = new BraleNix.ConfigurationControl.ConfigPresenter(this.GetContext(), (IConfigView) this.configurationControl, this.readOnly, new Action<int, Action>(this.ConvertDgps), this.deviceRanges);
      this.AttachPluginControl((IPluginControl) this.configurationControl);
    }
    this.ShowControl((Control) this.configurationControl);
  }

  /// <summary>
  /// Creates a restore point for the device and then runs the DGPS conversion, passing callback
  /// through. A failed restore point is only logged, so the conversion still runs.
  /// </summary>
  private void ConvertDgps(int device, Action callback)
  {
    this.CreateRestorePoint(new object[1]{ (object) StringDecoder.Decode(-721633824) }, string.Format(StringDecoder.Decode(-721634284), (object) device, (object) DateTime.Now));
    new BraleNix.PanelManager.PanelManager(this.GetContext()).ConvertDGPS(device, callback);
  }

  /// <summary>
  /// Prepares a restore point for this device and commits it. A failure in Prepare is logged and
  /// returns before Commit; a failure in Commit is logged by the outer handler. Progress is
  /// finished only after a successful commit, and args appear only in the failure-log text.
  /// </summary>
  private void CreateRestorePoint(object[] args, string message)
  {
    IUdTransaction udTransaction = (IUdTransaction) null;
    try
    {
      try
      {
        udTransaction = ServiceProviderExtensions.Resolve<IUdAutomaticRestorePoint>((IServiceProvider) this.GetContext()).Prepare(this.GetDeviceIdentifier(), message);
      }
      catch (Exception ex)
      {
        if (this.GetFailureLog().LogOn)
          this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721634253), (object) args, (object) ex));
        this.GetContextLog().Log(UdLogSeverity.Error, 11994624, ex.Message);
        return;
      }
      udTransaction.Commit();
      ((IUdProgressIndicator) this).Finish();
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721634153), (object) args, (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 11994624, ex.Message);
    }
  }

  /// <summary>
  /// Detaches the configuration view with Interlocked.Exchange, so concurrent callers cannot
  /// dispose it twice, keeps its selected tree node for the next build, and disposes it. The
  /// presenter is left in place; the next ShowConfigurationControl or DisposeViews disposes it.
  /// </summary>
  private void CloseConfigurationControl()
  {
    ConfigurationControl control = Interlocked.Exchange<ConfigurationControl>(ref this.configurationControl, (ConfigurationControl) null);
    if (control == null)
      return;
    this.selectedTreeNode = control.SelectedTreeNode;
    ((Component) control).Dispose();
  }

  /// <summary>
  /// Creates the log view on first use only, and reloads its content on every call before showing
  /// it.
  /// </summary>
  private void ShowLogControl()
  {
    if (this.logControl == null)
      this.AttachPluginControl((IPluginControl) (this.logControl = new BraleNix.Log.LogControl(this.GetFailureLog(), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()))));
    this.logControl.RefreshLog();
    this.ShowControl((Control) this.logControl);
  }

  /// <summary>
  /// Builds a new command view for this device and wires it in both directions. Assigning the four
  /// event fields replaces any handlers subscribed through IUdDeviceEvents, so afterwards flag,
  /// live-log, time and view updates reach only this view. The handlers passed to the view are the
  /// subscriber lists as they are now; the view does not see later subscriptions.
  /// </summary>
  private void CreateCommandControlView(Predicate<UdPermissionType> ho)
  {
    this.commandControlView = new BraleNix.CommandControl.CommandControlView(this.GetFailureLog(), ServiceProviderExtensions.Resolve<TypeMaker>((IServiceProvider) this.GetContext()), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()), this.GetDeviceIdentifier(), ho, this.GetContext());
    this.deviceFlagsChanged = new EventHandler<EventUdDeviceFlagsChangedParameters>(this.commandControlView.UpdateDeviceFlags);
    this.deviceLiveLogChanged = new EventHandler<EventUdDeviceLiveLogChangedParameters>(this.commandControlView.UpdateLiveLog);
    this.deviceTimeChanged = new EventHandler<EventUdDeviceTimeChangedParameters>(this.commandControlView.UpdateTime);
    this.deviceControlViewChanged = new EventHandler<EventUdDeviceControlViewChangedParameters>(this.commandControlView.UpdateDeviceControlView);
    this.commandControlView.UpdateSelectedFlagsHandler = new EventHandler<EventUdDeviceFlagsChangedParameters>(this.selectedDeviceFlagsChanged.Invoke);
    this.commandControlView.PerformOperationHandler = new EventHandler<EventUdDevicePerformOperationParameters>(this.devicePerformOperation.Invoke);
    this.commandControlView.DeviceLogHandler = new EventHandler<EventUdDeviceLog>(this.OnDeviceLog);
    this.commandControlView.DevicesReportHandler = new EventHandler<EventUdDeviceReportParameters>(this.devicePerformReport.Invoke);
    // Passes the delegate stored through IUdDeviceEvents.RequestResetCode at this moment, not a
    // live link to the property.
    this.commandControlView.RequestResetCodeAction = ((IUdDeviceEvents) this).RequestResetCode;
    this.commandControlView.ReconnectCommandAndControlHandler = new EventHandler<EventUdReconnectCommandParameters>(this.deviceReconnectControl.Invoke);
  }

  /// <summary>
  /// Builds a fresh command view, attaches and shows it, then starts it once it is shown.
  /// </summary>
  private void ShowCommandControlView(Predicate<UdPermissionType> ho)
  {
    this.CreateCommandControlView(ho);
    BraleNix.CommandControl.CommandControlView commandControlView = this.commandControlView;
    this.AttachPluginControl((IPluginControl) (this.commandControlView = commandControlView));
    this.ShowControl((Control) this.commandControlView);
    commandControlView.Start();
  }

  /// <summary>
  /// Runs one panel operation on the calling worker with its own database connection and a progress
  /// indicator, using this object when indicator is null. On success it logs description and
  /// records a PanelModified activity. On failure it warns, logs and commits any pending
  /// transaction. In either case the finally block disposes the connection, disposes a transaction
  /// still pending, returns to Connected and finishes progress, so callers need no cleanup of their
  /// own.
  /// </summary>
  private void RunOperation(Action<IDbConnection, IUdProgressIndicator> operation, string description, IUdProgressIndicator indicator)
  {
    IDbConnection db = (IDbConnection) null;
    IUdProgressIndicator udProgressIndicator = (IUdProgressIndicator) this;
    try
    {
      db = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection();
      // The panel identifier is read before the operation runs, because the operation may change
      // the panel info. The activity record falls back to this value when the info has no
      // identifier afterwards.
      string pushedConnectionString = this.panelConnection.Info?.CustomIdentifier;
      operation(db, indicator ?? udProgressIndicator);
      this.GetContextLog().Log(UdLogSeverity.Information, 11804929, description);
      ServiceProviderExtensions.Resolve<IUdContextActivity>((IServiceProvider) this.GetContext()).LockedDeviceActivity(this.panelConnection.Info?.CustomIdentifier ?? pushedConnectionString, ActivityType.PanelModified);
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721634105), (object) operation.Method.Name, (object) description, (object) indicator, (object) ex));
      udProgressIndicator.Warn(ResourceStrings.LocalizedText128(), ex);
      this.GetContextLog().Log(UdLogSeverity.Error, 11207680, ex.Message);
      // On failure the pending transaction is committed, not discarded; on success the finally
      // block only disposes it.
      this.CommitPendingTransaction();
    }
    finally
    {
      db?.Dispose();
      // Takes whatever transaction is still pending. After a failure CommitPendingTransaction has
      // already taken it, so this finds null.
      IUdTransaction udTransaction = Interlocked.Exchange<IUdTransaction>(ref this.pendingTransaction, (IUdTransaction) null);
      ((IDisposable) udTransaction)?.Dispose();
      this.ChangeDeviceState(UdDeviceState.Connected);
      udProgressIndicator.Finish();
    }
  }

  /// <summary>
  /// Finishes a connection attempt. It moves to Connected, which ChangeDeviceState turns into
  /// Disconnected when no panel info was obtained, then wakes the thread blocked in
  /// ConnectionStateChanged. Monitor.Pulse must be called while holding the lock, hence the lock
  /// block.
  /// </summary>
  private void CompleteConnectionAttempt(object connectionEvents)
  {
    this.ChangeDeviceState(UdDeviceState.Connected);
    if (connectionEvents == null)
      return;
    lock (connectionEvents)
      Monitor.Pulse(connectionEvents);
  }

  /// <summary>
  /// Decides how to handle the host's connection. With no connection, with mode None, or with any
  /// mode other than Client, it logs, clears wasConnected and completes the attempt at once. Only
  /// in Client mode does it start an asynchronous accept; there the pulse comes later from
  /// OnConnectionAccepted.
  /// </summary>
  private void AcceptConnection(object connectionEvents)
  {
    IUdConnection connection;
    if (!ServiceProviderExtensions.TryResolve<IUdConnection>((IServiceProvider) this.GetContext(), out connection) || connection.Mode == UdConnectionMode.None)
    {
      if (this.wasConnected)
        this.GetContextLog().Log(UdLogSeverity.Information, 11805314, ResourceStrings.LocalizedText71());
      this.wasConnected = false;
      this.CompleteConnectionAttempt(connectionEvents);
    }
    else if (connection.Mode != UdConnectionMode.Client)
    {
      this.GetContextLog().Log(UdLogSeverity.Error, 14883072, ResourceStrings.LocalizedText70());
      this.wasConnected = false;
      this.CompleteConnectionAttempt(connectionEvents);
    }
    else
    {
      PanelConnection.ConnectionFlags connectionFlags = PanelConnection.ConnectionFlags.None;
      // Link flags are set only for speeds up to 115200. A reliable 9600 link gets Reliable, an
      // unreliable one gets Unreliable, and a 230400 link gets None whatever its reliability.
      if (connection.Speed <= 115200)
        connectionFlags |= connection.IsReliable ? PanelConnection.ConnectionFlags.Reliable : PanelConnection.ConnectionFlags.Unreliable;
      // Reliable links wait longer and retry less: the defaults are a timeout of 20000 with 0
      // retries, against 3000 with 3 retries on unreliable links, and ConfigSettings can override
      // each.
      int timeout = !connection.IsReliable ? ConfigSettings.Read(StringDecoder.Decode(-721633495), 3000) : ConfigSettings.Read(StringDecoder.Decode(-721633471), 20000);
      int retries = connection.IsReliable ? ConfigSettings.Read(StringDecoder.Decode(-721633357), 0) : ConfigSettings.Read(StringDecoder.Decode(-721633381), 3);
      // ValidateDiscoveredDevice runs during the accept and can reject the panel. connectionEvents
      // travels as the async state so that OnConnectionAccepted can pulse it.
      this.panelConnection.BeginAcceptConnection(timeout, retries, connectionFlags, new Action<DeviceDiscoveryData>(this.ValidateDiscoveredDevice), new AsyncCallback(this.OnConnectionAccepted), connectionEvents);
    }
  }

  /// <summary>
  /// Completes the accept started by AcceptConnection. An IncorrectPanelException, the type
  /// ValidateDiscoveredDevice throws, disconnects the host connection; timeouts and other errors
  /// are only logged as warnings and leave the connection open. The finally block completes the
  /// attempt in every case, using the async state as the monitor object.
  /// </summary>
  private void OnConnectionAccepted(IAsyncResult ar)
  {
    try
    {
      this.panelConnection.EndAcceptConnection(ar);
      DeviceDiscoveryData info = this.panelConnection.Info;
      string message = string.Format((IFormatProvider) CultureInfo.CurrentCulture, ResourceStrings.LocalizedText83(), (object) info.Model, (object) info.Version, (object) info.Name);
      this.GetContextLog().Log(UdLogSeverity.Information, 11871232, message);
      ServiceProviderExtensions.Resolve<IUdContextActivity>((IServiceProvider) this.GetContext()).LockedDeviceActivity(info.CustomIdentifier, ActivityType.PanelConnected);
    }
    catch (IncorrectPanelException ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721633339), (object) ar, (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 12658176, ex.Message);
      ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider) this.GetContext()).Disconnect();
    }
    catch (TimeoutException ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721633759), (object) ar, (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Warning, 15345408, ResourceStrings.LocalizedText66());
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721633660), (object) ar, (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Warning, 14883073, ex.Message);
    }
    finally
    {
      this.CompleteConnectionAttempt(ar.AsyncState);
    }
  }

  /// <summary>
  /// Compares the panel just discovered with this device's database record. Model, serial number
  /// and language mismatches are only logged as warnings. Serial number, language and version are
  /// compared only when their column is not NULL, and text comparisons ignore case. A stored
  /// version whose protocol is newer than the panel's throws IncorrectPanelException, which
  /// OnConnectionAccepted answers by disconnecting.
  /// </summary>
  private void ValidateDiscoveredDevice(DeviceDiscoveryData info)
  {
    using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
    {
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = StringDecoder.Decode(-721633550);
        command.AddParameter(StringDecoder.Decode(-721622649), DbType.Int32).Value = (object) this.GetDeviceIdentifier();
        using (IDataReader dataReader = command.ExecuteReader())
        {
          int ordinal1 = dataReader.GetOrdinal(StringDecoder.Decode(-721634986));
          int ordinal2 = dataReader.GetOrdinal(StringDecoder.Decode(-721629003));
          int ordinal3 = dataReader.GetOrdinal(StringDecoder.Decode(-721628213));
          int ordinal4 = dataReader.GetOrdinal(StringDecoder.Decode(-721628350));
          dataReader.Read();
          if (!StringComparer.OrdinalIgnoreCase.Equals(dataReader.GetString(ordinal1), info.Model))
          {
            string message = string.Format((IFormatProvider) CultureInfo.CurrentCulture, ResourceStrings.LocalizedText172(), (object) info.Model, (object) dataReader.GetString(ordinal1));
            this.GetContextLog().Log(UdLogSeverity.Warning, 28575745, message);
          }
          if (!dataReader.IsDBNull(ordinal2) && !StringComparer.OrdinalIgnoreCase.Equals(dataReader.GetString(ordinal2), info.SerialNumber))
          {
            string message = string.Format((IFormatProvider) CultureInfo.CurrentCulture, ResourceStrings.LocalizedText173(), (object) info.SerialNumber, (object) dataReader.GetString(ordinal2));
            this.GetContextLog().Log(UdLogSeverity.Warning, 28575746, message);
          }
          if (!dataReader.IsDBNull(ordinal4) && dataReader.GetInt32(ordinal4) != info.Language)
          {
            // Both language numbers go through GetLanguageName, which falls back to the plain
            // number when no name is known.
            string message = string.Format((IFormatProvider) CultureInfo.CurrentCulture, ResourceStrings.LocalizedText171(), (object) DevicePlugin.GetLanguageName(info.Language), (object) DevicePlugin.GetLanguageName(dataReader.GetInt32(ordinal4)));
            this.GetContextLog().Log(UdLogSeverity.Warning, 28575747, message);
          }
          if (!dataReader.IsDBNull(ordinal3))
          {
            string version = dataReader.GetString(ordinal3);
            if (!DevicePlugin.IsProtocolCompatible(new PanelVersion(version), info.PanelVersion))
              throw new IncorrectPanelException(CultureResources.Format(StringDecoder.Decode(-721635001), info.Version, version));
          }
        }
      }
    }
  }

  /// <summary>
  /// Verifies the stored configuration with a throwaway presenter built on a new view that is never
  /// attached. A null result from VerifyConfiguration means valid. Otherwise the error is logged
  /// and false is returned, and the calling command stops before changing state or starting
  /// progress.
  /// </summary>
  private bool ValidateConfiguration()
  {
    BraleNix.ConfigurationControl.ConfigPresenter configPresenter = new BraleNix.ConfigurationControl.ConfigPresenter(this.GetContext(), (IConfigView) new ConfigurationControl(ServiceProviderExtensions.Resolve<IUdDeviceExists>((IServiceProvider) this.GetContext()), ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider) this.GetContext()).IsMultiuser), this.readOnly, (Action<int, Action>) null, this.deviceRanges);
    configPresenter.ConfigService.Initialize();
    string error = configPresenter.ConfigService.VerifyConfiguration();
    if (error == null)
      return true;
    this.GetContextLog().Log(UdLogSeverity.Error, 45491200, error);
    return false;
  }

  /// <summary>
  /// Commits the pending transaction at most once: Interlocked.Exchange hands it to one caller and
  /// leaves null for the rest. A failing Commit is logged and not rethrown, so the caller's own
  /// error handling continues.
  /// </summary>
  private void CommitPendingTransaction()
  {
    try
    {
      IUdTransaction udTransaction = Interlocked.Exchange<IUdTransaction>(ref this.pendingTransaction, (IUdTransaction) null);
      if (udTransaction == null)
        return;
      udTransaction.Commit();
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721634967), (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 11937536, ex.Message);
    }
  }

  /// <summary>
  /// Returns the command entry only if it exists and is available in the current deviceState;
  /// otherwise returns null.
  /// </summary>
  private DeviceEntry GetAvailableCommand(int id)
  {
    DeviceEntry entry = DeviceEntry.GetEntry((IServiceProvider) this.GetContext(), id);
    if (entry == null)
      return (DeviceEntry) null;
    return !entry.IsAvailable(this.deviceState) ? (DeviceEntry) null : entry;
  }

  /// <summary>
  /// Logs the entry's start message if it has one, executes the entry with this object as its
  /// ICommandSink, and returns the entry's Succeeded result. Any exception is logged and reported
  /// as false.
  /// </summary>
  private bool RunCommand(DeviceEntry command, object[] args)
  {
    string progressMessage = command.GetStartMessage();
    if (progressMessage != null)
      this.GetContextLog().Log(UdLogSeverity.Information, 11797760, progressMessage);
    try
    {
      command.Execute((ICommandSink) this, args);
      return command.Succeeded();
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721634912), (object) command, (object) args, (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 12322560, ex.Message);
      return false;
    }
  }

  [Conditional("DEBUG")]
  private void TraceCommand(int command, string description, object[] @params)
  {
  }

  /// <summary>
  /// Takes every queued CDC upgrade in one locked step and empties the queue, so entries added
  /// later go to the next take.
  /// </summary>
  private List<KeyValuePair<int, int>> TakePendingCdcUpgrades()
  {
    lock (this.pendingCdcUpgrades)
    {
      List<KeyValuePair<int, int>> batch = this.pendingCdcUpgrades.ToList<KeyValuePair<int, int>>();
      this.pendingCdcUpgrades.Clear();
      // An empty queue ends the batch, so the next request schedules a new worker.
      if (batch.Count == 0)
        this.cdcUpgradeRunning = false;
      return batch;
    }
  }

  /// <summary>
  /// Yields queued upgrades batch by batch and takes the next batch only after the previous one has
  /// been consumed, so requests queued during an upgrade are still handled by the running worker.
  /// Example: A is queued and the first take returns [A]; B is queued while A runs and the next
  /// take returns [B]; the third take is empty, which clears cdcUpgradeRunning and ends the loop.
  /// </summary>
  private IEnumerable<KeyValuePair<int, int>> DrainPendingCdcUpgrades()
  {
    for (List<KeyValuePair<int, int>> batch = this.TakePendingCdcUpgrades(); batch.Count > 0; batch = this.TakePendingCdcUpgrades())
    {
      foreach (KeyValuePair<int, int> upgrade in batch)
        yield return upgrade;
    }
  }

  internal Control GetHostControl() => (Control) this.hostControl;

  /// <summary>
  /// Disposes the configuration presenter and view; the log and command views are left as they are.
  /// </summary>
  internal void DisposeViews()
  {
    ((IDisposable) this.configPresenter)?.Dispose();
    this.configurationControl?.Dispose();
  }

  /// <summary>
  /// Starts command and control from Connected by moving to Idle first; from any state other than
  /// Connected or Idle it does nothing. If a session is already active, it returns with the state
  /// left at Idle. On failure it stops the session, returns to Connected and logs.
  /// </summary>
  void IUdCommandAndControl.StartCommandAndControl()
  {
    if (this.deviceState == UdDeviceState.Connected)
      this.ChangeDeviceState(UdDeviceState.Idle);
    if (this.deviceState != UdDeviceState.Idle)
      return;
    try
    {
      if (((IActiveSystemControl) this.panelConnection).IsActive)
        return;
      this.GetContextLog().Log(UdLogSeverity.Information, 12651776, ResourceStrings.LocalizedText164());
      // The controller is prepared before the panel session starts, because the session receives
      // it as its status observer.
      this.PrepareCommandController();
      ((IActiveSystemControl) this.panelConnection).StartCommandAndControl((IPanelStatusObserver) this.commandController);
      ((BraleNix.CommandControl.IX500CommandController) this.commandController).Start();
    }
    catch (Exception ex)
    {
      ((IUdCommandAndControl) this).StopCommandAndControl();
      this.ChangeDeviceState(UdDeviceState.Connected);
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721635312), (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 11743488, ex.Message);
    }
  }

  /// <summary>
  /// Creates the controller only if none exists, so credentials set on it by the Save, Open and
  /// Close overloads survive. It then reassigns every callback from the current event fields, each
  /// a snapshot of the subscriber list at this call.
  /// </summary>
  private void PrepareCommandController()
  {
    if (this.commandController == null)
      this.commandController = new BraleNix.CommandControl.CommandControlController(this.GetFailureLog(), (IActiveSystemControl) this.panelConnection, this.GetDeviceIdentifier(), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()));
    this.commandController.UpdateFlagsCallback = this.deviceFlagsChanged;
    this.commandController.UpdateTimeCallback = this.deviceTimeChanged;
    this.commandController.UpdateLiveLogCallback = this.deviceLiveLogChanged;
    this.commandController.DeviceLogCallback = new EventHandler<EventUdDeviceLog>(this.OnDeviceLog);
    this.commandController.DeviceControlProgressChangedCallback = this.deviceControlProgressChanged;
    this.commandController.DeviceReportCallback = this.fileReceived;
    this.commandController.DeviceControlViewActionCallback = this.deviceControlViewChanged;
  }

  /// <summary>
  /// Stops command and control only in Idle and returns at once in every other state, so callers
  /// invoke it unconditionally and then check for Connected. It ends the panel session, stops the
  /// controller, returns to Connected and drops the controller so the next start builds a fresh
  /// one.
  /// </summary>
  void IUdCommandAndControl.StopCommandAndControl()
  {
    if (this.deviceState != UdDeviceState.Idle)
      return;
    this.GetContextLog().Log(UdLogSeverity.Information, 11797761, ResourceStrings.LocalizedText165());
    ((IActiveSystemControl) this.panelConnection).StopCommandAndControl();
    // A start that failed building the controller stops here with none.
    if (this.commandController != null)
      ((BraleNix.CommandControl.IX500CommandController) this.commandController).Stop();
    this.ChangeDeviceState(UdDeviceState.Connected);
    this.commandController = (BraleNix.CommandControl.CommandControlController) null;
  }

  /// <summary>
  /// Reconnects an existing or newly prepared controller with a key-value pair that Json.NET reads
  /// from args, then starts it. State handling matches StartCommandAndControl, but this does not
  /// check whether a panel session is already active, and its failures log a different code.
  /// </summary>
  void IUdCommandAndControl.ReconnectCommandAndControl(string args)
  {
    this.GetContextLog().Log(UdLogSeverity.Information, 12651776, ResourceStrings.LocalizedText164());
    if (this.deviceState == UdDeviceState.Connected)
      this.ChangeDeviceState(UdDeviceState.Idle);
    if (this.deviceState != UdDeviceState.Idle)
      return;
    try
    {
      if (this.commandController == null)
        this.PrepareCommandController();
      ((BraleNix.CommandControl.IX500CommandController) this.commandController).Reconnect(JsonConvert.DeserializeObject<KeyValuePair<string, string>>(args));
      ((BraleNix.CommandControl.IX500CommandController) this.commandController).Start();
    }
    catch (Exception ex)
    {
      ((IUdCommandAndControl) this).StopCommandAndControl();
      this.ChangeDeviceState(UdDeviceState.Connected);
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721635312), (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 35923200, ex.Message);
    }
  }

  /// <summary>
  /// Ignored unless a panel session is active and a controller exists; deviceType is cast to
  /// ATSDevices without any range check.
  /// </summary>
  void IUdCommandAndControl.RequestDeviceFlags(int deviceType)
  {
    if (!((IActiveSystemControl) this.panelConnection).IsActive || this.commandController == null)
      return;
    this.commandController.RequestDeviceFlags((ATSDevices) deviceType);
  }

  /// <summary>
  /// Same guard as RequestDeviceFlags. The panel connection itself is passed on, and subcommand is
  /// cast to ServiceActions.
  /// </summary>
  void IUdCommandAndControl.PerformOperation(int deviceType, int operation, int[] areas, int subcommand, object[] data)
  {
    IActiveSystemControl activeSystemControl = (IActiveSystemControl) this.panelConnection;
    if (!activeSystemControl.IsActive || this.commandController == null)
      return;
    this.commandController.PerformOperation((ATSDevices) deviceType, operation, areas, activeSystemControl, (BraleNix.CommandControl.ServiceActions) subcommand, data);
  }

  void IUdCommandAndControl.LogCommandAndControl(UdLogSeverity severity, int code, string message)
  {
    this.GetContextLog().Log(severity, code, message);
  }

  private void OnDeviceLog(object sender, EventUdDeviceLog e)
  {
    ((IUdCommandAndControl) this).LogCommandAndControl(e.Severity, e.Code, e.Message);
  }

  /// <summary>
  /// Returns 0 when no session or no controller exists.
  /// </summary>
  int IUdCommandAndControl.RequestResetCode()
  {
    return !((IActiveSystemControl) this.panelConnection).IsActive || this.commandController == null ? 0 : this.commandController.GetResetCode();
  }

  /// <summary>
  /// Produces a command-and-control report. The two status reports only ask a live controller to
  /// send one. PanelInfoXml is built at once from the current controller, which may be null, with
  /// no state change. Every other type runs a temporary session: ExecutingOperation, a controller
  /// with its live-update callbacks removed, and the report raised as a file. Its finally block
  /// stops the session and controller, finishes progress, returns to Connected and drops the
  /// controller, even when command and control had been running before.
  /// </summary>
  void IUdCommandAndControl.PerformCommandReport(DocumentType report, object[] args)
  {
    if (report == DocumentType.PanelCCStatus)
    {
      if (!((IActiveSystemControl) this.panelConnection).IsActive || this.commandController == null)
        return;
      this.commandController.RequestDeviceReport();
    }
    else if (report == DocumentType.CCStatusDiagnostics)
    {
      if (!((IActiveSystemControl) this.panelConnection).IsActive || this.commandController == null)
        return;
      this.commandController.RequestDiagnosticsDataReport();
    }
    else
    {
      if (report == DocumentType.PanelInfoXml)
      {
        byte[] report1 = BraleNix.CommandControl.CommandControlReporter.GetReport(this.GetFailureLog(), ServiceProviderExtensions.Resolve<IUdAccountCodeHelper>((IServiceProvider) this.GetContext()), (IActiveSystemControl) this.panelConnection, this.GetDeviceIdentifier(), this.commandController, args, (IUdProgressIndicator) this, report, this.panelConnection.UserInfoName);
        this.RaiseFile(report1, ContentType.DataStorageObject, report);
        return;
      }
      try
      {
        this.GetContextLog().Log(UdLogSeverity.Information, 12651776, ResourceStrings.LocalizedText164());
        ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText44(), 0);
        ((IUdProgressIndicator) this).Progress(1, ResourceStrings.LocalizedText44());
        this.ChangeDeviceState(UdDeviceState.ExecutingOperation);
        // True when the controller was created here; that forces a session start even if the panel
        // reports one active.
        bool flag = false;
        if (this.commandController == null)
        {
          this.commandController = new BraleNix.CommandControl.CommandControlController(this.GetFailureLog(), (IActiveSystemControl) this.panelConnection, this.GetDeviceIdentifier(), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()));
          flag = true;
        }
        this.commandController.DeviceLogCallback = new EventHandler<EventUdDeviceLog>(this.OnDeviceLog);
        // Live-update callbacks are cleared so the report session pushes no flags, time, live log,
        // control progress, files or view changes to the host; only device log messages still get
        // through.
        this.commandController.UpdateFlagsCallback = (EventHandler<EventUdDeviceFlagsChangedParameters>) null;
        this.commandController.UpdateTimeCallback = (EventHandler<EventUdDeviceTimeChangedParameters>) null;
        this.commandController.UpdateLiveLogCallback = (EventHandler<EventUdDeviceLiveLogChangedParameters>) null;
        this.commandController.DeviceControlProgressChangedCallback = (EventHandler<EventUdDeviceControlProgressChangedParameters>) null;
        this.commandController.DeviceReportCallback = (EventHandler<EventUdFileParameters>) null;
        this.commandController.DeviceControlViewActionCallback = (EventHandler<EventUdDeviceControlViewChangedParameters>) null;
        if (flag || !((IActiveSystemControl) this.panelConnection).IsActive)
        {
          ((IActiveSystemControl) this.panelConnection).StartCommandAndControl((IPanelStatusObserver) this.commandController);
          ((BraleNix.CommandControl.IX500CommandController) this.commandController).Start();
        }
        byte[] report2 = BraleNix.CommandControl.CommandControlReporter.GetReport(this.GetFailureLog(), ServiceProviderExtensions.Resolve<IUdAccountCodeHelper>((IServiceProvider) this.GetContext()), (IActiveSystemControl) this.panelConnection, this.GetDeviceIdentifier(), this.commandController, args, (IUdProgressIndicator) this, report, this.panelConnection.UserInfoName);
        this.RaiseFile(report2, ContentType.DataStorageObject, report);
      }
      catch (Exception ex)
      {
        ((IUdProgressIndicator) this).Warn(ResourceStrings.LocalizedText128(), ex);
        if (this.GetFailureLog().LogOn)
          this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721635176), (object) report, (object) args, (object) ex));
        this.GetContextLog().Log(UdLogSeverity.Error, 11743488, ex.Message);
      }
      finally
      {
        ((IActiveSystemControl) this.panelConnection).StopCommandAndControl();
        ((BraleNix.CommandControl.IX500CommandController) this.commandController).Stop();
        ((IUdProgressIndicator) this).Finish();
        this.ChangeDeviceState(UdDeviceState.Connected);
        this.commandController = (BraleNix.CommandControl.CommandControlController) null;
      }
    }
  }

  /// <summary>
  /// Passes operation 9 on device type 1 for every area GetAllAreas returns; a null controller
  /// throws inside the try and is handled there.
  /// </summary>
  void IUdCommandAndControl.PerformArmAll()
  {
    // Failures while arming are logged and reported as control progress; failures while disarming
    // are swallowed.
    try
    {
      ((IUdCommandAndControl) this).PerformOperation(1, 9, this.commandController.GetAllAreas(), 0, (object[]) null);
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format("IUdCommandAndControl.PerformArmAll {0}", (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 11743488, ex.Message);
      this.RaiseControlProgress(this.GetDeviceIdentifier(), 100, ex.Message, UdLogSeverity.Error);
    }
  }

  /// <summary>
  /// Operation 10 over the same area list as PerformArmAll.
  /// </summary>
  void IUdCommandAndControl.PerformDisarmAll()
  {
    try
    {
      ((IUdCommandAndControl) this).PerformOperation(1, 10, this.commandController.GetAllAreas(), 0, (object[]) null);
    }
    catch
    {
    }
  }

  /// <summary>
  /// Same operation as PerformArmAll, limited to the areas GetAllAreasWithZones returns.
  /// </summary>
  void IUdCommandAndControl.PerformArmWithZones()
  {
    try
    {
      ((IUdCommandAndControl) this).PerformOperation(1, 9, this.commandController.GetAllAreasWithZones(), 0, (object[]) null);
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format("IUdCommandAndControl.PerformArmWithZones {0}", (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 11743488, ex.Message);
      this.RaiseControlProgress(this.GetDeviceIdentifier(), 100, ex.Message, UdLogSeverity.Error);
    }
  }

  /// <summary>
  /// Stops command and control, then refuses while a large transfer or an operation is running.
  /// Otherwise it closes any existing configuration view and builds a new one, so readOnly and the
  /// saved tree node are applied again. A NotSupportedException raised during the build closes
  /// whatever view was created before the exception is rethrown.
  /// </summary>
  public void ShowConfiguration()
  {
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState == UdDeviceState.ProcessingLargeData || this.deviceState == UdDeviceState.ExecutingOperation)
    {
      this.IgnoreRequest();
      return;
    }
    try
    {
      if (this.configurationControl != null)
        this.CloseConfigurationControl();
      this.ShowConfigurationControl();
    }
    catch (NotSupportedException)
    {
      this.CloseConfigurationControl();
      throw;
    }
  }

  /// <summary>
  /// Shows the configuration view only when Disconnected or Connected; unlike ShowConfiguration it
  /// reuses an existing view instead of rebuilding it.
  /// </summary>
  void ICommandSink.Stop4()
  {
    if (this.deviceState != UdDeviceState.Disconnected && this.deviceState != UdDeviceState.Connected)
      return;
    try
    {
      this.ShowConfigurationControl();
    }
    catch (NotSupportedException)
    {
      this.CloseConfigurationControl();
      throw;
    }
  }

  /// <summary>
  /// Forwards the selection to the configuration service; nothing happens when no presenter or
  /// service exists.
  /// </summary>
  void ICommandSink.SelectDevices(object[] args)
  {
    this.configPresenter?.ConfigService?.SelectCDC4Device(args);
  }

  /// <summary>
  /// Stops command and control and, unless a log upload is in progress, shows the log view. A
  /// NotSupportedException closes the configuration view and is rethrown.
  /// </summary>
  public void Pause()
  {
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState == UdDeviceState.Uploading)
    {
      this.IgnoreRequest();
      return;
    }
    try
    {
      this.ShowLogControl();
    }
    catch (NotSupportedException)
    {
      this.CloseConfigurationControl();
      throw;
    }
  }

  void ICommandSink.CloseDiagnostics()
  {
  }

  /// <summary>
  /// Shows the export options with full scope in standalone installs or for users authorized for
  /// CDCData, and limited scope otherwise. Confirming raises host command auc with the serialized
  /// settings; cancelling does nothing.
  /// </summary>
  private void ShowExportOptions(int auc)
  {
    using (ExportOptionsDialog dialog = new ExportOptionsDialog(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider) this.GetContext()).IsStandalone || ServiceProviderExtensions.Resolve<IUdContextAuthorization>((IServiceProvider) this.GetContext()).IsAuthorized(UdPermissionType.CDCData) ? ExportOptionsDialog.ExportScope.Full : ExportOptionsDialog.ExportScope.Limited))
    {
      if (dialog.ShowDialog() != DialogResult.OK)
        return;
      this.RaiseExecuteCommand(auc, new object[1]
      {
        (object) dialog.SerializeSettings()
      });
    }
  }

  /// <summary>
  /// Shows the device-file dialog under the same full-or-limited rule as ShowExportOptions. OK
  /// raises command auc with the selected bytes; Yes opens the device picker titled report, which
  /// raises auc2 instead; any other result does nothing.
  /// </summary>
  private void ShowDeviceFileDialog(int auc, int auc2, string report)
  {
    using (DeviceFileDialog dialog = new DeviceFileDialog(ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>((IServiceProvider) this.GetContext()).IsStandalone || ServiceProviderExtensions.Resolve<IUdContextAuthorization>((IServiceProvider) this.GetContext()).IsAuthorized(UdPermissionType.CDCData) ? DeviceFileDialog.DeviceModel.Full : DeviceFileDialog.DeviceModel.Limited))
    {
      switch (dialog.ShowDialog())
      {
        case DialogResult.OK:
          this.RaiseExecuteCommand(auc, new object[1]
          {
            (object) dialog.GetSelectionBytes()
          });
          break;
        case DialogResult.Yes:
          this.ShowDeviceSelection(report, auc2);
          break;
      }
    }
  }

  /// <summary>
  /// Extracts the saved option bytes from args. The first element is accepted either as a byte
  /// array or as an object array whose first element is a byte array; anything else passes null.
  /// The four flags are then read from positions 0 to 3 of the restored array, in the order upload,
  /// sync, sync_config, pass_code.
  /// </summary>
  private void ParseTransferOptions(object[] args, out bool upload, out bool sync, out bool sync_config, out bool pass_code)
  {
    byte[] data = (byte[]) null;
    if (args != null && args.Length != 0)
    {
      if (args[0] is byte[] numArray)
        data = numArray;
      else if (args[0] is object[] objectArray && objectArray.Length != 0 && objectArray[0] is byte[] buffer)
        data = buffer;
    }
    bool[] boolArray;
    ConfigurationForm.TryRestoreState(data, out boolArray);
    upload = boolArray[0];
    sync = boolArray[1];
    sync_config = boolArray[2];
    pass_code = boolArray[3];
  }

  /// <summary>
  /// Pairs command 5001, raised for a confirmed file selection, with 5009, raised when the user
  /// switches to picking devices.
  /// </summary>
  void ICommandSink.ResetState()
  {
    this.ShowDeviceFileDialog(5001, 5009, ResourceStrings.LocalizedText24());
  }

  /// <summary>
  /// Same dialog flow, with commands 5003 and 5011.
  /// </summary>
  void ICommandSink.Transfer()
  {
    this.ShowDeviceFileDialog(5003, 5011, ResourceStrings.LocalizedText26());
  }

  /// <summary>
  /// Export options that raise command 5005 when confirmed.
  /// </summary>
  void ICommandSink.Abort()
  {
    this.ShowExportOptions(5005);
  }

  /// <summary>
  /// Export options that raise command 5007 when confirmed.
  /// </summary>
  void ICommandSink.Load()
  {
    this.ShowExportOptions(5007);
  }

  /// <summary>
  /// Starts a transfer on a DeviceCommandState worker. After stopping command and control it
  /// requires Connected, fills the worker's four flags from args, starts progress, enters
  /// ProcessingLargeData and queues worker.Run. Unlike the three overloads that follow, it does not
  /// call ValidateConfiguration.
  /// </summary>
  void ICommandSink.Stop2(object[] args)
  {
    DeviceCommandState worker = new DeviceCommandState();
    worker.Owner = this;
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected)
      return;
    this.ParseTransferOptions(args, out worker.Upload, out worker.Synchronize, out worker.SynchronizeConfiguration, out worker.PassCode);
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText93(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634522), new WaitCallback(worker.Run), (object) null);
  }

  /// <summary>
  /// Same sequence with an AccountCodeWorkerState worker, run only after ValidateConfiguration
  /// succeeds.
  /// </summary>
  void ICommandSink.Pause(object[] args)
  {
    AccountCodeWorkerState worker = new AccountCodeWorkerState();
    worker.Owner = this;
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected || !this.ValidateConfiguration())
      return;
    this.ParseTransferOptions(args, out worker.Upload, out worker.Synchronize, out worker.SynchronizeConfiguration, out worker.PassCode);
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText79(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634474), new WaitCallback(worker.Run), (object) null);
  }

  /// <summary>
  /// Same sequence with a ConfigurationTransferState worker and its own progress title.
  /// </summary>
  void ICommandSink.TransferConfiguration(object[] args)
  {
    ConfigurationTransferState worker = new ConfigurationTransferState();
    worker.Owner = this;
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected || !this.ValidateConfiguration())
      return;
    this.ParseTransferOptions(args, out worker.Upload, out worker.Synchronize, out worker.SynchronizeConfiguration, out worker.PassCode);
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText87(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634490), new WaitCallback(worker.Run), (object) null);
  }

  /// <summary>
  /// Same sequence with a ConnectionUpdateState worker.
  /// </summary>
  void ICommandSink.ResetState(object[] args)
  {
    ConnectionUpdateState worker = new ConnectionUpdateState();
    worker.Owner = this;
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected || !this.ValidateConfiguration())
      return;
    this.ParseTransferOptions(args, out worker.Upload, out worker.Synchronize, out worker.SynchronizeConfiguration, out worker.PassCode);
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText86(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634442), new WaitCallback(worker.Run), (object) null);
  }

  /// <summary>
  /// Lists the rows the fixed query returns for this device, one UIDeviceData per row with a NULL
  /// name read as null, and shows them in a picker titled reportTitle. OK raises command auc with
  /// the identifiers of the selected entries, possibly none; cancelling raises nothing.
  /// </summary>
  private void ShowDeviceSelection(string reportTitle, int auc)
  {
    List<UIDeviceData> devices = new List<UIDeviceData>();
    using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
    {
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = StringDecoder.Decode(-721634458);
        command.AddParameter(StringDecoder.Decode(-721634323), DbType.Int32).Value = (object) this.GetDeviceIdentifier();
        using (IDataReader dataReader = command.ExecuteReader())
        {
          int ordinal1 = dataReader.GetOrdinal(StringDecoder.Decode(-721621430));
          int ordinal2 = dataReader.GetOrdinal(StringDecoder.Decode(-721634336));
          int ordinal3 = dataReader.GetOrdinal(StringDecoder.Decode(-721634800));
          while (dataReader.Read())
          {
            int int32 = dataReader.GetInt32(ordinal1);
            string str = !dataReader.IsDBNull(ordinal2) ? dataReader.GetString(ordinal2) : (string) null;
            UIDeviceData uiDeviceData = new UIDeviceData(dataReader.GetInt32(ordinal3), int32, str);
            devices.Add(uiDeviceData);
          }
        }
      }
    }
    using (DeviceSelectionForm form = new DeviceSelectionForm(devices.ToArray(), reportTitle))
    {
      if (form.ShowDialog() != DialogResult.OK)
        return;
      // SharedDelegates.GetIdentifier projects each selected entry to the value sent to the host.
      object[] objArray = form.GetSelectedDevices().Select<UIDeviceData, object>(new Func<UIDeviceData, object>(SharedDelegates.Instance.GetIdentifier)).ToArray<object>();
      this.RaiseExecuteCommand(auc, objArray);
    }
  }

  /// <summary>
  /// Device picker that raises 5009, the same command the ResetState dialog raises for its device
  /// choice.
  /// </summary>
  void ICommandSink.Save() => this.ShowDeviceSelection(ResourceStrings.LocalizedText24(), 5009);

  /// <summary>
  /// Device picker that raises 5011, the same command the Transfer dialog raises for its device
  /// choice.
  /// </summary>
  void ICommandSink.Open() => this.ShowDeviceSelection(ResourceStrings.LocalizedText26(), 5011);

  /// <summary>
  /// Starts a CDC read or write over the device indexes in nodes. The state check runs before
  /// command and control is stopped, so a call made while Idle returns without effect. A single
  /// nested object array is unwrapped, and each element is converted with Convert.ToInt32, so [[3,
  /// "5"]] yields 3 and 5. With no indexes it returns before stopping anything or starting
  /// progress.
  /// </summary>
  private void RunDeviceOperation(Action<IDbConnection, IUdProgressIndicator, int[]> operation, object[] nodes)
  {
    CdcReadWriteWorker worker = new CdcReadWriteWorker();
    worker.Owner = this;
    worker.Operation = operation;
    if (this.deviceState != UdDeviceState.Connected)
      return;
    worker.DeviceIndexes = new List<int>();
    if (nodes != null && nodes.Length == 1 && nodes[0] is object[] inner)
      nodes = inner;
    for (int index = 0; nodes != null && index < nodes.Length; index++)
      worker.DeviceIndexes.Add(Convert.ToInt32(nodes[index]));
    if (worker.DeviceIndexes.Count <= 0)
      return;
    ((IUdCommandAndControl) this).StopCommandAndControl();
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText88(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634809), new WaitCallback(worker.Run), (object) null);
  }

  /// <summary>
  /// Reads the selected CDC devices through PanelConnection.CDCRead.
  /// </summary>
  void ICommandSink.Transfer(object[] args)
  {
    this.RunDeviceOperation(new Action<IDbConnection, IUdProgressIndicator, int[]>(this.panelConnection.CDCRead), args);
  }

  /// <summary>
  /// Writes the selected CDC devices through PanelConnection.CDCWrite.
  /// </summary>
  void ICommandSink.Abort(object[] args)
  {
    this.RunDeviceOperation(new Action<IDbConnection, IUdProgressIndicator, int[]>(this.panelConnection.CDCWrite), args);
  }

  /// <summary>
  /// Lets the user build an image, stores it as compressed source and raises command 22 with the
  /// five-element layout that Rewind(object[]) unpacks: blob id, two empty user fields, hardware
  /// class 3 and the project name.
  /// </summary>
  void ICommandSink.Close()
  {
    using (ImageEditorDialog dialog = new ImageEditorDialog(this.GetFailureLog()))
    {
      if (dialog.ShowDialog() != DialogResult.OK)
        return;
      ProtectedBlob blob = dialog.CreateResult();
      string projectName = blob.ToText();
      using (IDbConnection db = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
      {
        int num = BlobStorage.SaveCompressedSource(this.GetFailureLog(), db, dialog.GetImagePath(), blob);
        this.RaiseExecuteCommand(22, new object[5]
        {
          (object) num,
          (object) string.Empty,
          (object) string.Empty,
          (object) 3,
          (object) projectName
        });
      }
    }
  }

  /// <summary>
  /// Reads the configuration from the panel on a worker through RunOperation.
  /// </summary>
  void ICommandSink.Connect()
  {
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected)
      return;
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText93(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634761), new WaitCallback(this.ReadConfigurationTask), (object) null);
  }

  /// <summary>
  /// Runs a ConfigurationWorkerState worker carrying encrypt, once the configuration validates.
  /// </summary>
  void ICommandSink.SynchronizeConfiguration(bool encrypt)
  {
    ConfigurationWorkerState worker = new ConfigurationWorkerState();
    worker.Owner = this;
    worker.Encrypt = encrypt;
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected || !this.ValidateConfiguration())
      return;
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText79(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634777), new WaitCallback(worker.Run), (object) null);
  }

  /// <summary>
  /// Writes the configuration to the panel on a worker, once the stored configuration validates.
  /// </summary>
  void ICommandSink.Disconnect3()
  {
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected || !this.ValidateConfiguration())
      return;
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText81(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634729), new WaitCallback(this.WriteConfigurationTask), (object) null);
  }

  /// <summary>
  /// Runs SynchronizationPanelMaster on a worker, once the configuration validates.
  /// </summary>
  void ICommandSink.Rewind()
  {
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected || !this.ValidateConfiguration())
      return;
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText87(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634745), new WaitCallback(this.SynchronizePanelMasterTask), (object) null);
  }

  /// <summary>
  /// Runs SynchronizationDLMaster with encrypt captured by the lambda; its other flags are fixed.
  /// </summary>
  void ICommandSink.Stop3(bool encrypt)
  {
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected || !this.ValidateConfiguration())
      return;
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText86(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634697), (WaitCallback) (unused =>
    {
      Action<IDbConnection, IUdProgressIndicator> operation = (Action<IDbConnection, IUdProgressIndicator>) ((connection, indicator) => this.panelConnection.SynchronizationDLMaster(connection, indicator, true, encrypt, true, false));
      this.RunOperation(operation, ResourceStrings.LocalizedText84(), (IUdProgressIndicator) null);
    }), (object) null);
  }

  /// <summary>
  /// Uploads the log on a worker. It enters Uploading instead of ProcessingLargeData, which Pause
  /// checks before switching views, and starts progress with command identifier 1.
  /// </summary>
  void ICommandSink.Initialize()
  {
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected)
      return;
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText94(), 1);
    this.ChangeDeviceState(UdDeviceState.Uploading);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634713), new WaitCallback(this.UploadLogTask), (object) null);
  }

  /// <summary>
  /// Changes the panel's master key to a password and PIN entered by the user. Cancelling the
  /// editor, or not being Connected once command and control has stopped, shows the configuration
  /// view instead. The worker keeps the old parameters pending, opens a host parameter transaction
  /// with the new ones and passes the panel connection a callback that clears the pending
  /// parameters and commits. The transaction is disposed when ChangeMasterEncryptionKey returns.
  /// </summary>
  void ICommandSink.Shutdown()
  {
    string[] keys = BraleNixAPlugin.MasterEncryptionKeyEditor.Edit(ServiceProviderExtensions.Resolve<IUdContextInfo>((IServiceProvider) this.GetContext()).GetDeviceDescription(false), ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider) this.GetContext()).Parameters);
    if (keys == null)
    {
      this.ShowConfiguration();
      return;
    }
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected)
    {
      this.ShowConfiguration();
      return;
    }
    WaitCallback waitCallback = (WaitCallback) (unused =>
    {
      try
      {
        this.GetContextLog().Log(UdLogSeverity.Information, 12264707, ResourceStrings.LocalizedText114());
        string connection = ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider) this.GetContext()).Parameters;
        // The pending parameters hold the current, old values, so key requests made during the
        // change still use the old secrets.
        this.SetPendingParameters(new ConfigurationParameters(connection));
        ConfigurationParameters parameters = new ConfigurationParameters(connection);
        parameters.SetPassword(keys[0]);
        parameters.SetPin(keys[1]);
        using (IUdConfigurationParameters transaction = ServiceProviderExtensions.Resolve<IUdContextUpdate>((IServiceProvider) this.GetContext()).ChangeConnectionParameters((IUdConfigurationParameters) parameters))
        {
          ((IUdProgressIndicator) this).Progress(10, ResourceStrings.LocalizedText123());
          Action callback = (Action) (() =>
          {
            this.SetPendingParameters((ConfigurationParameters) null);
            ((IUdProgressIndicator) this).Progress(80, ResourceStrings.LocalizedText116());
            ((IUdTransaction) transaction).Commit();
          });
          this.panelConnection.ChangeMasterEncryptionKey((IUdProgressIndicator) this, callback, keys);
        }
        ((IUdProgressIndicator) this).Progress(100, ResourceStrings.LocalizedText112());
        this.GetContextLog().Log(UdLogSeverity.Information, 11994371, ResourceStrings.LocalizedText112());
      }
      catch (Exception ex)
      {
        if (this.GetFailureLog().LogOn)
          this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721631257), (object) ex));
        ((IUdProgressIndicator) this).Warn(ResourceStrings.LocalizedText128(), ex);
        this.GetContextLog().Log(UdLogSeverity.Error, 11994372, ex.Message);
      }
      finally
      {
        this.SetPendingParameters((ConfigurationParameters) null);
        this.ChangeDeviceState(UdDeviceState.Connected);
        ((IUdProgressIndicator) this).Finish();
      }
    });
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText114(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634665), waitCallback, (object) null);
  }

  /// <summary>
  /// Changes password, PIN and account code from one combined string in two panel steps. An invalid
  /// string returns quietly, but the finally block still returns to Connected and finishes
  /// progress. Each step has its own callback that clears the pending parameters and commits the
  /// full new parameter set in a fresh host transaction. Progress runs through 10, 40, 50, 80, 90
  /// and 100.
  /// </summary>
  void ICommandSink.ChangeCredentials(string combined)
  {
    WaitCallback waitCallback = (WaitCallback) (unused =>
    {
      try
      {
        if (!ConfigurationParameters.AllValid(combined))
          return;
        ConfigurationParameters requested = new ConfigurationParameters(combined);
        string[] keys = new string[2];
        keys[0] = requested.GetPassword();
        keys[1] = requested.GetPin();
        string accountCode = requested.GetAccountCode();
        this.GetContextLog().Log(UdLogSeverity.Information, 12264707, ResourceStrings.LocalizedText114());
        string connection = ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider) this.GetContext()).Parameters;
        this.SetPendingParameters(new ConfigurationParameters(connection));
        ConfigurationParameters parameters = new ConfigurationParameters(connection);
        parameters.SetPassword(keys[0]);
        parameters.SetPin(keys[1]);
        parameters.SetAccountCode(accountCode);
        ((IUdProgressIndicator) this).Progress(10, ResourceStrings.LocalizedText123());
        Action keyCallback = (Action) (() =>
        {
          this.SetPendingParameters((ConfigurationParameters) null);
          ((IUdProgressIndicator) this).Progress(40, ResourceStrings.LocalizedText116());
          using (IUdConfigurationParameters transaction = ServiceProviderExtensions.Resolve<IUdContextUpdate>((IServiceProvider) this.GetContext()).ChangeConnectionParameters((IUdConfigurationParameters) parameters))
            ((IUdTransaction) transaction).Commit();
        });
        this.panelConnection.ChangeMasterEncryptionKey((IUdProgressIndicator) this, keyCallback, keys);
        this.GetContextLog().Log(UdLogSeverity.Information, 11994371, ResourceStrings.LocalizedText112());
        ((IUdProgressIndicator) this).Progress(50, ResourceStrings.LocalizedText112());
        ((IUdProgressIndicator) this).Progress(50, ResourceStrings.LocalizedText113());
        try
        {
          ((IUdProgressIndicator) this).Progress(80, ResourceStrings.LocalizedText122());
          Action codeCallback = (Action) (() =>
          {
            this.SetPendingParameters((ConfigurationParameters) null);
            ((IUdProgressIndicator) this).Progress(90, ResourceStrings.LocalizedText115());
            using (IUdConfigurationParameters transaction = ServiceProviderExtensions.Resolve<IUdContextUpdate>((IServiceProvider) this.GetContext()).ChangeConnectionParameters((IUdConfigurationParameters) parameters))
              ((IUdTransaction) transaction).Commit();
            this.panelConnection.SetCustomIdentifier(accountCode);
          });
          try
          {
            // A NotSupportedException from ChangeAccountCode is only logged as a warning: the key
            // change already committed stays in effect, and the method goes on to report success.
            this.panelConnection.ChangeAccountCode((IUdProgressIndicator) this, codeCallback, accountCode);
          }
          catch (NotSupportedException ex)
          {
            if (this.GetFailureLog().LogOn)
              this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721631670), (object) "***", (object) ex));
            this.GetContextLog().Log(UdLogSeverity.Warning, 0, ResourceStrings.LocalizedText105());
          }
        }
        catch (Exception ex)
        {
          if (this.GetFailureLog().LogOn)
            this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721631535), (object) "***", (object) ex));
          // Other account-code failures are logged with the code masked and rethrown to the outer
          // handler, which warns and logs them.
          throw;
        }
        ((IUdProgressIndicator) this).Progress(100, ResourceStrings.LocalizedText111());
        this.GetContextLog().Log(UdLogSeverity.Information, 11994371, ResourceStrings.LocalizedText111());
      }
      catch (Exception ex)
      {
        if (this.GetFailureLog().LogOn)
          this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721631535), (object) "***", (object) ex));
        ((IUdProgressIndicator) this).Warn(ResourceStrings.LocalizedText128(), ex);
        this.GetContextLog().Log(UdLogSeverity.Error, 11994372, ex.Message);
      }
      finally
      {
        this.SetPendingParameters((ConfigurationParameters) null);
        this.ChangeDeviceState(UdDeviceState.Connected);
        ((IUdProgressIndicator) this).Finish();
      }
    });
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText114(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634681), waitCallback, (object) null);
  }

  /// <summary>
  /// Edits password, PIN and account code against the stored connection string and only announces
  /// the result through OnConnectionStringChanged; nothing is sent to the panel here. Cancelling
  /// the editor shows the configuration view.
  /// </summary>
  void ICommandSink.Clear()
  {
    string connection = ServiceProviderExtensions.Resolve<IUdAuthorizationParametersHelper>((IServiceProvider) this.GetContext()).Read(this.GetDeviceIdentifier()).ConnectionString;
    string[] keys = BraleNixAPlugin.MasterEncryptionKeyEditor.Edit(ServiceProviderExtensions.Resolve<IUdContextInfo>((IServiceProvider) this.GetContext()).GetDeviceDescription(false), connection);
    if (keys == null)
    {
      this.ShowConfiguration();
      return;
    }
    ConfigurationParameters parameters = new ConfigurationParameters(connection);
    parameters.SetPassword(keys[0]);
    parameters.SetPin(keys[1]);
    parameters.SetAccountCode(keys[2]);
    parameters.DeviceIdentifier = this.GetDeviceIdentifier();
    this.RaiseConnectionStringChanged(ConfigurationParameter.None, (IUdConfigurationParameters) parameters);
  }

  /// <summary>
  /// Writes a synchronization report to a file chosen first, then opens it with Process.Start.
  /// Cancelling the file choice, or not being Connected once command and control has stopped, shows
  /// the configuration view instead.
  /// </summary>
  void ICommandSink.Erase()
  {
    string fileName = DevicePlugin.SelectSaveFile(ResourceStrings.LocalizedText139(), ResourceStrings.LocalizedText131(), StringDecoder.Decode(-721634633));
    if (fileName == null)
    {
      this.ShowConfiguration();
      return;
    }
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected)
    {
      this.ShowConfiguration();
      return;
    }
    WaitCallback waitCallback = (WaitCallback) (unused =>
    {
      IDbConnection dbConnection = (IDbConnection) null;
      try
      {
        dbConnection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection();
        IList<SynchronizeReport> synchronizeReportList = this.panelConnection.SynchronizeReport(dbConnection, (IUdProgressIndicator) this);
        ((IUdProgressIndicator) this).Progress(100, StringDecoder.Decode(-721632972));
        DevicePlugin.SaveSynchronizeReport(fileName, ResourceStrings.LocalizedText143(), synchronizeReportList);
        Process.Start(fileName);
      }
      catch (Exception ex)
      {
        ((IUdProgressIndicator) this).Warn(ResourceStrings.LocalizedText128(), ex);
        if (this.GetFailureLog().LogOn)
          this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721632936), (object) ex));
        this.GetContextLog().Log(UdLogSeverity.Error, 11994624, ex.Message);
      }
      finally
      {
        dbConnection?.Dispose();
        this.ChangeDeviceState(UdDeviceState.Connected);
        ((IUdProgressIndicator) this).Finish();
      }
    });
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText85(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634645), waitCallback, (object) null);
  }

  /// <summary>
  /// Like Erase, except that SynchronizeReportTask zips the report in memory and raises it to the
  /// host as a file instead of saving it locally.
  /// </summary>
  void ICommandSink.Verify()
  {
    ((IUdCommandAndControl) this).StopCommandAndControl();
    if (this.deviceState != UdDeviceState.Connected)
      return;
    WaitCallback waitCallback = new WaitCallback(this.SynchronizeReportTask);
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText85(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634597), waitCallback, (object) null);
  }

  /// <summary>
  /// Runs a diagnostics report on a worker without checking the state first. PerformCommandReport
  /// handles DiagnosticsReport through its temporary-session branch, which already returns to
  /// Connected and finishes progress, so this finally block repeats both steps.
  /// </summary>
  void ICommandSink.Load(object[] args)
  {
    WaitCallback waitCallback = (WaitCallback) (unused =>
    {
      try
      {
        this.GetContextLog().Log(UdLogSeverity.Information, 0, ResourceStrings.LocalizedText44());
        this.ChangeDeviceState(UdDeviceState.ExecutingOperation);
        ((IUdCommandAndControl) this).PerformCommandReport(DocumentType.DiagnosticsReport, args);
      }
      catch (Exception ex)
      {
        ((IUdProgressIndicator) this).Warn(ResourceStrings.LocalizedText128(), ex);
        if (this.GetFailureLog().LogOn)
          this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721632893), (object) args, (object) ex));
        this.GetContextLog().Log(UdLogSeverity.Error, 11994624, ex.Message);
      }
      finally
      {
        this.ChangeDeviceState(UdDeviceState.Connected);
        ((IUdProgressIndicator) this).Finish();
      }
    });
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721634613), waitCallback, (object) null);
  }

  /// <summary>
  /// Builds the panel info report synchronously on the calling thread; PerformCommandReport handles
  /// this report type without changing state.
  /// </summary>
  void ICommandSink.Wait()
  {
    this.GetContextLog().Log(UdLogSeverity.Information, 0, ResourceStrings.LocalizedText98());
    ((IUdCommandAndControl) this).PerformCommandReport(DocumentType.PanelInfoXml, Array.Empty<object>());
  }

  /// <summary>
  /// Lets the user choose diagnostic report elements, then asks the host to perform a
  /// DiagnosticsReport, passing the selection as an int serialized by ObjectToByteArray.
  /// </summary>
  void ICommandSink.Compare()
  {
    BraleNixAPlugin.DiagnosticsView view = new BraleNixAPlugin.DiagnosticsView(this.GetFailureLog(), ServiceProviderExtensions.Resolve<TypeMaker>((IServiceProvider) this.GetContext()), this.GetDeviceIdentifier(), ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()), BraleNix.CommandControl.DiagnosticReportElement.Default);
    if (view.ShowDialog() != DialogResult.OK)
      return;
    int selected = (int) view.SelectedReportItems;
    object[] data = new object[1]
    {
      (object) ZalvaRel.Utilities.ObjectToByteArray((object) selected)
    };
    this.RaiseDeviceReport(DocumentType.DiagnosticsReport, data);
  }

  /// <summary>
  /// Reads credentials from the first argument, which must be a byte array. A serialized key-value
  /// pair is used as it is; if that cast or read fails, the bytes are read as a string that becomes
  /// the value, with an empty key. With no arguments both parts are empty, and a failure in the
  /// second read propagates.
  /// </summary>
  private static KeyValuePair<string, string> ReadCredentials(object[] args)
  {
    KeyValuePair<string, string> credentials = new KeyValuePair<string, string>(string.Empty, string.Empty);
    if (args != null && args.Length != 0)
    {
      try
      {
        credentials = (KeyValuePair<string, string>) ZalvaRel.Utilities.ByteArrayToObject((byte[]) args[0]);
      }
      catch (Exception)
      {
        string code = (string) ZalvaRel.Utilities.ByteArrayToObject((byte[]) args[0]);
        credentials = new KeyValuePair<string, string>(string.Empty, code);
      }
    }
    return credentials;
  }

  /// <summary>
  /// Arms all areas with the given credentials. The controller is prepared and given the
  /// credentials before the start, and StartCommandAndControl reuses that controller, so
  /// GetCredentials can return them once the session is active. If no session results, an error
  /// control progress at 100 is reported instead.
  /// </summary>
  void ICommandSink.Save(object[] args)
  {
    this.GetContextLog().Log(UdLogSeverity.Information, 0, ResourceStrings.LocalizedText108());
    KeyValuePair<string, string> credentials = DevicePlugin.ReadCredentials(args);
    this.PrepareCommandController();
    this.commandController.UserCredentials = credentials;
    ((IUdCommandAndControl) this).StartCommandAndControl();
    if (!((IActiveSystemControl) this.panelConnection).IsActive)
    {
      this.RaiseControlProgress(this.GetDeviceIdentifier(), 100, ResourceStrings.LocalizedText62(), UdLogSeverity.Error);
      return;
    }
    ((IUdCommandAndControl) this).PerformArmAll();
  }

  /// <summary>
  /// Same flow as Save(object[]), but arms only the areas that have zones.
  /// </summary>
  void ICommandSink.Open(object[] args)
  {
    this.GetContextLog().Log(UdLogSeverity.Information, 0, ResourceStrings.LocalizedText108());
    KeyValuePair<string, string> credentials = DevicePlugin.ReadCredentials(args);
    this.PrepareCommandController();
    this.commandController.UserCredentials = credentials;
    ((IUdCommandAndControl) this).StartCommandAndControl();
    if (!((IActiveSystemControl) this.panelConnection).IsActive)
    {
      this.RaiseControlProgress(this.GetDeviceIdentifier(), 100, ResourceStrings.LocalizedText62(), UdLogSeverity.Error);
      return;
    }
    ((IUdCommandAndControl) this).PerformArmWithZones();
  }

  /// <summary>
  /// Same flow, disarming all areas; failures of the disarm call itself are not reported.
  /// </summary>
  void ICommandSink.Close(object[] args)
  {
    this.GetContextLog().Log(UdLogSeverity.Information, 0, ResourceStrings.LocalizedText109());
    KeyValuePair<string, string> credentials = DevicePlugin.ReadCredentials(args);
    this.PrepareCommandController();
    this.commandController.UserCredentials = credentials;
    ((IUdCommandAndControl) this).StartCommandAndControl();
    if (!((IActiveSystemControl) this.panelConnection).IsActive)
    {
      this.RaiseControlProgress(this.GetDeviceIdentifier(), 100, ResourceStrings.LocalizedText62(), UdLogSeverity.Error);
      return;
    }
    ((IUdCommandAndControl) this).PerformDisarmAll();
  }

  /// <summary>
  /// Creates a restore point with no message; args only appear in the failure log.
  /// </summary>
  void ICommandSink.Connect(object[] args)
  {
    this.GetContextLog().Log(UdLogSeverity.Information, 0, ResourceStrings.LocalizedText110());
    this.CreateRestorePoint(args, (string) null);
  }

  /// <summary>
  /// Asks the host helper to compare or delete a restore point and raises the returned bytes as a
  /// comparison file. Progress is finished only on success; failures are logged.
  /// </summary>
  void ICommandSink.Disconnect2(object[] args)
  {
    try
    {
      byte[] report = ServiceProviderExtensions.Resolve<IUdComparisonReportHelper>((IServiceProvider) this.GetContext()).CompareOrDeleteRestorePoint(this.GetContext());
      this.RaiseFile(report, ContentType.DataStorageObject, DocumentType.RestorePointComparison);
      ((IUdProgressIndicator) this).Finish();
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721634565), (object) args, (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 11994624, ex.Message);
    }
  }

  /// <summary>
  /// Imports a file for a later upgrade. Each file is checked inside FileOk, so an unreadable or
  /// unknown file keeps the dialog open with an error box. After confirmation the file is stored as
  /// a blob and command 22 is raised with the five-element layout that Rewind(object[]) unpacks; a
  /// CDC file gets one blob and one command per selected device. Errors after the dialog go to the
  /// failure log only, and the cursor is reset in every case.
  /// </summary>
  void ICommandSink.Ping()
  {
    try
    {
      IUdCdcCipher cipher = ServiceProviderExtensions.Resolve<IUdCdcCipher>((IServiceProvider) this.GetContext());
      using (OpenFileDialog openFileDialog = new OpenFileDialog())
      {
        byte[] cdcFile = (byte[]) null;
        openFileDialog.Multiselect = false;
        openFileDialog.Filter = StringDecoder.Decode(-721636002);
        openFileDialog.FileOk += (CancelEventHandler) ((sender, e) =>
        {
          try
          {
            // FilterIndex counts from 1, so 3 is the third filter entry. Those files are read
            // through the CDC cipher and kept in cdcFile for the import.
            if (openFileDialog.FilterIndex == 3)
            {
              cdcFile = cipher.LoadFile(openFileDialog.FileName);
              e.Cancel = false;
            }
            else
            {
              switch (FormatSerializer.DetectFormat(openFileDialog.FileName))
              {
                case FormatSerializer.FileFormat.Unknown:
                  throw new Exception(ResourceStrings.LocalizedText68());
                case FormatSerializer.FileFormat.Firmware:
                  FormatSerializer.LoadDevice(this.GetFailureLog(), openFileDialog.FileName);
                  e.Cancel = false;
                  break;
                case FormatSerializer.FileFormat.Package:
                  FormatSerializer.LoadFile(this.GetFailureLog(), openFileDialog.FileName);
                  e.Cancel = false;
                  break;
                default:
                  throw new NotSupportedException(ResourceStrings.LocalizedText68());
              }
            }
          }
          catch (Exception ex)
          {
            if (this.GetFailureLog().LogOn)
              this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721632797), (object) ex));
            // Setting Cancel keeps the dialog open so the user can pick another file.
            e.Cancel = true;
            MessageBox.Show(ex.Message, ResourceStrings.LocalizedText102(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
          }
        });
        if (openFileDialog.ShowDialog() != DialogResult.OK)
          return;
        Cursor.Current = Cursors.WaitCursor;
        using (IDbConnection db = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
        {
          string fileName = openFileDialog.FileName;
          if (openFileDialog.FilterIndex == 3)
          {
            List<UIDeviceData> devices = new List<UIDeviceData>();
            // The variant is the version text up to the first '.', then up to the first '-', so
            // "2-1.5" gives "2". deviceType is 8 unless the variant equals a fixed string, in
            // which case it is 10.
            string variant = BraleNixAPlugin.Rfu.CDC.CDCRFULoader.ReadVersionString(cipher.LoadFile(fileName)).Split('.')[0].Split('-')[0];
            int deviceType = 8;
            if (variant.Equals(StringDecoder.Decode(-721635919)))
              deviceType = 10;
            using (IDbCommand command = db.CreateCommand())
            {
              command.CommandText = StringDecoder.Decode(-721635925);
              command.AddParameter(StringDecoder.Decode(-721634323), DbType.Int32).Value = (object) this.GetDeviceIdentifier();
              command.AddParameter(StringDecoder.Decode(-721636298), DbType.Int32).Value = (object) deviceType;
              using (IDataReader dataReader = command.ExecuteReader())
              {
                int ordinal1 = dataReader.GetOrdinal(StringDecoder.Decode(-721621430));
                int ordinal2 = dataReader.GetOrdinal(StringDecoder.Decode(-721634336));
                int ordinal3 = dataReader.GetOrdinal(StringDecoder.Decode(-721634800));
                while (dataReader.Read())
                {
                  int int32 = dataReader.GetInt32(ordinal1);
                  string str = !dataReader.IsDBNull(ordinal2) ? dataReader.GetString(ordinal2) : (string) null;
                  devices.Add(new UIDeviceData(dataReader.GetInt32(ordinal3), int32, str));
                }
              }
            }
            using (DeviceSelectionForm form = new DeviceSelectionForm(devices.ToArray(), ResourceStrings.LocalizedText23()))
            {
              if (form.ShowDialog() == DialogResult.OK)
              {
                foreach (UIDeviceData selected in form.GetSelectedDevices())
                {
                  // Each selected device gets its own blob holding the same bytes, so each upgrade
                  // can delete its blob on its own.
                  int blobId = BlobStorage.InsertBlob(db, StringDecoder.Decode(-721628171) + fileName, cdcFile);
                  this.RaiseExecuteCommand(22, new object[5]
                  {
                    (object) blobId,
                    (object) string.Empty,
                    (object) string.Empty,
                    (object) 4,
                    (object) selected.Index
                  });
                }
              }
            }
          }
          else
          {
            switch (FormatSerializer.DetectFormat(fileName))
            {
              case FormatSerializer.FileFormat.Firmware:
                PanelModelData model;
                using (IDbCommand command = db.CreateCommand())
                  model = PanelModelData.ValueOf((PanelModel) PanelModelData.GetPanelData(command, this.GetDeviceIdentifier()).Model);
                Device device = FormatSerializer.LoadDevice(this.GetFailureLog(), fileName);
                KeyValuePair<string, HardwareVariant> hardware = FormatSerializer.ReadHardwareInfo(device);
                HardwareClass hardwareClass = FormatSerializer.ResolveVariant(model.GetRfuVariant(hardware.Key), hardware.Value);
                int entryId = BlobStorage.SaveCompressedEntry(this.GetFailureLog(), db, fileName, device);
                this.RaiseExecuteCommand(22, new object[5]
                {
                  (object) entryId,
                  (object) string.Empty,
                  (object) string.Empty,
                  (object) (int) hardwareClass,
                  (object) hardware.Key
                });
                break;
              case FormatSerializer.FileFormat.Package:
                ProtectedBlob blob = FormatSerializer.LoadFile(this.GetFailureLog(), fileName);
                string projectName = blob.ToText();
                int sourceId = BlobStorage.SaveCompressedSource(this.GetFailureLog(), db, fileName, blob);
                this.RaiseExecuteCommand(22, new object[5]
                {
                  (object) sourceId,
                  (object) string.Empty,
                  (object) string.Empty,
                  (object) 3,
                  (object) projectName
                });
                break;
            }
          }
        }
      }
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721632797), (object) ex));
    }
    finally
    {
      Cursor.Current = Cursors.Default;
    }
  }

  /// <summary>
  /// Validates and starts a firmware, protocol or CDC upgrade described by a five-element argument
  /// array; malformed arguments show the configuration view. The requested class must match what
  /// the connected panel supports, and firmware must neither lower the protocol nor cross the build
  /// and variant limits. A rejected request deletes its blob, removes any queued CDC entry, logs an
  /// error and shows the configuration view.
  /// </summary>
  void ICommandSink.Rewind(object[] args)
  {
    int blobId;
    string version = (string) null;
    string userName = (string) null;
    string userCode = (string) null;
    HardwareClass requestedClass;
    int cdcSlot = 0;
    try
    {
      // Layout: blob id, user name, user code, hardware class, then the version text or, for CDC,
      // the slot number. Any failed cast or missing element lands in the catch.
      object[] values = args[0] as object[];
      blobId = (int) values[0];
      userName = (string) values[1];
      userCode = (string) values[2];
      requestedClass = (HardwareClass) (int) values[3];
      if (requestedClass != HardwareClass.Cdc)
        version = values[4] as string;
      else
        cdcSlot = (int) values[4];
    }
    catch (Exception)
    {
      this.ShowConfiguration();
      return;
    }
    DeviceDiscoveryData info = this.panelConnection.Info;
    bool buildMismatch = false;
    bool protocolDowngrade = false;
    HardwareClass panelClass = HardwareClass.None;
    HardwareVariant hardwareVariant = HardwareVariant.None;
    // With no panel info, panelClass stays None and the request is rejected below.
    if (info != null)
    {
      switch (requestedClass)
      {
        case HardwareClass.Protocol:
          panelClass = FormatSerializer.ClassifyProtocol(info.PanelVersion.Protocol);
          break;
        case HardwareClass.Cdc:
          panelClass = HardwareClass.Cdc;
          // CDC requests are queued before validation; the rejection path removes them again.
          lock (this.pendingCdcUpgrades)
            this.pendingCdcUpgrades.Add(blobId, cdcSlot);
          break;
        default:
          // Standard and Extended map to the Standard variant and Advanced maps to Advanced; other
          // classes keep None.
          if (requestedClass == HardwareClass.Standard || requestedClass == HardwareClass.Extended)
            hardwareVariant = HardwareVariant.Standard;
          else if (requestedClass == HardwareClass.Advanced)
            hardwareVariant = HardwareVariant.Advanced;
          panelClass = FormatSerializer.ResolveVariant(PanelModelData.ValueOf(info.Model).GetRfuVariant(info.Version), info.HardwareVariant);
          ProtocolVersion panelProtocol = info.PanelVersion.Protocol;
          PanelVersion fileVersion = new PanelVersion(version);
          int? panelBuild = info.PanelVersion.Build;
          bool incompatible;
          // Example: a panel at build 38000 with a file at build 37000, or a file with no build,
          // is incompatible. Otherwise the file is incompatible when the panel's HwVariant is
          // above 1 and the file's protocol is 4007 or lower.
          if (panelBuild.HasValue && panelBuild.GetValueOrDefault() >= 37932 && fileVersion.Build.GetValueOrDefault() < 37932)
            incompatible = true;
          else
            incompatible = info.HwVariant > 1 && (int) fileVersion.Protocol <= 4007;
          buildMismatch = incompatible;
          // A file whose protocol is older than the panel's would be a downgrade and is rejected.
          protocolDowngrade = panelProtocol > fileVersion.Protocol;
          break;
      }
    }
    if (panelClass == HardwareClass.None || panelClass != requestedClass || protocolDowngrade || buildMismatch)
    {
      using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
        BlobStorage.DeleteBlob(connection, blobId);
      lock (this.pendingCdcUpgrades)
        this.pendingCdcUpgrades.Remove(blobId);
      // The log code and message tell an unknown panel apart from a mismatch.
      int code = panelClass == HardwareClass.None ? 660480 : 1579008;
      string message = panelClass == HardwareClass.None ? ResourceStrings.LocalizedText76() : ResourceStrings.LocalizedText75();
      this.GetContextLog().Log(UdLogSeverity.Error, code, message);
      this.ShowConfiguration();
      return;
    }
    ((IUdCommandAndControl) this).StopCommandAndControl();
    ((IUdProgressIndicator) this).Start(ResourceStrings.LocalizedText90(), 0);
    this.ChangeDeviceState(UdDeviceState.ProcessingLargeData);
    WaitCallback waitCallback = (WaitCallback) null;
    switch (requestedClass)
    {
      case HardwareClass.Protocol:
        waitCallback = (WaitCallback) (unused =>
        {
          try
          {
            byte[] data = (byte[]) null;
            using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
              data = BlobStorage.ReadSource(this.GetFailureLog(), connection, blobId).ToByteArray();
            this.panelConnection.DeviceUpgrade((IUdProgressIndicator) this, data, userName, userCode);
            this.GetContextLog().Log(UdLogSeverity.Information, 1645829, ResourceStrings.LocalizedText78());
          }
          catch (Exception ex)
          {
            ((IUdProgressIndicator) this).Warn(ResourceStrings.LocalizedText128(), ex);
            this.GetContextLog().Log(UdLogSeverity.Error, 1645828, ex.Message);
          }
          finally
          {
            this.ChangeDeviceState(UdDeviceState.Connected);
            ((IUdProgressIndicator) this).Finish();
          }
        });
        break;
      case HardwareClass.Cdc:
        // Only the first request schedules a worker. Later requests leave waitCallback null and
        // return below, and the running worker drains their queue entries.
        if (!this.cdcUpgradeRunning)
        {
          this.cdcUpgradeRunning = true;
          waitCallback = (WaitCallback) (unused =>
          {
            // The 20-second wait lets further requests join the batch before the first upgrade
            // starts.
            Thread.Sleep(TimeSpan.FromSeconds(20.0));
            foreach (KeyValuePair<int, int> upgrade in this.DrainPendingCdcUpgrades())
            {
              try
              {
                byte[] data = (byte[]) null;
                using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
                  data = BlobStorage.ReadBlobBytes(connection, upgrade.Key);
                string pcb = ServiceProviderExtensions.Resolve<IUdCdcCipher>((IServiceProvider) this.GetContext()).GetPCB(data);
                this.panelConnection.CDCUpgrade((IUdProgressIndicator) this, data, upgrade.Value, pcb, userName, userCode);
                this.GetContextLog().Log(UdLogSeverity.Information, 35200261, ResourceStrings.LocalizedText78());
              }
              catch (Exception ex)
              {
                ((IUdProgressIndicator) this).Warn(ResourceStrings.LocalizedText128(), ex);
                this.GetContextLog().Log(UdLogSeverity.Error, 2694404, ex.Message);
              }
              finally
              {
                // Each blob is deleted after its attempt, whether the upgrade succeeded or failed.
                using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
                  BlobStorage.DeleteBlob(connection, upgrade.Key);
              }
            }
            this.ChangeDeviceState(UdDeviceState.Connected);
            ((IUdProgressIndicator) this).Finish();
            // The queue is drained and the flag reset only once no entry is left. Until then, new
            // requests keep joining the running batch instead of starting a second one.
          });
        }
        break;
      default:
        // Firmware upgrades go through RunOperation, which also handles errors, activity logging
        // and the return to Connected.
        waitCallback = (WaitCallback) (unused => this.RunOperation(new Action<IDbConnection, IUdProgressIndicator>(new PanelFirmwareUpgrader(this.GetContext(), this.panelConnection, blobId, version, hardwareVariant, userName, userCode).UpgradeFirmware), ResourceStrings.LocalizedText91(), (IUdProgressIndicator) null));
        break;
    }
    if (waitCallback == null)
      return;
    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721636313), waitCallback, (object) null);
  }

  bool IUdDevice.ReadOnly
  {
    get => this.readOnly;
    set => this.readOnly = value;
  }

  /// <summary>
  /// Wraps the current panel info in a new adapter on every read, or returns null while no panel
  /// has been identified.
  /// </summary>
  IUdDeviceInfo IUdDevice.Info
  {
    get
    {
      DeviceDiscoveryData info = this.panelConnection.Info;
      return info == null ? (IUdDeviceInfo) null : (IUdDeviceInfo) new DeviceInfoAdapter(info);
    }
  }

  UdDeviceState IUdDevice.DeviceState => this.deviceState;

  object[] IUdDevice.PrepareCommandParams(int commandIdentifier)
  {
    switch (commandIdentifier)
    {
      // Commands 5009 and 5011 get the currently selected SYTELOR devices as parameters. Every other
      // command gets null.
      case 5009:
      case 5011:
        return this.GetSelectedDeviceParameters();
      default:
        return (object[]) null;
    }
  }

  private object[] GetSelectedDeviceParameters()
  {
    if (this.configurationControl == null)
      return (object[]) null;
    string str = this.configurationControl.SelectedEntityData.DevType;
    ATSDevices deviceType;
    // Null is returned unless the selected entity type parses as ATSDevices and is SYTELOR. The first
    // element is the type string, followed by the selected indexes.
    if (string.IsNullOrWhiteSpace(str) || !Enum.TryParse<ATSDevices>(str, out deviceType))
      return (object[]) null;
    if (deviceType != ATSDevices.SYTELOR)
      return (object[]) null;
    List<object> objectList = new List<object>()
    {
      (object) str
    };
    foreach (DeviceItemData deviceItemData in this.configurationControl.DeviceListControl.SelectedItems)
      objectList.Add((object) deviceItemData.Index);
    return objectList.ToArray();
  }

  /// <summary>
  /// Rebinds the panel connection after the host's connection changes, then blocks until the new
  /// connection has been accepted or abandoned. The drop is wrapped in try/finally so the new
  /// channel is bound even if dropping the old one throws, though that exception still propagates
  /// and skips the wait.
  /// </summary>
  void IUdDevice.ConnectionStateChanged()
  {
    try
    {
      this.panelConnection.DropConnection();
    }
    finally
    {
      IUdConnection connection;
      if (ServiceProviderExtensions.TryResolve<IUdConnection>((IServiceProvider) this.GetContext(), out connection))
        this.panelConnection.BindConnection((Ace.ICommunicationChannel) connection.Channel);
    }
    object connectionEvents = new object();
    // The lock is taken before AcceptConnection is queued, so the worker's Pulse cannot run until
    // Monitor.Wait has released the lock, and the wake-up is not missed.
    lock (connectionEvents)
    {
      ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), StringDecoder.Decode(-721636266), new WaitCallback(this.AcceptConnection), connectionEvents);
      Monitor.Wait(connectionEvents);
    }
  }

  /// <summary>
  /// Runs a command by identifier without checking its availability; an unknown identifier returns
  /// false.
  /// </summary>
  bool IUdDevice.ExecuteCommand(int command, object[] arguments)
  {
    DeviceEntry command1 = DeviceEntry.GetEntry((IServiceProvider) this.GetContext(), command);
    return command1 != null && this.RunCommand(command1, arguments);
  }

  /// <summary>
  /// Runs the full upload now if command 3 is available. Otherwise it logs a warning and leaves
  /// fullUploadPending set, so ChangeDeviceState starts the upload after a later state change. The
  /// flag is set before the check so that a concurrent state change sees it.
  /// </summary>
  void IUdDevice.ExecuteFullUpload()
  {
    this.fullUploadPending = true;
    Thread.MemoryBarrier();
    DeviceEntry command = this.GetAvailableCommand(3);
    if (command != null)
    {
      this.fullUploadPending = false;
      this.RunCommand(command, Array.Empty<object>());
    }
    else
      this.GetContextLog().Log(UdLogSeverity.Warning, 11272961, ResourceStrings.LocalizedText169());
  }

  /// <summary>
  /// Runs command 11 with the connection parameters as text, preferring the pending parameters
  /// during a credential change; logs a warning when the command is unavailable.
  /// </summary>
  void IUdDevice.AdjustPanelCode()
  {
    DeviceEntry command = this.GetAvailableCommand(11);
    if (command == null)
    {
      this.GetContextLog().Log(UdLogSeverity.Warning, 11272961, ResourceStrings.LocalizedText169());
    }
    else
    {
      ConfigurationParameters parameters = this.GetPendingParameters() ?? new ConfigurationParameters(ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider) this.GetContext()).Parameters);
      this.RunCommand(command, new object[1]{ (object) parameters.ToString() });
    }
  }

  /// <summary>
  /// Without CDCData permission, commands 4 and 6 are redirected to 65540 and 65542, the same
  /// numbers plus 65536. Every other identifier, and 4 and 6 for authorized users, passes through
  /// unchanged.
  /// </summary>
  int IUdDevice.AdjustCommandIdentifier(int commandIdentifier)
  {
    switch (commandIdentifier)
    {
      case 4:
        if (!ServiceProviderExtensions.Resolve<IUdContextAuthorization>((IServiceProvider) this.GetContext()).IsAuthorized(UdPermissionType.CDCData))
          return 65540;
        break;
      case 6:
        if (!ServiceProviderExtensions.Resolve<IUdContextAuthorization>((IServiceProvider) this.GetContext()).IsAuthorized(UdPermissionType.CDCData))
          return 65542;
        break;
    }
    return commandIdentifier;
  }

  /// <summary>
  /// Host cancellation goes through the progress indicator, which makes the next Progress call
  /// throw.
  /// </summary>
  void IUdProcess.Cancel() => ((IUdProgressIndicator) this).Cancel();

  /// <summary>
  /// Disposes only the panel connection; views are released separately through DisposeViews.
  /// </summary>
  void IDisposable.Dispose()
  {
    ((IDisposable) this.panelConnection).Dispose();
    GC.SuppressFinalize((object) this);
  }

  /// <summary>
  /// Each IUdDeviceEvents event here keeps its subscribers in the matching private field, which the
  /// Raise and Update methods, PrepareCommandController and CreateCommandControlView read.
  /// </summary>
  event EventHandler<EventUdConfigurationChanged> IUdDeviceEvents.OnConfigurationChanged
  {
    add => this.configurationChanged += value;
    remove => this.configurationChanged -= value;
  }

  event EventHandler<EventUdConnectionStateChangedParameters> IUdDeviceEvents.OnConnectionStateChanged
  {
    add => this.connectionStateChanged += value;
    remove => this.connectionStateChanged -= value;
  }

  event EventHandler<EventUdConfigurationParametersChangedParameters> IUdDeviceEvents.OnConnectionStringChanged
  {
    add => this.connectionStringChanged += value;
    remove => this.connectionStringChanged -= value;
  }

  event EventHandler<EventUdProgressParameters> IUdDeviceEvents.OnProgress
  {
    add => this.progressChanged += value;
    remove => this.progressChanged -= value;
  }

  event EventHandler<EventUdFileParameters> IUdDeviceEvents.OnFile
  {
    add => this.fileReceived += value;
    remove => this.fileReceived -= value;
  }

  event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnDeviceFlagsChanged
  {
    add => this.deviceFlagsChanged += value;
    remove => this.deviceFlagsChanged -= value;
  }

  event EventHandler<EventUdDeviceTimeChangedParameters> IUdDeviceEvents.OnDeviceTimeChanged
  {
    add => this.deviceTimeChanged += value;
    remove => this.deviceTimeChanged -= value;
  }

  /// <summary>
  /// A plain property, not an event; CreateCommandControlView hands the value stored here to the
  /// view.
  /// </summary>
  RequestDeviceResetCodeDelegate IUdDeviceEvents.RequestResetCode
  {
    get => this.requestResetCode;
    set => this.requestResetCode = value;
  }

  event EventHandler<EventUdDeviceAlarmsChangedParameters> IUdDeviceEvents.OnDeviceAlarmsChanged
  {
    add => this.deviceAlarmsChanged += value;
    remove => this.deviceAlarmsChanged -= value;
  }

  event EventHandler<EventUdDeviceLiveLogChangedParameters> IUdDeviceEvents.OnDeviceLiveLogChanged
  {
    add => this.deviceLiveLogChanged += value;
    remove => this.deviceLiveLogChanged -= value;
  }

  event EventHandler<EventUdDeviceFlagsChangedParameters> IUdDeviceEvents.OnSelectedDeviceFlagsChanged
  {
    add => this.selectedDeviceFlagsChanged += value;
    remove => this.selectedDeviceFlagsChanged -= value;
  }

  event EventHandler<EventUdDevicePerformOperationParameters> IUdDeviceEvents.OnDevicePerformOperation
  {
    add => this.devicePerformOperation += value;
    remove => this.devicePerformOperation -= value;
  }

  event EventHandler<EventUdDeviceControlViewChangedParameters> IUdDeviceEvents.OnDeviceControlViewChanged
  {
    add => this.deviceControlViewChanged += value;
    remove => this.deviceControlViewChanged -= value;
  }

  event EventHandler<EventUdReconnectCommandParameters> IUdDeviceEvents.OnDeviceReconnectControl
  {
    add => this.deviceReconnectControl += value;
    remove => this.deviceReconnectControl -= value;
  }

  event EventHandler<EventUdDeviceControlProgressChangedParameters> IUdDeviceEvents.OnDeviceControlProgressChanged
  {
    add => this.deviceControlProgressChanged += value;
    remove => this.deviceControlProgressChanged -= value;
  }

  event EventHandler<EventUdDeviceReportParameters> IUdDeviceEvents.OnDevicePerformReport
  {
    add => this.devicePerformReport += value;
    remove => this.devicePerformReport -= value;
  }

  event EventHandler<EventUdExecuteCommand> IUdDeviceEvents.OnExecuteCommand
  {
    add => this.executeCommand += value;
    remove => this.executeCommand -= value;
  }

  /// <summary>
  /// Raises the connection-state event with a null sender. Handler exceptions are logged instead of
  /// reaching ChangeDeviceState.
  /// </summary>
  public void RaiseConnectionStateChanged(int id, UdDeviceState ds)
  {
    // The field is copied to a local, so a concurrent unsubscribe cannot make it null between the
    // check and the call.
    EventHandler<EventUdConnectionStateChangedParameters> handler = this.connectionStateChanged;
    if (handler == null)
      return;
    try
    {
      EventUdConnectionStateChangedParameters eventArgs = new EventUdConnectionStateChangedParameters(id, ds);
      handler((object) null, eventArgs);
    }
    catch (Exception ex)
    {
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721636282), (object) id, (object) ds, (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 600320, ex.Message);
    }
  }

  /// <summary>
  /// Re-announces the current state without changing it.
  /// </summary>
  public void NotifyDeviceState() => this.RaiseConnectionStateChanged(this.GetDeviceIdentifier(), this.deviceState);

  /// <summary>
  /// Raises a file event for this device; nothing happens when there are no subscribers.
  /// </summary>
  private void RaiseFile(byte[] data, ContentType type, DocumentType document)
  {
    this.fileReceived?.Invoke((object) null, new EventUdFileParameters(0, this.GetDeviceIdentifier(), data, type, document));
  }

  /// <summary>
  /// Publishes a progress snapshot unless nothing has changed recently. An event is suppressed only
  /// when at most 5000 ticks have passed since the last raised one, the message and value are
  /// unchanged, and the state is not Finished. Example: Progress(10, "a") at tick 0 is raised, the
  /// same call at tick 1000 is dropped, Progress(11, "a") at tick 1000 is raised, and Finish passes
  /// whenever there is a subscriber.
  /// </summary>
  private void RaiseProgress()
  {
    EventHandler<EventUdProgressParameters> handler = this.progressChanged;
    if (handler == null)
      return;
    // The subtraction stays correct across TickCount wrap-around because C# integer arithmetic
    // wraps by default.
    int tickCount = Environment.TickCount;
    if (tickCount - this.lastProgressTick <= 5000 && !(this.lastProgressMessage != ((IUdProgressData) this).Message) && ((IUdProgressData) this).Progress == this.lastProgressValue && ((IUdProgressData) this).State != ProgressState.Finished)
      return;
    // Only a raised event updates the tick, so a run of identical reports still gets one event
    // through every 5000 ticks.
    this.lastProgressTick = tickCount;
    handler((object) null, new EventUdProgressParameters(((IUdProgressData) this).Active, ((IUdProgressData) this).Name, ((IUdProgressData) this).Message, ((IUdProgressData) this).Progress, ((IUdProgressData) this).DeviceIdentifier, ((IUdProgressData) this).ErrorState, ((IUdProgressData) this).CompleteCommandIdentifier, ((IUdProgressData) this).Canceled));
    this.lastProgressMessage = ((IUdProgressData) this).Message;
    this.lastProgressValue = ((IUdProgressData) this).Progress;
  }

  /// <summary>
  /// Announces edited connection parameters to the host with a null sender.
  /// </summary>
  private void RaiseConnectionStringChanged(ConfigurationParameter cp, IUdConfigurationParameters parameters)
  {
    this.connectionStringChanged?.Invoke((object) null, new EventUdConfigurationParametersChangedParameters(cp, parameters, 11));
  }

  /// <summary>
  /// Asks the host to execute a command for this device; the dialogs use this to hand their results
  /// back.
  /// </summary>
  private void RaiseExecuteCommand(int command, object[] arguments)
  {
    this.executeCommand?.Invoke((object) null, new EventUdExecuteCommand(this.GetDeviceIdentifier(), command, arguments));
  }

  /// <summary>
  /// Asks the host to perform a report for this device, with the data as a DataStorageObject.
  /// </summary>
  private void RaiseDeviceReport(DocumentType report, object[] data)
  {
    this.devicePerformReport?.Invoke((object) null, new EventUdDeviceReportParameters(this.GetDeviceIdentifier(), report, ContentType.DataStorageObject, data));
  }

  /// <summary>
  /// These public Update methods forward externally produced updates to the current subscribers
  /// with a null sender, and do nothing when there are none.
  /// </summary>
  public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters eventArgs)
  {
    this.deviceFlagsChanged?.Invoke((object) null, eventArgs);
  }

  public void UpdateDeviceTime(object sender, EventUdDeviceTimeChangedParameters eventArgs)
  {
    this.deviceTimeChanged?.Invoke((object) null, eventArgs);
  }

  public void UpdateDeviceAlarms(object sender, EventUdDeviceAlarmsChangedParameters eventArgs)
  {
    this.deviceAlarmsChanged?.Invoke((object) null, eventArgs);
  }

  public void UpdateDeviceLiveLog(object sender, EventUdDeviceLiveLogChangedParameters eventArgs)
  {
    this.deviceLiveLogChanged?.Invoke((object) null, eventArgs);
  }

  public void UpdateDeviceViewState(object sender, EventUdDeviceControlViewChangedParameters eventArgs)
  {
    this.deviceControlViewChanged?.Invoke((object) null, eventArgs);
  }

  /// <summary>
  /// The control-progress overloads default to an empty caption and Verbose severity. PerformArmAll
  /// and the Save, Open and Close overloads pass the device identifier as value and 100 as maximum
  /// when they report an error.
  /// </summary>
  private void RaiseControlProgress(int value, int maximum)
  {
    this.RaiseControlProgress(value, maximum, string.Empty, UdLogSeverity.Verbose);
  }

  private void RaiseControlProgress(int value, int maximum, string caption)
  {
    this.RaiseControlProgress(value, maximum, caption, UdLogSeverity.Verbose);
  }

  private void RaiseControlProgress(int value, int maximum, string caption, UdLogSeverity severity)
  {
    this.deviceControlProgressChanged?.Invoke((object) null, new EventUdDeviceControlProgressChangedParameters(value, maximum, caption, severity));
  }

  /// <summary>
  /// Only one fixed key is recognized; any other returns null. For that key it returns one
  /// CSReportingData per row of the second query, built from the link address and a command string
  /// of zero-padded parts: partition to 4 digits, event code to 4 and device to 6, so "1", "12" and
  /// "345" become "0001", "0012" and "000345". A row whose columns cannot be read as strings is
  /// skipped.
  /// </summary>
  object IUdPluginDataAccess.this[string index]
  {
    get
    {
      List<CSReportingData> csReportingDataList = new List<CSReportingData>();
      if (index != StringDecoder.Decode(-721636174))
        return (object) null;
      string commandAuc = (string) null;
      string eventCode = (string) null;
      string deviceAuc = (string) null;
      string partition = (string) null;
      string linkAddress = (string) null;
      using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
      {
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = StringDecoder.Decode(-721636143);
          IDbDataParameter parameter = command.CreateParameter();
          parameter.DbType = DbType.Int32;
          parameter.ParameterName = StringDecoder.Decode(-721635567);
          parameter.Value = (object) this.GetDeviceIdentifier();
          command.Parameters.Add((object) parameter);
          using (IDataReader dataReader = command.ExecuteReader())
          {
            while (dataReader.Read())
              dataReader.GetString(0);
          }
        }
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = StringDecoder.Decode(-721635583);
          IDbDataParameter parameter = command.CreateParameter();
          parameter.DbType = DbType.Int32;
          parameter.ParameterName = StringDecoder.Decode(-721635567);
          parameter.Value = (object) this.GetDeviceIdentifier();
          command.Parameters.Add((object) parameter);
          using (IDataReader dataReader = command.ExecuteReader())
          {
            while (dataReader.Read())
            {
              try
              {
                partition = dataReader.GetString(0);
                eventCode = dataReader.GetString(1);
                deviceAuc = dataReader.GetString(2);
                linkAddress = dataReader.GetString(3);
                commandAuc = string.Format(StringDecoder.Decode(-721635763), (object) partition.PadLeft(4, '0'), (object) eventCode.PadLeft(4, '0'), (object) deviceAuc.PadLeft(6, '0'));
              }
              catch (Exception)
              {
                continue;
              }
              csReportingDataList.Add(new CSReportingData(linkAddress, commandAuc));
            }
            return (object) csReportingDataList;
          }
        }
      }
    }
  }

  private bool IsBuildAtLeast(int year, string build)
  {
    if (build != null)
    {
      int num = build.LastIndexOf('.');
      if (num > 0)
      {
        try
        {
          build = build.Substring(num + 1, 4);
          if (Convert.ToInt32(build) >= year)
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

  /// <summary>
  /// Derived from State, so these flags cannot disagree with it.
  /// </summary>
  bool IUdProgressData.Active => ((IUdProgressData) this).State == ProgressState.Active;

  bool IUdProgressData.Canceled => ((IUdProgressData) this).State == ProgressState.Canceled;

  int IUdProgressData.CompleteCommandIdentifier
  {
    get => this.completeCommandIdentifier;
    set => this.completeCommandIdentifier = value;
  }

  int IUdProgressData.DeviceIdentifier => this.GetDeviceIdentifier();

  UdProgressError IUdProgressData.ErrorState
  {
    get => this.errorState;
    set => this.errorState = value;
  }

  bool IUdProgressData.Exceptions
  {
    get => this.hasExceptions;
    set => this.hasExceptions = value;
  }

  string IUdProgressData.Message
  {
    get => this.progressMessage;
    set => this.progressMessage = value;
  }

  string IUdProgressData.Name
  {
    get => this.progressName;
    set => this.progressName = value;
  }

  int IUdProgressData.Progress
  {
    get => this.progressValue;
    set => this.progressValue = value;
  }

  ProgressState IUdProgressData.State
  {
    get => this.progressState;
    set => this.progressState = value;
  }

  /// <summary>
  /// Returns every progress field to its idle value; Start calls this before setting the new name
  /// and command identifier.
  /// </summary>
  private void ResetProgress()
  {
    ((IUdProgressData) this).State = ProgressState.Inactive;
    ((IUdProgressData) this).Exceptions = false;
    ((IUdProgressData) this).CompleteCommandIdentifier = 0;
    ((IUdProgressData) this).ErrorState = UdProgressError.None;
    ((IUdProgressData) this).Name = string.Empty;
    ((IUdProgressData) this).Message = string.Empty;
    ((IUdProgressData) this).Progress = 0;
  }

  /// <summary>
  /// Supplies the master key the panel connection asks for. Only Classic128 gets one, made from the
  /// password and PIN; every other mode gets null. During a key change the pending parameters take
  /// precedence over the host's current ones.
  /// </summary>
  byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode md)
  {
    ConfigurationParameters parameters = this.GetPendingParameters() ?? new ConfigurationParameters(ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider) this.GetContext()).Parameters);
    return md != EncryptionMode.Classic128 ? (byte[]) null : Ace.Ats.AdvancedControlPanel.MakeEncryptionKey((int) md, new string[2]
    {
      parameters.GetPassword(),
      parameters.GetPin()
    });
  }

  /// <summary>
  /// Chooses the credentials for the panel. A live controller's credentials come first; if their
  /// value is empty, the user name from the parameters is used with an empty key. When the key is
  /// empty, a number is read from the database and compared with the key's length, which is 0 here,
  /// so any non-zero result reports an error through invalidAccountCode. The pair is returned in
  /// every case.
  /// </summary>
  KeyValuePair<string, string> IPanelConnectionEvents.GetCredentials(Action<Exception> invalidAccountCode)
  {
    KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>(string.Empty, string.Empty);
    if (((IActiveSystemControl) this.panelConnection).IsActive && this.commandController != null)
      keyValuePair = this.commandController.UserCredentials;
    if (string.IsNullOrEmpty(keyValuePair.Value))
    {
      ConfigurationParameters parameters = this.GetPendingParameters() ?? new ConfigurationParameters(ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider) this.GetContext()).Parameters);
      keyValuePair = new KeyValuePair<string, string>(string.Empty, parameters.GetUserName());
    }
    if (string.IsNullOrEmpty(keyValuePair.Key))
    {
      int num;
      using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
      {
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = StringDecoder.Decode(-721635717);
          command.AddParameter(StringDecoder.Decode(-721622649), DbType.Int32).Value = (object) this.GetDeviceIdentifier();
          num = Convert.ToInt32(command.ExecuteScalar());
        }
      }
      if (num != (keyValuePair.Key ?? string.Empty).Length)
        invalidAccountCode(new Exception(ResourceStrings.LocalizedText174()));
    }
    return keyValuePair;
  }

  /// <summary>
  /// Checks the panel against the stored build and hardware variant, read from the first row if
  /// there is one. The exception handed to CheckForUpgrade is built only for software upgrades or
  /// unfixable cases. When CheckForUpgrade returns true, the mismatch is reported as a warning and
  /// a restore point is committed before the stored device is upgraded, so the earlier record can
  /// be restored.
  /// </summary>
  void IPanelConnectionEvents.VerifyConfiguration(
    IDeviceDiscoveryData deviceDiscoveryData,
    Action<Exception> verification,
    bool fixable,
    bool softwareUpgrade)
  {
    string build = (string) null;
    int? hwVariant = new int?();
    using (IDbConnection connection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection())
    {
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = StringDecoder.Decode(-721628272);
        command.AddParameter(StringDecoder.Decode(-721622649), DbType.Int32).Value = (object) this.GetDeviceIdentifier();
        using (IDataReader dataReader = command.ExecuteReader())
        {
          if (dataReader.Read())
          {
            build = dataReader.GetString(dataReader.GetOrdinal(StringDecoder.Decode(-721628213)));
            hwVariant = new int?(dataReader.GetInt32(dataReader.GetOrdinal(StringDecoder.Decode(-721629017))));
          }
        }
      }
    }
    NotSupportedException interrupt = softwareUpgrade || !fixable ? new NotSupportedException(string.Format(StringDecoder.Decode(-721635650), (object) build, (object) deviceDiscoveryData.Version)) : (NotSupportedException) null;
    if (!PanelModelData.ValueOf(deviceDiscoveryData.Model).CheckForUpgrade(build, deviceDiscoveryData.Version, (Exception) interrupt))
      return;
    string message = string.Format((IFormatProvider) CultureInfo.CurrentCulture, ResourceStrings.LocalizedText175(), (object) build, (object) deviceDiscoveryData.Version);
    verification((Exception) new WarningException(message));
    ServiceProviderExtensions.Resolve<IUdContextBackup>((IServiceProvider) this.GetContext()).RestorePoint(ResourceStrings.LocalizedText17()).Commit();
    new BraleNix.PanelManager.PanelManager(this.GetContext()).UpgradeDevice(deviceDiscoveryData, hwVariant);
  }

  /// <summary>
  /// Logs the timeout message, or a default when none is given, and then disconnects the host
  /// connection.
  /// </summary>
  void IPanelConnectionEvents.CommunicationTimeout(string exceptionMessage)
  {
    string str = exceptionMessage ?? ResourceStrings.LocalizedText135();
    if (!string.IsNullOrEmpty(str))
      this.GetContextLog().Log(UdLogSeverity.Error, 12650752, str);
    ServiceProviderExtensions.Resolve<IUdConnection>((IServiceProvider) this.GetContext()).Disconnect();
  }

  int IPanelConnectionEvents.ReadConfigurationSetting(string name, int value)
  {
    return ConfigSettings.Read(name, value);
  }

  void IPanelConnectionEvents.ChangeSystemIdentifier(
    DeviceDiscoveryData info)
  {
    IUdDeviceInfo deviceInfo = (IUdDeviceInfo) new DeviceInfoAdapter(info);
    ServiceProviderExtensions.Resolve<IUdContextUpdate>((IServiceProvider) this.GetContext()).ChangeSystemIdentifier(deviceInfo);
  }

  /// <summary>
  /// Reports whether the host provides common-user settings.
  /// </summary>
  bool IPanelConnectionEvents.CommonUsers()
  {
    IUdCommonUsersSettings settings;
    return ServiceProviderExtensions.TryResolve<IUdCommonUsersSettings>((IServiceProvider) this.GetContext(), out settings);
  }

  string IPanelConnectionEvents.ReadConfigurationSetting(string name)
  {
    return ConfigSettings.Read(name);
  }

  /// <summary>
  /// Blank messages are dropped.
  /// </summary>
  void IPanelConnectionEvents.AppLogInfo(string value)
  {
    if (string.IsNullOrWhiteSpace(value))
      return;
    this.GetContextLog().Log(UdLogSeverity.Information, 20127744, value);
  }

  /// <summary>
  /// Marks progress as canceled and publishes it. Running work stops at its next Progress call,
  /// which throws OperationCanceledException.
  /// </summary>
  void IUdProgressIndicator.Cancel()
  {
    ((IUdProgressData) this).State = ProgressState.Canceled;
    this.RaiseProgress();
  }

  /// <summary>
  /// The Finished state always passes the RaiseProgress throttle, so the final state reaches any
  /// subscriber. The message is cleared.
  /// </summary>
  void IUdProgressIndicator.Finish()
  {
    ((IUdProgressData) this).State = ProgressState.Finished;
    ((IUdProgressData) this).Progress = 100;
    ((IUdProgressData) this).Message = (string) null;
    this.RaiseProgress();
  }

  /// <summary>
  /// Updates message and value, clears any error state and publishes. Carriage returns and line
  /// feeds become spaces, so "a", CR, LF, "b" becomes "a  b" with two spaces. The cancel check
  /// comes after publishing, so the last message still reaches the host before
  /// OperationCanceledException unwinds the operation.
  /// </summary>
  void IUdProgressIndicator.Progress(int progress, string message)
  {
    if (!string.IsNullOrEmpty(message))
      message = message.Replace('\r', ' ').Replace('\n', ' ');
    ((IUdProgressData) this).Message = message;
    ((IUdProgressData) this).Progress = progress;
    ((IUdProgressData) this).ErrorState = UdProgressError.None;
    IUdProgressData sender = (IUdProgressData) this;
    this.RaiseProgress();
    if (sender.Canceled)
      throw new OperationCanceledException();
  }

  /// <summary>
  /// Resets progress and marks it active under the given name. Nothing is published until the next
  /// Progress, Warn, Cancel or Finish call.
  /// </summary>
  void IUdProgressIndicator.Start(string name, int commandIdentifier)
  {
    this.ResetProgress();
    ((IUdProgressData) this).Name = name;
    ((IUdProgressData) this).CompleteCommandIdentifier = commandIdentifier;
    ((IUdProgressData) this).State = ProgressState.Active;
  }

  /// <summary>
  /// Records the exception in the progress message and sets the error state to Exception, or to
  /// Warning when caption is empty, then publishes and commits any pending transaction.
  /// </summary>
  void IUdProgressIndicator.Warn(string caption, Exception exception)
  {
    this.RecordError(ResourceStrings.LocalizedText129(), exception);
    ((IUdProgressData) this).ErrorState = UdProgressError.Exception;
    if (string.IsNullOrEmpty(caption))
      ((IUdProgressData) this).ErrorState = UdProgressError.Warning;
    this.RaiseProgress();
    this.CommitPendingTransaction();
  }

  /// <summary>
  /// Does nothing while progress is inactive. Otherwise it builds the message from message and the
  /// exception text, adds one line per Data entry, and marks the progress as having exceptions with
  /// a Warning error state.
  /// </summary>
  internal void RecordError(string message, Exception exception)
  {
    IUdProgressData udProgressData = (IUdProgressData) this;
    if (udProgressData.State == ProgressState.Inactive)
      return;
    StringBuilder stringBuilder = new StringBuilder();
    stringBuilder.AppendFormat(StringDecoder.Decode(-721635648), (object) message, (object) exception.Message);
    foreach (DictionaryEntry dictionaryEntry in exception.Data)
      stringBuilder.AppendLine().AppendFormat(StringDecoder.Decode(-721635599), dictionaryEntry.Key, dictionaryEntry.Value);
    udProgressData.Message = stringBuilder.ToString();
    udProgressData.Exceptions = true;
    udProgressData.ErrorState = UdProgressError.Warning;
  }

  /// <summary>
  /// Each Task method adapts a panel call to WaitCallback and runs it through RunOperation with its
  /// own description, so they all share error handling and the return to Connected.
  /// </summary>
  private void ReadConfigurationTask(object state)
  {
    this.RunOperation(new Action<IDbConnection, IUdProgressIndicator>(this.ReadConfiguration), ResourceStrings.LocalizedText92(), (IUdProgressIndicator) null);
  }

  private void ReadConfiguration(IDbConnection connection, IUdProgressIndicator indicator)
  {
    this.panelConnection.SelectedRead(connection, indicator, true, true, true, false);
  }

  private void WriteConfigurationTask(object state)
  {
    this.RunOperation(new Action<IDbConnection, IUdProgressIndicator>(this.WriteConfiguration), ResourceStrings.LocalizedText82(), (IUdProgressIndicator) null);
  }

  private void WriteConfiguration(IDbConnection connection, IUdProgressIndicator indicator)
  {
    this.panelConnection.SelectedWrite(connection, indicator, false, true, false, false);
  }

  private void SynchronizePanelMasterTask(object state)
  {
    this.RunOperation(new Action<IDbConnection, IUdProgressIndicator>(this.SynchronizePanelMaster), ResourceStrings.LocalizedText84(), (IUdProgressIndicator) null);
  }

  private void SynchronizePanelMaster(IDbConnection connection, IUdProgressIndicator indicator)
  {
    this.panelConnection.SynchronizationPanelMaster(connection, indicator, true, true, true, false);
  }

  private void UploadLogTask(object state)
  {
    this.RunOperation(new Action<IDbConnection, IUdProgressIndicator>(this.panelConnection.UploadLog), ResourceStrings.LocalizedText95(), (IUdProgressIndicator) null);
  }

  /// <summary>
  /// Produces the synchronization report, zips it and raises it to the host as a
  /// PanelSyncXmlChanged file; the finally block returns to Connected and finishes progress
  /// whatever happens.
  /// </summary>
  private void SynchronizeReportTask(object state)
  {
    IDbConnection dbConnection = (IDbConnection) null;
    try
    {
      dbConnection = ServiceProviderExtensions.Resolve<IUdDbConnectionFactory>((IServiceProvider) this.GetContext()).CreateConnection();
      IList<SynchronizeReport> synchronizeReportList = this.panelConnection.SynchronizeReport(dbConnection, (IUdProgressIndicator) this);
      byte[] data = DevicePlugin.CreateSynchronizeReport(this.GetFailureLog(), ResourceStrings.LocalizedText143(), synchronizeReportList);
      this.RaiseFile(data, ContentType.DataStorageObject, DocumentType.PanelSyncXmlChanged);
      ((IUdProgressIndicator) this).Progress(100, StringDecoder.Decode(-721635615));
    }
    catch (Exception ex)
    {
      ((IUdProgressIndicator) this).Warn(ResourceStrings.LocalizedText128(), ex);
      if (this.GetFailureLog().LogOn)
        this.GetFailureLog().Write(string.Format(StringDecoder.Decode(-721637115), (object) ex));
      this.GetContextLog().Log(UdLogSeverity.Error, 11994624, ex.Message);
    }
    finally
    {
      dbConnection?.Dispose();
      this.ChangeDeviceState(UdDeviceState.Connected);
      ((IUdProgressIndicator) this).Finish();
    }
  }

  [Serializable]
  private sealed partial class SharedDelegates
  {
    /// <summary>
    /// Shared instance whose methods serve as the projection delegates for DeviceEntry and
    /// UIDeviceData.
    /// </summary>
    public static readonly SharedDelegates Instance = new SharedDelegates();
  }

  private sealed partial class DeviceCommandState
  {
    /// <summary>
    /// Worker state for ICommandSink.Stop2; ParseTransferOptions writes the four flags through out
    /// arguments.
    /// </summary>
    public DevicePlugin Owner;
    public bool Upload;
    public bool Synchronize;
    public bool SynchronizeConfiguration;
    public bool PassCode;
    public Action<IDbConnection, IUdProgressIndicator> Operation;
  }

  private sealed partial class AccountCodeWorkerState
  {
    /// <summary>
    /// Worker state for ICommandSink.Pause(object[]), filled the same way.
    /// </summary>
    public DevicePlugin Owner;
    public bool Upload;
    public bool Synchronize;
    public bool SynchronizeConfiguration;
    public bool PassCode;
    public Action<IDbConnection, IUdProgressIndicator> Operation;
  }

  private sealed partial class ConnectionUpdateState
  {
    /// <summary>
    /// Worker state for ICommandSink.ResetState(object[]), filled the same way.
    /// </summary>
    public DevicePlugin Owner;
    public bool Upload;
    public bool Synchronize;
    public bool SynchronizeConfiguration;
    public bool PassCode;
    public Action<IDbConnection, IUdProgressIndicator> Operation;
  }

  private sealed partial class ConfigurationTransferState
  {
    /// <summary>
    /// Worker state for ICommandSink.TransferConfiguration(object[]), filled the same way.
    /// </summary>
    public DevicePlugin Owner;
    public bool Upload;
    public bool Synchronize;
    public bool SynchronizeConfiguration;
    public bool PassCode;
    public Action<IDbConnection, IUdProgressIndicator> Operation;
  }

  private sealed partial class CdcReadWriteWorker
  {
    /// <summary>
    /// Worker state for RunDeviceOperation: Operation is CDCRead or CDCWrite, and DeviceIndexes
    /// holds the converted indexes.
    /// </summary>
    public DevicePlugin Owner;
    public Action<IDbConnection, IUdProgressIndicator, int[]> Operation;
    public List<int> DeviceIndexes;
    public Action<IDbConnection, IUdProgressIndicator> Wrapper;
  }

  private sealed partial class ConfigurationWorkerState
  {
    /// <summary>
    /// Worker state for ICommandSink.SynchronizeConfiguration(bool), carrying its encrypt flag.
    /// </summary>
    public DevicePlugin Owner;
    public bool Encrypt;
    public Action<IDbConnection, IUdProgressIndicator> Operation;
  }
}
