#pragma warning disable 1591

namespace ServicesManager.CommunicationService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceDeviceInfo", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
    [System.SerializableAttribute()]
    public partial class ServiceDeviceInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int deviceIdentifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DeviceIdentifier {
            get {
                return this.deviceIdentifierField;
            }
            set {
                this.deviceIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string customIdentifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CustomIdentifier {
            get {
                return this.customIdentifierField;
            }
            set {
                this.customIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string systemIdentifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SystemIdentifier {
            get {
                return this.systemIdentifierField;
            }
            set {
                this.systemIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string displayIdentifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DisplayIdentifier {
            get {
                return this.displayIdentifierField;
            }
            set {
                this.displayIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string modelField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string versionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid pluginTypeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid PluginType {
            get {
                return this.pluginTypeField;
            }
            set {
                this.pluginTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid deviceSystemIdentifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid DeviceSystemIdentifier {
            get {
                return this.deviceSystemIdentifierField;
            }
            set {
                this.deviceSystemIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Uri connectionStringField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Uri ConnectionString {
            get {
                return this.connectionStringField;
            }
            set {
                this.connectionStringField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool newDeviceArrivedField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NewDeviceArrived {
            get {
                return this.newDeviceArrivedField;
            }
            set {
                this.newDeviceArrivedField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int requestingClientIdentifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RequestingClientIdentifier {
            get {
                return this.requestingClientIdentifierField;
            }
            set {
                this.requestingClientIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool discoveredField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Discovered {
            get {
                return this.discoveredField;
            }
            set {
                this.discoveredField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UdPluginApi.UdAccVerificationStatus panelCodeStatusField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UdPluginApi.UdAccVerificationStatus PanelCodeStatus {
            get {
                return this.panelCodeStatusField;
            }
            set {
                this.panelCodeStatusField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int serviceIdentifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ServiceIdentifier {
            get {
                return this.serviceIdentifierField;
            }
            set {
                this.serviceIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UdPluginApi.UdDeviceState deviceStateField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UdPluginApi.UdDeviceState DeviceState {
            get {
                return this.deviceStateField;
            }
            set {
                this.deviceStateField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string panelTypeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PanelType {
            get {
                return this.panelTypeField;
            }
            set {
                this.panelTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string channelTypeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ChannelType {
            get {
                return this.channelTypeField;
            }
            set {
                this.channelTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UdPluginApi.UdModemState modemStateField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UdPluginApi.UdModemState ModemState {
            get {
                return this.modemStateField;
            }
            set {
                this.modemStateField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OHRequestResult", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
    [System.SerializableAttribute()]
    public partial class OHRequestResult : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private RalroLin.Contract.CommunicationManager.OHRequestStatus oHRequestStateField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public RalroLin.Contract.CommunicationManager.OHRequestStatus OHRequestState {
            get {
                return this.oHRequestStateField;
            }
            set {
                this.oHRequestStateField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string messageField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ModemStatus", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
    [System.SerializableAttribute()]
    public partial class ModemStatus : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int identifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string descriptionField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string networkIdentifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NetworkIdentifier {
            get {
                return this.networkIdentifierField;
            }
            set {
                this.networkIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int statusField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool suspendedField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Suspended {
            get {
                return this.suspendedField;
            }
            set {
                this.suspendedField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool readyField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Ready {
            get {
                return this.readyField;
            }
            set {
                this.readyField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceParams", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
    [System.SerializableAttribute()]
    public partial class ServiceParams : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int clientsNumberField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ClientsNumber {
            get {
                return this.clientsNumberField;
            }
            set {
                this.clientsNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int serviceIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ServiceId {
            get {
                return this.serviceIdField;
            }
            set {
                this.serviceIdField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool registeredField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Registered {
            get {
                return this.registeredField;
            }
            set {
                this.registeredField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.KeyValuePair<string, int>[] pSTNChannelsDefinedField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.KeyValuePair<string, int>[] PSTNChannelsDefined {
            get {
                return this.pSTNChannelsDefinedField;
            }
            set {
                this.pSTNChannelsDefinedField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.KeyValuePair<string, int>[] pSTNModemsReadyField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.KeyValuePair<string, int>[] PSTNModemsReady {
            get {
                return this.pSTNModemsReadyField;
            }
            set {
                this.pSTNModemsReadyField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int oHChannelsDefinedField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int OHChannelsDefined {
            get {
                return this.oHChannelsDefinedField;
            }
            set {
                this.oHChannelsDefinedField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool isSchedulerAvailableField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsSchedulerAvailable {
            get {
                return this.isSchedulerAvailableField;
            }
            set {
                this.isSchedulerAvailableField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int connectedPanelsField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ConnectedPanels {
            get {
                return this.connectedPanelsField;
            }
            set {
                this.connectedPanelsField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool tDA75ChannelSupportedField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool TDA75ChannelSupported {
            get {
                return this.tDA75ChannelSupportedField;
            }
            set {
                this.tDA75ChannelSupportedField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorHandling", Namespace="http://schemas.datacontract.org/2004/07/CommunicationManager")]
    [System.SerializableAttribute()]
    public partial class ErrorHandling : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ErrorCode codeField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ErrorCode Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string reasonField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Reason {
            get {
                return this.reasonField;
            }
            set {
                this.reasonField = value;
            }
        }
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string stackTraceField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StackTrace {
            get {
                return this.stackTraceField;
            }
            set {
                this.stackTraceField = value;
            }
        }
    }
    
}

#pragma warning restore 1591
