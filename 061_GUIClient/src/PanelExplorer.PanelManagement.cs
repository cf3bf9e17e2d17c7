/*
 * Maintains the explorer's working set of panels, the `panelList` keyed by device identifier, and
 * moves panels into and out of it. `AsyncSelectPanels` swaps one selection for another in awaited
 * phases: it builds panel data, closes dropped panels, unselects and deselects them on the
 * communication services, and then registers new panels. Adding a panel, by dialog or by template
 * import, follows a fixed order: the device row and plugin device are created, the device is
 * locked, a `SysPanelData` with its bin data is built, the entry is added to `panelList`, the list
 * control is refilled, and the device is selected on each service with `AccessType.None`.
 * `DeleteDevice` undoes this: it releases the lock, disconnects, removes the device through the
 * plugin and the database, closes the tab, unselects it on the services and drops the entry. Open
 * panels are shown in `tabControl1` pages whose `Tag` holds the device identifier.
 */
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using GUIClient.Api;
using GUIClient.CommonUsers;
using GUIClient.Properties;
using ServicesManager;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RalroLin;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel;
using ZalvaRel.IoC;

namespace GUIClient
{
    internal partial class PanelExplorer : Form,
        ICommunicationServiceCallback,
        IPanelExplorer,
        ISmartMessageReader
    {
        /// <summary>
        /// The work runs in three awaited phases, and each phase finishes for every id before the
        /// next one starts. The first builds data for every wanted id in parallel. The second
        /// closes ids that were in the old selection but not the new one. The third registers on
        /// the services only the ids that were not yet in `panelList`. For example, old {1,2,3} and
        /// new {2,4}, with 2 already loaded: panels 1 and 3 are closed, and only 4 is initialised.
        /// </summary>
        private async Task AsyncSelectPanels(IList<int> oldSelectedPanel, IList<int> newSelectedDevices)
        {
            new Dbg(null);
            // The mapping is emptied here, and the init phase below fills it again through
            // `GetSite` for each newly added panel.
            DeviceSiteMapping.Clear();
            var newPanels = new Dictionary<int, SysPanelData>();


            // Holds the ids that were absent from `panelList` when their data was built, and those
            // ids are the ones the init phase registers on the services.
            var needInitPanels = new List<int>();

            #region Create BinData
            // Creates one task per wanted id. `id` is declared inside the loop, so each lambda
            // captures its own value rather than the shared loop counter `i`.
            var tasks = new Task[newSelectedDevices.Count];
            var cs = new object();//Monitor
            for (int i = 0; i < tasks.Length; i++)
            {
                var id = newSelectedDevices[i];
                tasks[i] = Task.Run(() =>
                {
                    var panelData = SysPanelData.GetPanelData(appDbFactory, plugins, id);
                    // Panels not yet in the working set are the only ones registered with the
                    // services in the last phase.
                    var needInit = panelList[id] == null;
                    panelData.DeviceBinData = CreateDeviceBinData(panelData.PanelType, id);

                    // `Dictionary` and `List` are not safe for concurrent writes, so the lock
                    // serialises the tasks' updates to both collections. A duplicate id in
                    // `newSelectedDevices` would make `Add` throw, and `await Task.WhenAll` would
                    // then rethrow that exception.
                    lock (cs)
                    {
                        newPanels.Add(id, panelData);

                        if (needInit)
                            needInitPanels.Add(id);
                    }
                    // A new panel joins the working set once this session has locked it; one
                    // registration is expected from each defined service.
                    if (needInit && deviceLocker.LockDevice(appSession, EditLevel.LockObject, id, authorizationManager.GetUserName(), Environment.MachineName))
                    {
                        // The counter starts at the number of defined services, so it expects one
                        // registration per service.
                        panelData.RegistrationCounter = serviceManager.NumberOfDefinedServices;
                        panelList.Add(id, panelData);
                    }
                });
            }

            // Every task must finish before `newPanels` is read to decide which old panels to
            // close.
            await Task.WhenAll(tasks);
            #endregion

            //list of devices to close
            #region Close panels
            var needClosePanels = new List<int>();
            // An old id is closed only when the new selection no longer contains it. Ids present
            // in both selections keep their existing `panelList` entry.
            foreach (var oldDeviceId in oldSelectedPanel)
            {
                if (!newPanels.ContainsKey(oldDeviceId))
                {
                    // device is not wanted anymore
                    needClosePanels.Add(oldDeviceId);
                }
            }

            if (needClosePanels.Any())
            {
                #region Close boundctl
                // `CloseDevice` removes each dropped panel from `panelList` and closes it. This
                // runs before any service calls for the same ids are made.
                tasks = new Task[needClosePanels.Count];
                for (int i = 0; i < tasks.Length; i++)
                {
                    var id = needClosePanels[i];
                    tasks[i] = Task.Run(() =>
                    {
                        // close panel
                        CloseDevice(id);
                    });
                }
                await Task.WhenAll(tasks);
                #endregion

                #region CommServCallback
                // Unselecting on all services finishes for every dropped id before the select
                // calls below start.
                tasks = new Task[needClosePanels.Count];
                for (int i = 0; i < tasks.Length; i++)
                {
                    var id = needClosePanels[i];
                    tasks[i] = Task.Run(async () =>
                    {
                        // unselect device for all services
                        await UnselectDeviceForAllServicesAsync(id);
                    });
                }
                await Task.WhenAll(tasks);
                #endregion

                #region CommService Select device
                // Counts failed service calls across the parallel tasks. `Interlocked.Increment`
                // is used because several tasks may fail at the same moment.
                var communicationException = 0;

                tasks = new Task[needClosePanels.Count];
                for (int i = 0; i < tasks.Length; i++)
                {
                    var id = needClosePanels[i];
                    tasks[i] = Task.Run(async () =>
                    {
                        try
                        {
                            await SelectDeviceForAllServicesAsync(id, AccessType.None);
                        }
                        catch (System.ServiceModel.CommunicationException)
                        {
                            // Only `CommunicationException` is absorbed here. Any other exception
                            // escapes the task and is rethrown by `Task.WhenAll`.
                            Interlocked.Increment(ref communicationException);
                        }
                    });
                }

                await Task.WhenAll(tasks);

                // One error is shown however many calls failed, and none is shown while the
                // service is already known to be in fault.
                if (communicationException > 0 && !this.commServiceInFault)
                    this.AsyncSelectPanelShowError(Resources.CommServiceNotFound);

                #endregion
            }
            #endregion

            #region Init panels
            if (needInitPanels.Any())
            {
                // Lets the per-panel preparation run in parallel, while the service selections
                // across all tasks run one at a time.
                SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);// its counter is set to 1, which means that only one task can access the protected code at a time
                tasks = new Task[needInitPanels.Count];
                for (int i = 0; i < tasks.Length; i++)
                {
                    var id = needInitPanels[i];
                    tasks[i] = Task.Run(async () =>
                    {
                        
                        // Every id in `needInitPanels` was added to `newPanels` under the same
                        // lock, so the key is present. The task ends quietly when the stored data
                        // or its bin data is null.
                        var pData = newPanels[id];
                        if (pData == null)
                            return;

                        var binData = pData.DeviceBinData;
                        if (binData == null)
                            return;

                        DeviceSiteMapping.GetSite(appDbFactory, id);//init

                        // Each defined service is visited in turn. A slot is taken before each
                        // call and released in `finally`, even when the call throws.
                        foreach (var s in serviceManager)
                        {
                            if (semaphore != null)
                                await semaphore.WaitAsync();
                            try
                            {
                                await SelectDeviceOnServiceAsync(id, AccessType.None, s);
                            }
                            finally
                            {
                                semaphore?.Release();
                            }
                        }
                    });
                }
                await Task.WhenAll(tasks);
            }
            #endregion
        }

