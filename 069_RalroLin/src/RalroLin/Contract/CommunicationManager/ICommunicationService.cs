namespace RalroLin.Contract.CommunicationManager
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using UdPluginApi;

    /// <summary>
    /// Describes a communication service contract.
    /// All methods are asynchronous due to long execution times.
    /// </summary>
    public interface ICommunicationService
    {
        /// <summary>
        /// Performs service control.
        /// </summary>
        /// <param name="serviceControlAcion">Service control action.</param>
        /// <param name="args">Zero or more service control action specific arguments.</param>
        /// <returns>A task object.</returns>
        Task ServiceControlAsync(ServiceControlAction serviceControlAcion, params object[] args);

        /// <summary>
        /// Executes a full upload operation.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <returns>True, if the full upload operation has been started successfully, false otherwise.
        /// </returns>
        Task<bool> ExecuteFullUploadAsync(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Executes a command.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="commandId">Identifier of the command.</param>
        /// <param name="args">Arguments to the command.</param>
        /// <returns>True, if the command has been executed successfully, false otherwise.</returns>
        Task<bool> ExecuteCommandAsync(int clientIdentifier, int deviceIdentifier, int commandId, params object[] args);

        /// <summary>
        /// Starts the command and control operation.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <returns>A task object.</returns>
        Task StartCommandAndControlAsync(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Stops the command and control operation.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <returns>A task object.</returns>
        Task StopCommandAndControlAsync(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Reconnects the command and control.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">The device identifier.</param>
        /// <param name="login">Login for the device.</param>
        /// <returns>A task object.</returns>
        Task ReconnectCommandAndControlAsync(int clientIdentifier, int deviceIdentifier, string login);

        /// <summary>
        /// Verfies the account code on the device.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device - only target devices are supported.</param>
        /// <param name="connectionString">Connection string to connect to the client.</param>
        /// <returns>Device information for the device selected.</returns>
        Task<ServiceDeviceInfo> VerifyAccountCodeAsync(int clientIdentifier, int deviceIdentifier, Uri connectionString);

        /// <summary>
        /// Connects to the device.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="info">Device information.</param>
        /// <param name="action">Verification action.</param>
        /// <returns>True, if the device has been connected correctly, false otherwise.</returns>
        Task<bool> ConnectToDeviceAsync(int clientIdentifier, ServiceDeviceInfo info, UdAccVerificationAction action);

        /// <summary>
        /// Disconnects from the target device.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device to disconnect from. The client must be connected to this device.</param>
        /// <returns>A task object.</returns>
        Task DisconnectAsync(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Cancels any ongoing operation.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device to cancel operation for.</param>
        /// <returns>A task object.</returns>
        Task CancelAsync(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Selects a device state, i.e. a viewpoint on the device.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="accessType">Type of access to the device.</param>
        /// <param name="args">Device state name.</param>
        /// <returns>A task object.</returns>
        Task DeviceSelectedAsync(int clientIdentifier, int deviceIdentifier, AccessType accessType, params object[] args);

        /// <summary>
        /// Notifies the service that a device is not selected any more.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <returns>A task object.</returns>
        Task DeviceUnselectedAsync(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Registeres the client application onto the service application.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="clientType">Client application type, one of <see cref="ClientType"/>.
        /// </param>
        /// <param name="connectionString">Client connection string.</param>
        /// <param name="databaseUid">Database uuid.</param>
        /// <returns>A task object.</returns>
        Task ClientRegisterAsync(int clientIdentifier, ClientType clientType, string connectionString, string databaseUid);

        /// <summary>
        /// Unregisteres the client application.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <returns>A task object.</returns>
        Task ClientUnregisterAsync(int clientIdentifier);

        /// <summary>
        /// Gets a physical information for a device.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <returns>A task object.</returns>
        Task<ServiceDeviceInfo> GetPhysicalDeviceInfoAsync(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Sends an OH request to the device.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the device, from which the OH request should be sent.</param>
        /// <param name="OHRequest">OH request.</param>
        /// <returns>A task object, with an OH request result.</returns>
        Task<OHRequestResult> OHRequestAsync(int clientIdentifier, int deviceIdentifier, string OHRequest);

        /// <summary>
        /// Discovers a device, asynchronously.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="connectionString">Connection string containing all information, for instance an IP/Port.</param>
        /// <param name="pluginIdentifier">Plugin identifier.</param>
        /// <returns>A task object.</returns>
        Task DiscoverDeviceAsync(int clientIdentifier, Uri connectionString, Guid pluginIdentifier);

        /// <summary>
        /// Cancels discovery on the device.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Device identifier.</param>
        /// <param name="connectionString">Connection string containing all information, for instance an IP/Port.</param>
        /// <returns>A task object.</returns>
        Task CancelDiscoverDeviceAsync(int clientIdentifier, Guid deviceIdentifier, Uri connectionString);

        /// <summary>
        /// Imports a new device: assignes a database identifier to the device info in the plugin, but doesn't save data.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Signifies a target device.</param>
        /// <param name="pluginIdentifier">Plugin identifier.</param>
        /// <param name="authorizationParameters">Authorization parameters</param>
        /// <param name="connectionString">Connection string.</param>
        /// <returns>Import process status.</returns>
        Task<ImportDeviceStatus> ImportNewDeviceAsync(int clientIdentifier, int deviceIdentifier, Guid pluginIdentifier, 
            string authorizationParameters, Uri connectionString);

        /// <summary>
        /// Assignes a configuration from the old device to the new device.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Identifier of the new device, i.e. a device that will 
        /// have information from the old device assigned.</param>
        /// <param name="currentPhysicalIdentifier">Physical identifier of the new device that the
        /// configuration will be assigned to.</param>
        /// <param name="oldPhysicalIdentifier">Physical identifier of the old device to copy the
        /// data from.</param>
        /// <param name="authorizationParameters">Authorization parameters</param>
        /// <param name="connectionString">Connection string.</param>
        /// <returns>True, if the old device has been assigned to the new one.</returns>
        Task<ImportDeviceStatus> AssignDeviceAsync(int clientIdentifier, int deviceIdentifier, Guid currentPhysicalIdentifier,
            Guid oldPhysicalIdentifier, string authorizationParameters, Uri connectionString);

		/// <summary>
		/// Resolves an existing device in the database.
		/// </summary>
		/// <param name="clientIdentifier">Identifier of the client session.</param>
		/// <param name="deviceInfo">Device information matching the device in the devicebase.
		/// </param>
		/// <param name="action">Verification action.</param>
		/// <returns>True, if the operation succeeded, false otherwise.</returns>
        Task<ImportDeviceStatus> ResolveDeviceAsync(int clientIdentifier, ServiceDeviceInfo deviceInfo, UdAccVerificationAction action);

        /// <summary>
        /// Perfomrs a new operation on the device.
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Signifies a target device.</param>
        /// <param name="deviceType">Device type that will be checked if corresponds to
        /// the the deviceList.</param>
        /// <param name="commandId">Identifier of the command on the target device.</param>
        /// <param name="deviceList">List of device identifiers that will be updated.</param>
        /// <param name="actionType">Type of action to be performed.</param>
        /// <param name="args">Additional command-specific arguments.</param>
        /// <returns>A task object.</returns>
        /// </summary>
        Task PerformOperationAsync(int clientIdentifier, int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, params object[] args);

        /// <summary>
        /// Requests an update of device flags.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Signifies a target device.</param>
        /// <param name="deviceType">Device type.</param>
        /// <returns>A task object.</returns>
        Task RequestDeviceFlagsAsync(int clientIdentifier, int deviceIdentifier, int deviceType);

        /// <summary>
        /// Requests a code for device reset from the device.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Signifies a target device.</param>
        /// <returns>Reset code.</returns>
        Task<int> RequestEngineerResetCodeAsync(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Request a reports.
        /// <param name="clientIdentifier">Identifier of the client session.</param>
        /// <param name="deviceIdentifier">Signifies a target device.</param>
        /// <param name="documentType">Display the additional parameters.</param>
        /// <param name="contentType">Content type.</param>
        /// <param name="args">Additional command-specific arguments.</param>
        /// <returns>A task object.</returns>
        /// </summary>
        Task RequestReportAsync(int clientIdentifier, int deviceIdentifier, DocumentType documentType, ContentType contentType, params object[] args);

        /// <summary>
        /// Get status of modem lines that are managed by the service
        /// </summary>
        /// <returns>Modem status</returns>
        Task<ModemStatus[]> GetModemStatusAsync();

        /// <summary>
        /// Get various parameters from the service
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session</param>
        /// <returns>Service parameters</returns>
        Task<ServiceParams> GetServiceParamsAsync(int clientIdentifier);

        /// <summary>
        /// Request information about devices that could be communicated with
        /// through the service
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session</param>
        Task RequestDeviceInfoAsync(int clientIdentifier);

        /// <summary>
        /// Request to change client type. Will cancel any ongoing operation.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of the client session</param>
        /// <param name="clientType">Client application type, one of <see cref="ClientType"/>.</param>
        /// <returns>true on success or false on failure. Reason for failure can not be obatined.</returns>
        Task<bool> ChangeClientTypeAsync(int clientIdentifier, ClientType clientType);
    }
}
