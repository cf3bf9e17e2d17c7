#pragma warning disable 1591

namespace ServicesManager.CommunicationService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PanelConnectionClient : System.ServiceModel.DuplexClientBase<ServicesManager.CommunicationService.IPanelConnection>, ServicesManager.CommunicationService.IPanelConnection {
        
        public PanelConnectionClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public bool Initialize(string culture) {
            return base.Channel.Initialize(culture);
        }
        
        public System.IAsyncResult BeginInitialize(string culture, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginInitialize(culture, callback, asyncState);
        }
        
        public bool EndInitialize(System.IAsyncResult result) {
            return base.Channel.EndInitialize(result);
        }
        
        public void ServiceControl(CommunicationService.ServiceControlAction serviceControlAcion, object[] args) {
            base.Channel.ServiceControl(serviceControlAcion, args);
        }
        
        public System.IAsyncResult BeginServiceControl(CommunicationService.ServiceControlAction serviceControlAcion, object[] args, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginServiceControl(serviceControlAcion, args, callback, asyncState);
        }
        
        public void EndServiceControl(System.IAsyncResult result) {
            base.Channel.EndServiceControl(result);
        }
        
        public void Done() {
            base.Channel.Done();
        }
        
        public System.IAsyncResult BeginDone(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDone(callback, asyncState);
        }
        
        public void EndDone(System.IAsyncResult result) {
            base.Channel.EndDone(result);
        }
        
        public bool ExecuteFullUpload(int clientIdentifier, int deviceIdentifier) {
            return base.Channel.ExecuteFullUpload(clientIdentifier, deviceIdentifier);
        }
        
        public System.IAsyncResult BeginExecuteFullUpload(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExecuteFullUpload(clientIdentifier, deviceIdentifier, callback, asyncState);
        }
        
        public bool EndExecuteFullUpload(System.IAsyncResult result) {
            return base.Channel.EndExecuteFullUpload(result);
        }
        
        public bool ExecuteCommand(int clientIdentifier, int deviceIdentifier, int commandId, object[] args) {
            return base.Channel.ExecuteCommand(clientIdentifier, deviceIdentifier, commandId, args);
        }
        
        public System.IAsyncResult BeginExecuteCommand(int clientIdentifier, int deviceIdentifier, int commandId, object[] args, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExecuteCommand(clientIdentifier, deviceIdentifier, commandId, args, callback, asyncState);
        }
        
        public bool EndExecuteCommand(System.IAsyncResult result) {
            return base.Channel.EndExecuteCommand(result);
        }
        
        public void StartCommandAndControl(int clientIdentifier, int deviceIdentifier) {
            base.Channel.StartCommandAndControl(clientIdentifier, deviceIdentifier);
        }
        
        public System.IAsyncResult BeginStartCommandAndControl(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginStartCommandAndControl(clientIdentifier, deviceIdentifier, callback, asyncState);
        }
        
        public void EndStartCommandAndControl(System.IAsyncResult result) {
            base.Channel.EndStartCommandAndControl(result);
        }
        
        public void StopCommandAndControl(int clientIdentifier, int deviceIdentifier) {
            base.Channel.StopCommandAndControl(clientIdentifier, deviceIdentifier);
        }
        
        public System.IAsyncResult BeginStopCommandAndControl(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginStopCommandAndControl(clientIdentifier, deviceIdentifier, callback, asyncState);
        }
        
        public void EndStopCommandAndControl(System.IAsyncResult result) {
            base.Channel.EndStopCommandAndControl(result);
        }
        
        public void ReconnectCommandAndControl(int clientIdentifier, int deviceIdentifier, string login) {
            base.Channel.ReconnectCommandAndControl(clientIdentifier, deviceIdentifier, login);
        }
        
        public System.IAsyncResult BeginReconnectCommandAndControl(int clientIdentifier, int deviceIdentifier, string login, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReconnectCommandAndControl(clientIdentifier, deviceIdentifier, login, callback, asyncState);
        }
        
        public void EndReconnectCommandAndControl(System.IAsyncResult result) {
            base.Channel.EndReconnectCommandAndControl(result);
        }
        
        public CommunicationService.ServiceDeviceInfo VerifyAccountCode(int clientIdentifier, int deviceIdentifier, System.Uri connectionString) {
            return base.Channel.VerifyAccountCode(clientIdentifier, deviceIdentifier, connectionString);
        }
        