        /// <summary>
        /// Refills the panel list control from a copy of `panelList` and removes every open tab.
        /// The `finally` block makes the panels button enabled and visible again even when filling
        /// the list throws.
        /// </summary>
        private void SelectPanelsCompleted()
        {
            try
            {
                var selectedPanels = this.panelList.CloneMap();

                this.panelsControl.FillPanelListControl((IDictionary<int, SysPanelData>)selectedPanels);

                this.tabControl1.TabPages.Clear();
            }
            finally
            {
                this.panelsButton.Enabled = true;
                this.panelsButton.Visible = true;
            }
        }

        /// <summary>
        /// Takes the entry out of `panelList` before closing it. When `GetAndRemove` yields null,
        /// for example for an id not in the set, nothing is closed.
        /// </summary>
        private void CloseDevice(int deviceIdentifier)
        {
            var pData = this.panelList.GetAndRemove(deviceIdentifier);
            pData?.Close();
        }

        /// <summary>
        /// Requires the site-assignment permission before opening the customer and site view.
        /// `AddNewPanelAction` lets the view add a panel to the chosen site through
        /// `AddNewPanelSiteAsyncEvent`.
        /// </summary>
        private void customerBtn_Click(object sender, EventArgs e)
        {
            if (!this.authorizationManager.IsAuthorized(UdPermissionType.UD_DevAssignSite, true, null))
                return;
            using (this.customerSitePresenter.CreateSiteView(!this.commandLineArgs.Enabled, null, out var _siteView))
            {
                _siteView.AddNewPanelAction = this.AddNewPanelSiteAsyncEvent;
                // `fetchPanels` is passed as a delegate, so panel names and ids are loaded only
                // when the presenter invokes it. Each description becomes a `NameIdPair` of its
                // name and id.
                Func<ICollection<NameIdPair>> fetchPanels = (Func<ICollection<NameIdPair>>)(() => (ICollection<NameIdPair>)PanelDescription.LoadPanelsDescriptions(appDbFactory, plugins, authorizationManager).Select<PanelDescription, NameIdPair>((Func<PanelDescription, NameIdPair>)(x => new NameIdPair(x.Name, x.Id))).ToList<NameIdPair>());
                bool savedChanges;
                this.customerSitePresenter.ShowCustomerSiteView(_siteView, this.authorizationManager, fetchPanels, out savedChanges);
                // The list is refreshed only when the view reports saved changes. Site names are
                // reloaded into a copy of the working set, and the list control is refilled from
                // that copy.
                if (!savedChanges)
                    return;
                // refresh list of site names in views (SelectPanelsView - Panel Selection, PanelForm - Edit panel)
                var selectedPanels = this.panelList.CloneMap();
                SysPanelData.RefreshPanelData(appDbFactory, selectedPanels);
                this.panelsControl.FillPanelListControl((IDictionary<int, SysPanelData>)selectedPanels);
            }
        }

