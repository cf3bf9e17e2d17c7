/*
 * Handles the panel explorer's traffic with the communication services: it unselects a device on
 * every service, fetches device info, resolves, assigns and imports devices after the user's
 * dialogs, and reacts to channel faults, device state reports and account code changes. Several
 * methods disable ConnectedDevices around a service call and re-enable it in a finally block.
 * Failures are written to failureLog only when LogOn is set, then shown in a message box or added
 * to log. The commServiceInFault flag, which CancelConnectingToService and InnerChannel_Faulted
 * set, stops the CommunicationException handlers from showing the "service not found" box again.
 * Errors arriving as an AggregateException are flattened, and their first inner exception picks
 * the branch.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Security;
using System.Security.Principal;

using RalroLin;
using RalroLin.Api;

using ContractCM = RalroLin.Contract.CommunicationManager;

using ServicesManager;

using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

using GUIClient.Api;


namespace GUIClient
{
    partial class PanelExplorer : Form, ICommunicationServiceCallback, IPanelExplorer, ISmartMessageReader
    {
        /// <summary>
        /// Awaits DeviceUnselectedAsync on each channel in serviceManager, one after another. A
        /// failure on one channel is only logged, and the loop moves on to the next channel, so
        /// this task does not fault because of a service call. Nothing is shown to the user on any
        /// path.
        /// </summary>
        private async Task UnselectDeviceForAllServicesAsync( int deviceIdentifier )
        {
            // A Dbg instance is built from the formatted identifier and not kept.
            new Dbg( string.Format( "deviceIdentifier={0}", deviceIdentifier ) );

            // Assign on all initialized servicesManager
            foreach ( ICommunicationServiceClientData channel in serviceManager )
            {
                // The try sits inside the loop so that an exception from one service cannot skip
                // the remaining services.
                try
                {
                    // A channel that does not implement ICommunicationService makes this cast
                    // throw InvalidCastException, which the general catch logs.
                    await ( (ContractCM.ICommunicationService)channel ).DeviceUnselectedAsync( appSession.SessionIdentifier, deviceIdentifier );
                }
                catch ( AggregateException exc)
                {
                    // Flatten lifts exceptions nested in inner AggregateExceptions to one level,
                    // so the exception picked next is a real error and not another wrapper.
                    AggregateException processed = exc.Flatten();

                    // If InnerException is null the first listed exception is used. If the list is
                    // empty, ex stays null, and the else branch logs a null exception.
                    Exception ex = processed.InnerException ?? processed.InnerExceptions.FirstOrDefault();

                    CommunicationException commEx = ex as CommunicationException;
                    // Both branches only write to failureLog and differ only in the text, so a
                    // communication failure is treated no worse than any other error here.
                    if ( commEx != null )
                    {
                        // Checking LogOn first avoids building the string.Format text when logging
                        // is off.
                        if ( failureLog.LogOn )
                        {
                            failureLog.Write( string.Format( "GUIClient.PanelExplorer.UnselectDeviceForAllServices( {0} ) FAILED. CommunicationException: {1}", deviceIdentifier, commEx ) );
                        }
                    }
                    else
                    {
                        if ( failureLog.LogOn )
                        {
                            failureLog.Write( string.Format( "GUIClient.PanelExplorer.UnselectDeviceForAllServices( {0} ) FAILED. Exception: {1}", deviceIdentifier, ex ) );
                        }
                    }
                }
                catch ( CommunicationException ex )
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.UnselectDeviceForAllServices( {0} ) FAILED. CommunicationException: {1}", deviceIdentifier, ex ) );
                    }
                }
                catch ( Exception ex )
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.UnselectDeviceForAllServices( {0} ) FAILED. Exception: {1}", deviceIdentifier, ex ) );
                    }
                }
            }
        }


        /// <summary>
        /// Fetches physical device info for one panel and stores it in panelData.DeviceInfo. A
        /// fetch is made only when the panel is online and has no cached info.
        /// PhysicalConnectionChanged clears DeviceInfo on a Busy report so that its later call to
        /// this method fetches again. Errors are logged and shown to the user and are not rethrown.
        /// </summary>
        private async Task GetDeviceInfoAsync(SysPanelData panelData)
        {
            // Stays null unless the service call returns, so the finally block only overwrites
            // DeviceInfo with a real result.
            ContractCM.ServiceDeviceInfo deviceInfo = null;

            try
            {
                // Offline panels and panels that already hold DeviceInfo are skipped with no
                // service call. Otherwise the service for panelData.Id is awaited first, then its
                // GetPhysicalDeviceInfoAsync, and Id.Value throws if Id has no value.
                if ( panelData.IsOnline() && panelData.DeviceInfo == null )
                {
                    // Async call to communication service
                    deviceInfo = await ( await GetCommunicationServiceAsync(panelData.Id.Value) ).GetPhysicalDeviceInfoAsync( appSession.SessionIdentifier, panelData.Id.Value );
                    panelData.AsyncState = UdAsyncState.InProgress;
                }
             }
            catch ( AggregateException exc)
            {
                AggregateException processed = exc.Flatten();

                Exception ex = processed.InnerException ?? processed.InnerExceptions.FirstOrDefault();

                CommunicationException commEx = ex as CommunicationException;
                if ( commEx != null )
                {
                    // While the service is known to be down, a CommunicationException is dropped
                    // without logging or a message box, so repeated failures do not stack up error
                    // dialogs.
                    if ( !commServiceInFault )
                    {
                        if ( failureLog.LogOn )
                        {
                            failureLog.Write( string.Format( "GUIClient.PanelExplorer.GetDeviceInfo( {0} ) FAILED. CommunicationException: {1}", panelData, commEx ) );
                        }

                        // The form is passed as owner, so the box is modal to the explorer window.
                        MessageBox.Show( this, Properties.Resources.CommServiceNotFound,
                                               Properties.Resources.ErrorTitle,
                                               MessageBoxButtons.OK, MessageBoxIcon.Error );
                    }
                }
                else
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.GetDeviceInfo( {0} ) FAILED. Exception: {1}", panelData, ex ) );
                    }

                    // Non-communication errors reach the user through ExceptionMessageBox and not
                    // through the generic "service not found" text.
                    ExceptionMessageBox( ex );
                }
            }
            catch ( CommunicationException ex )
            {
                if ( !commServiceInFault )
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.GetDeviceInfo( {0} ) FAILED. CommunicationException: {1}", panelData, ex ) );
                    }

                    MessageBox.Show( this, Properties.Resources.CommServiceNotFound,
                                           Properties.Resources.ErrorTitle,
                                           MessageBoxButtons.OK, MessageBoxIcon.Error );
                }
            }
            catch ( Exception ex )
            {
                if ( failureLog.LogOn )
                {
                    failureLog.Write( string.Format( "GUIClient.PanelExplorer.GetDeviceInfo( {0} ) FAILED. Exception: {1}", panelData, ex ) );
                }

                ExceptionMessageBox( ex );
            }
            finally
            {
                // Runs on success, failure and the skipped case alike, so AsyncState always ends
                // as None. DeviceInfo keeps its previous value when no info was returned.
                panelData.AsyncState = UdAsyncState.None;
                if ( deviceInfo != null )
                {
                    panelData.DeviceInfo = deviceInfo;
                }
            }
        }

        /// <summary>
        /// Returns false for an identifier whose panelList lookup yields null; otherwise the
        /// panel's own IsOnline result.
        /// </summary>
        internal bool IsDeviceOnLine(int deviceIdentifier)
        {
            SysPanelData panelData = panelList[deviceIdentifier];
            if ( panelData == null )
            {
                return false;
            }
            return panelData.IsOnline();
        }

        /// <summary>
        /// Resolve device
        /// </summary>
        internal async void ResolveDeviceAsyncEvent( ContractCM.ServiceDeviceInfo deviceInfo,
                                                     UdAccVerificationAction action )
        {
            // Records whether ConnectedDevices is still disabled, so the finally block re-enables
            // it only when an exception hit between Disable and Enable. Without it, a failed call
            // would leave the list disabled; with an unconditional Enable, a normal run would
            // enable it twice.
            bool connectedDevicesDisabled = false;

            // This method is async void and cannot be awaited. Every exception must be caught
            // here, because an unhandled one would be raised on the synchronization context
            // instead of reaching a caller.
            try
            {
                // The service is looked up before ConnectedDevices is disabled, so a failure here
                // leaves the list untouched and the finally block does nothing.
                ContractCM.ICommunicationService communicationService = serviceManager.GetCommunicationServiceById( deviceInfo.ServiceIdentifier );
                
                ConnectedDevices.Disable();
                connectedDevicesDisabled = true;
                ContractCM.ImportDeviceStatus status = await communicationService.ResolveDeviceAsync( appSession.SessionIdentifier,
                                                                                                 deviceInfo,
                                                                                                 action );
                ConnectedDevices.Enable();
                connectedDevicesDisabled = false;

                // Success and NotConnected need no action. AlreadyInUse adds a DeviceTaken error
                // event, and Error drops the device from the connected list by its system GUID.
                // Any other status falls through without action.
                switch ( status )
                {
                    case ContractCM.ImportDeviceStatus.Success:
                        // nothing to do
                        break;
                        
                    case ContractCM.ImportDeviceStatus.NotConnected:
                        break;

                    case ContractCM.ImportDeviceStatus.AlreadyInUse:
                        log.Add( new LogEvent( (int)AppEvntIds.DeviceTaken,
                                               Program.ApplicationPlugin,
                                               UdLogSeverity.Error,
                                               Properties.Resources.DeviceAlreadyAssigned ) );
                        break;

                    case ContractCM.ImportDeviceStatus.Error:

                        // Remove disconnected device from list
                        RemoveConnectedDevice( deviceInfo.DeviceSystemIdentifier );
                        break;
                }

                // Account code shall be updated if it changed ( only update ). The device will not be rediscovered.
                if ( action == UdAccVerificationAction.Update )
                {
                    // Runs after the switch whatever the status was. For example, action Update
                    // with status Error still writes CustomIdentifier into the list view after the
                    // device has been removed from the connected list.
                    panelsControl.UpdatePanelAccountCodeInListView( deviceInfo.DeviceIdentifier, deviceInfo.CustomIdentifier );
                }
            }
            catch ( AggregateException exc)
            {
                AggregateException processed = exc.Flatten();

                Exception ex = processed.InnerException ?? processed.InnerExceptions.FirstOrDefault();

                CommunicationException commEx = ex as CommunicationException;

                // A CommunicationException unwrapped from the aggregate gets the same handling as
                // one caught directly below. Any other error becomes a ResolveDeviceException log
                // event.
                if ( commEx != null )
                {
                    // With the fault flag set, nothing at all is logged or shown for this failure.
                    if ( !commServiceInFault )
                    {
                        if ( failureLog.LogOn )
                        {
                            failureLog.Write( string.Format( "GUIClient.PanelExplorer.ResolveDevice( {0}, {1} ) FAILED. CommunicationException: {2}", deviceInfo, action, commEx ) );
                        }

                        MessageBox.Show( this, Properties.Resources.CommServiceNotFound,
                                               Properties.Resources.ErrorTitle,
                                               MessageBoxButtons.OK, MessageBoxIcon.Error );
                    }
                }
                else
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.ImportAccountCode() FAILED. Exception: {0}", ex ) );
                    }

                    log.Add( new LogEvent( (int)AppEvntIds.ResolveDeviceException,
                                           log.DefaultComponent,
                                           UdLogSeverity.Error,
                                           ex ) );
                }
            }
            catch ( CommunicationException ex )
            {
                if ( !commServiceInFault )
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.ResolveDevice( {0}, {1} ) FAILED. CommunicationException: {2}", deviceInfo, action, ex ) );
                    }

                    MessageBox.Show( this, Properties.Resources.CommServiceNotFound,
                                           Properties.Resources.ErrorTitle,
                                           MessageBoxButtons.OK, MessageBoxIcon.Error );
                }
            }
            catch ( Exception ex )
            {
                if ( failureLog.LogOn )
                {
                    failureLog.Write( string.Format( "GUIClient.PanelExplorer.ResolveDevice( {0}, {1} ) FAILED. Exception: {2}", deviceInfo, action, ex ) );
                }

                // Uses the ConnectDeviceException event id, unlike the ResolveDeviceException id
                // used for wrapped non-communication errors above.
                log.Add( new LogEvent( (int)AppEvntIds.ConnectDeviceException,
                                       log.DefaultComponent,
                                       UdLogSeverity.Error,
                                       ex ) );
            }
            finally
            {
                if ( connectedDevicesDisabled )
                {
                    ConnectedDevices.Enable();
                }
            }
        }

        /// <summary>
        /// Assigns a discovered device to an existing device identifier. It reads the stored
        /// configuration, settles the account code through a conflict dialog or the discovered
        /// CustomIdentifier, and calls AssignDeviceAsync with the old GUID. The whole body runs in
        /// an async lambda handed to InvokeIfRequired. The method returns void, so callers cannot
        /// await it, and all errors are handled inside the lambda.
        /// </summary>
        internal void AssignDevice( ContractCM.ServiceDeviceInfo deviceInfo,
                                    int deviceIdentifier,
                                    Guid oldDeviceIdentifier )
        {
            this.InvokeIfRequired( async () =>
            {
                try
                {
                    // The plugin is chosen by the device's PluginType. Its IUdActivator is used
                    // below to turn the edited parameters back into a configured instance.
                    PluginData plugin = plugins.GetPlugin( deviceInfo.PluginType );
                    // Stored parameters for the target identifier are the starting point. The
                    // account code is then replaced in both branches below.
                    IUdConfigurationParameters configurationParameters = authorizationHelper.Read( deviceIdentifier );               // device specific properties could be altered by the import

                    // Ask user what to do, when there is an ID conflict of assigning device
                    if ( deviceInfo.PanelCodeStatus == UdAccVerificationStatus.ResolveConflicts )
                    {
                        // Null and empty both become "", so the dialog always gets a non-null
                        // account code to prefill.
                        string singleAccCode = string.IsNullOrEmpty( configurationParameters.AccountCode ) ? "" : configurationParameters.AccountCode;

                        using ( ConflictedDevices conflictedDevicesDlg = new ConflictedDevices( plugins, deviceInfo, singleAccCode ) )
                        {
                            // OK applies the built account code, trimmed. Cancel returns from the
                            // lambda before any service call. Any other dialog result leaves the
                            // switch and goes on with the stored parameters unchanged.
                            switch ( conflictedDevicesDlg.ShowDialog() )
                            {
                                case DialogResult.OK:
                                    configurationParameters.AccountCode = conflictedDevicesDlg.BuildAccCode().Trim();

                                    IUdActivator activator = plugin.Resolve<IUdActivator>();
                                    configurationParameters = activator.Configure( configurationParameters );

                                    break;
                                case DialogResult.Cancel:
                                    return;          //exit from all the function
                            }
                        }
                    }
                    else
                    {
                        // Without a conflict, the discovered CustomIdentifier always replaces the
                        // stored account code, even when it is empty.
                        configurationParameters.AccountCode = deviceInfo.CustomIdentifier;                                          // it somehow got overwritten by an empty structure                            

                        configurationParameters = plugin.Resolve<IUdActivator>().Configure( configurationParameters );              // same as above
                    }

                    // The service is chosen by the device's ServiceIdentifier, not by the target
                    // deviceIdentifier.
                    ContractCM.ICommunicationService communicationService = serviceManager.GetCommunicationServiceById( deviceInfo.ServiceIdentifier );

                    ContractCM.ImportDeviceStatus status;

                    try
                    {
                        // ConnectedDevices stays disabled for the whole awaited assign call, and
                        // the finally block re-enables it even when the call throws.
                        ConnectedDevices.Disable();

                        // The configuration is sent as its string form, together with the
                        // discovered connection string and both the new and the old device
                        // identifiers.
                        status = await communicationService.AssignDeviceAsync( appSession.SessionIdentifier,
                                                                               deviceIdentifier,
                                                                               deviceInfo.DeviceSystemIdentifier,
                                                                               oldDeviceIdentifier,
                                                                               configurationParameters.ToString(),
                                                                               deviceInfo.ConnectionString );
                    }
                    finally
                    {
                        ConnectedDevices.Enable();
                    }

                    // AlreadyInUse logs an AssignDeviceTaken error. Error and EncKeyMayBeWrong
                    // both remove the connected entry for the discovered GUID. Every other status
                    // needs no follow-up.
                    switch ( status )
                    {
                        case ContractCM.ImportDeviceStatus.AlreadyInUse:
                            log.Add( new LogEvent( (int)AppEvntIds.AssignDeviceTaken,
                                                   Program.ApplicationPlugin,
                                                   UdLogSeverity.Error,
                                                   Properties.Resources.DeviceAlreadyAssigned ) );
                            break;

                        case ContractCM.ImportDeviceStatus.Error:
                        case ContractCM.ImportDeviceStatus.EncKeyMayBeWrong:
                            RemoveConnectedDevice( deviceInfo.DeviceSystemIdentifier );
                            break;

                        // All remaining cases uses selected code structure, no need to change               
                    }
                }
                catch ( AggregateException exc)
                {
                    // Unlike the other handlers, a wrapped CommunicationException is not singled
                    // out here. Every aggregate error becomes a DeviceUpdateException log event
                    // with no message box, even when the service is not in fault.
                    AggregateException processed = exc.Flatten();
                
                    Exception ex = processed.InnerException ?? processed.InnerExceptions.FirstOrDefault();

                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.AssignDevice( {0}, {1}, {2} ) FAILED. Exception: {3}", deviceInfo, deviceIdentifier, oldDeviceIdentifier, ex ) );
                    }

                    this.log.Add( new LogEvent( (int)AppEvntIds.DeviceUpdateException,
                                                this.log.DefaultComponent,
                                                UdLogSeverity.Error,
                                                ex ) );
                }
                catch ( CommunicationException ex )
                {
                    // Only a CommunicationException thrown directly reaches this branch, and it is
                    // silent while commServiceInFault is set.
                    if ( !commServiceInFault )
                    {
                        if ( failureLog.LogOn )
                        {
                            failureLog.Write( string.Format( "GUIClient.PanelExplorer.AssignDevice( {0}, {1}, {2} ) FAILED. CommunicationException: {3}", deviceInfo, deviceIdentifier, oldDeviceIdentifier, ex ) );
                        }

                        MessageBox.Show( this, Properties.Resources.CommServiceNotFound,
                                               Properties.Resources.ErrorTitle,
                                               MessageBoxButtons.OK, MessageBoxIcon.Error );
                    }
                }
                catch ( Exception ex )
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.AssignDevice( {0}, {1}, {2} ) FAILED. Exception: {3}", deviceInfo, deviceIdentifier, oldDeviceIdentifier, ex ) );
                    }

                    // Any other error, including InvalidOperationException from a missing plugin
                    // service, is logged and then shown to the user.
                    ExceptionMessageBox( ex );
                }

            } );
        }

        /// <summary>
        /// Imports a newly found device. It builds fresh parameters and prefills the account code,
        /// runs the plugin's configuration dialog, and shows the conflict dialog when the discovery
        /// reported ResolveConflicts. It then calls ImportNewDeviceAsync and acts on the returned
        /// status. Cancelling either dialog ends the work with no service call. Like AssignDevice,
        /// the body runs in an async lambda handed to InvokeIfRequired and cannot be awaited by the
        /// caller.
        /// </summary>
        internal void ImportNewDevice( Form parent,
                                       ContractCM.ServiceDeviceInfo deviceInfo )
        {
            this.InvokeIfRequired( async () =>
            {
                // The discovered GUID is captured before any dialog runs. A successful import
                // after conflict resolution removes the connected entry with this GUID.
                Guid oldGuid = deviceInfo.DeviceSystemIdentifier;
                // Becomes true only on the conflict path, so a plain successful import leaves the
                // connected list alone.
                bool removeOnSuccess = false;

                try
                {
                    PluginData plugin = plugins.GetPlugin( deviceInfo.PluginType  );
                    // Calling Configure with three nulls is used to obtain a new, empty parameters
                    // instance that the prefill below writes into.
                    IUdConfigurationParameters authorizationParameters = plugin.Resolve<IUdActivator>().Configure( null, null, null );   // Configuration parameters instance

                    bool cancelled = false;

                    // prefill account code from discovery, is not empty
                    if ( !string.IsNullOrEmpty( deviceInfo.CustomIdentifier ) )
                    {
                        authorizationParameters.AccountCode = deviceInfo.CustomIdentifier;
                    }
                    else if ( commandLineArgs.Enabled &&
                              !string.IsNullOrEmpty( commandLineArgs.PanelCode ) )
                    {
                        authorizationParameters.AccountCode = commandLineArgs.PanelCode;
                    }

                    // The lambda writes the captured authorizationParameters and cancelled locals,
                    // so the outer code sees the edited parameters and the cancel flag after it
                    // runs. The last argument is true when the device was discovered or has newly
                    // arrived.
                    Action inner = () =>
                    {
                        authorizationParameters = plugin.Resolve<IUdActivator>().Configure( Properties.Resources.Panel,
                                                                                        authorizationParameters,
                                                                                        new ValidateConfigurationParameters( ValidateConfigurationParameters ),
                                                                                        deviceInfo.Discovered || deviceInfo.NewDeviceArrived,
                                                                                        out cancelled );
                    };

                    // When parent belongs to another thread, the dialog runs there through Invoke.
                    // Invoke is synchronous, so cancelled is already set when it is checked below.
                    // With a null parent the lambda runs directly on the current thread.
                    if ( parent != null && parent.InvokeRequired )
                    {
                        parent.Invoke( inner );
                    }
                    else
                    {
                        inner();
                    }

                    // A cancelled configuration dialog ends the import before the conflict dialog
                    // and before any service call.
                    if ( cancelled )
                    {
                        return;
                    }

                    // Ask user what to do, when there is an ID conflict of new device import
                    if ( deviceInfo.PanelCodeStatus == UdAccVerificationStatus.ResolveConflicts )
                    {
                        removeOnSuccess = true;
                        // An empty account code is passed, so the conflict dialog starts without a
                        // prefilled single code.
                        using ( ConflictedDevices conflictedDevicesDlg = new ConflictedDevices( plugins, deviceInfo, "" ) )   // not preffilling singleAccCode - is empty for DB 
                        {
                            // OK reapplies the built, trimmed account code through the activator.
                            // Cancel returns with no service call. Any other result falls through
                            // and imports with the parameters from the first dialog.
                            switch ( conflictedDevicesDlg.ShowDialog() )
                            {
                                case DialogResult.OK:
                                    authorizationParameters.AccountCode = conflictedDevicesDlg.BuildAccCode().Trim();

                                    authorizationParameters = plugin.Resolve<IUdActivator>().Configure( authorizationParameters );
                                    break;
                                case DialogResult.Cancel:
                                    return;              //exit from all the function
                            }
                        }
                    }

                    ContractCM.ICommunicationService communicationService = serviceManager.GetCommunicationServiceById( deviceInfo.ServiceIdentifier );

                    ContractCM.ImportDeviceStatus status;

                    try
                    {
                        // ConnectedDevices stays disabled only for the awaited import call, and
                        // the finally block re-enables it on every outcome.
                        ConnectedDevices.Disable();

                        status = await communicationService.ImportNewDeviceAsync( appSession.SessionIdentifier,
                                                                                 0,
                                                                                 deviceInfo.DeviceSystemIdentifier,
                                                                                 authorizationParameters.ToString(),
                                                                                 deviceInfo.ConnectionString );
                    }
                    finally
                    {
                        ConnectedDevices.Enable();
                    }

                    // AlreadyInUse logs ImportDeviceTaken. Success removes the entry for oldGuid
                    // only after conflict resolution. NotConnected does nothing, and Error removes
                    // the entry for the current DeviceSystemIdentifier. Other statuses are
                    // ignored.
                    switch ( status )
                    {
                        case ContractCM.ImportDeviceStatus.AlreadyInUse:
                            log.Add( new LogEvent( (int)AppEvntIds.ImportDeviceTaken,
                                                Program.ApplicationPlugin,
                                                UdLogSeverity.Error,
                                                Properties.Resources.DeviceAlreadyAssigned ) );
                            break;

                        case ContractCM.ImportDeviceStatus.Success:
                            if ( removeOnSuccess )
                            {
                                RemoveConnectedDevice( oldGuid );
                            }
                            break;

                        case ContractCM.ImportDeviceStatus.NotConnected:
                            break;

                        case ContractCM.ImportDeviceStatus.Error:
                            RemoveConnectedDevice( deviceInfo.DeviceSystemIdentifier );
                            break;
                    }
                }
                catch ( AggregateException exc)
                {
                    // Every wrapped error, communication or not, becomes a DeviceImportException
                    // log event and shows no message box.
                    AggregateException processed = exc.Flatten();

                    Exception ex = processed.InnerException ?? processed.InnerExceptions.FirstOrDefault();

                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.ImportNewDevice( {0}, {1} ) FAILED. Exception: {2}", parent, deviceInfo, ex ) );
                    }

                    log.Add( new LogEvent( (int)AppEvntIds.DeviceImportException,
                                           log.DefaultComponent,
                                           UdLogSeverity.Error,
                                           ex ) );
                }
                catch ( CommunicationException ex )
                {
                    // A direct CommunicationException is silent while the service is in fault;
                    // otherwise it is logged and shown.
                    if ( !commServiceInFault )
                    {
                        if ( failureLog.LogOn )
                        {
                            failureLog.Write( string.Format( "GUIClient.PanelExplorer.ImportNewDevice( {0}, {1} ) FAILED. CommunicationException: {2}", parent, deviceInfo, ex ) );
                        }

                        MessageBox.Show( this, Properties.Resources.CommServiceNotFound,
                                               Properties.Resources.ErrorTitle,
                                               MessageBoxButtons.OK, MessageBoxIcon.Error );
                    }
                }
                catch ( Exception ex )
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.ImportNewDevice( {0}, {1} ) FAILED. Exception: {2}", parent, deviceInfo, ex ) );
                    }

                    ExceptionMessageBox( ex );
                }
            } );
        }

        /// <summary>
        /// Brings the form back to the taskbar in normal window state and stops waitDlg. Any
        /// exception, including one from InvokeIfRequired, is only logged.
        /// </summary>
        private void CloseConnectingToService()
        {
            try
            {
                Action inner = () =>
                {
                    ShowInTaskbar = true;
                    WindowState = FormWindowState.Normal;
                    waitDlg.Stop();
                };

                this.InvokeIfRequired( inner );
            }
            catch ( Exception ex )
            {
                if ( failureLog.LogOn )
                {
                    failureLog.Write( string.Format( "GUIClient.PanelExplorer.CloseConnectingToService() FAILED. Exception: {0}", ex ) );
                }
            }
        }

        /// <summary>
        /// Event handler for cancelling the connection attempt. It restores the window on every
        /// call, but logs the cancel warning and aborts all services only when commServiceInFault
        /// was false. For example, the first call finds old false, logs and aborts. A second call
        /// finds old true and only restores the window.
        /// </summary>
        private void CancelConnectingToService( object sender,EventArgs e )
        {
            try
            {
                Action inner = () =>
                {
                    bool old = commServiceInFault;
                    // The flag is set before AbortAllServices runs, so the CommunicationException
                    // handlers in this class stay silent while the aborted channels fail.
                    commServiceInFault = true;
                    ShowInTaskbar = true;
                    WindowState = FormWindowState.Normal;

                    if ( !old )
                    {
                        log.Add( new LogEvent( (int)AppEvntIds.CancelConnectingToService,
                                               Program.ApplicationPlugin,
                                               UdLogSeverity.Warning,
                                               Properties.Resources.CancelingConnectioToService ) );

                        serviceManager.AbortAllServices();
                    }
                };

                this.InvokeIfRequired( inner );
            }
            catch ( Exception ex )
            {
                if ( failureLog.LogOn )
                {
                    failureLog.Write( string.Format( "GUIClient.PanelExplorer.CancelConnectingToService( {0}, {1} ) FAILED. Exception: {2}", sender, e, ex ) );
                }
            }
        }

        /// <summary>
        /// Handles a faulted channel. It logs which service went down, asks serviceManager for a
        /// preferred service, and cleans the panel list from the down service to the active one.
        /// When no service remains, it marks the client as in fault and may tell the user. The
        /// outer catch only logs.
        /// </summary>
        private void InnerChannel_Faulted( object sender,
                                           EventArgs e )
        {
            try
            {
                this.InvokeIfRequired( async () =>
                {
                    // it is called from serviceManager, that is called from function that is already under locking
                    if ( selectingServiceInProgress )
                        return;
                    
                    // The sender is the faulted channel object, and serviceManager maps it back to
                    // a service id.
                    int downServiceId = serviceManager.GetServiceId( sender );         // App could get N of next "event Faulted" calls within the moment depending on Channel factories amount ( ~N=31 )

                    // The as cast yields null when the service object is not
                    // ICommunicationServiceClientData. The lost-connection message then names an
                    // empty endpoint instead of throwing.
                    var channelData = serviceManager.GetCommunicationServiceById( downServiceId ) as ICommunicationServiceClientData;

                    log.Add( new LogEvent( (int)AppEvntIds.CommServiceDown,
                                           Program.ApplicationPlugin,
                                           UdLogSeverity.Warning,
                                           string.Format( Properties.Resources.ConnectionLost,
                                                          channelData != null ? ServiceEndpointDisplayName( channelData.Address ) : string.Empty ) ) );

                    var pair = await serviceManager.GetPreferedServiceAsync();

                    // A null pair maps to 0, which is treated as "no service available". For
                    // example, when GetPreferedServiceAsync returns null, activeServiceId is 0,
                    // CleanUpPanelList gets 0 as the active id, and the AppExit branch below runs.
                    int activeServiceId = pair?.Item2 ?? 0;

                    // Make clean up of panel list for disappeared service
                    await CleanUpPanelList( downServiceId, activeServiceId );

                    // With no service left, the client is marked in fault for good. The message
                    // box appears only when displayChannelFault is set, while the AppExit event is
                    // logged either way.
                    if ( activeServiceId == 0 )
                    {
                        log.Add( new LogEvent( (int)AppEvntIds.AppExit,
                                               Program.ApplicationPlugin,
                                               UdLogSeverity.Error,
                                               Properties.Resources.NoCommSevice ) );

                        commServiceInFault = true;

                        if ( displayChannelFault )
                        {
                            MessageBox.Show( this, Properties.Resources.CommServiceConnectionLost,
                                                   Properties.Resources.ErrorTitle,
                                                   MessageBoxButtons.OK, MessageBoxIcon.Error );
                        }
                    }
                } );
            }
            catch ( Exception ex )
            {
                if ( failureLog.LogOn )
                {
                    failureLog.Write( string.Format( "GUIClient.PanelExplorer.InnerChannel_Faulted( {0}, {1} ) FAILED. Exception: {2}", sender, e, ex ) );
                }
            }
        }

        /// <summary>
        /// Refreshe panel info after some FCP command.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Device in question</param>
        public void PhysicalConnectionChanged( object sender,
                                               PhysicalDeviceChangeEventArgs args )
        {
            // Reports without a device identifier are dropped before any UI marshalling, since
            // every later step indexes by DeviceIdentifier.Value.
            if ( args.DeviceIdentifier == null )
            {
                return;
            }

            this.InvokeIfRequired( async () =>
            {
                // Reports for identifiers unknown to panelList are ignored.
                SysPanelData panelData = panelList[args.DeviceIdentifier.Value];
                if ( panelData != null )
                {
                    // A change of state is fully processed. A report that repeats the current
                    // state is acted on only when it is Idle, and then only through the disconnect
                    // branch below.
                    if ( panelData.DeviceState != args.DeviceState )
                    {
                        if ( args.DeviceState == UdDeviceState.Busy )
                        {
                            // New device:
                            // Set device busy but not assigned to any service

                            try
                            {
                                // A Busy report from another service is ignored when the panel is
                                // already bound to a nonzero service. For example, panel
                                // CommServiceId 2 with args CommServiceId 3 traces IGNORE and
                                // returns. A panel with CommServiceId 0 accepts the report from
                                // any service.
                                if ( panelData.CommServiceId != 0 && panelData.CommServiceId != args.CommServiceId )
                                {
                                    System.Diagnostics.Trace.Write( string.Format( "PhysicalConnectionChanged({0}, {1}, {2}/{3}) IGNORE", args.DeviceIdentifier, args.DeviceState, args.CommServiceId, panelData.CommServiceId ), "DEVICE STATE" );

                                    return;
                                }
                            }
                            finally
                            {
                                // The finally block runs on the ignore path too, so every Busy
                                // report that changes state clears the cached DeviceInfo. Clearing
                                // it is what lets GetDeviceInfoAsync at the end fetch again, since
                                // that method skips panels that already hold info.
                                panelData.DeviceInfo = null;                                 // Trigger update in case PC gets device in another state from
                            }
                        }

                        // The new state is stored first, so SetCommunicationService,
                        // CommandStateChangedHandler and the online check inside
                        // GetDeviceInfoAsync all see it.
                        panelData.DeviceState = args.DeviceState;

                        await SetCommunicationService( args.DeviceIdentifier.Value,
                                                       args.CommServiceId );

                        log.Add( new LogEvent( (int)AppEvntIds.DeviceStateChanged,
                                               log.DefaultComponent,
                                               UdLogSeverity.Information,
                                               string.Format( "Connection to device has changed to {0}.",
                                              args.DeviceState ) ) );

                        CommandStateChangedHandler( panelData.DeviceBinData, panelData.DeviceState );

                        // Awaited last; it makes a service call only when the new state counts as
                        // online and DeviceInfo is null.
                        await GetDeviceInfoAsync(panelData);
                    }
                    else if ( args.DeviceState == UdDeviceState.Idle )
                    {
                        // An Idle report from a service that is not the panel's own makes that
                        // service disconnect the device. The disconnect is queued on the thread
                        // pool and not awaited, so its result is not observed here, and any
                        // failure is only logged.
                        if ( panelData.CommServiceId != args.CommServiceId )
                        {
                            // An unknown service id gives null, and then no disconnect is
                            // attempted.
                            ContractCM.ICommunicationService service = serviceManager.GetCommunicationServiceById( args.CommServiceId );       
                            if ( service != null )
                            {
                                ThreadPool.QueueUserWorkItem( async _ =>
                                {
                                    try
                                    {
                                        await service.DisconnectAsync( appSession.SessionIdentifier,
                                                                       args.DeviceIdentifier.Value );
                                    }
                                    catch ( Exception ex )
                                    {
                                        if ( failureLog.LogOn )
                                        {
                                            failureLog.Write( string.Format( "GUIClient.PanelExplorer.PhysicalConnectionChanged( {0}, {1} ) FAILED. Exception: {2}", sender, args, ex ) );
                                        }
                                    }
                                } );
                            }
                        }
                    }
                }           
            } );
        }

        /// <summary>
        /// Account confirmed to send to Panel, regarding validation has been passed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">UdConfigurationParametersChangedParameters</param>
        private async void OnConnectionStringChangedInfoAsync( object sender,
                                                               EventUdConfigurationParametersChangedParameters args )
        {
            // This async void handler reacts only to AccountCode changes whose parameters pass
            // ValidateConfigurationParameters. It sends the command with the action id and
            // connection string to the device's service, then updates the list view and the cached
            // device info.
            try
            {
                if ( args.ElementId == ConfigurationParameter.AccountCode &&
                     ValidateConfigurationParameters( args.ConfigurationParameters ) )
                {
                    // The service is resolved for the device and the command awaited first. If
                    // either throws, the list view and the cached CustomIdentifier are left
                    // unchanged.
                    await ( await GetCommunicationServiceAsync( args.ConfigurationParameters.DeviceIdentifier ) ).ExecuteCommandAsync( appSession.SessionIdentifier,
                                                                                                       args.ConfigurationParameters.DeviceIdentifier,
                                                                                                       args.ActionId,
                                                                                                       args.ConfigurationParameters.ConnectionString );

                    panelsControl.UpdatePanelAccountCodeInListView( args.ConfigurationParameters.DeviceIdentifier, args.ConfigurationParameters.AccountCode );

                    var panel = panelList[ args.ConfigurationParameters.DeviceIdentifier ];
                    // The panel may be unknown, or its DeviceInfo may not be fetched yet. In both
                    // cases only the list view gets the new account code.
                    if ( panel != null && panel.DeviceInfo != null )
                    {
                        panel.DeviceInfo.CustomIdentifier = args.ConfigurationParameters.AccountCode;
                    }
                }
            }
            catch ( AggregateException exc)
            {
                AggregateException processed = exc.Flatten();

                Exception ex = processed.InnerException ?? processed.InnerExceptions.FirstOrDefault();

                CommunicationException commEx = ex as CommunicationException;

                // A wrapped CommunicationException is shown as "service not found" unless the
                // service is in fault. Any other wrapped error goes to ExceptionMessageBox.
                if ( commEx != null )
                {
                    if ( !commServiceInFault )
                    {
                        if ( failureLog.LogOn )
                        {
                            failureLog.Write( string.Format( "GUIClient.PanelExplorer.OnConnectionStringChangedInfo( {0}, {1} ) FAILED. CommunicationException: {2}", sender, args, commEx ) );
                        }

                        MessageBox.Show( this, Properties.Resources.CommServiceNotFound,
                                               Properties.Resources.ErrorTitle,
                                               MessageBoxButtons.OK, MessageBoxIcon.Error );
                    }
                }
                else
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.OnConnectionStringChangedInfo( {0}, {1} ) FAILED. Exception: {2}", sender, args, ex ) );
                    }

                    ExceptionMessageBox( ex );
                }
            }
            catch ( CommunicationException ex )
            {
                // Same rule for a direct CommunicationException: while commServiceInFault is set,
                // nothing is logged or shown.
                if ( !commServiceInFault )
                {
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "GUIClient.PanelExplorer.OnConnectionStringChangedInfo( {0}, {1} ) FAILED. CommunicationException: {2}", sender, args, ex ) );
                    }

                    MessageBox.Show( this, Properties.Resources.CommServiceNotFound,
                                           Properties.Resources.ErrorTitle,
                                           MessageBoxButtons.OK, MessageBoxIcon.Error );
                }
            }
            catch ( Exception ex )
            {
                if ( failureLog.LogOn )
                {
                    failureLog.Write( string.Format( "GUIClient.PanelExplorer.OnConnectionStringChangedInfo( {0}, {1} ) FAILED. Exception: {2}", sender, args, ex ) );
                }

                // Any remaining error, such as one from the validation or list view update, is
                // logged and shown to the user.
                ExceptionMessageBox( ex );
            }
        }
    }
}
