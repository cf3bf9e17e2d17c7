/*
 * Handles device commands and restore points in the panel explorer. It filters the panel list,
 * builds each device's context menu and toolbar buttons, runs clicks on those items, and shows or
 * enables the items when a device's command state changes. A click goes through
 * CreateDeviceMenuClickHandler, which may start or stop command-and-control on a communication
 * service. It then runs the command either remotely on that service or on the local device object.
 * Restore points are created by BackupDevice; exporting, restoring and comparing one start from
 * the Restore Points menu entry, and the first two copy the backup into memory through
 * LoadRestorePoint. Most paths look devices up in panelList by device identifier and write
 * failures to failureLog when its logging is on.
 */
using GUIClient.Api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using GUIClient.Extensions;
using RalroLin;
using RalroLin.Api;
using RalroLin.Contract;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using LicensingModels;
using System.Diagnostics;
using Win = System.Windows.Forms;
using System.Web.Script.Serialization;
using Newtonsoft.Json.Converters;

namespace GUIClient
{
  internal partial class PanelExplorer : Form, ICommunicationServiceCallback, IPanelExplorer, IWin32Window, ISmartMessageReader
  {
    /// <summary>
    /// Removes the first tab whose Tag, cast to int, equals panelId. The loop stops right after
    /// Remove because changing TabPages while the foreach enumerates it would break the
    /// enumeration. Nothing happens when no tab matches, and a tab whose Tag is not a boxed int
    /// makes the cast throw.
    /// </summary>
    private void ClosePanelTab(int panelId)
    {
      foreach (TabPage tabPage in this.tabControl1.TabPages)
      {
        if ((int) tabPage.Tag == panelId)
        {
          this.tabControl1.TabPages.Remove(tabPage);
          break;
        }
      }
    }

    /// <summary>
    /// The sender must implement IWorkingPanelsView; otherwise the 'as' cast yields null and
    /// reading FilterText throws.
    /// </summary>
    private void filterTextBox_TextChanged(object sender, EventArgs e) => this.DoFilter((sender as IWorkingPanelsView).FilterText);

    /// <summary>
    /// Filters a clone of the panel map, so the shared panelList is never changed by filtering,
    /// then refills the list control with the result.
    /// </summary>
    private void DoFilter(string name)
    {
      IDictionary<int, SysPanelData> data = this.FilterPanelDataList(this.panelList.CloneMap(), name);
      this.panelsControl.FillPanelListControl(data, 0);
    }

