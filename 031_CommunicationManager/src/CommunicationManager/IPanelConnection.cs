namespace CommunicationManager
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Linq;
    using System.ServiceModel;
    using RalroLin.Api;
    using RalroLin.Contract.CommunicationManager;
    using UdPluginApi;
    using UdPluginApi.Framework;

    /// <summary>
    /// IPanelConnection interface.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IPanelConnectionCallback), SessionMode = SessionMode.Required)]
    [ServiceKnownType(typeof(object[]))]
    [ServiceKnownType(typeof(int[]))]
    [ServiceKnownType(typeof(KeyValuePair<string, int>))]
    [ServiceKnownType(typeof(KeyValuePair<string, int>[]))]
    [ServiceKnownType(typeof(Dictionary<string, bool>))]
    [ServiceKnownType(typeof(ModemStatus[]))]
    public interface IPanelConnection
    {
        /// <summary>
        /// Initialize client connection by given UI language culture.
        /// </summary>
        /// <param name="culture">Current UI Language culture text.</param>
        /// <returns>Return of the initialization process.</returns>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        bool Initialize(string culture);

        /// <summary>
        /// Perform given action for current service.
        /// </summary>
        /// <param name="serviceControlAcion">Action service is expected to perform.</param>
        /// <param name="args">Parameters if needed for current service action.</param>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void ServiceControl(ServiceControlAction serviceControlAcion, params object[] args);

        /// <summary>
        /// Execute given command.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of client making request.</param>
        /// <param name="deviceIdentifier">Identifier of device vehicle is connected to.</param>
        /// <param name="commandId">Command to execute.</param>
        /// <param name="args">Parameters depending on devices needed in command.</param>
        /// <returns>Return value depends on command.</returns>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        bool ExecuteCommand(int clientIdentifier, int deviceIdentifier, int commandId, params object[] args);

        /// <summary>
        /// Stops command and control with the specified device.
        /// </summary>
        /// <param name="clientIdentifier">Client identifier.</param>
        /// <param name="deviceIdentifier">Device current client is control.</param>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        void StopCommandAndControl(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Verify account code.
        /// </summary>
        /// <param name="clientIdentifier">Identifier of client making request.</param>
        /// <param name="deviceIdentifier">Identifier of device vehicle is connected to.</param>
        /// <param name="connectionString">Information about account code that requires verification.</param>
        /// <returns>Return for information used for generating a UDGenericDevice.</returns>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        ServiceDeviceInfo VerifyAccountCode(int clientIdentifier, int deviceIdentifier, Uri connectionString);

        /// <summary>
        /// Close the connection with a specific device.
        /// </summary>
        /// <param name="clientIdentifier">Client identifier.</param>
        /// <param name="deviceIdentifier">Device to disconnect from.</param>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void Disconnect(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Cancels the active process for the selected device.
        /// </summary>
        /// <param name="clientIdentifier">Client identifier.</param>
        /// <param name="deviceIdentifier">Device to cancel operations for.</param>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        void Cancel(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Verify the selection by the system.
        /// </summary>
        /// <param name="clientIdentifier">Client identifier.</param>
        /// <param name="deviceIdentifier">Device selected.</param>
        /// <param name="accessType">Access type request as client by current client.</param>
        /// <param name="args">Parameters if needed for current request.</param>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        void DeviceSelected(int clientIdentifier, int deviceIdentifier, AccessType accessType, params object[] args);

        /// <summary>
        /// Verify the device de-selection by the system.
        /// </summary>
        /// <param name="clientIdentifier">Client identifier.</param>
        /// <param name="deviceIdentifier">Device unselected.</param>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void DeviceUnselected(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Register client in the service.
        /// </summary>
        /// <param name="clientIdentifier">Client identifier.</param>
        /// <param name="clientType">Received client type.</param>
        /// <param name="connectionString">Database connection string for client to access database.</param>
        /// <param name="databaseUid">Database UID for client to access database.</param>
        /// <exception cref="Exception">System was unable to add client as NonServiced, within EnableProcessing; or system was unable to set client as Serviced, in Initialized.</exception>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void ClientRegister(int clientIdentifier, ClientType clientType, string connectionString, string databaseUid);

        /// <summary>
        /// Unregister client.
        /// </summary>
        /// <param name="clientIdentifier">Client identifier.</param>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        void ClientUnregister(int clientIdentifier);

        /// <summary>
        /// Perform device discover from current client.
        /// </summary>
        /// <param name="clientIdentifier">Client performing device discover.</param>
        /// <param name="connectionString">Connection string needed for device discover.</param>
        /// <param name="pluginIdentifier">Plugin identifier of plugin performing device discover.</param>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void DiscoverDevice(int clientIdentifier, Uri connectionString, Guid pluginIdentifier);

        /// <summary>
        /// Cancel device discover from current client.
        /// </summary>
        /// <param name="clientIdentifier">Client ending device discover.</param>
        /// <param name="deviceIdentifier">Device unique identifier.</param>
        /// <param name="connectionString">Connection string needed for device discover.</param>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        void CancelDiscoverDevice(int clientIdentifier, Guid deviceIdentifier, Uri connectionString);

        /// <summary>
        /// Import new device.
        /// </summary>
        /// <param name="clientIdentifier">Client performing import.</param>
        /// <param name="deviceIdentifier">Device un-assigned UDGenericDevice ID; 0 for new UDGenericDevice assignment.</param>
        /// <param name="pluginIdentifier">Plugin identifier of plugin performing device discover.</param>
        /// <param name="authorizationParameters">Account code text.</param>
        /// <param name="connectionString">Connection string needed for device discover.</param>
        /// <exception cref="Exception">System was unable to import the device.</exception>
        /// <returns>Return success or fail of import attempt.</returns>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        ImportDeviceStatus ImportNewDevice(int clientIdentifier, int deviceIdentifier, Guid pluginIdentifier, string authorizationParameters, Uri connectionString);

        /// <summary>
        /// Use same existing device but for a different vehicle.
        /// </summary>
        /// <param name="clientIdentifier">Client assigning device.</param>
        /// <param name="deviceIdentifier">Identifier of device assigning to vehicle.</param>
        /// <param name="currentPhysicalIdentifier">Unique device identifier assigning to vehicle.</param>
        /// <param name="oldPhysicalIdentifier">Unique device identifier assigning to vehicle.</param>
        /// <param name="authorizationParameters">Account code text.</param>
        /// <param name="connectionString">Connection string needed for device discover.</param>
        /// <returns>Returns status code of assignment request.</returns>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        ImportDeviceStatus AssignDevice(int clientIdentifier, int deviceIdentifier, Guid currentPhysicalIdentifier, Guid oldPhysicalIdentifier, string authorizationParameters, Uri connectionString);

        /// <summary>
        /// Perform operation from client for selected device.
        /// </summary>
        /// <param name="clientIdentifier">Client making request.</param>
        /// <param name="deviceIdentifier">Identifier of device to perform request from.</param>
        /// <param name="deviceType">Type of device performing operation.</param>
        /// <param name="commandId">Id of command to perform.</param>
        /// <param name="deviceList">List of devices.</param>
        /// <param name="actionType">Type of action descriptor.</param>
        /// <param name="args">Depends on deviceType.</param>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        void PerformOperation(int clientIdentifier, int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, params object[] args);

        /// <summary>
        /// Request a Async process to get device flags available on current connected device.
        /// </summary>
        /// <param name="clientIdentifier">Client making request.</param>
        /// <param name="deviceIdentifier">Identifier of device to requesting data from.</param>
        /// <param name="deviceType">Type of device to request operations from.</param>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void RequestDeviceFlags(int clientIdentifier, int deviceIdentifier, int deviceType);

        /// <summary>
        /// Request reports in form of plugin provided document type and content type.
        /// </summary>
        /// <param name="clientIdentifier">Client making request.</param>
        /// <param name="deviceIdentifier">Unique device identifier.</param>
        /// <param name="documentType">Document descriptor.</param>
        /// <param name="contentType">Content descriptor.</param>
        /// <param name="args">Boolean flag to allows Document Content Type is a Report Type (such as Body Shop or Routine report).</param>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        void RequestReport(int clientIdentifier, int deviceIdentifier, DocumentType documentType, ContentType contentType, params object[] args);

        /// <summary>
        /// Change the client type of an already registered client.
        /// </summary>
        /// <param name="clientIdentifier">Client changing client type.</param>
        /// <param name="clientType">Type of client.</param>
        /// <returns>Returns the new client type was accepted.</returns>
        [OperationContract]
        [FaultContract(typeof(ErrorHandling))]
        bool ChangeClientType(int clientIdentifier, ClientType clientType);

        /// <summary>
        /// The client has finished with the service for now.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void Done();

        /// <summary>
        /// Uploads the whole configuration to the device.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        bool ExecuteFullUpload(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Starts command and control with the specified device.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void StartCommandAndControl(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Reconnects command and control with the specified device under the given login.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void ReconnectCommandAndControl(int clientIdentifier, int deviceIdentifier, string login);

        /// <summary>
        /// Connects to the device a verified account code found.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        bool ConnectToDevice(int clientIdentifier, ServiceDeviceInfo info, UdAccVerificationAction action);

        /// <summary>
        /// Information on the physical device connected as the given device.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        ServiceDeviceInfo GetPhysicalDeviceInfo(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Sends a request to the OH server for the given device.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        OHRequestResult OHRequest(int clientIdentifier, int deviceIdentifier, string OHRequest);

        /// <summary>
        /// Imports or assigns a device the service has found.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        ImportDeviceStatus ResolveDevice(int clientIdentifier, ServiceDeviceInfo deviceInfo, UdAccVerificationAction action);

        /// <summary>
        /// Asks the device for its engineer reset code.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        int RequestEngineerResetCode(int clientIdentifier, int deviceIdentifier);

        /// <summary>
        /// Status of the service's modems.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        ModemStatus[] GetModemStatus();

        /// <summary>
        /// The service's counts of clients, panels, channels and modems.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        ServiceParams GetServiceParams(int clientIdentifier);

        /// <summary>
        /// Sends the client the information of every device the service holds.
        /// </summary>
        [FaultContract(typeof(ErrorHandling))]
        [OperationContract]
        void RequestDeviceInfo(int clientIdentifier);
    }
}