        public System.IAsyncResult BeginVerifyAccountCode(int clientIdentifier, int deviceIdentifier, System.Uri connectionString, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginVerifyAccountCode(clientIdentifier, deviceIdentifier, connectionString, callback, asyncState);
        }
        
        public CommunicationService.ServiceDeviceInfo EndVerifyAccountCode(System.IAsyncResult result) {
            return base.Channel.EndVerifyAccountCode(result);
        }
        
        public bool ConnectToDevice(int clientIdentifier, CommunicationService.ServiceDeviceInfo info, UdPluginApi.UdAccVerificationAction action) {
            return base.Channel.ConnectToDevice(clientIdentifier, info, action);
        }
        
        public System.IAsyncResult BeginConnectToDevice(int clientIdentifier, CommunicationService.ServiceDeviceInfo info, UdPluginApi.UdAccVerificationAction action, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginConnectToDevice(clientIdentifier, info, action, callback, asyncState);
        }
        
        public bool EndConnectToDevice(System.IAsyncResult result) {
            return base.Channel.EndConnectToDevice(result);
        }
        
        public void Disconnect(int clientIdentifier, int deviceIdentifier) {
            base.Channel.Disconnect(clientIdentifier, deviceIdentifier);
        }
        
        public System.IAsyncResult BeginDisconnect(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDisconnect(clientIdentifier, deviceIdentifier, callback, asyncState);
        }
        
        public void EndDisconnect(System.IAsyncResult result) {
            base.Channel.EndDisconnect(result);
        }
        
        public void Cancel(int clientIdentifier, int deviceIdentifier) {
            base.Channel.Cancel(clientIdentifier, deviceIdentifier);
        }
        
        public System.IAsyncResult BeginCancel(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCancel(clientIdentifier, deviceIdentifier, callback, asyncState);
        }
        
        public void EndCancel(System.IAsyncResult result) {
            base.Channel.EndCancel(result);
        }
        
        public void DeviceSelected(int clientIdentifier, int deviceIdentifier, CommunicationService.AccessType accessType, object[] args) {
            base.Channel.DeviceSelected(clientIdentifier, deviceIdentifier, accessType, args);
        }
        
        public System.IAsyncResult BeginDeviceSelected(int clientIdentifier, int deviceIdentifier, CommunicationService.AccessType accessType, object[] args, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeviceSelected(clientIdentifier, deviceIdentifier, accessType, args, callback, asyncState);
        }
        
        public void EndDeviceSelected(System.IAsyncResult result) {
            base.Channel.EndDeviceSelected(result);
        }
        
        public void DeviceUnselected(int clientIdentifier, int deviceIdentifier) {
            base.Channel.DeviceUnselected(clientIdentifier, deviceIdentifier);
        }
        
        public System.IAsyncResult BeginDeviceUnselected(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeviceUnselected(clientIdentifier, deviceIdentifier, callback, asyncState);
        }
        
        public void EndDeviceUnselected(System.IAsyncResult result) {
            base.Channel.EndDeviceUnselected(result);
        }
        
        public void ClientRegister(int clientIdentifier, CommunicationService.ClientType clientType, string connectionString, string databaseUid) {
            base.Channel.ClientRegister(clientIdentifier, clientType, connectionString, databaseUid);
        }
        
        public System.IAsyncResult BeginClientRegister(int clientIdentifier, CommunicationService.ClientType clientType, string connectionString, string databaseUid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginClientRegister(clientIdentifier, clientType, connectionString, databaseUid, callback, asyncState);
        }
        
        public void EndClientRegister(System.IAsyncResult result) {
            base.Channel.EndClientRegister(result);
        }
        
        public void ClientUnregister(int clientIdentifier) {
            base.Channel.ClientUnregister(clientIdentifier);
        }
        
        public System.IAsyncResult BeginClientUnregister(int clientIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginClientUnregister(clientIdentifier, callback, asyncState);
        }
        
        public void EndClientUnregister(System.IAsyncResult result) {
            base.Channel.EndClientUnregister(result);
        }
        
        public CommunicationService.ServiceDeviceInfo GetPhysicalDeviceInfo(int clientIdentifier, int deviceIdentifier) {
            return base.Channel.GetPhysicalDeviceInfo(clientIdentifier, deviceIdentifier);
        }
        
        public System.IAsyncResult BeginGetPhysicalDeviceInfo(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPhysicalDeviceInfo(clientIdentifier, deviceIdentifier, callback, asyncState);
        }
        
        public CommunicationService.ServiceDeviceInfo EndGetPhysicalDeviceInfo(System.IAsyncResult result) {
            return base.Channel.EndGetPhysicalDeviceInfo(result);
        }
        
