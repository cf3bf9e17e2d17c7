/*
 * Connects the PanelExplorer form to the communication service in both directions. Handlers for
 * plugin device events (flag requests, reconnect, operations, reports, commands, cancel and the
 * reset code) each get an ICommunicationService for the device through
 * GetCommunicationServiceAsync and call it with the session identifier from appSession. Failures
 * are written to failureLog when logging is on, and for most handlers are shown in a message box
 * unless commServiceInFault is set. Incoming ICommunicationServiceCallback calls go through
 * InvokeIfRequired to form methods that update views, progress, connection state, time and saved
 * report files. The IPanelExplorer members route device commands into CallDeviceCommandAsync, and
 * the ISmartMessageReader member passes a notification engine to a menu button through a
 * wait-and-pulse handshake with synchronizationContext.
 */
using ConfigurationConfig.Api;
using GUIClient.Api;
using GUIClient.Controls;
using GUIClient.Forms;
using GUIClient.Properties;
using ServicesManager;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace GUIClient
{
    /// <summary>
    /// Implements the form that will host the services.
    /// It will enumerate all available connections from the config
    /// app and will create interfaces between it and the sub modules.
    /// </summary>
    internal partial class PanelExplorer : Form, ICommunicationServiceCallback, IPanelExplorer, ISmartMessageReader
    {
        /// <summary>
        /// Backing store for the explicit IPanelExplorer.DeviceArrived event, so subscriptions made
        /// through the interface land in this field.
        /// </summary>
        private event EventHandler<DeviceArrivedEventArgs> DeviceArrived;

        /// <summary>
        /// Asks the device's communication service to send the device flags for this session. The
        /// handler is async void, so it must catch every exception itself: one that escaped would
        /// be raised on the captured synchronization context instead of reaching the event source.
        /// The general Exception catch has to stay last, after the two more specific ones.
        /// </summary>
        private async void OnSelectedDeviceFlagsChangedAsync(object sender, UdPluginApi.Events.EventUdDeviceFlagsChangedParameters args)
        {
            try
            {
                await (await GetCommunicationServiceAsync(args.DeviceIdentifier)).RequestDeviceFlagsAsync(appSession.SessionIdentifier, args.DeviceIdentifier, args.DeviceType);
            }
            // Handling AggregateException preemptively since we believe it will only ever contain a
            // a single exception, and a CommunicationException is the most likely candidate.  Although
            // the inner exception may be an AggregateException?
            catch (AggregateException exception)
            {
                // Flatten merges nested AggregateExceptions into one level, so the type test below
                // sees a real exception rather than another wrapper.
                var aggregated = exception.Flatten();
                // InnerException is the first inner exception; FirstOrDefault on the flattened
                // list is the fallback.
                var inner = aggregated.InnerException ?? aggregated.InnerExceptions.FirstOrDefault();

                if (inner is CommunicationException sce)
                {
                    // While commServiceInFault is set, the failure is dropped with neither a log
                    // entry nor a dialog, so repeated failures during that time raise no boxes.
                    if (commServiceInFault == false)
                    {
                        if (failureLog.LogOn)
                            failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnSelectedDeviceFlagsChanged( {sender}, {args} ) FAILED. {nameof(CommunicationException)}: {sce}");
                        // Shown directly rather than through ExceptionMessageBox; the await above
                        // had no ConfigureAwait(false), so this runs on the context captured when
                        // the handler started.
                        MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnSelectedDeviceFlagsChanged( {sender}, {args} ) FAILED. {nameof(Exception)}: {inner}");

                    // Other failures show only the exception message, through ExceptionMessageBox.
                    ExceptionMessageBox(inner);
                }
            }
            catch (CommunicationException sce)
            {
                if (commServiceInFault == false)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnSelectedDeviceFlagsChanged( {sender}, {args} ) FAILED. {nameof(CommunicationException)}: {sce}");
                    MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnSelectedDeviceFlagsChanged( {sender}, {args} ) FAILED. {nameof(Exception)}: {ex}");

                ExceptionMessageBox(ex);
            }
        }

        /// <summary>
        /// Shows message in a message box on the correct thread
        /// </summary>
        /// <param name="ex">The exception we want to show</param>
        public void ExceptionMessageBox(Exception ex)
        {
            // The message is read before the lambda, so only the string and not the exception is
            // captured for the deferred call.
            var message = ex.Message;

            this.InvokeIfRequired(() =>
            {
                // The dialog result is discarded because the box only informs the user.
                _ = MessageBox.Show(this, message, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            });
        }

        /// <summary>
        /// Asks the communication service to re-establish command and control of the device with
        /// the login carried in the event. Unlike the neighbouring handlers, failures other than
        /// CommunicationException are only logged and never shown to the user.
        /// </summary>
        private async void OnDeviceReconnectControlAsync(object sender, UdPluginApi.Events.EventUdReconnectCommandParameters args)
        {
            try
            {
                await (await GetCommunicationServiceAsync(args.DeviceIdentifier)).ReconnectCommandAndControlAsync(
                    appSession.SessionIdentifier, args.DeviceIdentifier, args.Login);
            }
            // Handling AggregateException preemptively since we believe it will only ever contain a
            // a single exception, and a CommunicationException is the most likely candidate.  Although
            // the inner exception may be an AggregateException?
            catch (AggregateException exception)
            {
                var aggregated = exception.Flatten();
                var inner = aggregated.InnerException ?? aggregated.InnerExceptions.FirstOrDefault();

                if (inner is CommunicationException sce)
                {
                    if (commServiceInFault == false)
                    {
                        if (failureLog.LogOn)
                            failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDeviceReconnectControl( {sender}, {args} ) FAILED. {nameof(CommunicationException)}: {sce}");
                        MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // No ExceptionMessageBox here: a non-communication failure during reconnect
                    // reaches only the failure log, and only when it is on.
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDeviceReconnectControl( {sender}, {args} ) FAILED. {nameof(Exception)}: {inner}");
                }
            }
            catch (CommunicationException sce)
            {
                if (commServiceInFault == false)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDeviceReconnectControl( {sender}, {args} ) FAILED. {nameof(CommunicationException)}: {sce}");
                    MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDeviceReconnectControl( {sender}, {args} ) FAILED. {nameof(Exception)}: {ex}");
            }
        }

        /// <summary>
        /// Resolves the service on the calling context, then hands the operation to the thread pool
        /// and returns at once. The outer catch blocks cover only the lookup and the queueing;
        /// failures of PerformOperationAsync are caught inside the work item and logged, never
        /// shown.
        /// </summary>
        private async void OnDevicePerformOperationAsync(object sender, UdPluginApi.Events.EventUdDevicePerformOperationParameters args)
        {
            try
            {
                ICommunicationService cs = await GetCommunicationServiceAsync(args.DeviceIdentifier);

                // QueueUserWorkItem takes a WaitCallback, so this async lambda is async void;
                // without the inner try/catch an exception from the operation would surface on a
                // thread-pool thread and by default end the process.
                _ = ThreadPool.QueueUserWorkItem(async _ =>
                {
                    try
                    {
                        // ConfigureAwait(false) keeps the rest of the work item off any captured
                        // context.
                        await cs.PerformOperationAsync(appSession.SessionIdentifier, args.DeviceIdentifier,
                            args.DeviceType, args.CommandId, args.DeviceList, args.ActionType, args.Args).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        if (failureLog.LogOn)
                            failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.{nameof(OnDevicePerformOperationAsync)} 1 ERROR {ex}");
                    }
                });
            }
            // Handling AggregateException preemptively since we believe it will only ever contain a
            // a single exception, and a CommunicationException is the most likely candidate.  Although
            // the inner exception may be an AggregateException?
            catch (AggregateException exception)
            {
                var aggregated = exception.Flatten();
                var inner = aggregated.InnerException ?? aggregated.InnerExceptions.FirstOrDefault();

                if (inner is CommunicationException sce)
                {
                    if (commServiceInFault == false)
                    {
                        if (failureLog.LogOn)
                            failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDevicePerformOperation( {sender}, {args} ) FAILED. {nameof(CommunicationException)}: {sce}");
                        MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDevicePerformOperation( {sender}, {args} ) FAILED. {nameof(Exception)}: {inner}");

                    ExceptionMessageBox(inner);
                }
            }
            catch (CommunicationException sce)
            {
                if (commServiceInFault == false)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDevicePerformOperation( {sender}, {args} ) FAILED. {nameof(CommunicationException)}: {sce}");
                    MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDevicePerformOperation( {sender}, {args} ) FAILED. {nameof(Exception)}: {ex}");

                ExceptionMessageBox(ex);
            }
        }

        /// <summary>
        /// Requests a report for the device. For a PanelInfo report an activity entry is stored
        /// first, on the calling thread and before the service is resolved, so the entry exists
        /// even if the request later fails. The request itself runs on the thread pool, as in
        /// OnDevicePerformOperationAsync.
        /// </summary>
        private async void OnDevicePerformReportAsync(object sender, UdPluginApi.Events.EventUdDeviceReportParameters args)
        {
            try
            {
                if (args.ReportType == UdPluginApi.DocumentType.PanelInfo)
                {
                    // Panel data is loaded from the application database and the plugins to supply
                    // the entry's name, account snapshot, site and customer.
                    var panelData = SysPanelData.GetPanelData(appDbFactory, plugins, args.DeviceIdentifier);
                    // Site and customer are optional; a missing one becomes a null field in the
                    // entry rather than an error.
                    var siteName = panelData.Site == null ? null : panelData.Site.Name;
                    var customerName = panelData.Customer == null ? null : panelData.Customer.Name;
                    // The entry is stored only when a user name is known; with a null or empty
                    // name nothing is recorded.
                    if (!string.IsNullOrEmpty(authorizationManager.GetUserName()))
                    {
                        activityLogger.StoreEvent(new ActivityEvent(authorizationManager.GetUserName(), Environment.MachineName, panelData.Name, panelData.AccountSnapshot, 302, siteName, customerName));
                    }
                }

                // The rest, including the catch blocks that call
                // MessageBox.Show(this, ...), resumes on the calling context.
                ICommunicationService cs = await GetCommunicationServiceAsync(args.DeviceIdentifier);

                _ = ThreadPool.QueueUserWorkItem(async _ =>
                {
                    try
                    {
                        // Reports are requested as XML whatever the report type.
                        await cs.RequestReportAsync(appSession.SessionIdentifier, args.DeviceIdentifier, args.ReportType, UdPluginApi.ContentType.Xml, args.Args).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        if (failureLog.LogOn)
                            failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDeviceReportAsync 1 ERROR {ex}");
                    }
                });
            }
            // Handling AggregateException preemptively since we believe it will only ever contain a
            // a single exception, and a CommunicationException is the most likely candidate.  Although
            // the inner exception may be an AggregateException?
            catch (AggregateException exception)
            {
                var aggregated = exception.Flatten();
                var inner = aggregated.InnerException ?? aggregated.InnerExceptions.FirstOrDefault();

                // Unlike the sibling branches, this one doesn't test commServiceInFault: a wrapped
                // CommunicationException is logged when logging is on and shown, then the method
                // returns.
                if (inner is CommunicationException sce)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDevicePerformReport( {sender}, {args} ) FAILED. {nameof(CommunicationException)}: {sce}");
                    MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returning here skips the generic logging and dialog below, so the user sees
                    // one box, not two.
                    return;
                }

                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDevicePerformReport( {sender}, {args} ) FAILED. {nameof(Exception)}: {inner}");
                ExceptionMessageBox(inner);
            }
            catch (CommunicationException sce)
            {
                if (commServiceInFault == false)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDevicePerformReport( {sender}, {args} ) FAILED. {nameof(CommunicationException)}: {sce}");
                    MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnDevicePerformReport( {sender}, {args} ) FAILED. {nameof(Exception)}: {ex}");

                ExceptionMessageBox(ex);
            }
        }

        /// <summary>
        /// Runs a device command through the communication service. There is no AggregateException
        /// catch here, so a wrapped failure falls through to the general catch and shows the
        /// aggregate's own message.
        /// </summary>
        private async void OnExecuteCommandAsync(object sender, UdPluginApi.Events.EventUdExecuteCommand args)
        {
            try
            {
                await (await GetCommunicationServiceAsync(args.DeviceIdentifier)).ExecuteCommandAsync(appSession.SessionIdentifier,
                    args.DeviceIdentifier, args.CommandID, args.args);
            }
            catch (CommunicationException sce)
            {
                if (commServiceInFault == false)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnExecuteCommand( {sender}, {args} ) FAILED. {nameof(CommunicationException)}: {sce}");
                    MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.OnExecuteCommand( {sender}, {args} ) FAILED. {nameof(Exception)}: {ex}");
                ExceptionMessageBox(ex);
            }
        }

        private bool ValidateConfigurationParameters(UdPluginApi.Data.IUdConfigurationParameters parameters)
        {
            // When authorizationHelper rejects the account code, the user is warned and the caller
            // gets false; this box has no owner window.
            if (!authorizationHelper.ValidateAccountCode(parameters))
            {
                MessageBox.Show(Resources.AccountCodeValidationError, Resources.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Synchronous form of GetDeviceResetCodeAsync: .Result blocks the caller until the
        /// thread-pool work finishes and rethrows any failure wrapped in an AggregateException; the
        /// Obsolete attribute makes the compiler warn at each use.
        /// </summary>
        [Obsolete("Use GetDeviceResetCodeAsync")]
        private int GetDeviceResetCode(int deviceIdentifier) => GetDeviceResetCodeAsync(deviceIdentifier).Result;

        /// <summary>
        /// Fetches the engineer reset code for the device. The service lookup and the request both
        /// run on a thread-pool thread and the outcome is relayed through a TaskCompletionSource,
        /// so none of its awaits resume on the caller's context.
        /// </summary>
        private Task<int> GetDeviceResetCodeAsync(int deviceIdentifier)
        {
            // RunContinuationsAsynchronously stops code awaiting the returned task from running
            // inline on the thread-pool thread that calls TrySetResult or TrySetException.
            var tcs = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);

            // This lambda is async void too, so the catch below is what turns a failure into a
            // faulted task instead of an unhandled exception.
            _ = ThreadPool.QueueUserWorkItem(async _ =>
            {
                try
                {
                    int response = await (await GetCommunicationServiceAsync(deviceIdentifier).ConfigureAwait(false)).RequestEngineerResetCodeAsync(
                        appSession.SessionIdentifier, deviceIdentifier).ConfigureAwait(false);
                    // Only the first Try call completes the task; any later one returns false
                    // rather than throwing.
                    _ = tcs.TrySetResult(response);
                }
                catch (Exception ex)
                {
                    _ = tcs.TrySetException(ex);
                }
            });
            // Returned at once; it completes when the work item finishes.
            return tcs.Task;
        }

        /// <summary>
        /// Asks the communication service to cancel the running command on the device, with the
        /// same error handling as the other async void handlers.
        /// </summary>
        private async void CancelCommandAsyncEvent(int deviceIdentifier)
        {
            try
            {
                await (await GetCommunicationServiceAsync(deviceIdentifier)).CancelAsync(appSession.SessionIdentifier,
                    deviceIdentifier);
            }
            catch (CommunicationException sce)
            {
                if (commServiceInFault == false)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.CancelCommand( {deviceIdentifier} ) FAILED. {nameof(Exception)}: {sce}");
                    MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.{nameof(PanelExplorer)}.CancelCommand( {deviceIdentifier} ) FAILED. {nameof(Exception)}: {ex}");
                ExceptionMessageBox(ex);
            }
        }

        #region ICommunicationService.ICommunicationServiceCallback

        /// <summary>
        /// Gets called by the communication service upon arrival of device.
        /// This will simply call CallDeviceCommand and will open a control panel.
        /// </summary>
        /// <param name="info">Contains info about the device and connection.</param>
        void ICommunicationServiceCallback.DeviceArrived(ServiceDeviceInfo info) => this.InvokeIfRequired(async () =>
        {
            // Arrival is handled by ArrivalAsync inside the InvokeIfRequired lambda; the Dbg
            // instance is created only for what its constructor does and is not kept.
            new ZalvaRel.Dbg($"{info}");

            await ArrivalAsync(info);
        });

        /// <summary>
        /// Forwards a control-view change unchanged to the form method of the same name; the Dbg
        /// line records only the scalar arguments, not the object values or the file bytes.
        /// </summary>
        void ICommunicationServiceCallback.DeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int actionId, int step, object[] objectValue, int resultType, byte[] file) => this.InvokeIfRequired(() =>
        {
            new ZalvaRel.Dbg($"devId={deviceIdentifier}, devTyp={deviceType}, cmd={command}, act={actionId}, step={step}, resTyp={resultType}");

            DeviceControlViewChanged(deviceIdentifier, deviceType, command, actionId, step, objectValue, resultType, file);
        });

        void ICommunicationServiceCallback.DeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags) => this.InvokeIfRequired(() =>
        {
            DeviceFlagsChanged(deviceIdentifier, deviceType, deviceIndex, deviceFlags);
        });

        /// <summary>
        /// Live log entries are forwarded field by field; area and details may be null and are
        /// passed on as null.
        /// </summary>
        void ICommunicationServiceCallback.DeviceLiveLogChanged(int deviceIdentifier, DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, int? area, long? details) => this.InvokeIfRequired(() =>
        {
            DeviceLiveLogChanged(deviceIdentifier, timeStamp, uniqueId, category, eventId,
                eventSource, sourceId, sourceName, area, details);
        });

        /// <summary>
        /// Builds an EventUdProgressParameters for ShowProgressControl. The constructor takes
        /// message before progress, so the arguments are reordered relative to this callback's
        /// signature, and commServiceId is only written to the log, not passed on.
        /// </summary>
        void ICommunicationServiceCallback.DeviceProgressChanged(int deviceIdentifier, bool active, string name, int progress, string message, UdPluginApi.UdProgressError errorState, int completeCommandId, int commServiceId, bool canceled)
        {
            try
            {
                this.InvokeIfRequired(() =>
                {
                    ShowProgressControl(new UdPluginApi.Events.EventUdProgressParameters(
                        active, name, message, progress, deviceIdentifier,
                        errorState, completeCommandId, canceled));
                });
            }
            catch (ObjectDisposedException ode)
            {
                // An ObjectDisposedException is only logged, with no dialog.
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.CommServiceCallback.{nameof(ICommunicationServiceCallback.DeviceProgressChanged)}( {deviceIdentifier}, {active}, {name}, {progress}, {message}, {errorState}, {completeCommandId}, {commServiceId}, {canceled} ) FAILED. ObjecDisposedException: {ode}");
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.CommServiceCallback.{nameof(ICommunicationServiceCallback.DeviceProgressChanged)}( {deviceIdentifier}, {active}, {name}, {progress}, {message}, {errorState}, {completeCommandId}, {commServiceId}, {canceled} ) FAILED. {nameof(Exception)}: {ex}");
                // Any other failure is logged and also shown in a message box with no owner
                // window.
                _ = MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reports a device state change by calling PhysicalConnectionChanged as an event handler,
        /// with a null sender and event args carrying the device identifier, the new state and the
        /// service identifier. Exceptions are handled as in DeviceProgressChanged.
        /// </summary>
        void ICommunicationServiceCallback.DeviceStateChanged(int deviceIdentifier, UdPluginApi.UdDeviceState deviceState, int commServiceId)
        {
            try
            {
                this.InvokeIfRequired(() =>
                {
                    PhysicalConnectionChanged(null,
                        new PhysicalDeviceChangeEventArgs(Guid.Empty, deviceIdentifier,
                            deviceState, commServiceId));
                });
            }
            catch (ObjectDisposedException ode)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.CommServiceCallback.{nameof(ICommunicationServiceCallback.DeviceStateChanged)}( {deviceIdentifier}, {deviceState}, {commServiceId} ) FAILED. {nameof(ObjectDisposedException)}: {ode}");
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                    failureLog.Write($"GUIClient.CommServiceCallback.{nameof(ICommunicationServiceCallback.DeviceStateChanged)}( {deviceIdentifier}, {deviceState}, {commServiceId} ) FAILED. {nameof(Exception)}: {ex}");
                _ = MessageBox.Show(ex.Message);
            }
        }

        void ICommunicationServiceCallback.DeviceTimeChanged(int deviceIdentifier, TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc) => this.InvokeIfRequired(() =>
        {
            DeviceTimeChanged(deviceIdentifier, timeSpan, startMonth, startWeek,
                endMonth, endWeek, utc);
        });

        /// <summary>
        /// Offers to save a report file sent by the service. HTML content gets the html extension,
        /// the HTML reports folder from the device's plugin settings and the HTML filter; any other
        /// content type is treated as XML.
        /// </summary>
        void ICommunicationServiceCallback.FileInfo(int deviceId, byte[] content, UdPluginApi.ContentType type, UdPluginApi.DocumentType docType) => this.InvokeIfRequired(() =>
        {
            using (var saveFileDialog = new SaveFileDialog())
            {
                var isHtml = type == UdPluginApi.ContentType.Html;
                var settings = GetPluginSettings(deviceId);
                saveFileDialog.DefaultExt = isHtml ? "html" : "xml";
                saveFileDialog.InitialDirectory = isHtml ? settings.htmlReportsLocation : settings.xmlReportsLocation;
                saveFileDialog.Filter = isHtml ? Resources.HtmlFileDialogFilter : Resources.XmlFileDialogFilter;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The content is unzipped into the chosen file, which is then opened through
                    // Process.Start. Cancelling the dialog drops the content without writing
                    // anything.
                    ZalvaRel.UdFiles.UnzipByteArrayToFile(failureLog, content, saveFileDialog.FileName);
                    System.Diagnostics.Process.Start(saveFileDialog.FileName);
                }
            }
        });

        #endregion ICommunicationService.ICommunicationServiceCallback

        #region IPanelExplorer members

        /// <summary>
        /// Explicit interface event whose add and remove forward to the private DeviceArrived
        /// field.
        /// </summary>
        event EventHandler<DeviceArrivedEventArgs> IPanelExplorer.DeviceArrived
        {
            add => DeviceArrived += value;
            remove => DeviceArrived -= value;
        }

        /// <summary>
        /// Routes the interface call through InvokeIfRequired into CallDeviceCommandAsync.
        /// </summary>
        void IPanelExplorer.CallDeviceCommand(int deviceIdentifier, int commandIdentifier, params object[] args)
            => this.InvokeIfRequired(async () =>
            {
                await CallDeviceCommandAsync(deviceIdentifier, commandIdentifier, args);
            });

        void IPanelExplorer.IdleDetector_OnWarningPopup(object sender, EventArgs e) => this.InvokeIfRequired(() =>
        {
            ShowIdleWarningPopup();
        });

        /// <summary>
        /// Shows the unhandled-exception dialog only in an interactive session; otherwise the call
        /// does nothing. Cancel closes the dialog and leaves the application running, and any other
        /// result ends it.
        /// </summary>
        void IPanelExplorer.ShowUnhandledException(Exception e, bool isTerminating) => this.InvokeIfRequired(() =>
        {
            if (SystemInformation.UserInteractive)
            {
                using (var form = new UnhandledExceptionForm(e, isTerminating))
                {
                    var result = form.ShowDialog();
                    if (result == DialogResult.Cancel)
                        return;
                }
                // Application.Exit closes the forms and message loops, then Environment.Exit(0)
                // ends the process with exit code 0 regardless of what remains.
                Application.Exit();
                Environment.Exit(0);
            }
        });

        /// <summary>
        /// Creates the smart-message button on first use and returns the same one afterwards. It
        /// starts disabled and hidden, appears only when EnableSmartMessageForm runs, and calls
        /// ShowSmartMessageForm when clicked.
        /// </summary>
        private ToolStripItem GetSmartMessageToolStripItem()
        {
            if (smartMessageslToolStripItem == null)
            {
                smartMessageslToolStripItem = new ToolStripButton(Resources.AppNotificationsMenuTitle, Resources.MessageImage, ShowSmartMessageForm);
                smartMessageslToolStripItem.Enabled = false;
                smartMessageslToolStripItem.Visible = false;
                smartMessageslToolStripItem.BackColor = System.Drawing.Color.Orange;
                smartMessageslToolStripItem.ForeColor = System.Drawing.Color.Black;
            }
            return smartMessageslToolStripItem;
        }

        /// <summary>
        /// Stores the engine, then asks the posted context to show the button and waits up to five
        /// seconds for it to confirm. Returns true if EnableSmartMessageForm pulsed in time and
        /// false on timeout.
        /// </summary>
        bool ISmartMessageReader.Notify(ISmartNotificationEngine smartNotificationEngine)
        {
            this.smartNotificationEngine = smartNotificationEngine;

            // A new lock object for each call serves as both the Post state and the monitor, so
            // concurrent Notify calls don't wake each other.
            var locker = new object();
            lock (locker)
            {
                // Posting while holding the lock keeps the handshake in order:
                // EnableSmartMessageForm's lock(state) blocks until Monitor.Wait below releases
                // the lock, so the pulse can't come before the wait begins.
                synchronizationContext.Post(EnableSmartMessageForm, locker);

                // Monitor.Wait releases the lock while waiting and takes it back before returning,
                // whether it was pulsed or timed out.
                return Monitor.Wait(locker, TimeSpan.FromSeconds(5));
            }
        }

        /// <summary>
        /// Runs on the posted context and pulses first, so Notify can return before the button is
        /// shown. It needs GetSmartMessageToolStripItem to have created the button already.
        /// </summary>
        private void EnableSmartMessageForm(object state)
        {
            lock (state)
                Monitor.Pulse(state);

            smartMessageslToolStripItem.Enabled = true;
            smartMessageslToolStripItem.Visible = true;
        }

        /// <summary>
        /// Hides the button again, then shows the engine's messages. Stop runs in finally, so the
        /// engine is stopped even when Show throws, and only a later Notify brings the button back.
        /// </summary>
        private void ShowSmartMessageForm(object sender, EventArgs args)
        {
            try
            {
                smartMessageslToolStripItem.Enabled = false;
                smartMessageslToolStripItem.Visible = false;
                smartNotificationEngine.Show();
            }
            finally
            {
                smartNotificationEngine.Stop();
            }
        }
        #endregion IPanelExplorer members
        /// <summary>
        /// Runs a device command, first selecting the panel if it isn't already selected. For a new
        /// panel it checks the selection limit, loads the panel data, locks the device, adds the
        /// panel, builds its device data and registers it on each defined service, undoing the add
        /// and the lock if any of that throws. Returns for the limit, missing data or a refused
        /// lock show no message.
        /// </summary>
        private async Task CallDeviceCommandAsync(int deviceIdentifier, int commandIdentifier, params object[] args)
        {
            // Membership is checked against the map CloneMap returns rather than against panelList
            // itself.
            IDictionary<int, SysPanelData> data = panelList.CloneMap();
            if (!data.TryGetValue(deviceIdentifier, out SysPanelData panelData))
            {
                // With a limit of 4 and four panels selected, a command for a fifth device returns
                // without a message, while a command for one of the four still goes to the else
                // branch and runs.
                if (data.Count >= MAX_SELECTED_PANELS)
                    return;

                // Panel isn't currently selected. Ask it to be selected at the panel list form.
                panelData = SysPanelData.GetPanelData(appDbFactory, plugins, deviceIdentifier);

                if (panelData == null)
                    return;

                // Lock device.
                if (!deviceLocker.LockDevice(appSession, EditLevel.SingleUser, deviceIdentifier, authorizationManager.GetUserName(), Environment.MachineName))
                {
                    // A refused lock also returns silently; nothing has been added yet, so nothing
                    // needs undoing.
                    return;
                }

                // The lock is taken before this try, so the catch below can release it.
                try
                {
                    panelList.Add(deviceIdentifier, panelData);

                    panelData.DeviceBinData = CreateDeviceBinData(panelData.PanelType, deviceIdentifier);

                    // The device is made read-only when the application runs in read-only mode.
                    panelData.DeviceBinData.UdDevice.ReadOnly = commandLineArgs.ReadOnlyMode;

                    // RegistrationCounter starts at the number of defined services; with three
                    // defined services it is set to 3.
                    panelData.RegistrationCounter = serviceManager.NumberOfDefinedServices;

                    foreach (ICommunicationServiceClientData service in serviceManager)
                    {
                        // Services are registered one at a time: each SelectDeviceOnServiceAsync
                        // is awaited before the next starts, and the first failure leaves the loop
                        // for the catch.
                        await SelectDeviceOnServiceAsync(deviceIdentifier, DeviceAccessType, service);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while adding or registering abandons the command. The panel
                    // leaves panelList and the device is released.
                    panelList.Remove(deviceIdentifier);
                    deviceLocker.ReleaseDevice(deviceIdentifier);
                    // The dialog shows only the exception message, then the command is abandoned.
                    MessageBox.Show(this, ex.Message, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The panel list control is refilled from panelList after the add, with the new
                // device identifier passed along.
                panelsControl.FillPanelListControl(panelList.CloneMap(), deviceIdentifier);
            }
            else
            {
                // An already selected panel is only selected again in the control; no lock or
                // registration takes place.
                panelsControl.SelectPanel(deviceIdentifier);

            }

            // And execute it.
            if (IsAuthorizedInDevice(deviceIdentifier, UdPluginApi.Data.UdPermissionType.ReadOnly)
                || IsAuthorizedInDevice(deviceIdentifier, UdPluginApi.Data.UdPermissionType.FullAccess)
                || IsAuthorizedInDevice(deviceIdentifier, UdPluginApi.Data.UdPermissionType.BasicAccess))
            {
                // Reached only for a user with read-only, full or basic access to the device;
                // otherwise the method ends without a message, and a newly added panel stays
                // added.
                try
                {
                    // When ExecuteCommand returns true, ActivatePanelControl is called for the
                    // device; on false nothing more happens, and an exception from either call is
                    // swallowed by the empty catch.
                    if (panelData.DeviceBinData.UdDevice.ExecuteCommand(commandIdentifier, args))
                    {
                        ActivatePanelControl(deviceIdentifier, false);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