        /// <summary>
        /// Does nothing when no panel is selected. Otherwise it edits the credentials of the
        /// selected panel's id.
        /// </summary>
        private async void EditSelectedDeviceCredentialsAsyncEvent()
        {
            if (this.panelsControl.SelectedPanel == null)
                return;
            var deviceIdentifier = this.panelsControl.SelectedPanel.Id.Value;
            await this.EditDeviceCredentialsAsync(deviceIdentifier);
        }

        /// <summary>
        /// Does nothing when no panel is selected. Otherwise it opens the assignment editor for the
        /// selected panel's id.
        /// </summary>
        private void EditSelectedDeviceAssigments()
        {
            if (this.panelsControl.SelectedPanel == null)
                return;
            var identifier = this.panelsControl.SelectedPanel.Id.Value;
            this.EditDeviceAssigments(identifier);
        }

        /// <summary>
        /// An `async void` adapter that lets event delegates start the awaitable credentials edit.
        /// </summary>
        private async void EditDeviceCredentialsAsyncEvent(int deviceIdentifier)
        {
            await EditDeviceCredentialsAsync(deviceIdentifier);
        }

        /// <summary>
        /// Reads the stored parameters and lets the panel's plugin activator edit them, with
        /// `ValidateConfigurationParameters` as the check. The result is written back. The list
        /// control is refilled only when the account code changed, and an open tab is rebuilt
        /// through `PanelDblClickAsync`. Any exception is logged and not rethrown.
        /// </summary>
        private async Task EditDeviceCredentialsAsync(int deviceIdentifier)
        {
            if (!this.authorizationManager.IsAuthorized(UdPermissionType.UD_DevEditInstance, true, null))
                return;
            if (this.commandLineArgs.ReadOnlyMode)
            {
                // In read-only mode only a failure event is logged, and no editor opens.
                this.log.Add(new LogEvent(40140302, this.log.DefaultComponent, UdLogSeverity.Failure, Resources.cmdReadUnavailable));
            }
            else
            {
                string accountCode;
                try
                {
                    // A null result means no parameters are stored for this device, and the method
                    // then ends without opening an editor.
                    IUdConfigurationParameters parameters = this.authorizationHelper.Read(deviceIdentifier);
                    if (parameters != null)
                    {
                        SysPanelData pData = this.panelList[deviceIdentifier];
                        var pluginData = this.plugins.GetPlugin(pData.PanelType);
                        accountCode = parameters.AccountCode;
                        parameters = pluginData.Resolve<IUdActivator>().Configure(pData.Name, parameters, new ValidateConfigurationParameters(this.ValidateConfigurationParameters));
                        this.authorizationHelper.Write(parameters, deviceIdentifier);
                        // The comparison ignores case, so a change from "ab12" to "AB12" counts as
                        // unchanged and does not refill the list.
                        if (!parameters.AccountCode.Equals(accountCode, StringComparison.InvariantCultureIgnoreCase))
                            this.panelsControl.FillPanelListControl((IDictionary<int, SysPanelData>)this.panelList.CloneMap(), deviceIdentifier);

                        if (this.FindPanelTabPage(deviceIdentifier) != null)
                            await this.PanelDblClickAsync(pData);
                    }
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                        this.failureLog.Write(string.Format("GUIClient.PanelExplorer.EditDeviceCredentials( {0} ) FAILED. Exception: {1}", (object)deviceIdentifier, (object)ex));
                    this.log.Add(new LogEvent(36967424, this.log.DefaultComponent, UdLogSeverity.Failure, ex));
                }
            }
        }