        public CommunicationService.OHRequestResult OHRequest(int clientIdentifier, int deviceIdentifier, string OHRequest1) {
            return base.Channel.OHRequest(clientIdentifier, deviceIdentifier, OHRequest1);
        }
        
        public System.IAsyncResult BeginOHRequest(int clientIdentifier, int deviceIdentifier, string OHRequest, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginOHRequest(clientIdentifier, deviceIdentifier, OHRequest, callback, asyncState);
        }
        
        public CommunicationService.OHRequestResult EndOHRequest(System.IAsyncResult result) {
            return base.Channel.EndOHRequest(result);
        }
        
        public void DiscoverDevice(int clientIdentifier, System.Uri connectionString, System.Guid pluginIdentifier) {
            base.Channel.DiscoverDevice(clientIdentifier, connectionString, pluginIdentifier);
        }
        
        public System.IAsyncResult BeginDiscoverDevice(int clientIdentifier, System.Uri connectionString, System.Guid pluginIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDiscoverDevice(clientIdentifier, connectionString, pluginIdentifier, callback, asyncState);
        }
        
        public void EndDiscoverDevice(System.IAsyncResult result) {
            base.Channel.EndDiscoverDevice(result);
        }
        
        public void CancelDiscoverDevice(int clientIdentifier, System.Guid deviceIdentifier, System.Uri connectionString) {
            base.Channel.CancelDiscoverDevice(clientIdentifier, deviceIdentifier, connectionString);
        }
        
        public System.IAsyncResult BeginCancelDiscoverDevice(int clientIdentifier, System.Guid deviceIdentifier, System.Uri connectionString, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCancelDiscoverDevice(clientIdentifier, deviceIdentifier, connectionString, callback, asyncState);
        }
        
        public void EndCancelDiscoverDevice(System.IAsyncResult result) {
            base.Channel.EndCancelDiscoverDevice(result);
        }
        
        public CommunicationService.ImportDeviceStatus ImportNewDevice(int clientIdentifier, int deviceIdentifier, System.Guid pluginIdentifier, string authorizationParameters, System.Uri connectionString) {
            return base.Channel.ImportNewDevice(clientIdentifier, deviceIdentifier, pluginIdentifier, authorizationParameters, connectionString);
        }
        
        public System.IAsyncResult BeginImportNewDevice(int clientIdentifier, int deviceIdentifier, System.Guid pluginIdentifier, string authorizationParameters, System.Uri connectionString, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginImportNewDevice(clientIdentifier, deviceIdentifier, pluginIdentifier, authorizationParameters, connectionString, callback, asyncState);
        }
        
        public CommunicationService.ImportDeviceStatus EndImportNewDevice(System.IAsyncResult result) {
            return base.Channel.EndImportNewDevice(result);
        }
        
        public CommunicationService.ImportDeviceStatus AssignDevice(int clientIdentifier, int deviceIdentifier, System.Guid currentPhysicalIdentifier, System.Guid oldPhysicalIdentifier, string authorizationParameters, System.Uri connectionString) {
            return base.Channel.AssignDevice(clientIdentifier, deviceIdentifier, currentPhysicalIdentifier, oldPhysicalIdentifier, authorizationParameters, connectionString);
        }
        
        public System.IAsyncResult BeginAssignDevice(int clientIdentifier, int deviceIdentifier, System.Guid currentPhysicalIdentifier, System.Guid oldPhysicalIdentifier, string authorizationParameters, System.Uri connectionString, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAssignDevice(clientIdentifier, deviceIdentifier, currentPhysicalIdentifier, oldPhysicalIdentifier, authorizationParameters, connectionString, callback, asyncState);
        }
        
        public CommunicationService.ImportDeviceStatus EndAssignDevice(System.IAsyncResult result) {
            return base.Channel.EndAssignDevice(result);
        }
        
        public CommunicationService.ImportDeviceStatus ResolveDevice(int clientIdentifier, CommunicationService.ServiceDeviceInfo deviceInfo, UdPluginApi.UdAccVerificationAction action) {
            return base.Channel.ResolveDevice(clientIdentifier, deviceInfo, action);
        }
        
        public System.IAsyncResult BeginResolveDevice(int clientIdentifier, CommunicationService.ServiceDeviceInfo deviceInfo, UdPluginApi.UdAccVerificationAction action, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginResolveDevice(clientIdentifier, deviceInfo, action, callback, asyncState);
        }
        
