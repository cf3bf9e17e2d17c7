/*
 * Handles this form's side of the communication service. It requests device connection reports,
 * sends OH callback requests and moves on to the next OH entry after a failed one, and disconnects
 * devices either with a UI completion step or as fire and forget. It also registers and
 * unregisters the client session and, once registration is done, locks and loads the selected
 * panels and announces each panel to every defined service. The methods share panelList,
 * appSession.SessionIdentifier, failureLog, log and commandLineArgs. Network calls run on
 * thread-pool work items or after ConfigureAwait(false), and their UI effects go back through
 * InvokeIfRequired. Each panel's RegistrationCounter counts service answers down so that per-panel
 * completion runs once, after the last service has replied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using GUIClient.Api;
using GUIClient.Extensions;
using ServicesManager;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Data;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using UdIF = UdPluginApi.Framework;

namespace GUIClient
{
    internal partial class PanelExplorer : Form, ICommunicationServiceCallback, IPanelExplorer, ISmartMessageReader
    {
        #region Communication Service

        /// <summary>
        /// Works only for a panel already in panelList; for an unlisted panel nothing is requested
        /// and no state changes. The service is resolved first, then the plain-text DeviceConection
        /// report request runs on a pool thread, so this method returns as soon as the work is
        /// queued. Failures inside the worker are logged and shown through InvokeIfRequired. The
        /// outer handlers below cover failures while the service is being resolved, before any work
        /// is queued.
        /// </summary>
        private async Task DeviceConnectionsReportAsync(int deviceIdentifier)
        {
            try
            {
                var panelData = panelList[deviceIdentifier];
                if (panelData != null)
                {
                    ICommunicationService cs = await GetCommunicationServiceAsync(deviceIdentifier).ConfigureAwait(false);
                    // The lambda is async, so the pool thread runs it only up to its first await.
                    // Exceptions raised after that point can reach only the lambda's own try,
                    // which is why it carries its own full set of catch blocks.
                    _ = ThreadPool.QueueUserWorkItem(async _ =>
                    {
                        try
                        {
                            await cs.RequestReportAsync(appSession.SessionIdentifier, deviceIdentifier, DocumentType.DeviceConection, ContentType.PlainText).ConfigureAwait(false);
                        }
                        catch (AggregateException ae)
                        {
                            // Flattening unwraps nested aggregates, so the first real inner
                            // exception decides between the service-not-found message and the
                            // generic exception box.
                            var flattened = ae.Flatten();
                            var exception = flattened.InnerException ?? flattened.InnerExceptions.FirstOrDefault();
                            if (exception is CommunicationException communicationException)
                            {
                                if (failureLog.LogOn)
                                {
                                    failureLog.Write(
                                        string
                                            .Format(
                                                "GUIClient.PanelExplorer.DeviceConnectionsReport( {0} ) FAILED. CommunicationException: {1}",
                                                deviceIdentifier,
                                                communicationException));
                                }

                                // This code runs on a pool thread, so the message box is routed
                                // through InvokeIfRequired to reach the form.
                                this.InvokeIfRequired(() => MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error));
                            }
                            else
                            {
                                if (failureLog.LogOn)
                                {
                                    failureLog.Write(string.Format("GUIClient.PanelExplorer.DeviceConnectionsReport( {0} ) FAILED. Exception: {1}", deviceIdentifier, exception));
                                }

                                this.InvokeIfRequired(() => ExceptionMessageBox(exception));
                            }
                        }
                        catch (CommunicationException cex)
                        {
                            if (failureLog.LogOn)
                            {
                                failureLog.Write(string.Format("GUIClient.PanelExplorer.CompleteDeviceConnectionsReport() FAILED. CommunicationException: {0}", cex));
                            }

                            this.InvokeIfRequired(() => MessageBox.Show(this, cex.Message, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error));
                        }
                        catch (Exception uex)
                        {
                            if (failureLog.LogOn)
                            {
                                failureLog.Write(string.Format("GUIClient.PanelExplorer.CompleteDeviceConnectionsReport() FAILED. Exception: {0}", uex));
                            }

                            this.InvokeIfRequired(() => ExceptionMessageBox(uex));
                        }
                        finally
                        {
                            // Runs on success and on every failure, so a finished report request
                            // always returns the panel to UdAsyncState.None.
                            panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.None);
                        }
                    });
                    // Marks the listed panel busy after the request is queued; the worker's
                    // finally clears the state again through panelList.
                    panelData.AsyncState = UdAsyncState.InProgress;
                }
            }
            catch (AggregateException ae)
            {
                // Uses the same unwrapping as the worker, applied here to failures from the lookup
                // or from GetCommunicationServiceAsync.
                var flattened = ae.Flatten();
                var exception = flattened.InnerException ?? flattened.InnerExceptions.FirstOrDefault();
                if (exception is CommunicationException communicationException)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(
                            string
                                .Format(
                                    "GUIClient.PanelExplorer.DeviceConnectionsReport( {0} ) FAILED. CommunicationException: {1}",
                                    deviceIdentifier,
                                    communicationException));
                    }

                    _ = MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.DeviceConnectionsReport( {0} ) FAILED. Exception: {1}", deviceIdentifier, exception));
                    }

                    ExceptionMessageBox(exception);
                }
            }
            catch (CommunicationException cex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.DeviceConnectionsReport( {0} ) FAILED. CommunicationException: {1}", deviceIdentifier, cex));
                }

                _ = MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception uex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.DeviceConnectionsReport( {0} ) FAILED. Exception: {1}", deviceIdentifier, uex));
                }

                ExceptionMessageBox(uex);
            }
        }

        /// <summary>
        /// Sends OH_CALLBACK_REQUEST for the device and turns the returned state into a resource
        /// message and a log severity. Setup states such as NoOHDefined or NoDeviceHeartBeat give
        /// Warning. OHCallbackNotsupported, UndefinedError and CommandNotRecognized give Error, and
        /// RequestSucceeded keeps Info. Any state other than success leads to the next OH entry
        /// being tried or to the device's OH session being dropped.
        /// </summary>
        private async Task OHRequestAsync(int deviceIdentifier, ICommunicationService service, bool useDefault, Uri connectionString)
        {
            try
            {
                var ohRequestResult = await service.OHRequestAsync(appSession.SessionIdentifier, deviceIdentifier, OH_CALLBACK_REQUEST);

                // If the returned state matches none of the cases, msgInfo stays null and the
                // severity stays Info; the log event is still added below.
                string msgInfo = null;
                UdPluginApi.UdLogSeverity logSeverity = UdPluginApi.UdLogSeverity.Info;
                switch (ohRequestResult.OHRequestState)
                {
                    case OHRequestStatus.NoOHDefined:
                        msgInfo = Properties.Resources.NoOHDefined;
                        logSeverity = UdPluginApi.UdLogSeverity.Warning;
                        break;
                    case OHRequestStatus.NoCSDefined:
                        msgInfo = Properties.Resources.NoCSDefined;
                        logSeverity = UdPluginApi.UdLogSeverity.Warning;
                        break;
                    case OHRequestStatus.OHNotResponding:
                        msgInfo = Properties.Resources.OHNotResponding;
                        logSeverity = UdPluginApi.UdLogSeverity.Warning;
                        break;
                    case OHRequestStatus.NoDeviceHeartBeat:
                        msgInfo = Properties.Resources.NoDeviceHeartBeat;
                        logSeverity = UdPluginApi.UdLogSeverity.Warning;
                        break;
                    case OHRequestStatus.NoDeviceAvaialble:
                        msgInfo = Properties.Resources.NoDeviceAvaialble;
                        logSeverity = UdPluginApi.UdLogSeverity.Warning;
                        break;
                    case OHRequestStatus.RequestSucceeded:
                        msgInfo = Properties.Resources.RequestSucceeded;
                        break;
                    case OHRequestStatus.OHCallbackNotsupported:
                        msgInfo = Properties.Resources.OHCallbackNotsupported;
                        logSeverity = UdPluginApi.UdLogSeverity.Error;
                        break;
                    case OHRequestStatus.UndefinedError:
                        msgInfo = Properties.Resources.UndefinedError;
                        logSeverity = UdPluginApi.UdLogSeverity.Error;
                        break;
                    case OHRequestStatus.CommandNotRecognized:
                        msgInfo = Properties.Resources.CommandNotRecognized;
                        logSeverity = UdPluginApi.UdLogSeverity.Error;
                        break;
                }

                // For example, OHNotResponding with MoveToNext true starts DeviceConnectAsync
                // again, with the same useDefault and connectionString and false for the third
                // flag. When MoveToNext returns false, the session is removed and no further
                // attempt is made from here.
                if (ohRequestResult.OHRequestState != OHRequestStatus.RequestSucceeded)
                {
                    if (oHServices.MoveToNext(deviceIdentifier))
                    {
                        _ = await DeviceConnectAsync(deviceIdentifier, useDefault, false, connectionString);
                    }
                    else
                    {
                        oHServices.RemoveSession(deviceIdentifier);
                    }
                }
                else
                {
                    // On success the OH session for the device is removed at once, because nothing
                    // is left to try.
                    oHServices.RemoveSession(deviceIdentifier);
                }

                // Logged only after the retry or cleanup is done, so an awaited reconnect attempt
                // finishes before this event is written.
                log.Add(new LogEvent(983149, Program.ApplicationPlugin, logSeverity, msgInfo));
            }
            catch (AggregateException ae)
            {
                var flattened = ae.Flatten();
                var exception = flattened.InnerException ?? flattened.InnerExceptions.FirstOrDefault();
                if (exception is CommunicationException communicationException)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.OHRequestAsync( {0}, {1}, {2}, {3} ) FAILED. CommunicationException: {4}", deviceIdentifier, service, useDefault, connectionString, communicationException));
                    }

                    _ = MessageBox.Show(this, communicationException.Message, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.OHRequestAsync( {0}, {1}, {2}, {3} ) FAILED. Exception: {4}", deviceIdentifier, service, useDefault, connectionString, exception));
                    }

                    ExceptionMessageBox(exception);
                }
            }
            catch (CommunicationException cex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.OHRequestAsync( {0}, {1}, {2}, {3} ) FAILED. CommunicationException: {4}", deviceIdentifier, service, useDefault, connectionString, cex));
                }

                _ = MessageBox.Show(this, cex.Message, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception uex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.OHRequestAsync( {0}, {1}, {2}, {3} ) FAILED. Exception: {4}", deviceIdentifier, service, useDefault, connectionString, uex));
                }

                ExceptionMessageBox(uex);
            }
            finally
            {
                // Clears the panel's busy state on every path, including after an awaited
                // reconnect attempt.
                panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.None);
            }
        }

        /// <summary>
        /// An async void entry point for callers that cannot await. It writes a ZalvaRel.Dbg trace
        /// of both arguments and then awaits DisconnectDeviceAsync, which catches all of its own
        /// exceptions.
        /// </summary>
        private async void DisconnectDeviceAsyncEvent(int deviceIdentifier, bool asyncCallback)
        {
            _ = new ZalvaRel.Dbg($"{deviceIdentifier}, {asyncCallback}");
            await DisconnectDeviceAsync(deviceIdentifier, asyncCallback);
        }

        /// <summary>
        /// Reads the panel fresh through SysPanelData.GetPanelData rather than from panelList. An
        /// active panel is refused and its ConnectionActivator is cleared. Otherwise the service
        /// disconnect runs on a pool thread. With asyncCallback true, the panel stays InProgress
        /// until a UI-side completion resets the service and command state. With asyncCallback
        /// false, the disconnect is fire and forget and only failures are logged.
        /// </summary>
        private async Task DisconnectDeviceAsync(int deviceIdentifier, bool asyncCallback)
        {
            try
            {
                var panelData = SysPanelData.GetPanelData(appDbFactory, plugins, deviceIdentifier);
                // The early return means an active panel never reaches the service disconnect call
                // below.
                if (panelData != null && panelData.IsActive)
                {
                    // This is uncommon case, communication service has problem with disconnect.
                    // Reset connection activator
                    panelData.ConnectionActivator = null;

                    // The error box is shown after the activator reset, and the panel's async
                    // state is left as it was.
                    _ = MessageBox.Show(this, Properties.Resources.CannotDisconnect, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var cs = await GetCommunicationServiceAsync(deviceIdentifier);
                if (asyncCallback)
                {
                    _ = ThreadPool.QueueUserWorkItem(async _ =>
                    {
                        try
                        {
                            // ConfigureAwait(false) lets the continuation run on a pool thread, so
                            // the follow-up work is sent to the form through InvokeIfRequired.
                            await cs.DisconnectAsync(appSession.SessionIdentifier, deviceIdentifier).ConfigureAwait(false);

                            // Support for asynchronous completion of operations
                            this.InvokeIfRequired(async () =>
                                {
                                    try
                                    {
                                        // Runs only after DisconnectAsync returned without
                                        // throwing. A failed disconnect skips this whole block and
                                        // is only written to the failure log by the catch below.
                                        _ = await SetCommunicationService(deviceIdentifier, 0);
                                        ShowCommand(deviceIdentifier, 0);
                                    }
                                    catch (CommunicationException cex)
                                    {
                                        if (failureLog.LogOn)
                                        {
                                            failureLog.Write(string.Format("GUIClient.PanelExplorer.CompleteDisconnect() FAILED. CommunicationException: {0}", cex));
                                        }

                                        _ = MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    catch (Exception uex)
                                    {
                                        if (failureLog.LogOn)
                                        {
                                            failureLog.Write(string.Format("GUIClient.PanelExplorer.CompleteDisconnect() FAILED. Exception: {0}", uex));
                                        }

                                        ExceptionMessageBox(uex);
                                    }
                                    finally
                                    {
                                        // panelData is the copy read from the database before the
                                        // disconnect. The toolstrip is refreshed from the
                                        // panelList entry when one exists and falls back to that
                                        // copy otherwise.
                                        if (panelData != null)
                                        {
                                            panelData.AsyncState = UdAsyncState.None;
                                            panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.None);
                                            var updatedData = panelList[deviceIdentifier] ?? panelData;
                                            UpdateToolStripState(updatedData);
                                        }
                                    }
                                }
                            );
                        }
                        catch (Exception dsex)
                        {
                            // A failure of DisconnectAsync itself produces only a failure-log
                            // line; no message box is shown to the user.
                            if (failureLog.LogOn)
                            {
                                failureLog.Write(string.Format("GUIClient.PanelExplorer.DisconnectServiceAsync 1 ERROR {0}", dsex));
                            }
                        }
                    });

                    // Marks the panel busy once the work is queued; the finally of the UI
                    // completion above sets it back to None.
                    panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.InProgress);
                }
                else
                {
                    // Fire and forget
                    _ = ThreadPool.QueueUserWorkItem(async _ =>
                    {
                        try
                        {
                            // Nothing follows this call, and the panel's async state is never
                            // changed on the fire-and-forget path.
                            await cs.DisconnectAsync(appSession.SessionIdentifier, deviceIdentifier);
                        }
                        catch (Exception dsex)
                        {
                            // For a non-aggregate exception the cast gives null, so dsex itself is
                            // logged. For an aggregate, the first inner exception of the flattened
                            // form is logged.
                            var ae = dsex as AggregateException;
                            var flattened = ae?.Flatten();
                            var exception = flattened != null ? flattened.InnerException ?? flattened.InnerExceptions.FirstOrDefault() : dsex;
                            if (failureLog.LogOn)
                            {
                                failureLog.Write(string.Format("GUIClient.PanelExplorer.DisconnectDevice( {0}, {1} ) fire and foget FAILED. ERROR {2}", deviceIdentifier, asyncCallback, exception));
                            }
                        }
                    }, null);
                }
            }
            catch (AggregateException ae)
            {
                var flattened = ae.Flatten();
                var exception = flattened.InnerException ?? flattened.InnerExceptions.FirstOrDefault();
                if (exception is CommunicationException communicationException)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.DisconnectDevice( {0}, {1} ) FAILED. CommunicationException: {2}", deviceIdentifier, asyncCallback, communicationException));
                    }

                    _ = MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.DisconnectDevice( {0}, {1} ) FAILED. Exception: {2}", deviceIdentifier, asyncCallback, exception));
                    }

                    ExceptionMessageBox(exception);
                }
            }
            catch (CommunicationException communicationException)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.DisconnectDevice( {0}, {1} ) FAILED. CommunicationException: {2}", deviceIdentifier, asyncCallback, communicationException));
                }

                _ = MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception uex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.DisconnectDevice( {0}, {1} ) FAILED. Exception: {2}", deviceIdentifier, asyncCallback, uex));
                }

                ExceptionMessageBox(uex);
            }
        }

        /// <summary>
        /// Prefers the in-memory panelList entry and loads from the database only when the indexer
        /// returns null for that identifier.
        /// </summary>
        private SysPanelData GetPanelData(int deviceIdentifier) => panelList[deviceIdentifier] ?? SysPanelData.GetPanelData(appDbFactory, plugins, deviceIdentifier);

        /// <summary>
        /// Registers the session as ConfiguratorActive, passing the connection string and
        /// appEnvironment.DatabaseUID. The method returns a message only when the service answers
        /// with a FaultException, either directly or inside an AggregateException. It returns null
        /// on success and on every other failure, so null does not prove that registration
        /// happened.
        /// </summary>
        private async Task<string> ClientRegisterAsync(ICommunicationServiceClientData service, string connectionString)
        {
            try
            {
                await service.ClientRegisterAsync(appSession.SessionIdentifier, ClientType.ConfiguratorActive, connectionString, appEnvironment.DatabaseUID);

                // Logs the Info event with the endpoint's display name rather than its full
                // address.
                log.Add(new LogEvent(983147, Program.ApplicationPlugin, UdPluginApi.UdLogSeverity.Info, string.Format(Properties.Resources.ConnectedToServiceInfo, ServiceEndpointDisplayName(service.Address))));
            }
            catch (AggregateException ae)
            {
                var flattened = ae.Flatten();
                var exception = flattened.InnerException ?? flattened.InnerExceptions.FirstOrDefault();
                if (exception is FaultException faultError)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.ClientRegister() FAILED. FaultException: {0}", faultError));
                    }

                    log.Add(new LogEvent(983146, Program.ApplicationPlugin, UdPluginApi.UdLogSeverity.Error, ServiceEndpointDisplayName(service.Address) + ": " + faultError.Message));

                    return faultError.Message;
                }
                else
                {
                    // A non-fault inner exception goes only to the failure log. Execution then
                    // falls through to return null with no event-log entry, unlike the catch-all
                    // below, which adds a Warning.
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.CompleteClient() FAILED. Exception: {0}", exception));
                    }
                }
            }
            catch (FaultException faultError)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.ClientRegister() FAILED. FaultException: {0}", faultError));
                }

                log.Add(new LogEvent(983146, Program.ApplicationPlugin, UdPluginApi.UdLogSeverity.Error, ServiceEndpointDisplayName(service.Address) + ": " + faultError.Message));

                return faultError.Message;
            }
            catch (Exception uex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.ClientRegister( {0} ) FAILED. Exception: {1}", service, uex));
                }

                // Other failures are reported as a connection problem with severity Warning, and
                // the method still returns null.
                log.Add(new LogEvent(983148, Program.ApplicationPlugin, UdPluginApi.UdLogSeverity.Warning, string.Format(Properties.Resources.ServiceConnectionProblem, ServiceEndpointDisplayName(service.Address))));
            }

            return null;
        }

        internal string ServiceEndpointDisplayName(Uri uri)
        {
            return uri.GetComponents(UriComponents.SchemeAndServer | UriComponents.UserInfo | UriComponents.Port | UriComponents.Fragment, UriFormat.Unescaped);
        }

        /// <summary>
        /// All work runs on the form through InvokeIfRequired. A non-null errorMsg is fatal: the
        /// service is flagged as in fault, the connecting indicator closes, an "OFC" status file is
        /// written when command-line mode names a panel and any mode is set, the error is shown and
        /// the form closes. Otherwise the selected panels are loaded, locked and added, and each
        /// panel in panelList is then announced to every service in serviceManager. Finally the
        /// progress timer and the initial filter start.
        /// </summary>
        private void CompleteAllClientRegister(string errorMsg)
        {
            this.InvokeIfRequired(async () =>
            {
                try
                {
                    if (errorMsg != null)
                    {
                        commServiceInFault = true;
                        CloseConnectingToService();
                        if (commandLineArgs.Enabled)
                        {
                            var panelId = commandLineArgs.GetPanelId(appDbFactory);

                            if (panelId.HasValue && commandLineArgs.AnyMode)
                            {
                                statusFileMaker.MakeStatusFile("OFC", errorMsg);
                            }
                        }

                        _ = MessageBox.Show(errorMsg, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Close();
                        return;
                    }

                    if (selectedPanelList != null)
                    {
                        foreach (var panelId in selectedPanelList)
                        {
                            // Panels that cannot be loaded from the database are skipped without
                            // any message.
                            var panelData = SysPanelData.GetPanelData(appDbFactory, plugins, panelId);
                            if (panelData != null)
                            {
                                // Locking is attempted for interactive runs and for command-line
                                // runs in PanelLockMode; other command-line modes add the panel
                                // without a lock.
                                if (!commandLineArgs.Enabled ||
                                     commandLineArgs.PanelLockMode)
                                {
                                    _ = authorizationManager.GetUserName();

                                    // When the lock fails, the message carries the panel name and,
                                    // when known, the operator holding the lock, for example
                                    // "<PanelLocked text>: operatorName".
                                    if (!deviceLocker.LockDevice(appSession, EditLevel.LockObject, panelId, authorizationManager.GetUserName(), Environment.MachineName))
                                    {
                                        var message = string.Format(Properties.Resources.PanelLocked, panelData.Name);
                                        var operatorName = deviceLocker.GetOperatorName(panelId);
                                        if (!string.IsNullOrEmpty(operatorName))
                                        {
                                            message = $"{message}: {operatorName}";
                                        }

                                        // An "OFC" status file is written only when the locked
                                        // panel is the one named on the command line and a
                                        // command-line mode is active.
                                        if (commandLineArgs.Enabled && commandLineArgs.AnyMode && panelData.Id.HasValue && panelData.Id == commandLineArgs.GetPanelId(appDbFactory))
                                        {
                                            statusFileMaker.MakeStatusFile("OFC", message);
                                        }

                                        log.Add(new LogEvent(983145, Program.ApplicationPlugin, UdPluginApi.UdLogSeverity.Error, message));
                                        // A locked panel is not added to panelList, so it gets no
                                        // DeviceBinData and no service selection below.
                                        continue;
                                    }
                                }

                                panelList.Add(panelId, panelData);

                                // For the command-line panel, offline mode writes "ONC" and
                                // read-only mode writes "OCR". Other modes write no status file
                                // here.
                                if (commandLineArgs.Enabled && panelId == commandLineArgs.GetPanelId(appDbFactory))
                                {
                                    if (commandLineArgs.OfflineMode)
                                    {
                                        statusFileMaker.MakeStatusFile("ONC", null);
                                    }
                                    else if (commandLineArgs.ReadOnlyMode)
                                    {
                                        statusFileMaker.MakeStatusFile("OCR", null);
                                    }
                                }
                            }
                        }
                    }

                    foreach (KeyValuePair<int, SysPanelData> entry in panelList.CloneMap())
                    {
                        int panelId = entry.Key;
                        SysPanelData panelData = entry.Value;
                        panelData.DeviceBinData = CreateDeviceBinData(panelData.PanelType, panelId);
                        // The counter is set to the number of defined services before any
                        // selection is sent, so each SelectDeviceOnServiceAsync decrement counts
                        // toward zero. With 3 services it goes 3 to 2 to 1 to 0, and only the
                        // third reply triggers completion.
                        panelData.RegistrationCounter = serviceManager.NumberOfDefinedServices;
                        foreach (var service in serviceManager)
                        {
                            // Services are awaited one after another for each panel, and panels
                            // are handled one after another.
                            await SelectDeviceOnServiceAsync(panelId, DeviceAccessType, service);
                        }
                    }

                    if (!string.IsNullOrEmpty(commandLineArgs.PanelCode) && waitMode.Value)
                    {
                        // Only one board
                        foreach (var service in serviceManager)
                        {
                            // Identifier 0 is selected only when a panel code was given and wait
                            // mode is on. If panelList has no entry for 0,
                            // SelectDeviceOnServiceAsync skips its counter and no completion runs
                            // for it.
                            await SelectDeviceOnServiceAsync(0, DeviceAccessType, service);
                        }
                    }

                    // Started only after every selection call above has been awaited.
                    panelProgressTimer.Enabled = true;

                    // Procedures for solving the initial filter and the initial sorting of the device list
                    DoFilter(panelsControl.FilterText);

                    // displayChannelFault is set only on this successful path; every failure path
                    // leaves it unchanged.
                    displayChannelFault = true;
                    CloseConnectingToService();
                }
                catch (FaultException<ErrorHandling> fex)
                {
                    // Catch exceptions sent from service
                    CloseConnectingToService();
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.CompleteAllClientRegister( {0} ) FAILED. FaultException: {1}", errorMsg, fex));
                    }

                    MessageBox.Show(this, Properties.Resources.ServiceError + Environment.NewLine + fex.Detail.Reason + Environment.NewLine, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // A fault sent by the service ends the application thread after showing
                    // fex.Detail.Reason. The other two handlers keep the form open.
                    Application.ExitThread();
                }
                catch (CommunicationException cex)
                {
                    // Called as an event handler with this form as the sender, in place of
                    // CloseConnectingToService.
                    CancelConnectingToService(this, new EventArgs());
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.CompleteAllClientRegister( {0} ) FAILED. CommunicationException: {1}", errorMsg, cex));
                    }

                    _ = MessageBox.Show(this, Properties.Resources.CommunicationError + Environment.NewLine + cex.Message + Environment.NewLine + Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception uex)
                {
                    CloseConnectingToService();
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.CompleteAllClientRegister( {0} ) FAILED. Exception: {1}", errorMsg, uex));
                    }

                    ExceptionMessageBox(uex);
                }
            });
        }

        /// <summary>
        /// Any failure goes only to the failure log and is never rethrown, so the caller never sees
        /// an exception from this method.
        /// </summary>
        private async Task ClientUnregisterAsync(ICommunicationService connection)
        {
            try
            {
                await connection.ClientUnregisterAsync(appSession.SessionIdentifier);
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.ClientUnregister( {0} ) FAILED. Exception: {1}", connection, ex));
                }
            }
        }

        /// <summary>
        /// Tells one service that the device was selected with the given access type. In wait mode
        /// the command-line PanelCode is passed as the only extra argument; otherwise null is
        /// passed. Every outcome decrements the panel's RegistrationCounter atomically once. The
        /// call whose decrement reaches zero runs DeviceSelectedCompleteForAllServices from the
        /// finally block.
        /// </summary>
        private async Task SelectDeviceOnServiceAsync(int deviceIdentifier, AccessType accessType, ICommunicationService service)
        {
            var panelData = panelList[deviceIdentifier];
            int counter = 0;
            try
            {
                // The panel stays InProgress until DeviceSelectedCompleteForAllServices sets the
                // listed entry back to None.
                panelList.UpdateAsyncState(deviceIdentifier, UdAsyncState.InProgress);
                await service
                    .DeviceSelectedAsync(
                        appSession.SessionIdentifier, deviceIdentifier, accessType, waitMode.Value ? new object[] { commandLineArgs.PanelCode } : null)
                    .ConfigureAwait(false);

                if (panelData != null)
                {
                    counter = Interlocked.Decrement(ref panelData.RegistrationCounter);
                }
            }
            catch (AggregateException ae)
            {
                var flattened = ae.Flatten();
                var exception = flattened.InnerException ?? flattened.InnerExceptions.FirstOrDefault();
                if (panelData != null)
                {
                    counter = Interlocked.Decrement(ref panelData.RegistrationCounter);
                }

                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.SelectDeviceOnServiceComplete() FAILED. Exception: {0}", exception));
                }

                // An aggregate failure is logged as an Info event carrying the exception and still
                // counts toward completion.
                log.Add(new LogEvent(983144, Program.ApplicationPlugin, UdPluginApi.UdLogSeverity.Info, exception));
            }
            catch (Exception)
            {
                // Starting at 1 keeps the finally from treating this path as complete unless a
                // real decrement reaches zero.
                counter = 1;
                if (panelData != null)
                {
                    counter = Interlocked.Decrement(ref panelData.RegistrationCounter);
                }
            }
            finally
            {
                // With RegistrationCounter at 2, the first reply leaves 1 and does nothing; the
                // second leaves 0 and runs completion, even if one of the two calls failed.
                if (panelData != null && counter == 0)
                {
                    DeviceSelectedCompleteForAllServices(panelData);
                }
            }
        }

        /// <summary>
        /// Runs on the form once every service has answered for a panel, and needs sysPanelData.Id
        /// to have a value. It clears the busy state and refreshes the toolstrip for the listed
        /// panel. In command-line modes other than read-only, it logs the initial-create event and
        /// queues a backup. In online mode it connects the command-line panel automatically.
        /// </summary>
        private void DeviceSelectedCompleteForAllServices(SysPanelData sysPanelData)
        {
            this.InvokeIfRequired(async () =>
                {
                    // Looks the panel up again in panelList, so the state is applied to the listed
                    // entry even if it differs from the object passed in.
                    var panelData = panelList[sysPanelData.Id.Value];
                    if (panelData != null)
                    {
                        panelData.AsyncState = UdAsyncState.None;
                        UpdateToolStripState(panelData);
                    }

                    if (commandLineArgs.Enabled && !commandLineArgs.ReadOnlyMode)
                    {
                        log.Add(new LogEvent(983143, Program.ApplicationPlugin, UdPluginApi.UdLogSeverity.Info, Properties.Resources.RPInitialCreate)
                        {
                            ObjectIndex = sysPanelData.Id.Value,
                            ObjectName = sysPanelData.Name
                        });

                        var argsPanelId = commandLineArgs.GetPanelId(appDbFactory);
                        if (argsPanelId != null)
                        {
                            var panelCode = ReadPanelCode(argsPanelId.Value);
                            // The backup runs on a pool thread for the command-line panel
                            // identifier, not for sysPanelData. Its label uses the code read from
                            // the panel and falls back to commandLineArgs.PanelCode when that code
                            // is empty.
                            _ = ThreadPool.QueueUserWorkItem(_ => BackupDevice(argsPanelId.Value, string.Format(Properties.Resources.InitialBackup, string.IsNullOrEmpty(panelCode) ? commandLineArgs.PanelCode : panelCode), UdRestoreType.None));
                        }
                    }

                    if (commandLineArgs.OnlineMode && sysPanelData != null)
                    {
                        var panelId = commandLineArgs.GetPanelId(appDbFactory);
                        if (panelId != null)
                        {
                            // The connection is made only when this panel is the command-line
                            // panel and ClientConnections holds at least one stored URI for it.
                            if (panelId.Value == sysPanelData.Id.Value && GUIClient.Connections.Client.ClientConnections.GetAllUri(appDbFactory, panelId.Value).Count > 0)
                            {
                                // Passes true and false in the positions where OHRequestAsync
                                // passes useDefault and its third flag, and gives no connection
                                // string.
                                _ = await DeviceConnectAsync(panelId.Value, true, false);
                            }
                        }
                    }
                }
            );
        }

        #endregion
    }
}