        /// <summary>
        /// Opens the panel dialog for an existing device. `ClosePanelTab` is attached so the dialog
        /// can close this device's tab.
        /// </summary>
        private void EditDeviceAssigments(int deviceIdentifier)
        {
            if (this.commandLineArgs.ReadOnlyMode)
            {
                this.log.Add(new LogEvent(40140303, this.log.DefaultComponent, UdLogSeverity.Failure, Resources.cmdReadUnavailable));
            }
            else
            {
                using (PanelForm dlg = new PanelForm(this.helpFile, this.applicationTypeId, this.customerSitePresenter, this.appDbFactory, this.contextFactory, this.plugins, this.appSession, this.failureLog, this.authorizationManager, this.environmentInfo, this.authorizationHelper, this.log, (ValidateConfigurationParameters)(obj => this.ValidateConfigurationParameters(obj)), !this.commandLineArgs.Enabled, deviceIdentifier))
                {
                    dlg.CloseDeviceControl += new Action<int>(this.ClosePanelTab);
                    if (dlg.ShowDialog() != DialogResult.OK)
                    {
                        // A cancelled dialog triggers a refresh only when it reports changes. In
                        // that case site names are reloaded into a copy of the set and the list
                        // control is refilled from it.
                        if (!dlg.Modified)
                            return;
                        // refresh list of site names in views (SelectPanelsView - Panel Selection, PanelForm - Edit panel)
                        var selectedPanels = this.panelList.CloneMap();
                        SysPanelData.RefreshPanelData(appDbFactory, selectedPanels);
                        this.panelsControl.FillPanelListControl((IDictionary<int, SysPanelData>)selectedPanels);
                    }
                    else
                    {
                        // The current entry is read before it is replaced so that its runtime
                        // state can be copied over.
                        SysPanelData sysPanelData1 = this.panelList[deviceIdentifier];
                        // Fresh data is loaded from the database. The communication service id,
                        // device state, device info, connection activator and bin data are then
                        // copied from the old entry, so a live connection and its context survive
                        // the edit.
                        SysPanelData panelData = SysPanelData.GetPanelData(this.appDbFactory, this.plugins, deviceIdentifier);
                        panelData.CommServiceId = sysPanelData1.CommServiceId;
                        panelData.DeviceState = sysPanelData1.DeviceState;
                        panelData.DeviceInfo = sysPanelData1.DeviceInfo;
                        panelData.ConnectionActivator = sysPanelData1.ConnectionActivator;
                        panelData.DeviceBinData = sysPanelData1.DeviceBinData;
                        // The old entry is removed and the new one added under the same id. The
                        // current filter is then applied again and the panel is reselected.
                        this.panelList.Remove(deviceIdentifier);
                        this.panelList.Add(deviceIdentifier, panelData);
                        this.DoFilter(this.panelsControl.FilterText);
                        this.panelsControl.SelectPanel(deviceIdentifier);
                        var tabPage = this.FindPanelTabPage(deviceIdentifier);
                        if (tabPage == null)
                            return;
                        // If a tab is open for the device, it is renamed to the panel's possibly
                        // changed name.
                        tabPage.Text = panelData.Name;
                    }
                }
            }
        }

        private void SelectedRestorePoints()
        {
            if (this.panelsControl.SelectedPanel == null)
                return;
            // The restore-point manager receives this form's backup, restore, compare and export
            // methods as callbacks. It therefore acts on the selected panel through this form.
            DeviceRestorePoints.Manage(helpFile, this.appDbFactory, this.plugins, this.failureLog, this.authorizationManager, this.log, this.panelsControl.SelectedPanel.Id.Value, new Action<int, string, UdRestoreType>(this.BackupDevice), new Action<int, int>(this.RestoreDevice), new Action<int, int>(this.CompareRestorePoint), new Action<int, int>(this.ExportBackup));
        }

        private void SelectedCompare()
        {
            if (this.panelsControl.SelectedPanel == null)
                return;
            // Does nothing when no panel is selected. Otherwise it compares the selected panel.
            this.CompareDevice(this.panelsControl.SelectedPanel.Id.Value);
        }

        private async void SelectedConnectionTestAsyncEvent()
        {
            if (this.panelsControl.SelectedPanel == null)
                return;
            // Does nothing when no panel is selected. Otherwise it runs the connection report for
            // the selected panel.
            await this.DeviceConnectionsReportAsync(this.panelsControl.SelectedPanel.Id.Value);
        }

        private void ExportSelectedDevice()
        {
            if (this.panelsControl.SelectedPanel == null)
                return;
            // Does nothing when no panel is selected. Otherwise it exports the selected panel's
            // id.
            var instance = this.panelsControl.SelectedPanel.Id.Value;
            this.ExportDevice(instance);
        }

        private void ExportDevice(int deviceIdentifier)
        {
            // Export requires the import/export permission for this particular device.
            if (!this.IsAuthorizedInDevice(deviceIdentifier, UdPermissionType.UD_DevImportExport))
                return;
            // The save dialog works on the panel's existing context. A `using` statement accepts a
            // null resource, and `Export` runs only when a saver is returned.
            using (TemplateSaver templateSaver = TemplateSaver.OpenSaveDialog(this.appDbFactory, this.panelList[deviceIdentifier].DeviceBinData.UdContext, this.plugins, this.environmentInfo.IsMultiuser, this.failureLog, this.authorizationHelper, this.log, deviceIdentifier))
                templateSaver?.Export();
        }

