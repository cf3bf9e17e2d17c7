#pragma warning disable 1591

namespace ServicesManager.CommunicationService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IPanelConnectionCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/DeviceStateChanged")]
        void DeviceStateChanged(int deviceIdentifier, UdPluginApi.UdDeviceState deviceState, int commServiceId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceStateChanged")]
        System.IAsyncResult BeginDeviceStateChanged(int deviceIdentifier, UdPluginApi.UdDeviceState deviceState, int commServiceId, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceStateChanged(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/DeviceProgressChanged")]
        void DeviceProgressChanged(int deviceIdentifier, bool active, string name, int progress, string message, UdPluginApi.UdProgressError errorState, int completeCommandId, int commServiceId, bool canceled);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceProgressChanged")]
        System.IAsyncResult BeginDeviceProgressChanged(int deviceIdentifier, bool active, string name, int progress, string message, UdPluginApi.UdProgressError errorState, int completeCommandId, int commServiceId, bool canceled, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceProgressChanged(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/DeviceFlagsChanged")]
        void DeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, System.Collections.Generic.Dictionary<string, bool> deviceFlags);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceFlagsChanged")]
        System.IAsyncResult BeginDeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, System.Collections.Generic.Dictionary<string, bool> deviceFlags, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceFlagsChanged(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/DeviceTimeChanged")]
        void DeviceTimeChanged(int deviceIdentifier, System.TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceTimeChanged")]
        System.IAsyncResult BeginDeviceTimeChanged(int deviceIdentifier, System.TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceTimeChanged(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/DeviceLiveLogChanged")]
        void DeviceLiveLogChanged(int deviceIdentifier, System.DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, System.Nullable<int> area, System.Nullable<long> details);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceLiveLogChanged")]
        System.IAsyncResult BeginDeviceLiveLogChanged(int deviceIdentifier, System.DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, System.Nullable<int> area, System.Nullable<long> details, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceLiveLogChanged(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/FileInfo")]
        void FileInfo(int deviceIdentifier, byte[] content, UdPluginApi.ContentType type, UdPluginApi.DocumentType docType);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/FileInfo")]
        System.IAsyncResult BeginFileInfo(int deviceIdentifier, byte[] content, UdPluginApi.ContentType type, UdPluginApi.DocumentType docType, System.AsyncCallback callback, object asyncState);
        
        void EndFileInfo(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/TestCall")]
        void TestCall();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/TestCall")]
        System.IAsyncResult BeginTestCall(System.AsyncCallback callback, object asyncState);
        
        void EndTestCall(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/DeviceArrived")]
        void DeviceArrived(ServiceDeviceInfo info);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceArrived")]
        System.IAsyncResult BeginDeviceArrived(ServiceDeviceInfo info, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceArrived(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/DeviceControlProgressChanged")]
        void DeviceControlProgressChanged(int deviceIdentifier, int progress, string message, UdPluginApi.UdLogSeverity severity);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceControlProgressChanged")]
        System.IAsyncResult BeginDeviceControlProgressChanged(int deviceIdentifier, int progress, string message, UdPluginApi.UdLogSeverity severity, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceControlProgressChanged(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/DeviceControlViewChanged")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ClientType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OHRequestResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OHRequestStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ImportDeviceStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ErrorHandling))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ModemStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.KeyValuePair<string, int>[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.KeyValuePair<string, int>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(AccessType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdPluginApi.DocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdPluginApi.UdAccVerificationAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdPluginApi.UdAccVerificationStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdPluginApi.UdModemState))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdPluginApi.UdLogSeverity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdPluginApi.UdProgressError))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ErrorCode))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ModemStatus[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ServiceControlAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ServiceParams))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ServiceDeviceInfo))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(int[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<string, bool>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdPluginApi.UdDeviceState))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UdPluginApi.ContentType))]
        void DeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int action, int step, object[] objectValue, int resultType, byte[] file);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/DeviceControlViewChanged")]
        System.IAsyncResult BeginDeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int action, int step, object[] objectValue, int resultType, byte[] file, System.AsyncCallback callback, object asyncState);
        
        void EndDeviceControlViewChanged(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IPanelConnection/PhysicalDeviceInfo")]
        void PhysicalDeviceInfo(ServiceDeviceInfo info);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://tempuri.org/IPanelConnection/PhysicalDeviceInfo")]
        System.IAsyncResult BeginPhysicalDeviceInfo(ServiceDeviceInfo info, System.AsyncCallback callback, object asyncState);
        
        void EndPhysicalDeviceInfo(System.IAsyncResult result);
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="ImportDeviceStatus", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ImportDeviceStatus {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotConnected = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlreadyInUse = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EncKeyMayBeWrong = 5,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="OHRequestStatus", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum OHRequestStatus {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoOHDefined = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OHNotResponding = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OHCallbackNotsupported = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoCSDefined = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RequestSucceeded = 200,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoDeviceHeartBeat = 201,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UndefinedError = 400,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoDeviceAvaialble = 404,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CommandNotRecognized = 500,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceControlAction", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ServiceControlAction {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RestartService = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RestartModems = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SuspendModem = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ResumeModem = 4,
    }
}

#pragma warning restore 1591
