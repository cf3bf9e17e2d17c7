/*
 * Reassigns a device record to a new physical identifier through the AssignDevice entry point.
 * AssignDevice logs the request, passes it to ImportDevice, and turns any escaping exception into
 * an Error status after logging it. ImportDevice checks the device is indexed for the client,
 * rejects a custom identifier that already exists in the database, and records the remote
 * connection. It then updates the connection state for the old identifier, opens a communication
 * context, activates the device, verifies the account, writes the configuration, stores the chosen
 * unique id and publishes a DeviceImported event. On failure it restores the connection state for
 * the current identifier, closes the context, and picks the returned status from flags set along
 * the way.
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

/// <summary>
/// Assigns a device to its current physical identifier in place of the old one (AssignDevice),
/// rolling back connection state and context on failure.
/// </summary>
internal sealed class DeviceAssigner : IDeviceImporter
{
    private readonly ActivityLog logger;
    private readonly IUdFailureLog logFailure;
    private readonly ILog log;
    /// <summary>
    /// Holds the factory's CreateConnection method as a delegate, so each
    /// PluginRepositoryExtensions call can open its own database connection.
    /// </summary>
    private readonly Func<IDbConnection> createConnection;
    private readonly IUdAuthorizationParametersHelper parametersHelper;
    private readonly IContextFactory contextFactory;
    private readonly DeviceRegistry deviceRegistry;
    private readonly DeviceStateTracker deviceStateTracker;
    private readonly DeviceActivationTracker activationTracker;
    private readonly EventPublisher eventPublisher;

    internal DeviceAssigner(ActivityLog logger, IUdFailureLog logFailure, ILog log, IUdDbConnectionFactory createConnection, IUdAuthorizationParametersHelper parametersHelper, IContextFactory contextFactory, DeviceRegistry deviceRegistry, DeviceStateTracker deviceStateTracker, DeviceActivationTracker activationTracker, EventPublisher eventPublisher)
    {
        this.logger = logger;
        this.logFailure = logFailure;
        this.log = log;
        this.createConnection = createConnection.CreateConnection;
        this.parametersHelper = parametersHelper;
        this.contextFactory = contextFactory;
        this.deviceRegistry = deviceRegistry;
        this.deviceStateTracker = deviceStateTracker;
        this.activationTracker = activationTracker;
        this.eventPublisher = eventPublisher;
    }
    /// <summary>
    /// Exceptions thrown inside the try are logged and turned into ImportDeviceStatus.Error, so
    /// callers get a status instead of an exception.
    /// </summary>
    ImportDeviceStatus IDeviceImporter.AssignDevice(int clientIdentifier, int deviceIdentifier, Guid currentPhysicalIdentifier, Guid oldPhysicalIdentifier, string parameters, Uri remoteConnection)
    {
        try
        {
            logger.LogEvent(LogCategory.Request, StringLookup.GetString(282919948), new object[] { clientIdentifier, deviceIdentifier, currentPhysicalIdentifier, oldPhysicalIdentifier, remoteConnection });

            return ImportDevice(clientIdentifier, deviceIdentifier, currentPhysicalIdentifier, oldPhysicalIdentifier, parameters, remoteConnection);
        }
        catch (Exception ex)
        {
            // The detailed failure record, with every argument and the exception, is written only
            // when that log is switched on; the activity log entry below is always written.
            if (logFailure.LogOn)
            {
                logFailure.Write(string.Format(StringLookup.GetString(282920370),
                    new object[] { clientIdentifier, deviceIdentifier, currentPhysicalIdentifier, oldPhysicalIdentifier, parameters, remoteConnection, ex }));
            }

            logger.LogException(ex, Resources.CommServiceReturnAssignDeviceFailed + StringLookup.GetString(282950750) + ex.Message);

            return ImportDeviceStatus.Error;
        }
    }

    /// <summary>
    /// The activationFailed and configurationFailed flags record which step threw, so that the
    /// catch block can pick the returned status and decide whether to log.
    /// </summary>
    private ImportDeviceStatus ImportDevice(int clientIdentifier, int deviceIdentifier, Guid currentPhysicalIdentifier, Guid oldPhysicalIdentifier, string parameters, Uri remoteConnection)
    {
        DeviceSession session;
        UdAccVerificationStatus accVerificationStatus;
        PluginData pluginData = null;
        IUdContext ctx = null;
        Guid uniqueId;
        bool activationFailed = false;
        bool configurationFailed = false;
        try
        {
            // Returns before any state changes, so the rollback in the catch block does not run
            // for a device that is not indexed for this client.
            if (!deviceRegistry.HasDeviceIndex(currentPhysicalIdentifier, clientIdentifier))
            {
                return ImportDeviceStatus.Error;
            }

            // A missing session is raised as an exception so that it goes through the catch
            // block's rollback.
            session = deviceRegistry.GetDeviceSink(currentPhysicalIdentifier);
            if (session == null)
                throw new ArgumentNullException(StringLookup.GetString(282920213));

            pluginData = session.GetPluginData();

            // The device info must implement IUdCustomDeviceInfo; otherwise the as-cast gives null
            // and reading CustomIdentifier throws into the catch block.
            string customIdentifier = (session.GetDeviceInfo() as IUdCustomDeviceInfo).CustomIdentifier;
            // If the custom identifier already matches a plugin code stored for this device, the
            // import stops with the AccountCodeExistError message.
            if (PluginRepositoryExtensions.MatchesPluginCode(createConnection, deviceIdentifier, customIdentifier))
            {
                throw new Exception(string.Format(Resources.AccountCodeExistError, customIdentifier));
            }

            // Save remote connection data
            if ((remoteConnection != null) && (deviceIdentifier != 0))
            {
                ClientConnectionData connectionData = ClientConnectionData.ValueOf(remoteConnection);
                PluginRepositoryExtensions.LogPluginEvent(createConnection, log, connectionData.Uri, connectionData.TypeDescription, deviceIdentifier);
            }

            // The old physical identifier is passed with false here; on failure the catch block
            // passes the current identifier with true.
            deviceRegistry.UpdateConnectionState(deviceIdentifier, oldPhysicalIdentifier, false);

            IUdConnection remoteOperations = deviceRegistry.GetConnection(deviceIdentifier);
            // Once ctx is set, the rollback below closes it if a later step fails.
            ctx = contextFactory.Communication(deviceIdentifier, remoteOperations);
            deviceRegistry.ContainsConnection(deviceIdentifier, currentPhysicalIdentifier);

            try
            {
                // An exception here sets activationFailed, so the method returns EncKeyMayBeWrong
                // instead of Error.
                activationTracker.Activate(deviceIdentifier);
            }
            catch (Exception exception)
            {
                activationFailed = true;
                throw exception;
            }

            deviceStateTracker.ResendConnectionState(deviceIdentifier);

            string verificationMessage = string.Empty;
            accVerificationStatus = new AccountValidatorHelper(logFailure, log, session.GetPluginData())
                .VerifyInPhysicalConnection2(currentPhysicalIdentifier, session.GetDeviceInfo(), out verificationMessage);

            // Invalid stops the import; any verification message is wrapped in two looked-up
            // strings before it goes into the ErrorConnectedToIncompatibleDevice text.
            if (accVerificationStatus == UdAccVerificationStatus.Invalid)
            {
                throw new Exception(string.Format(
                    Resources.ErrorConnectedToIncompatibleDevice,
                    string.IsNullOrEmpty(verificationMessage) ? string.Empty : string.Concat(StringLookup.GetString(282920680), verificationMessage, StringLookup.GetString(282920467))));
            }

            // The plugin's activator turns the raw parameter string into a configuration object,
            // which is saved against the device id.
            var configuration = pluginData.Resolve<IUdActivator>().Configure(parameters);

            // Save configuration
            try
            {
                parametersHelper.Write(configuration, deviceIdentifier);
            }
            catch (Exception ex)
            {
                // configurationFailed only suppresses the LogException call in the catch block;
                // the status returned is still Error.
                configurationFailed = true;
                throw ex;
            }

            uniqueId = session.GetUniqueId();
            // On AccountCodeMismatch the GUID stored for the device replaces the session's one and
            // the status becomes AccountCodeToPanelSync; in any other case the account is verified
            // again after configuration, and that newer status goes into the event.
            if (accVerificationStatus == UdAccVerificationStatus.AccountCodeMismatch)
            {
                // Get default account code if original account code is changed
                uniqueId = PluginRepositoryExtensions.GetPluginGuid(createConnection, deviceIdentifier);
                accVerificationStatus = UdAccVerificationStatus.AccountCodeToPanelSync;
            }
            else
            {
                accVerificationStatus = new AccountValidatorHelper(logFailure, log, session.GetPluginData())
                    .VerifyInPhysicalConnection2(currentPhysicalIdentifier, session.GetDeviceInfo(), out verificationMessage);
            }

            // The chosen unique id is written back to the plugin record before the event is sent,
            // so the event and the database carry the same id.
            PluginRepositoryExtensions.UpdatePluginGuid(createConnection, deviceIdentifier, uniqueId);

            // On this path the event is raised only after every step has succeeded; failures do
            // not publish DeviceImported.
            eventPublisher.Dispatch(null, new DeviceChangedEventArgs(session.GetDeviceInfo(), uniqueId,
                session.GetPluginData().PluginType, remoteConnection, clientIdentifier, DeviceEventKind.DeviceImported, accVerificationStatus));
            deviceRegistry.IsDeviceAvailable(currentPhysicalIdentifier);

            return ImportDeviceStatus.Success;
        }
        catch (Exception ex)
        {
            // IsDeviceAvailable is called on both the success and the failure path for the current
            // physical identifier.
            deviceRegistry.IsDeviceAvailable(currentPhysicalIdentifier);

            // rollback the connection state and context if service initialization fails
            try
            {
                // Failures during rollback are swallowed so that the original exception still
                // decides the returned status.
                deviceRegistry.UpdateConnectionState(deviceIdentifier, currentPhysicalIdentifier, true);
                // The context is closed only if it was created, which happens after the connection
                // lookup.
                if (pluginData != null && ctx != null)
                {
                    contextFactory.Close(ctx);
                }
            }
            catch (Exception)
            {
            }

            // Example: if the configuration write throws, nothing is logged here and Error is
            // returned; if activation throws, the exception is logged with 12125972 and
            // EncKeyMayBeWrong is returned.
            if (!configurationFailed)
            {
                LogExtensions.LogException(log, 12125972, ex);
            }

            if (activationFailed)
            {
                return ImportDeviceStatus.EncKeyMayBeWrong;
            }

            return ImportDeviceStatus.Error;
        }
    }
}
