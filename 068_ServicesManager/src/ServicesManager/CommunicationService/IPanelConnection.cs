namespace ServicesManager.CommunicationService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CommunicationService.IPanelConnection", CallbackContract=typeof(ServicesManager.CommunicationService.IPanelConnectionCallback), SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IPanelConnection {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/Initialize", ReplyAction="http://tempuri.org/IPanelConnection/InitializeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/InitializeErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        bool Initialize(string culture);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/Initialize", ReplyAction="http://tempuri.org/IPanelConnection/InitializeResponse")]
        System.IAsyncResult BeginInitialize(string culture, System.AsyncCallback callback, object asyncState);
        
        bool EndInitialize(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ServiceControl", ReplyAction="http://tempuri.org/IPanelConnection/ServiceControlResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ServiceControlErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.OHRequestResult))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdLogSeverity))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceControlAction))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceDeviceInfo))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.DocumentType))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.AccessType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdProgressError))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdDeviceState))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.ContentType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationAction))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorHandling))]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.OHRequestStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ImportDeviceStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdModemState))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceParams))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ModemStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(int[]))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, bool>))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ClientType))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorCode))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>[]))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ModemStatus[]))]
        void ServiceControl(CommunicationService.ServiceControlAction serviceControlAcion, object[] args);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ServiceControl", ReplyAction="http://tempuri.org/IPanelConnection/ServiceControlResponse")]
        System.IAsyncResult BeginServiceControl(CommunicationService.ServiceControlAction serviceControlAcion, object[] args, System.AsyncCallback callback, object asyncState);
        
        void EndServiceControl(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/Done", ReplyAction="http://tempuri.org/IPanelConnection/DoneResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/DoneErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void Done();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/Done", ReplyAction="http://tempuri.org/IPanelConnection/DoneResponse")]
        System.IAsyncResult BeginDone(System.AsyncCallback callback, object asyncState);
        
        void EndDone(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ExecuteFullUpload", ReplyAction="http://tempuri.org/IPanelConnection/ExecuteFullUploadResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ExecuteFullUploadErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        bool ExecuteFullUpload(int clientIdentifier, int deviceIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ExecuteFullUpload", ReplyAction="http://tempuri.org/IPanelConnection/ExecuteFullUploadResponse")]
        System.IAsyncResult BeginExecuteFullUpload(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState);
        
        bool EndExecuteFullUpload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ExecuteCommand", ReplyAction="http://tempuri.org/IPanelConnection/ExecuteCommandResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ExecuteCommandErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceParams))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorHandling))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.OHRequestResult))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorCode))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ImportDeviceStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>[]))]
        [System.ServiceModel.ServiceKnownType(typeof(OHRequestStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.ContentType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.DocumentType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(ModemStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ClientType))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ModemStatus[]))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdDeviceState))]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceDeviceInfo))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdModemState))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdProgressError))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, bool>))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.AccessType))]
        [System.ServiceModel.ServiceKnownType(typeof(int[]))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceControlAction))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdLogSeverity))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationAction))]
        bool ExecuteCommand(int clientIdentifier, int deviceIdentifier, int commandId, object[] args);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ExecuteCommand", ReplyAction="http://tempuri.org/IPanelConnection/ExecuteCommandResponse")]
        System.IAsyncResult BeginExecuteCommand(int clientIdentifier, int deviceIdentifier, int commandId, object[] args, System.AsyncCallback callback, object asyncState);
        
        bool EndExecuteCommand(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/StartCommandAndControl", ReplyAction="http://tempuri.org/IPanelConnection/StartCommandAndControlResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/StartCommandAndControlErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void StartCommandAndControl(int clientIdentifier, int deviceIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/StartCommandAndControl", ReplyAction="http://tempuri.org/IPanelConnection/StartCommandAndControlResponse")]
        System.IAsyncResult BeginStartCommandAndControl(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState);
        
        void EndStartCommandAndControl(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/StopCommandAndControl", ReplyAction="http://tempuri.org/IPanelConnection/StopCommandAndControlResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/StopCommandAndControlErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void StopCommandAndControl(int clientIdentifier, int deviceIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/StopCommandAndControl", ReplyAction="http://tempuri.org/IPanelConnection/StopCommandAndControlResponse")]
        System.IAsyncResult BeginStopCommandAndControl(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState);
        
        void EndStopCommandAndControl(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ReconnectCommandAndControl", ReplyAction="http://tempuri.org/IPanelConnection/ReconnectCommandAndControlResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ReconnectCommandAndControlErrorHandlingFault" +
            "", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void ReconnectCommandAndControl(int clientIdentifier, int deviceIdentifier, string login);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ReconnectCommandAndControl", ReplyAction="http://tempuri.org/IPanelConnection/ReconnectCommandAndControlResponse")]
        System.IAsyncResult BeginReconnectCommandAndControl(int clientIdentifier, int deviceIdentifier, string login, System.AsyncCallback callback, object asyncState);
        
        void EndReconnectCommandAndControl(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/VerifyAccountCode", ReplyAction="http://tempuri.org/IPanelConnection/VerifyAccountCodeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/VerifyAccountCodeErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        CommunicationService.ServiceDeviceInfo VerifyAccountCode(int clientIdentifier, int deviceIdentifier, System.Uri connectionString);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/VerifyAccountCode", ReplyAction="http://tempuri.org/IPanelConnection/VerifyAccountCodeResponse")]
        System.IAsyncResult BeginVerifyAccountCode(int clientIdentifier, int deviceIdentifier, System.Uri connectionString, System.AsyncCallback callback, object asyncState);
        
        CommunicationService.ServiceDeviceInfo EndVerifyAccountCode(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ConnectToDevice", ReplyAction="http://tempuri.org/IPanelConnection/ConnectToDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ConnectToDeviceErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        bool ConnectToDevice(int clientIdentifier, CommunicationService.ServiceDeviceInfo info, UdPluginApi.UdAccVerificationAction action);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ConnectToDevice", ReplyAction="http://tempuri.org/IPanelConnection/ConnectToDeviceResponse")]
        System.IAsyncResult BeginConnectToDevice(int clientIdentifier, CommunicationService.ServiceDeviceInfo info, UdPluginApi.UdAccVerificationAction action, System.AsyncCallback callback, object asyncState);
        
        bool EndConnectToDevice(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/Disconnect", ReplyAction="http://tempuri.org/IPanelConnection/DisconnectResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/DisconnectErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void Disconnect(int clientIdentifier, int deviceIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/Disconnect", ReplyAction="http://tempuri.org/IPanelConnection/DisconnectResponse")]
        System.IAsyncResult BeginDisconnect(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState);
        
        void EndDisconnect(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/Cancel", ReplyAction="http://tempuri.org/IPanelConnection/CancelResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/CancelErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void Cancel(int clientIdentifier, int deviceIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/Cancel", ReplyAction="http://tempuri.org/IPanelConnection/CancelResponse")]
        System.IAsyncResult BeginCancel(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState);
        
        void EndCancel(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/DeviceSelected", ReplyAction="http://tempuri.org/IPanelConnection/DeviceSelectedResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/DeviceSelectedErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, bool>))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.AccessType))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceControlAction))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceParams))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceDeviceInfo))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdLogSeverity))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.DocumentType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdProgressError))]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorHandling))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdModemState))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdDeviceState))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.OHRequestStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(int[]))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationAction))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorCode))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.OHRequestResult))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ModemStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ModemStatus[]))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ImportDeviceStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ClientType))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>[]))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.ContentType))]
        void DeviceSelected(int clientIdentifier, int deviceIdentifier, CommunicationService.AccessType accessType, object[] args);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceSelected", ReplyAction="http://tempuri.org/IPanelConnection/DeviceSelectedResponse")]
        System.IAsyncResult BeginDeviceSelected(int clientIdentifier, int deviceIdentifier, CommunicationService.AccessType accessType, object[] args, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceSelected(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/DeviceUnselected", ReplyAction="http://tempuri.org/IPanelConnection/DeviceUnselectedResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/DeviceUnselectedErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void DeviceUnselected(int clientIdentifier, int deviceIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceUnselected", ReplyAction="http://tempuri.org/IPanelConnection/DeviceUnselectedResponse")]
        System.IAsyncResult BeginDeviceUnselected(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceUnselected(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ClientRegister", ReplyAction="http://tempuri.org/IPanelConnection/ClientRegisterResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ClientRegisterErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void ClientRegister(int clientIdentifier, CommunicationService.ClientType clientType, string connectionString, string databaseUid);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ClientRegister", ReplyAction="http://tempuri.org/IPanelConnection/ClientRegisterResponse")]
        System.IAsyncResult BeginClientRegister(int clientIdentifier, CommunicationService.ClientType clientType, string connectionString, string databaseUid, System.AsyncCallback callback, object asyncState);
        
        void EndClientRegister(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ClientUnregister", ReplyAction="http://tempuri.org/IPanelConnection/ClientUnregisterResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ClientUnregisterErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void ClientUnregister(int clientIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ClientUnregister", ReplyAction="http://tempuri.org/IPanelConnection/ClientUnregisterResponse")]
        System.IAsyncResult BeginClientUnregister(int clientIdentifier, System.AsyncCallback callback, object asyncState);
        
        void EndClientUnregister(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/GetPhysicalDeviceInfo", ReplyAction="http://tempuri.org/IPanelConnection/GetPhysicalDeviceInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/GetPhysicalDeviceInfoErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        CommunicationService.ServiceDeviceInfo GetPhysicalDeviceInfo(int clientIdentifier, int deviceIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/GetPhysicalDeviceInfo", ReplyAction="http://tempuri.org/IPanelConnection/GetPhysicalDeviceInfoResponse")]
        System.IAsyncResult BeginGetPhysicalDeviceInfo(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState);
        
        CommunicationService.ServiceDeviceInfo EndGetPhysicalDeviceInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/OHRequest", ReplyAction="http://tempuri.org/IPanelConnection/OHRequestResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/OHRequestErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        CommunicationService.OHRequestResult OHRequest(int clientIdentifier, int deviceIdentifier, [System.ServiceModel.MessageParameterAttribute(Name="OHRequest")] string OHRequest1);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/OHRequest", ReplyAction="http://tempuri.org/IPanelConnection/OHRequestResponse")]
        System.IAsyncResult BeginOHRequest(int clientIdentifier, int deviceIdentifier, string OHRequest, System.AsyncCallback callback, object asyncState);
        
        CommunicationService.OHRequestResult EndOHRequest(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/DiscoverDevice", ReplyAction="http://tempuri.org/IPanelConnection/DiscoverDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/DiscoverDeviceErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void DiscoverDevice(int clientIdentifier, System.Uri connectionString, System.Guid pluginIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DiscoverDevice", ReplyAction="http://tempuri.org/IPanelConnection/DiscoverDeviceResponse")]
        System.IAsyncResult BeginDiscoverDevice(int clientIdentifier, System.Uri connectionString, System.Guid pluginIdentifier, System.AsyncCallback callback, object asyncState);
        
        void EndDiscoverDevice(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/CancelDiscoverDevice", ReplyAction="http://tempuri.org/IPanelConnection/CancelDiscoverDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/CancelDiscoverDeviceErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void CancelDiscoverDevice(int clientIdentifier, System.Guid deviceIdentifier, System.Uri connectionString);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/CancelDiscoverDevice", ReplyAction="http://tempuri.org/IPanelConnection/CancelDiscoverDeviceResponse")]
        System.IAsyncResult BeginCancelDiscoverDevice(int clientIdentifier, System.Guid deviceIdentifier, System.Uri connectionString, System.AsyncCallback callback, object asyncState);
        
        void EndCancelDiscoverDevice(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ImportNewDevice", ReplyAction="http://tempuri.org/IPanelConnection/ImportNewDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ImportNewDeviceErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        CommunicationService.ImportDeviceStatus ImportNewDevice(int clientIdentifier, int deviceIdentifier, System.Guid pluginIdentifier, string authorizationParameters, System.Uri connectionString);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ImportNewDevice", ReplyAction="http://tempuri.org/IPanelConnection/ImportNewDeviceResponse")]
        System.IAsyncResult BeginImportNewDevice(int clientIdentifier, int deviceIdentifier, System.Guid pluginIdentifier, string authorizationParameters, System.Uri connectionString, System.AsyncCallback callback, object asyncState);
        
        CommunicationService.ImportDeviceStatus EndImportNewDevice(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/AssignDevice", ReplyAction="http://tempuri.org/IPanelConnection/AssignDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/AssignDeviceErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        CommunicationService.ImportDeviceStatus AssignDevice(int clientIdentifier, int deviceIdentifier, System.Guid currentPhysicalIdentifier, System.Guid oldPhysicalIdentifier, string authorizationParameters, System.Uri connectionString);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/AssignDevice", ReplyAction="http://tempuri.org/IPanelConnection/AssignDeviceResponse")]
        System.IAsyncResult BeginAssignDevice(int clientIdentifier, int deviceIdentifier, System.Guid currentPhysicalIdentifier, System.Guid oldPhysicalIdentifier, string authorizationParameters, System.Uri connectionString, System.AsyncCallback callback, object asyncState);
        
        CommunicationService.ImportDeviceStatus EndAssignDevice(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ResolveDevice", ReplyAction="http://tempuri.org/IPanelConnection/ResolveDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ResolveDeviceErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        CommunicationService.ImportDeviceStatus ResolveDevice(int clientIdentifier, CommunicationService.ServiceDeviceInfo deviceInfo, UdPluginApi.UdAccVerificationAction action);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ResolveDevice", ReplyAction="http://tempuri.org/IPanelConnection/ResolveDeviceResponse")]
        System.IAsyncResult BeginResolveDevice(int clientIdentifier, CommunicationService.ServiceDeviceInfo deviceInfo, UdPluginApi.UdAccVerificationAction action, System.AsyncCallback callback, object asyncState);
        
        CommunicationService.ImportDeviceStatus EndResolveDevice(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/PerformOperation", ReplyAction="http://tempuri.org/IPanelConnection/PerformOperationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/PerformOperationErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceControlAction))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ModemStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ModemStatus[]))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorCode))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdLogSeverity))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ImportDeviceStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceDeviceInfo))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationAction))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.OHRequestResult))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, bool>))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdModemState))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>[]))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdProgressError))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.OHRequestStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.AccessType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.ContentType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.DocumentType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdDeviceState))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ClientType))]
        [System.ServiceModel.ServiceKnownType(typeof(int[]))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceParams))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorHandling))]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void PerformOperation(int clientIdentifier, int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, object[] args);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/PerformOperation", ReplyAction="http://tempuri.org/IPanelConnection/PerformOperationResponse")]
        System.IAsyncResult BeginPerformOperation(int clientIdentifier, int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, object[] args, System.AsyncCallback callback, object asyncState);
        
        void EndPerformOperation(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/RequestDeviceFlags", ReplyAction="http://tempuri.org/IPanelConnection/RequestDeviceFlagsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/RequestDeviceFlagsErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void RequestDeviceFlags(int clientIdentifier, int deviceIdentifier, int deviceType);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/RequestDeviceFlags", ReplyAction="http://tempuri.org/IPanelConnection/RequestDeviceFlagsResponse")]
        System.IAsyncResult BeginRequestDeviceFlags(int clientIdentifier, int deviceIdentifier, int deviceType, System.AsyncCallback callback, object asyncState);
        
        void EndRequestDeviceFlags(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/RequestEngineerResetCode", ReplyAction="http://tempuri.org/IPanelConnection/RequestEngineerResetCodeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/RequestEngineerResetCodeErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        int RequestEngineerResetCode(int clientIdentifier, int deviceIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/RequestEngineerResetCode", ReplyAction="http://tempuri.org/IPanelConnection/RequestEngineerResetCodeResponse")]
        System.IAsyncResult BeginRequestEngineerResetCode(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState);
        
        int EndRequestEngineerResetCode(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/RequestReport", ReplyAction="http://tempuri.org/IPanelConnection/RequestReportResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/RequestReportErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.OHRequestStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ClientType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdProgressError))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceControlAction))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>[]))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdLogSeverity))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.ContentType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.DocumentType))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationAction))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdAccVerificationStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorCode))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdModemState))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, bool>))]
        [System.ServiceModel.ServiceKnownType(typeof(int[]))]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceParams))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ModemStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ModemStatus[]))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ImportDeviceStatus))]
        [System.ServiceModel.ServiceKnownType(typeof(UdPluginApi.UdDeviceState))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ServiceDeviceInfo))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.OHRequestResult))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.AccessType))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, int>))]
        [System.ServiceModel.ServiceKnownType(typeof(CommunicationService.ErrorHandling))]
        void RequestReport(int clientIdentifier, int deviceIdentifier, UdPluginApi.DocumentType documentType, UdPluginApi.ContentType contentType, object[] args);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/RequestReport", ReplyAction="http://tempuri.org/IPanelConnection/RequestReportResponse")]
        System.IAsyncResult BeginRequestReport(int clientIdentifier, int deviceIdentifier, UdPluginApi.DocumentType documentType, UdPluginApi.ContentType contentType, object[] args, System.AsyncCallback callback, object asyncState);
        
        void EndRequestReport(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/GetModemStatus", ReplyAction="http://tempuri.org/IPanelConnection/GetModemStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/GetModemStatusErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        CommunicationService.ModemStatus[] GetModemStatus();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/GetModemStatus", ReplyAction="http://tempuri.org/IPanelConnection/GetModemStatusResponse")]
        System.IAsyncResult BeginGetModemStatus(System.AsyncCallback callback, object asyncState);
        
        CommunicationService.ModemStatus[] EndGetModemStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/GetServiceParams", ReplyAction="http://tempuri.org/IPanelConnection/GetServiceParamsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/GetServiceParamsErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        CommunicationService.ServiceParams GetServiceParams(int clientIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/GetServiceParams", ReplyAction="http://tempuri.org/IPanelConnection/GetServiceParamsResponse")]
        System.IAsyncResult BeginGetServiceParams(int clientIdentifier, System.AsyncCallback callback, object asyncState);
        
        CommunicationService.ServiceParams EndGetServiceParams(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/RequestDeviceInfo", ReplyAction="http://tempuri.org/IPanelConnection/RequestDeviceInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/RequestDeviceInfoErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        void RequestDeviceInfo(int clientIdentifier);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/RequestDeviceInfo", ReplyAction="http://tempuri.org/IPanelConnection/RequestDeviceInfoResponse")]
        System.IAsyncResult BeginRequestDeviceInfo(int clientIdentifier, System.AsyncCallback callback, object asyncState);
        
        void EndRequestDeviceInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPanelConnection/ChangeClientType", ReplyAction="http://tempuri.org/IPanelConnection/ChangeClientTypeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CommunicationService.ErrorHandling), Action="http://tempuri.org/IPanelConnection/ChangeClientTypeErrorHandlingFault", Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
        bool ChangeClientType(int clientIdentifier, CommunicationService.ClientType clientType);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/ChangeClientType", ReplyAction="http://tempuri.org/IPanelConnection/ChangeClientTypeResponse")]
        System.IAsyncResult BeginChangeClientType(int clientIdentifier, CommunicationService.ClientType clientType, System.AsyncCallback callback, object asyncState);
        
        bool EndChangeClientType(System.IAsyncResult result);
    }
}