    /// <summary>
    /// A null list or blank filter text returns the input unchanged, so clearing the filter shows
    /// every panel again. Otherwise an entry is kept when the text occurs, case-insensitively under
    /// the current culture, in the panel name, customer name, site name or account snapshot. A null
    /// customer, site or snapshot becomes an empty string and so never matches, because the text is
    /// known to be non-blank here. For example, "north" keeps a panel whose site is "North Gate".
    /// The panel name itself is not null-guarded.
    /// </summary>
    private IDictionary<int, SysPanelData> FilterPanelDataList(IDictionary<int, SysPanelData> list, string text)
    {
      if (list == null || string.IsNullOrWhiteSpace(text))
        return list;
      Dictionary<int, SysPanelData> dictionary = new Dictionary<int, SysPanelData>();
      foreach (KeyValuePair<int, SysPanelData> keyValuePair in list)
      {
        if (keyValuePair.Value.Name.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0 || (keyValuePair.Value.Customer?.Name ?? string.Empty).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0 || (keyValuePair.Value.Site?.Name ?? string.Empty).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0 || (keyValuePair.Value.AccountSnapshot ?? string.Empty).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
          dictionary.Add(keyValuePair.Key, keyValuePair.Value);
      }
      return (IDictionary<int, SysPanelData>) dictionary;
    }

    /// <summary>
    /// Builds the one click handler shared by a device's command items; each item's Tag must hold
    /// the IUdCommandInfo set in CreateContextMenu or CreateToolBarMenu. The async lambda behaves
    /// like async void, so every failure has to be caught inside it, which the catch blocks below
    /// do. When no panel data exists for the device, the click does nothing.
    /// </summary>
    private EventHandler CreateDeviceMenuClickHandler(DeviceBin deviceBin) => new EventHandler(async (s, a) =>
    {
      ToolStripItem item = (ToolStripItem) s;
      IUdCommandInfo command = (IUdCommandInfo) item.Tag;
      int udDeviceIdentifier = deviceBin.UdContext.Resolve<IUdContextInfo>().DeviceIdentifier;
      IUdDeviceEvents udDevice = deviceBin.UdDevice;
      SysPanelData panelData = this.GetPanelData(udDeviceIdentifier);
      string customer = panelData?.Site == null ? null : panelData.Site.Name;
      string account = panelData?.Customer == null ? null : panelData.Customer.Name;
      if (panelData != null)
      {
        try
        {
          // Command identifier 2 has an extra step when the communication service is not marked
          // faulted. It first logs activity event 301 for a logged-in user, then starts
          // command-and-control.
          if (!this.commServiceInFault && command.Identifier == 2)
          {
            if (!string.IsNullOrEmpty(this.authorizationManager.GetUserName()))
            {
              this.activityLogger.StoreEvent(new ActivityEvent(this.authorizationManager.GetUserName(), Environment.MachineName, panelData.Name, panelData.AccountSnapshot, 301, customer, account));
            }
            // The service lookup is awaited, but the start call is queued on the thread pool
            // without being awaited. The handler therefore carries on at once, and a failed start
            // only reaches failureLog, never the user.
            ICommunicationService cs = await this.GetCommunicationServiceAsync(udDeviceIdentifier).ConfigureAwait(false);
            ThreadPool.QueueUserWorkItem(async _ =>
            {
              try
              {
                await cs.StartCommandAndControlAsync(this.appSession.SessionIdentifier, udDeviceIdentifier).ConfigureAwait(false);
              }
              catch (Exception ex)
              {
                if (this.failureLog.LogOn)
                  this.failureLog.Write(string.Format("GUIClient.PanelExplorer.CreateDeviceMenuClickHandler 1 ERROR {0}", (object) ex));
              }
            });
          }
          // For sync commands in enabled, writable command-line mode, an interim restore point is
          // taken before the command runs, but only if a panel id resolves. Its description uses
          // the panel code read for that id, falling back to the command-line panel code when that
          // read returns null or empty.
          if (command.IsSync && this.commandLineArgs.Enabled && !this.commandLineArgs.ReadOnlyMode)
          {
            int? panelId = this.commandLineArgs.GetPanelId(this.appDbFactory);
            if (panelId.HasValue)
            {
              this.log.Add(new LogEvent(983125, Program.ApplicationPlugin, UdLogSeverity.Information, Properties.Resources.RPInterimCreate)
              {
                ObjectIndex = panelData.Id.Value,
                ObjectName = panelData.Name
              });
              string str = this.ReadPanelCode(panelId.Value);
              this.BackupDevice(panelId.Value, string.Format(Properties.Resources.InterimBackup, string.IsNullOrEmpty(str) ? this.commandLineArgs.PanelCode : str), UdRestoreType.Interim);
            }
          }
          // Process commands run through the communication service. Command-and-control is stopped
          // first, the device adjusts the identifier and prepares the parameters, the command
          // executes remotely, and then ActivatePanelControl is called with false. If the service
          // is marked faulted, only the service-not-found message is shown.
          if (command.Process)
          {
            if (!this.commServiceInFault)
            {
              try
              {
                // Any failure of the stop is swallowed, so the command below still runs.
                await (await this.GetCommunicationServiceAsync(udDeviceIdentifier).ConfigureAwait(false)).StopCommandAndControlAsync(this.appSession.SessionIdentifier, udDeviceIdentifier).ConfigureAwait(false);
              }
              catch (Exception)
              {
              }
              // Parameters are prepared from the adjusted identifier, and that same adjusted
              // identifier is sent to the service. The adjustment must therefore come first.
              int commandIdentifier = udDevice.AdjustCommandIdentifier(command.Identifier);
              object[] commandParameters = udDevice.PrepareCommandParams(commandIdentifier);
              await (await this.GetCommunicationServiceAsync(udDeviceIdentifier).ConfigureAwait(false)).ExecuteCommandAsync(this.appSession.SessionIdentifier, udDeviceIdentifier, commandIdentifier, commandParameters).ConfigureAwait(false);
              this.ActivatePanelControl(udDeviceIdentifier, false);
            }
            else
            {
              Win.MessageBox.Show((IWin32Window) this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
          }
          else
          {
            // Non-process commands run on the local device object, after an optional stop of
            // command-and-control whose errors are also swallowed.
            if (command.DeactivationRequired)
            {
              try
              {
                await (await this.GetCommunicationServiceAsync(udDeviceIdentifier).ConfigureAwait(false)).StopCommandAndControlAsync(this.appSession.SessionIdentifier, udDeviceIdentifier).ConfigureAwait(false);
              }
              catch (Exception)
              {
              }
            }
            // The read-only flag from the command line is copied onto the device before every
            // local command.
            udDevice.ReadOnly = this.commandLineArgs.ReadOnlyMode;
            // After ConfigureAwait(false) the code may be on a pool thread, so the device command
            // is marshalled to the UI thread. Panel control is only updated when ExecuteCommand
            // reports true.
            this.InvokeIfRequired((Action) (() =>
            {
              if (!udDevice.ExecuteCommand(command.Identifier))
                return;
              this.ActivatePanelControl(udDeviceIdentifier, false);
            }));
          }
        }
        catch (AggregateException ex)
        {
          // Flatten merges nested aggregates. The first inner exception then decides between the
          // service-not-found dialog for a CommunicationException and a plain message box with the
          // error text for anything else.
          AggregateException ae = ex.Flatten();
          Exception innerException = ae.InnerException ?? ae.InnerExceptions.FirstOrDefault<Exception>();
          if (innerException is CommunicationException)
          {
            if (this.failureLog.LogOn)
              this.failureLog.Write(string.Format("GUIClient.PanelExplorer.CreateDeviceMenuClickHandler( {0} ) FAILED. CommunicationException: {1}", (object) deviceBin, (object) (innerException as CommunicationException)));
            Win.MessageBox.Show((IWin32Window) this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
          }
          else
          {
            if (this.failureLog.LogOn)
              this.failureLog.Write(string.Format("GUIClient.PanelExplorer.CreateDeviceMenuClickHandler( {0} ) FAILED. Exception: {1}", (object) deviceBin, (object) innerException));
            Win.MessageBox.Show(innerException.Message);
          }
        }
        catch (CommunicationException ex)
        {
          if (this.failureLog.LogOn)
            this.failureLog.Write(string.Format("GUIClient.PanelExplorer.CreateDeviceMenuClickHandler( {0} ) FAILED. CommunicationException: {1}", (object) deviceBin, (object) ex));
          Win.MessageBox.Show((IWin32Window) this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        catch (Exception ex)
        {
          if (this.failureLog.LogOn)
            this.failureLog.Write(string.Format("GUIClient.PanelExplorer.CreateDeviceMenuClickHandler( {0} ) FAILED. Exception: {1}", (object) deviceBin, (object) ex));
          Win.MessageBox.Show(ex.Message);
        }
      }
    });

    /// <summary>
    /// Recomputes Visible and Enabled for every command item in the device's context menu and
    /// toolbar for the given state. It uses the bin's own context, or a standard context built with
    /// per-device authorization and the current user name when the bin has none.
    /// </summary>
    private void CommandStateChangedHandler(DeviceBin deviceBin, UdDeviceState deviceState)
    {
      int deviceIdentifier = deviceBin.UdDevice.DeviceIdentifier;
      IUdContext udContext = deviceBin.UdContext ?? this.contextFactory.Standard(deviceIdentifier, (Predicate<UdPermissionType>) (x => this.IsAuthorizedInDevice(deviceIdentifier, x)), this.authorizationManager.GetUserName());
      IUdActivator activator = udContext.Resolve<IUdActivator>();
      IUdContextAuthorization contextAuthorization = udContext.Resolve<IUdContextAuthorization>();
      // Communication view access counts as granted when any one of the four view, start, stop or
      // reset permissions is granted.
      bool viewCCAccess = contextAuthorization.IsAuthorized(UdPermissionType.DeviceAccessViewCommunications) || contextAuthorization.IsAuthorized(UdPermissionType.DeviceAccessStart) || contextAuthorization.IsAuthorized(UdPermissionType.DeviceAccessStop) || contextAuthorization.IsAuthorized(UdPermissionType.DeviceAccessReset);
      bool browseAccess = contextAuthorization.IsAuthorized(UdPermissionType.DeviceAccessBrowse);
      bool editUsersAccess = contextAuthorization.IsAuthorized(UdPermissionType.JanusConfigAccessEdit);
      Action action = (Action) (() =>
      {
        foreach (ToolStripItem toolStripItem in deviceBin.ContextMenu.Concat<ToolStripItem>((IEnumerable<ToolStripItem>) deviceBin.ToolBarMenu))
        {
          if ((toolStripItem.Tag as IUdCommandInfo) is IUdCommandInfo tag)
          {
            // Permission Invalid means the command needs no specific permission. Visibility then
            // combines it with the complex rule: BrowseOrEditUsersAccess requires both browse and
            // edit access here, and the default case requires either one. For example, a command
            // with permission Invalid and the default rule, for a user with browse access only, is
            // visible.
            bool hasPermission = tag.Permission == UdPermissionType.Invalid || contextAuthorization.IsAuthorized(tag.Permission);
            bool visible;
            switch (tag.ComplexPermissions)
            {
              case UdComplexPermission.BrowseAccess:
                visible = hasPermission & browseAccess;
                break;
              case UdComplexPermission.EditUsersAccess:
                visible = hasPermission & editUsersAccess;
                break;
              case UdComplexPermission.BrowseOrEditUsersAccess:
                visible = hasPermission & browseAccess & editUsersAccess;
                break;
              case UdComplexPermission.ViewCCAccess:
                visible = hasPermission & viewCCAccess;
                break;
              default:
                visible = hasPermission & (browseAccess | editUsersAccess);
                break;
            }
            // Enabled needs Visible to be true, so a hidden item is never enabled; the activator
            // then decides per identifier and state.
            bool enabled = visible && activator.IsCommandEnabled(tag.Identifier, deviceState);
            toolStripItem.Enabled = enabled;
            toolStripItem.Visible = visible;
          }
        }
        // When panelList yields null for the device, the item states above are kept but the
        // toolbar state is not updated.
        SysPanelData panelData = this.panelList[deviceBin.UdDevice.DeviceIdentifier];
        if (panelData == null)
          return;
        this.UpdateToolStripState(panelData);
      });
      // Invoke blocks the calling thread until the UI thread has applied the new item states.
      if (this.InvokeRequired)
      {
        this.Invoke((Delegate) action);
      }
      else
        action();
    }

    /// <summary>
    /// Creates a restore point in two steps: Prepare returns a transaction and Commit stores it. A
    /// Prepare failure is logged, shown to the user through ShowError, and ends the method. A
    /// failure in Commit or in the log entry goes to the user log as error 11798017 instead.
    /// Scheduled backups pass a null session id; every other type passes the current session id.
    /// The device's DeviceBinData must be set, because its context is read here.
    /// </summary>
    private void BackupDevice(int deviceIdentifier, string description, UdRestoreType type)
    {
      try
      {
        IUdTransaction tr;
        try
        {
          tr = this.GetRestorePointHelper(deviceIdentifier).Prepare(this.panelList[deviceIdentifier].DeviceBinData.UdContext, description, type, type == UdRestoreType.Scheduled ? new int?() : new int?(this.appSession.SessionIdentifier));
        }
        catch (Exception ex)
        {
          if (this.failureLog.LogOn)
            this.failureLog.Write(string.Format("GUIClient.PanelExplorer.BackupDevice( {0}, {1}, {2} ) FAILED. Exception: {3}", (object) deviceIdentifier, (object) description, (object) type, (object) ex));
          ex.ShowError();
          return;
        }
        tr.Commit();
        this.log.Add(new LogEvent(983124, this.log.DefaultComponent, UdLogSeverity.Information, Properties.Resources.restorePointCreated)
        {
          ObjectIndex = deviceIdentifier,
          ObjectName = this.panelList[deviceIdentifier].Name
        });
      }
      catch (Exception ex)
      {
        if (this.failureLog.LogOn)
          this.failureLog.Write(string.Format("GUIClient.PanelExplorer.BackupDevice( {0}, {1}, {2} ) FAILED. Exception: {3}", (object) deviceIdentifier, (object) description, (object) type, (object) ex));
        this.log.Add(new LogEvent(11798017, this.log.DefaultComponent, UdLogSeverity.Error, ex));
      }
    }

    /// <summary>
    /// Export writes the backup into memory, and the stream must be rewound to position 0 or the
    /// callback would read nothing. Each call creates a fresh standard context for the device. The
    /// stream is disposed when the callback returns, so the callback must finish its reading
    /// synchronously.
    /// </summary>
    private void LoadRestorePoint(int deviceIdentifier, int backupIdentifier, Action<IUdContext, Stream> action)
    {
      using (MemoryStream memoryStream = new MemoryStream())
      {
        this.GetRestorePointHelper(deviceIdentifier).Export(deviceIdentifier, backupIdentifier, (Stream) memoryStream);
        memoryStream.Seek(0L, SeekOrigin.Begin);
        IUdContext udContext = this.contextFactory.Standard(deviceIdentifier, (Predicate<UdPermissionType>) (x => this.IsAuthorizedInDevice(deviceIdentifier, x)), this.authorizationManager.GetUserName());
        action(udContext, (Stream) memoryStream);
      }
    }

    /// <summary>
    /// The helper is resolved from the plugin data of the device's panel entry, so the device must
    /// be present in panelList.
    /// </summary>
    private IRestorePointHelper GetRestorePointHelper(int deviceIdentifier) => this.panelList[deviceIdentifier].PluginData.Resolve<IRestorePointHelper>();

    /// <summary>
    /// Offers the export formats for the panel's type and suggests a file name. The name is the
    /// first format's description, or its plugin's display name when the description is null,
    /// followed by the restore point label and the creation time. The time is converted to local
    /// time and formatted as yyyy-MM-dd_HH_mm under the invariant culture.
    /// </summary>
    private void ExportBackup(int deviceIdentifier, int backupId)
    {
      SysPanelData panelData = this.panelList[deviceIdentifier];
      FileFilterManager filterManager = new FileFilterManager(this.plugins);
      filterManager.PrepareExportBackupFilters(panelData.PanelType);
      DateTime creationDate = TemplateComparisonReport.GetRestorePointCreationDate(this.appDbFactory, deviceIdentifier);
      string fileName = string.Format((IFormatProvider) CultureInfo.InvariantCulture, "{0} {1} {2:yyyy'-'MM'-'dd'_'HH'_'mm}", (object) filterManager[0].Description ?? (object) filterManager[0].Plugin.Resolve<IUdPluginInfo>().GetDisplayName(), (object) Properties.Resources.RestorePoint, (object) creationDate.ToLocalTime());
      using (SaveFileDialog saveFileDialog = new SaveFileDialog())
      {
        saveFileDialog.Filter = filterManager.Filter;
        saveFileDialog.FilterIndex = 1;
        saveFileDialog.FileName = fileName;
        saveFileDialog.AddExtension = true;
        saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        saveFileDialog.RestoreDirectory = true;
        if (saveFileDialog.ShowDialog() != DialogResult.OK)
          return;
        try
        {
          // SaveFileDialog.FilterIndex is 1-based, so 1 is subtracted to pick the matching format
          // from the filter manager.
          UdManagerFormatInfo outputFormat = filterManager[saveFileDialog.FilterIndex - 1];
          Action<IUdContext, Stream> action = (Action<IUdContext, Stream>) ((context, stream) =>
          {
            // FileMode.Create overwrites an existing file. The chosen format's plugin converts the
            // backup stream into the file, and info event 15212544 is logged afterwards.
            using (FileStream fileStream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
              outputFormat.Plugin.Resolve<IUdExportManager>().ExportBackup(stream, (Stream) fileStream, outputFormat.Identifier);
              context.Resolve<IUdContextLog>().Log(UdLogSeverity.Information, 15212544, Properties.Resources.restorePointExported);
            }
          });
          this.LoadRestorePoint(deviceIdentifier, backupId, action);
        }
        catch (Exception ex)
        {
          if (this.failureLog.LogOn)
            this.failureLog.Write(string.Format("GUIClient.PanelExplorer.ExportBackup( {0}, {1} ) FAILED. Exception: {2}", (object) deviceIdentifier, (object) backupId, (object) ex));
          // Errors, including those thrown inside the export callback, reach the device's context
          // log as error 15212545 with only the message text.
          this.contextFactory.Find(deviceIdentifier).Resolve<IUdContextLog>().Log(UdLogSeverity.Error, 15212545, ex.Message);
        }
      }
    }

    /// <summary>
    /// In read-only mode the restore is refused with log error 40140307. Otherwise the restore runs
    /// inside LoadRestorePoint's callback, and any exception, including the one for an online
    /// device, ends up in the device log as error 11798018.
    /// </summary>
    private void RestoreDevice(int deviceIdentifier, int backupIdentifier)
    {
      if (this.commandLineArgs.ReadOnlyMode)
      {
        this.log.Add(new LogEvent(40140307, this.log.DefaultComponent, UdLogSeverity.Error, Properties.Resources.cmdReadUnavailable));
      }
      else
      {
        try
        {
          Action<IUdContext, Stream> action = (Action<IUdContext, Stream>) ((context, stream) =>
          {
            SysPanelData data = this.panelList[deviceIdentifier];
            if (data.IsOnline())
              throw new InvalidOperationException(Properties.Resources.ErrorCannotRestoreConnectedDevice);
            // The device's tab is closed and its device object disposed before the plugin
            // overwrites the device from the stream.
            this.ClosePanelTab(deviceIdentifier);
            try
            {
              DeviceBin deviceBinData = data.DeviceBinData;
              if (deviceBinData.UdDevice != null)
                deviceBinData.UdDevice.Dispose();
              data.DeviceBinData = (DeviceBin) null;
              this.GetPlugin(deviceIdentifier).RestoreDevice(context, stream);
              this.log.Add(new LogEvent(983123, Program.ApplicationPlugin, UdLogSeverity.Information, "[" + data.Name + "] " + Properties.Resources.restorePointRestored)
              {
                ObjectIndex = deviceIdentifier
              });
            }
            finally
            {
              // The finally block builds a new device bin whether or not the restore succeeded, so
              // the panel never stays with a null DeviceBinData.
              data.DeviceBinData = this.CreateDeviceBinData(data.PanelType, deviceIdentifier);
            }
          });
          this.LoadRestorePoint(deviceIdentifier, backupIdentifier, action);
        }
        catch (Exception ex)
        {
          if (this.failureLog.LogOn)
            this.failureLog.Write(string.Format("GUIClient.PanelExplorer.RestoreDevice( {0}, {1} ) FAILED. Exception: {2}", (object) deviceIdentifier, (object) backupIdentifier, (object) ex));
          this.contextFactory.Find(deviceIdentifier).Resolve<IUdContextLog>().Log(UdLogSeverity.Error, 11798018, ex.Message);
        }
      }
    }

    /// <summary>
    /// Runs the comparison report for the backup with the device's existing context. On success it
    /// logs 983122 with the panel name; on failure it logs error 11798018, the same code
    /// RestoreDevice uses.
    /// </summary>
    private void CompareRestorePoint(int deviceIdentifier, int backupIdentifier)
    {
      IUdContext context = this.contextFactory.Find(deviceIdentifier);
      try
      {
        new TemplateComparisonReport(this.helpFile, this.appDbFactory, this.plugins, this.failureLog, this.log, context).CompareRestorePoint(backupIdentifier);
        this.log.Add(new LogEvent(983122, Program.ApplicationPlugin, UdLogSeverity.Information, "[" + this.panelList[deviceIdentifier].Name + "] " + Properties.Resources.restorePointCompared)
        {
          ObjectIndex = deviceIdentifier
        });
      }
      catch (Exception ex)
      {
        if (this.failureLog.LogOn)
          this.failureLog.Write(string.Format("GUIClient.PanelExplorer.CompareRestorePoint( {0}, {1} ) FAILED. Exception: {2}", (object) deviceIdentifier, (object) backupIdentifier, (object) ex));
        this.contextFactory.Find(deviceIdentifier).Resolve<IUdContextLog>().Log(UdLogSeverity.Error, 11798018, ex.Message);
      }
    }

    /// <summary>
    /// The fixed panel items always come first, followed by a separator and then one item for each
    /// command whose IconEnabled is true. The Restore Points item passes BackupDevice,
    /// RestoreDevice, CompareRestorePoint and ExportBackup as callbacks, which is how those methods
    /// are reached.
    /// </summary>
    private ToolStripItem[] CreateContextMenu(IUdResourceDataProvider resourceDataProvider, int deviceIdentifier, IUdCommandInfo[] commands, EventHandler onClick)
    {
      List<ToolStripItem> toolStripItemList = new List<ToolStripItem>();
      CreateSimpleContextMenu(toolStripItemList, Properties.Resources.ConnectionsImage, (Action) (() => this.DeviceConnectAsyncEvent(deviceIdentifier, false, false, null)), GUIClient.Properties.Resources.Connection, (string) null, DeviceCommandType.PanelConnectCommand);
      CreateSimpleContextMenu(toolStripItemList, Properties.Resources.DisconnectImage, (Action) (() => this.DisconnectDeviceAsyncEvent(deviceIdentifier, true)), GUIClient.Properties.Resources.Disconnect, (string) null, DeviceCommandType.PanelDisconnectCommand);
      CreateSimpleContextMenu(toolStripItemList, Properties.Resources.CredentialsImage, (Action) (() => this.EditDeviceCredentialsAsyncEvent(deviceIdentifier)), GUIClient.Properties.Resources.PanelCredentialsMenuText, GUIClient.Properties.Resources.PanelCredentialsMenuHint, DeviceCommandType.PanelCredentialsCommand);
      CreateSimpleContextMenu(toolStripItemList, Properties.Resources.EditTagsImage, (Action) (() => this.EditDeviceAssigments(deviceIdentifier)), GUIClient.Properties.Resources.PanelAssignments, (string) null, DeviceCommandType.PanelAssignmentsCommand);
      CreateSimpleContextMenu(toolStripItemList, Properties.Resources.RemoveImage, (Action) (() => this.ConfirmAndDeleteDevice(deviceIdentifier)), GUIClient.Properties.Resources.Delete, (string) null, DeviceCommandType.PanelDeleteCommand);
      CreateSimpleContextMenu(toolStripItemList, Properties.Resources.ExportImage, (Action) (() => this.ExportDevice(deviceIdentifier)), GUIClient.Properties.Resources.Export, (string) null, DeviceCommandType.PanelExportCommand);
      CreateSimpleContextMenu(toolStripItemList, Properties.Resources.RestorePontsImage, (Action) (() => DeviceRestorePoints.Manage(this.helpFile, this.appDbFactory, this.plugins, this.failureLog, this.authorizationManager, this.log, deviceIdentifier, new Action<int, string, UdRestoreType>(this.BackupDevice), new Action<int, int>(this.RestoreDevice), new Action<int, int>(this.CompareRestorePoint), new Action<int, int>(this.ExportBackup))), GUIClient.Properties.Resources.RestorePoints, (string) null, DeviceCommandType.PanelRestorePointCommand);
      CreateSimpleContextMenu(toolStripItemList, Properties.Resources.CompareImage, (Action) (() => this.CompareDevice(deviceIdentifier)), GUIClient.Properties.Resources.Compare, (string) null, DeviceCommandType.BrowsePanelDataAccess);
      CreateSimpleContextMenu(toolStripItemList, Properties.Resources.connectionsTestImage, (Action) (() => this.DeviceConnectionsReportAsyncEvent(deviceIdentifier)), GUIClient.Properties.Resources.ConnectionTest, (string) null, DeviceCommandType.PanelConnectCommand);
      toolStripItemList.Add((ToolStripItem) new ToolStripSeparator());
      for (int index = 0; index < commands.Length; ++index)
      {
        IUdCommandInfo command = (IUdCommandInfo) commands[index];
        if (command.IconEnabled)
        {
          // Command items start disabled and carry their command in Tag.
          // CommandStateChangedHandler later enables them, and the shared click handler reads the
          // command back from the Tag.
          ToolStripItem toolStripItem = (ToolStripItem) new ToolStripMenuItem(command.Text, resourceDataProvider.LoadCommandImage(command), onClick);
          toolStripItem.Tag = (object) command;
          toolStripItem.ToolTipText = command.Hint;
          toolStripItem.Enabled = false;
          toolStripItemList.Add(toolStripItem);
        }
      }
      return toolStripItemList.ToArray();
    }

    /// <summary>
    /// With no selected panel this does nothing. Because the method is async void, an exception
    /// from the connect call is not returned to any caller.
    /// </summary>
    private async void ConnectSelectedDeviceAsyncEvent()
    {
      if (this.panelsControl.SelectedPanel == null)
        return;
      await this.DeviceConnectAsync(this.panelsControl.SelectedPanel.Id.Value, false, false, null);
    }
    private async void DisconnectSelectedDeviceAsyncEvent()
    {
      if (this.panelsControl.SelectedPanel == null)
        return;
      await this.DisconnectDeviceAsync(this.panelsControl.SelectedPanel.Id.Value, true);
    }

    /// <summary>
    /// Uses the same IconEnabled filter as the context menu, but makes buttons with the image above
    /// the text. The list capacity is the number of commands, an upper bound on the buttons
    /// created.
    /// </summary>
    private ToolStripItem[] CreateToolBarMenu(IUdResourceDataProvider resourceDataProvider, int deviceIdentifier, IUdCommandInfo[] commands, EventHandler onClick)
    {
      List<ToolStripItem> toolStripItemList = new List<ToolStripItem>(commands.Length);
      for (int index = 0; index < commands.Length; ++index)
      {
        IUdCommandInfo command = (IUdCommandInfo) commands[index];
        if (command.IconEnabled)
        {
          ToolStripItem toolStripItem = (ToolStripItem) new ToolStripButton(command.Text, resourceDataProvider.LoadCommandImage(command), onClick);
          toolStripItem.ToolTipText = command.Hint;
          toolStripItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
          toolStripItem.TextImageRelation = TextImageRelation.ImageAboveText;
          toolStripItem.Tag = (object) command;
          toolStripItem.Enabled = false;
          toolStripItemList.Add(toolStripItem);
        }
      }
      return toolStripItemList.ToArray();
    }

    /// <summary>
    /// Clearing before AddRange leaves only the given device's buttons on the toolbar, and Refresh
    /// redraws it straight away.
    /// </summary>
    private void SelectToolBarMenu(ToolStripItem[] items)
    {
      this.openPanelToolStrip.Items.Clear();
      this.openPanelToolStrip.Items.AddRange(items);
      this.openPanelToolStrip.Refresh();
    }
  }
}