        public CommunicationService.ImportDeviceStatus EndResolveDevice(System.IAsyncResult result) {
            return base.Channel.EndResolveDevice(result);
        }
        
        public void PerformOperation(int clientIdentifier, int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, object[] args) {
            base.Channel.PerformOperation(clientIdentifier, deviceIdentifier, deviceType, commandId, deviceList, actionType, args);
        }
        
        public System.IAsyncResult BeginPerformOperation(int clientIdentifier, int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, object[] args, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPerformOperation(clientIdentifier, deviceIdentifier, deviceType, commandId, deviceList, actionType, args, callback, asyncState);
        }
        
        public void EndPerformOperation(System.IAsyncResult result) {
            base.Channel.EndPerformOperation(result);
        }
        
        public void RequestDeviceFlags(int clientIdentifier, int deviceIdentifier, int deviceType) {
            base.Channel.RequestDeviceFlags(clientIdentifier, deviceIdentifier, deviceType);
        }
        
        public System.IAsyncResult BeginRequestDeviceFlags(int clientIdentifier, int deviceIdentifier, int deviceType, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestDeviceFlags(clientIdentifier, deviceIdentifier, deviceType, callback, asyncState);
        }
        
        public void EndRequestDeviceFlags(System.IAsyncResult result) {
            base.Channel.EndRequestDeviceFlags(result);
        }
        
        public int RequestEngineerResetCode(int clientIdentifier, int deviceIdentifier) {
            return base.Channel.RequestEngineerResetCode(clientIdentifier, deviceIdentifier);
        }
        
        public System.IAsyncResult BeginRequestEngineerResetCode(int clientIdentifier, int deviceIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestEngineerResetCode(clientIdentifier, deviceIdentifier, callback, asyncState);
        }
        
        public int EndRequestEngineerResetCode(System.IAsyncResult result) {
            return base.Channel.EndRequestEngineerResetCode(result);
        }
        
        public void RequestReport(int clientIdentifier, int deviceIdentifier, UdPluginApi.DocumentType documentType, UdPluginApi.ContentType contentType, object[] args) {
            base.Channel.RequestReport(clientIdentifier, deviceIdentifier, documentType, contentType, args);
        }
        
        public System.IAsyncResult BeginRequestReport(int clientIdentifier, int deviceIdentifier, UdPluginApi.DocumentType documentType, UdPluginApi.ContentType contentType, object[] args, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestReport(clientIdentifier, deviceIdentifier, documentType, contentType, args, callback, asyncState);
        }
        
        public void EndRequestReport(System.IAsyncResult result) {
            base.Channel.EndRequestReport(result);
        }
        
        public CommunicationService.ModemStatus[] GetModemStatus() {
            return base.Channel.GetModemStatus();
        }
        
        public System.IAsyncResult BeginGetModemStatus(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetModemStatus(callback, asyncState);
        }
        
        public CommunicationService.ModemStatus[] EndGetModemStatus(System.IAsyncResult result) {
            return base.Channel.EndGetModemStatus(result);
        }
        
        public CommunicationService.ServiceParams GetServiceParams(int clientIdentifier) {
            return base.Channel.GetServiceParams(clientIdentifier);
        }
        
        public System.IAsyncResult BeginGetServiceParams(int clientIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetServiceParams(clientIdentifier, callback, asyncState);
        }
        
        public CommunicationService.ServiceParams EndGetServiceParams(System.IAsyncResult result) {
            return base.Channel.EndGetServiceParams(result);
        }
        
        public void RequestDeviceInfo(int clientIdentifier) {
            base.Channel.RequestDeviceInfo(clientIdentifier);
        }
        
        public System.IAsyncResult BeginRequestDeviceInfo(int clientIdentifier, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestDeviceInfo(clientIdentifier, callback, asyncState);
        }
        
        public void EndRequestDeviceInfo(System.IAsyncResult result) {
            base.Channel.EndRequestDeviceInfo(result);
        }
        
        public bool ChangeClientType(int clientIdentifier, CommunicationService.ClientType clientType) {
            return base.Channel.ChangeClientType(clientIdentifier, clientType);
        }
        
        public System.IAsyncResult BeginChangeClientType(int clientIdentifier, CommunicationService.ClientType clientType, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginChangeClientType(clientIdentifier, clientType, callback, asyncState);
        }
        
        public bool EndChangeClientType(System.IAsyncResult result) {
            return base.Channel.EndChangeClientType(result);
        }
    }
}

#pragma warning restore 1591