        private void CompareDevice(int deviceIdentifier)
        {
            // The comparison report gets a context whose permission predicate checks each
            // requested permission against this device.
            new TemplateComparisonReport(helpFile, this.appDbFactory, this.plugins, this.failureLog, this.log, this.contextFactory.Standard(deviceIdentifier, (Predicate<UdPermissionType>)(x => this.IsAuthorizedInDevice(deviceIdentifier, x)), this.authorizationManager.GetUserName())).RunInteractive();
        }

        /// <summary>
        /// Returns null when the panel is not in the working set. Otherwise it resolves the manager
        /// interface from the plugin that matches the panel's type.
        /// </summary>
        private IUdManager GetPlugin(int panelId)
        {
            SysPanelData panelData = this.panelList[panelId];
            if (panelData == null)
                return null;
            return this.plugins.GetPlugin(panelData.PanelType).Resolve<IUdManager>();
        }
        /// <summary>
        /// The checks run in this order: add permission, command-line mode, the licensed device
        /// count, and then the working-set limit, which offers to open panel selection. After that
        /// a template is chosen, opened and probed for a plugin.
        /// </summary>
        private async void ImportDeviceAsyncEvent()
        {
            if (!this.authorizationManager.IsAuthorized(UdPermissionType.UD_DevAdd, true, new int?()))
                return;
            if (this.commandLineArgs.Enabled)

            {
                this.log.Add(new LogEvent(40140304, this.log.DefaultComponent, UdLogSeverity.Failure, Resources.cmdUnavailable));
                return;
            }

            if (LimitOfDevicesReached())
            { return; }

            if (this.panelList.Count >= MAX_SELECTED_PANELS)
            {
                string message = string.Format(string.Format(Resources.SetOfPanelLimit, (object)MAX_SELECTED_PANELS));
                // Choosing OK on the limit warning opens panel selection, and no template dialog
                // is shown in that case.
                if (MessageBox.Show((IWin32Window)this, message, Resources.WarningTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                    this.panelsBtn_Click((object)null, (EventArgs)null);
            }
            else
            {
                using (TemplateLoader templateLoader = TemplateLoader.ShowOpenDialog(this.appDbFactory, this.plugins, this.failureLog, this.log))
                {
                    // The method returns when no loader is returned from the open dialog, or when
                    // probing yields no plugin data.
                    if (templateLoader == null)
                        return;
                    templateLoader.Open();
                    PluginData pluginData = templateLoader.Probe();
                    if (pluginData == null)
                        return;
                    // A plugin identifier of -1 is treated as an unsupported device, so only an
                    // error is shown.
                    if (pluginData.PluginIdentifier == -1)
                    {
                        MessageBox.Show((IWin32Window)this, Resources.ErrorDeviceNotSupported, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        // The device row is created before the import, so the import context
                        // already has an identifier to work with.
                        int identifier = SysPanelData.CreateDevice(this.appDbFactory, Resources.Panel, pluginData.PluginIdentifier);
                        IUdContext context = null;
                        bool success = false;

                        context = this.contextFactory.Standard(identifier, (Predicate<UdPermissionType>)(x => this.IsAuthorizedInDevice(identifier, x)), this.authorizationManager.GetUserName());

                        try
                        {
                            success = templateLoader.Import(context);
                        }
                        catch (Exception ex)
                        {
                            // An import exception is written to the failure log and the context
                            // log, and shown to the user. It then counts as a failed import.
                            if (this.failureLog.LogOn)
                                this.failureLog.Write(string.Format("GUIClient.PanelExplorer.ImportDevice() FAILED 1. Exception: {0}", (object)ex));
                            context.Resolve<IUdContextLog>().Log(UdLogSeverity.Failure, 11937824, ex.Message);
                            MessageBox.Show(ex.Message, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            success = false;
                        }
                        if (success)
                        {
                            // A device that imported but could not be locked is not added to the
                            // working set.
                            if (!this.deviceLocker.LockDevice(this.appSession, EditLevel.Instance, identifier, this.authorizationManager.GetUserName(), Environment.MachineName))
                                return;


                            SysPanelData data = SysPanelData.GetPanelData(this.appDbFactory, this.plugins, identifier);
                            data.DeviceBinData = CreateDeviceBinData(data.PanelType, identifier);
                            try
                            {
                                // The new panel is added and selected in the refilled list. It is
                                // then registered on each service one after another. Any exception
                                // here is logged and shown.
                                this.panelList.Add(identifier, data);
                                this.panelsControl.FillPanelListControl((IDictionary<int, SysPanelData>)this.panelList.CloneMap(), identifier);
                                // for plugins compatibility
                                data.RegistrationCounter = serviceManager.NumberOfDefinedServices;

                                foreach (ICommunicationServiceClientData services in serviceManager)
                                {
                                    await SelectDeviceOnServiceAsync(identifier, AccessType.None, services);
                                }

                                return;
                            }
                            catch (Exception ex)
                            {
                                if (this.failureLog.LogOn)
                                    this.failureLog.Write(string.Format("GUIClient.PanelExplorer.ImportDevice() FAILED 2. Exception: {0}", (object)ex));
                                MessageBox.Show(ex.Message);
                                return;
                            }
                        }
                        else
                        {
                            // After a failed import, the device row created above is removed and
                            // its context is closed.
                            SysPanelData.RemoveDevice(this.appDbFactory, identifier);
                            this.contextFactory.Close(context);
                        }
                    }
                }

            }

        }

        private void ConfirmAndDeleteSelectedDevice()
        {
            if (this.panelsControl.SelectedPanel == null)
                return;
            var identifier = this.panelsControl.SelectedPanel.Id.Value;
            this.ConfirmAndDeleteDevice(identifier);
        }

        /// <summary>
        /// The checks run in order: remove permission, read-only mode, and a refusal for active
        /// devices. Only after the user confirms is the device deleted. A failure in the deletion
        /// is logged and shown, not rethrown.
        /// </summary>
        private async void ConfirmAndDeleteDevice(int deviceIdentifier)
        {
            if (!this.authorizationManager.IsAuthorized(UdPermissionType.UD_DevRemove, true, null))
                return;
            if (this.commandLineArgs.ReadOnlyMode)
                this.log.Add(new LogEvent(40140305, this.log.DefaultComponent, UdLogSeverity.Failure, Resources.cmdReadUnavailable));
            else if (this.panelList[deviceIdentifier].DeviceBinData.UdDevice.Active)
                MessageBox.Show((IWin32Window)this, Resources.CannotRemove, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            else if (MessageBox.Show((IWin32Window)this, Resources.DeletePanel, Resources.WarningTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
            {
                try
                {
                    await DeleteDevice(deviceIdentifier);
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                        this.failureLog.Write(string.Format("GUIClient.PanelExplorer.ConfirmAndDeleteDevice( {0} ) FAILED. Exception: {1}", (object)deviceIdentifier, (object)ex));
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Teardown order: release the lock, disconnect if the panel is online, remove the device
        /// through its plugin, then delete the database row. Next the tab is closed and the device
        /// unselected on all services. Finally the entry is dropped, the context closed and the
        /// list refilled.
        /// </summary>
        private async Task DeleteDevice(int deviceIdentifier)
        {
            new Dbg($"{deviceIdentifier}");
            SysPanelData data = this.panelList[deviceIdentifier];
            this.deviceLocker.ReleaseDevice(deviceIdentifier);
            if (data.IsOnline())
                await this.DisconnectDeviceAsync(deviceIdentifier, false);
            var context = this.contextFactory.Standard(deviceIdentifier, (Predicate<UdPermissionType>)(x => this.IsAuthorizedInDevice(deviceIdentifier, x)), this.authorizationManager.GetUserName());
            // The plugin removal needs a context built for this device, and that context is closed
            // only after the entry has left `panelList`.
            this.GetPlugin(deviceIdentifier).RemoveDevice(context);
            SysPanelData.RemoveDevice(this.appDbFactory, deviceIdentifier);
            this.ClosePanelTab(deviceIdentifier);
            await UnselectDeviceForAllServicesAsync(deviceIdentifier);
            this.panelList.Remove(deviceIdentifier);
            this.contextFactory.Close(context);
            this.panelsControl.FillPanelListControl((IDictionary<int, SysPanelData>)this.panelList.CloneMap());
        }

        /// <summary>
        /// Adds a panel to a site chosen in the customer and site view. It checks the licence and
        /// working-set limits, then opens the panel dialog with that site preset.
        /// </summary>
        private async void AddNewPanelSiteAsyncEvent(NameIdPair siteSelected)
        {
            if (LimitOfDevicesReached())
            { return; }


            if (this.panelList.Count >= MAX_SELECTED_PANELS)
            {
                string message = string.Format(string.Format(Resources.SetOfPanelLimit, (object)MAX_SELECTED_PANELS));
                if (MessageBox.Show((IWin32Window)this, message, Resources.WarningTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                    this.panelsBtn_Click((object)null, (EventArgs)null);
            }
            else
            {
                using (PanelForm addPanelDlg = new PanelForm(this.helpFile, this.applicationTypeId, this.customerSitePresenter, this.appDbFactory, this.contextFactory, this.plugins, this.appSession, this.failureLog, this.authorizationManager, this.environmentInfo, this.authorizationHelper, this.log, (ValidateConfigurationParameters)(obj => this.ValidateConfigurationParameters(obj)), !this.commandLineArgs.Enabled, siteSelected))
                {
                    addPanelDlg.CloseDeviceControl += new Action<int>(this.ClosePanelTab);
                    addPanelDlg.StartPosition = FormStartPosition.CenterParent;
                    await AddNewPanelFormAsync(addPanelDlg);
                }
            }
        }

        /// <summary>
        /// Compares the device count against the licensed maximum. For example, with a licence for
        /// 50 panels and 50 devices stored, it warns and returns true.
        /// </summary>
        private bool LimitOfDevicesReached()
        {
            if (this.appEnvironment.GetDevicesNumber() >= this.licenseLimits.NumOfPanelsInDB)
            {
                MessageBox.Show((IWin32Window)this, Resources.PanelNumbersLimitReached, Resources.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever the working set is full, whether the user chooses OK and opens
        /// panel selection or cancels.
        /// </summary>
        private bool LimitOfSelectedPanelsReached()
        {
            if (this.panelList.Count >= MAX_SELECTED_PANELS)
            {
                string message = string.Format(string.Format(Resources.SetOfPanelLimit, (object)MAX_SELECTED_PANELS));
                if (MessageBox.Show((IWin32Window)this, message, Resources.WarningTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                    this.panelsBtn_Click((object)null, (EventArgs)null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only when the dialog returns OK. By then the dialog has supplied a panel identifier
        /// and plugin type. On failure that device row is removed again, and on success the panel
        /// joins the working set as in the import path.
        /// </summary>
        private async Task AddNewPanelFormAsync(PanelForm addPanelDlg)
        {
            if (addPanelDlg.ShowDialog() == DialogResult.OK)
            {
                PluginData pluginData = addPanelDlg.GetPluginType;
                int panelIdentifier = addPanelDlg.PanelID.Value;

                // The site id is 0 when no site is selected.
                var siteId = addPanelDlg.GetSelectedSite?.Id ?? 0;
                // if plugin is "constrained", then preserve selected site for new device
                var siteConstrainedAssignment = addPanelDlg.GetSelectedSite != null ? CommonUserService.ForSite(this.applicationTypeId, this.appDbFactory, this.contextFactory, this.plugins, this.appSession, this.failureLog, this.authorizationManager, this.environmentInfo, this.log, siteId)	: null;
                // Building the site service needs a selected site. Once that service exists, the
                // plugin must provide a non-null common-users interface, otherwise an error is
                // shown and the method returns.
                if (siteConstrainedAssignment != null)
                {
                    if (!pluginData.TryResolve(out IUdCommonUsers commonUsers) || commonUsers == null)
                    {
                        MessageBox.Show((IWin32Window)this, Resources.CommonUsersSiteNotSupported, Resources.ErrorTitle);
                        return;
                    }
                }

                var context = this.contextFactory.Standard(panelIdentifier, (Predicate<UdPermissionType>)(x => this.IsAuthorizedInDevice(panelIdentifier, x)), this.authorizationManager.GetUserName());
                bool success;
                try
                {
                    // A failed site assignment is logged and shown but leaves `success` true, so
                    // the device still joins the working set. A throw from `CreateDevice` sets
                    // `success` to false.
                    success = pluginData.Resolve<IUdManager>().CreateDevice(context);
                    if (success && siteConstrainedAssignment != null)
                    {
                        try
                        {
                            siteConstrainedAssignment.AssignInstance(context, true, siteId);
                        }
                        catch (Exception ex)
                        {
                            if (this.failureLog.LogOn)
                                this.failureLog.Write($"GUIClient.PanelExplorer.AddNewPanelForm( {addPanelDlg} ) FAILED. Exception: {ex}");
                            MessageBox.Show(ex.Message);
                            this.log.Add(new LogEvent(8529920, this.log.DefaultComponent, UdLogSeverity.Failure, ex));
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                        this.failureLog.Write($"GUIClient.PanelExplorer.AddNewPanelForm( {addPanelDlg} ) FAILED. Exception: {ex}");
                    this.log.Add(new LogEvent(11939840, this.log.DefaultComponent, UdLogSeverity.Failure, ex));
                    success = false;
                }
                if (success)
                {

                    // This runs only when a site is selected but `ForSite` returned null. The site
                    // is then recorded as a plain panel-to-site assignment.
                    if (siteConstrainedAssignment == null && addPanelDlg.GetSelectedSite != null)
                        SiteData.AddPanelSiteAssigment(this.appDbFactory, panelIdentifier, addPanelDlg.GetSelectedSite.Id);
                    // As with import, a device that cannot be locked is not added to the working
                    // set.
                    if (!this.deviceLocker.LockDevice(this.appSession, EditLevel.Instance, panelIdentifier, this.authorizationManager.GetUserName(), Environment.MachineName))
                        return;
                    SysPanelData data = SysPanelData.GetPanelData(this.appDbFactory, this.plugins, panelIdentifier);
                    data.DeviceBinData = CreateDeviceBinData(data.PanelType, panelIdentifier);
                    try
                    {
                        // The new panel is added, shown selected, and registered on each defined
                        // service in sequence.
                        this.panelList.Add(panelIdentifier, data);
                        this.panelsControl.FillPanelListControl((IDictionary<int, SysPanelData>)this.panelList.CloneMap(), panelIdentifier);
                        // for plugins compatibility
                        data.RegistrationCounter = serviceManager.NumberOfDefinedServices;
                        foreach (ICommunicationServiceClientData services in serviceManager)
                        {
                            await SelectDeviceOnServiceAsync(panelIdentifier, AccessType.None, services);
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        if (this.failureLog.LogOn)
                            this.failureLog.Write($"GUIClient.PanelExplorer.AddNewPanelForm( {addPanelDlg} ) FAILED. Exception: {ex}");
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    // After an unsuccessful creation, the device row is removed and its context is
                    // closed.
                    SysPanelData.RemoveDevice(this.appDbFactory, panelIdentifier);
                    this.contextFactory.Close(context);
                }
            }
        }

        /// <summary>
        /// Uses the same checks as the template import, then opens the panel dialog with no preset
        /// site.
        /// </summary>
        private async void AddNewPanelAsyncEvent()
        {
            if (!this.authorizationManager.IsAuthorized(UdPermissionType.UD_DevAdd, true, new int?()))
                return;
            if (this.commandLineArgs.Enabled)
            {
                this.log.Add(new LogEvent(40140306, this.log.DefaultComponent, UdLogSeverity.Failure, Resources.cmdUnavailable));
                return;
            }

            if (LimitOfDevicesReached())
            { return; }

            if (this.panelList.Count >= MAX_SELECTED_PANELS)
            {
                string message = string.Format(string.Format(Resources.SetOfPanelLimit, (object)MAX_SELECTED_PANELS));
                if (MessageBox.Show((IWin32Window)this, message, Resources.WarningTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                    this.panelsBtn_Click((object)null, (EventArgs)null);
            }
            else
            {
                using (PanelForm addPanelDlg = new PanelForm(this.helpFile, this.applicationTypeId, this.customerSitePresenter, this.appDbFactory, this.contextFactory, this.plugins, this.appSession, this.failureLog, this.authorizationManager, this.environmentInfo, this.authorizationHelper, this.log, (ValidateConfigurationParameters)(obj => this.ValidateConfigurationParameters(obj)), !this.commandLineArgs.Enabled, (NameIdPair)null))
                {
                    addPanelDlg.CloseDeviceControl += new Action<int>(this.ClosePanelTab);
                    addPanelDlg.StartPosition = FormStartPosition.CenterParent;
                    await AddNewPanelFormAsync(addPanelDlg);
                }
            }
        }

        /// <summary>
        /// Returns the first tab whose `Tag` holds this id, or null when there is none.
        /// `int.Equals(object)` is true only for a boxed `int` of the same value, so tabs with
        /// other tags never match.
        /// </summary>
        private TabPage FindPanelTabPage(int panelId)
        {
            foreach (TabPage tabPage in this.tabControl1.TabPages)
            {
                if (panelId.Equals(tabPage.Tag))
                    return tabPage;
            }
            return (TabPage)null;
        }

        /// <summary>
        /// Returns an empty string for an id that is not in the working set. Otherwise it returns
        /// the panel's name.
        /// </summary>
        private string FindPanelDescription(int panelId)
        {
            SysPanelData panelData = this.panelList[panelId];
            if (panelData == null)
                return string.Empty;
            return panelData.Name;
        }

        /// <summary>
        /// Shows either the plugin's GUI view or the panel's progress control in the panel's tab.
        /// The tab is created and tagged with the id when missing. Its contents are replaced by the
        /// chosen control, which is selected, docked to fill and brought to the front, and the tool
        /// strip is updated.
        /// </summary>
        private void ActivatePanelControl(int panelId, bool manual)
        {
            SysPanelData panelData = this.panelList[panelId];
            DeviceBin deviceBinData = panelData.DeviceBinData;
            Control actionGui = (Control)panelData.PluginData.Resolve<IUdGuiProvider>().GetView(deviceBinData.UdDevice, UdGuiType.Gui);
            // `&&` binds tighter than `||`. An active progress display always wins, while a
            // working panel shows progress only when the activation is not manual. For example,
            // with `manual` true, a working panel and inactive progress, the GUI view is shown.
            if (panelData.Progress.Active || panelData.IsWorking() && !manual)
                actionGui = (Control)panelData.Progress;
            if (actionGui != null)
            {
                TabPage tabPage = this.FindPanelTabPage(panelId);
                if (tabPage == null)
                {
                    tabPage = new TabPage(this.FindPanelDescription(panelId))
                    {
                        Tag = (object)panelId
                    };
                    this.tabControl1.TabPages.Add(tabPage);
                }
                tabPage.Controls.Clear();
                tabPage.Controls.Add((Control)actionGui);
                this.tabControl1.SelectedTab = tabPage;
                actionGui.Dock = DockStyle.Fill;
                actionGui.BringToFront();
                this.UpdatePanelToolStrip(panelId);
            }
            else
            {
                // When there is no control to show, the first control of an existing tab is
                // disabled. If there is no tab, or the tab is empty, nothing is done.
                TabPage tabPage = this.FindPanelTabPage(panelId);
                if (tabPage == null || tabPage.Controls.Count <= 0)
                    return;
                tabPage.Controls[0].Enabled = false;
            }
        }
    }
}
