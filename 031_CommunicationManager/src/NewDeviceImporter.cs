/*
 * Imports a newly discovered device through the ImportNewDevice entry point, which logs the
 * request and passes it to ImportDiscoveredDevice. The device id used comes from
 * DeviceFactory.LoadDevice, not from the caller's deviceIdentifier, which is only logged.
 * ImportDiscoveredDevice checks the device index and writes the configuration. It then opens a
 * context, creates the device, verifies the account, activates it and stores the unique id. The
 * finally block undoes registration, the plugin record, the created device and the context unless
 * every step succeeded. It also publishes a DeviceImported event carrying either the result or an
 * Error status.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.Windows.Forms;

using CommunicationManager.Properties;
using RalroLin.Api;
using RalroLin.Connection.Data;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

internal sealed class NewDeviceImporter : IDeviceDiscovery
{
    private readonly ActivityLog logger;
    private readonly IUdFailureLog logFailure;
    private readonly ILog log;
    private readonly Func<IDbConnection> createConnection;
    private readonly IUdAuthorizationParametersHelper parametersHelper;
    private readonly IContextFactory contextFactory;
    private readonly DeviceRegistry deviceRegistry;
    private readonly DeviceActivationTracker activationTracker;
    private readonly EventPublisher eventPublisher;
    private readonly DeviceFactory deviceFactory;

    internal NewDeviceImporter(ActivityLog logger, IUdFailureLog logFailure, ILog log, IUdDbConnectionFactory createConnection, IUdAuthorizationParametersHelper parametersHelper, IContextFactory contextFactory, DeviceRegistry deviceRegistry, DeviceActivationTracker activationTracker, EventPublisher eventPublisher, DeviceFactory deviceFactory)
    {
        this.logger = logger;
        this.logFailure = logFailure;
        this.log = log;
        this.createConnection = createConnection.CreateConnection;
        this.parametersHelper = parametersHelper;
        this.contextFactory = contextFactory;
        this.deviceRegistry = deviceRegistry;
        this.activationTracker = activationTracker;
        this.eventPublisher = eventPublisher;
        this.deviceFactory = deviceFactory;
    }

    /// <summary>
    /// Exceptions that escape ImportDiscoveredDevice are logged and reported as Error; most
    /// failures are already handled inside it.
    /// </summary>
    ImportDeviceStatus IDeviceDiscovery.ImportNewDevice(int clientIdentifier, int deviceIdentifier, Guid physicalIdentifier, string parameters, Uri remoteConnection)
    {
        try
        {
            logger.LogEvent(LogCategory.Request, StringLookup.GetString(282934206), new object[] { clientIdentifier, deviceIdentifier, physicalIdentifier, parameters, remoteConnection });

            return ImportDiscoveredDevice(clientIdentifier, physicalIdentifier, parameters, remoteConnection);
        }
        catch (Exception ex)
        {
            if (logFailure.LogOn)
            {
                logFailure.Write(string.Format(StringLookup.GetString(282934076),
                    new object[] { clientIdentifier, deviceIdentifier, physicalIdentifier, parameters, remoteConnection, ex }));
            }

            logger.LogException(ex, Resources.CommServiceReturnAddNewDeviceDiscovery + StringLookup.GetString(282950750) + ex.Message);

            return ImportDeviceStatus.Error;
        }
    }

    private ImportDeviceStatus ImportDiscoveredDevice(int clientIdentifier, Guid physicalIdentifier, string parameters, Uri remoteConnection)
    {
        new ZalvaRel.Dbg(string.Format(StringLookup.GetString(282934909), clientIdentifier, physicalIdentifier, remoteConnection),
            StringLookup.GetString(282933397), StringLookup.GetString(282933387), 86);

        int devNetId;
        DeviceSession session = null;
        PluginData pluginData = null;
        UdAccVerificationStatus accVerificationStatus;
        IUdContext ctx = null;
        bool operationAllowed = false;
        Guid uniqueId;
        bool deviceIndexed = false;

        // These defaults are what the catch and finally blocks see when a step fails early;
        // devNetId stays 0 until LoadDevice has run.
        accVerificationStatus = UdAccVerificationStatus.NewPanel;
        uniqueId = Guid.Empty;
        devNetId = 0;
        try
        {
            // deviceIndexed tells the finally block whether IsDeviceAvailable must be called.
            // Returning here still runs finally: for an unindexed device it calls
            // IsDeviceRegistered with null and DeletePluginRecord with id 0, and raises no event
            // because session is still null.
            deviceIndexed = deviceRegistry.HasDeviceIndex(physicalIdentifier, clientIdentifier);
            if (!deviceIndexed)
            {
                return ImportDeviceStatus.Error;
            }

            session = deviceRegistry.GetDeviceSink(physicalIdentifier);
            pluginData = session.GetPluginData();
            // If LoadDevice returns null, the null-conditional gives devNetId 0; later steps then
            // run with id 0, and the remote connection data is skipped.
            devNetId = deviceFactory.LoadDevice(session.GetDeviceInfo().DisplayIdentifier, pluginData)?.DeviceId() ?? 0;

            // The configuration is saved under devNetId before the device instance exists, and
            // DeletePluginRecord in the finally block runs for that same id if a later step fails.
            IUdConfigurationParameters configuration = pluginData.Resolve<IUdActivator>().Configure(parameters);

            // Save configuration
            parametersHelper.Write(configuration, devNetId);

            IUdConnection remoteOperations = deviceRegistry.GetConnection(devNetId);
            deviceRegistry.ContainsConnection(devNetId, physicalIdentifier);
            // From this point ctx is non-null, so a failure makes the finally block remove the
            // device and close the context.
            ctx = contextFactory.Communication(devNetId, remoteOperations);

            // Create device instance
            pluginData.Resolve<IUdManager>().CreateDevice(ctx);

            // Save remote connection data
            if ((remoteConnection != null) && (devNetId != 0))
            {
                ClientConnectionData connectionData = ClientConnectionData.ValueOf(remoteConnection);
                PluginRepositoryExtensions.LogPluginEvent(createConnection, log, connectionData.Uri, connectionData.TypeDescription, devNetId);
            }

            // Test device connection
            string verifyMessage;
            accVerificationStatus = new AccountValidatorHelper(logFailure, log, pluginData)
                .VerifyInPhysicalConnection2(physicalIdentifier,
                    session.GetDeviceInfo(), out verifyMessage);
            // Invalid aborts into the general catch, so the result is Error and the rollback runs.
            if (accVerificationStatus == UdAccVerificationStatus.Invalid)
            {
                throw new Exception(string.Format(Resources.ErrorConnectedToIncompatibleDevice,
                    string.IsNullOrEmpty(verifyMessage) ? string.Empty : string.Concat(StringLookup.GetString(282920680), verifyMessage, StringLookup.GetString(282920467))));
            }

            // Activation happens after verification; if it throws, the result is Error, and a
            // TimeoutException from any step is logged with the ErrorEncryptionKey text.
            activationTracker.Activate(devNetId);

            uniqueId = session.GetUniqueId();
            // On AccountCodeMismatch the stored GUID is used and AccountCodeToPanelSync is
            // reported; any other status is refreshed by a second verification.
            if (accVerificationStatus == UdAccVerificationStatus.AccountCodeMismatch)
            {
                uniqueId = PluginRepositoryExtensions.GetPluginGuid(createConnection, devNetId);
                accVerificationStatus = UdAccVerificationStatus.AccountCodeToPanelSync;
            }
            else
            {
                accVerificationStatus = new AccountValidatorHelper(logFailure, log, pluginData)
                    .VerifyInPhysicalConnection2(physicalIdentifier,
                        session.GetDeviceInfo(), out verifyMessage);
            }

            PluginRepositoryExtensions.UpdatePluginGuid(createConnection, devNetId, uniqueId);
            // This flag is the only success marker the finally block checks, so it is set only
            // after the GUID has been stored.
            operationAllowed = true;

            return ImportDeviceStatus.Success;
        }
        catch (TimeoutException ex)
        {
            if (logFailure.LogOn)
            {
                logFailure.Write(string.Format(StringLookup.GetString(282933311),
                    new object[] { clientIdentifier, devNetId, physicalIdentifier, parameters, remoteConnection, ex }));
            }

            LogExtensions.LogErrorFormat(log, 12125972, Resources.ErrorEncryptionKey);

            return ImportDeviceStatus.Error;
        }
        catch (NotSupportedException ex)
        {
            if (logFailure.LogOn)
            {
                logFailure.Write(string.Format(StringLookup.GetString(282933632),
                    new object[] { clientIdentifier, devNetId, physicalIdentifier, parameters, remoteConnection, ex }));
            }

            LogExtensions.LogErrorFormat(log, 12125972, ex.Message);

            return ImportDeviceStatus.Error;
        }
        catch (Exception ex)
        {
            if (logFailure.LogOn)
            {
                logFailure.Write(string.Format(StringLookup.GetString(282933523),
                    new object[] { clientIdentifier, devNetId, physicalIdentifier, parameters, remoteConnection, ex }));
            }

            LogExtensions.LogErrorFormat(log, 15347712, ex.Message);

            return ImportDeviceStatus.Error;
        }
        finally
        {
            // Each rollback call has its own try, so a failure in one still lets the next run and
            // is only written to the failure log.
            if (operationAllowed == false)
            {
                // rollback the IUdConnection if service initialization fails
                try
                {
                    deviceRegistry.IsDeviceRegistered(physicalIdentifier, null);
                }
                catch (Exception rollbackEx)
                {
                    if (logFailure.LogOn)
                    {
                        logFailure.Write(string.Format(StringLookup.GetString(282933630),
                            new object[] { clientIdentifier, devNetId, physicalIdentifier, parameters, remoteConnection, rollbackEx }));
                    }
                }

                try
                {
                    PluginRepositoryExtensions.DeletePluginRecord(createConnection, devNetId);
                }
                catch (Exception rollbackEx)
                {
                    if (logFailure.LogOn)
                    {
                        logFailure.Write(string.Format(StringLookup.GetString(282933523),
                            new object[] { clientIdentifier, devNetId, physicalIdentifier, parameters, remoteConnection, rollbackEx }));
                    }
                }
            }

            if (deviceIndexed)
            {
                deviceRegistry.IsDeviceAvailable(physicalIdentifier);
            }

            // RemoveDevice and Close share one try, so if RemoveDevice throws, the context is not
            // closed.
            if (operationAllowed == false && pluginData != null && ctx != null)
            {
                // rollback the device and context if service initialization fails
                try
                {
                    pluginData.Resolve<IUdManager>().RemoveDevice(ctx);
                    contextFactory.Close(ctx);
                }
                catch (Exception rollbackEx)
                {
                    if (logFailure.LogOn)
                    {
                        logFailure.Write(string.Format(StringLookup.GetString(282933523),
                            new object[] { clientIdentifier, devNetId, physicalIdentifier, parameters, remoteConnection, rollbackEx }));
                    }
                }
            }

            // Raise the import event after establishing or rolling back connection data
            if (session != null)
            {
                // The event is raised after a success or a rollback, once a session was obtained;
                // on failure it carries the session's own unique id and
                // UdAccVerificationStatus.Error instead of the computed values.
                eventPublisher.Dispatch(null, new DeviceChangedEventArgs(
                    session.GetDeviceInfo(),
                    operationAllowed == true ? uniqueId : session.GetUniqueId(),
                    session.GetPluginData().PluginType, remoteConnection, clientIdentifier, DeviceEventKind.DeviceImported,
                    (operationAllowed) ? accVerificationStatus : UdAccVerificationStatus.Error));
            }
        }
    }
}
