namespace CommunicationManager.Properties {
    
    /// <summary>
    /// The rest of the strings the service reads from its resources. The resource file is not in
    /// the sources, so each lookup fails the way the generated properties' lookups do.
    /// </summary>
    public partial class Resources {
        
        public static string BadModemClientMode {
            get {
                return ResourceManager.GetString("BadModemClientMode", resourceCulture);
            }
        }
        
        public static string Colon {
            get {
                return ResourceManager.GetString("Colon", resourceCulture);
            }
        }
        
        public static string CommandRequest {
            get {
                return ResourceManager.GetString("CommandRequest", resourceCulture);
            }
        }
        
        public static string DallatraConnectFailed {
            get {
                return ResourceManager.GetString("DallatraConnectFailed", resourceCulture);
            }
        }
        
        public static string DallatraConnectedToRelay {
            get {
                return ResourceManager.GetString("DallatraConnectedToRelay", resourceCulture);
            }
        }
        
        public static string DallatraConnectingToRelayServer {
            get {
                return ResourceManager.GetString("DallatraConnectingToRelayServer", resourceCulture);
            }
        }
        
        public static string DallatraInitiateFailed {
            get {
                return ResourceManager.GetString("DallatraInitiateFailed", resourceCulture);
            }
        }
        
        public static string DallatraOpenFailed {
            get {
                return ResourceManager.GetString("DallatraOpenFailed", resourceCulture);
            }
        }
        
        public static string DallatraRelayFoundWithProductKey {
            get {
                return ResourceManager.GetString("DallatraRelayFoundWithProductKey", resourceCulture);
            }
        }
        
        public static string DallatraSearchFailed {
            get {
                return ResourceManager.GetString("DallatraSearchFailed", resourceCulture);
            }
        }
        
        public static string DallatraSearchingForRelayServer {
            get {
                return ResourceManager.GetString("DallatraSearchingForRelayServer", resourceCulture);
            }
        }
        
        public static string Dot {
            get {
                return ResourceManager.GetString("Dot", resourceCulture);
            }
        }
        
        public static string ExecuteStartCreatingCommandControl {
            get {
                return ResourceManager.GetString("ExecuteStartCreatingCommandControl", resourceCulture);
            }
        }
        
        public static string FailClientTypeVerify {
            get {
                return ResourceManager.GetString("FailClientTypeVerify", resourceCulture);
            }
        }
        
        public static string FailedCallOnConnection {
            get {
                return ResourceManager.GetString("FailedCallOnConnection", resourceCulture);
            }
        }
        
        public static string FailedToQueueCommand {
            get {
                return ResourceManager.GetString("FailedToQueueCommand", resourceCulture);
            }
        }
        
        public static string ImportDeviceFailed {
            get {
                return ResourceManager.GetString("ImportDeviceFailed", resourceCulture);
            }
        }
        
        public static string ImportDeviceRequest {
            get {
                return ResourceManager.GetString("ImportDeviceRequest", resourceCulture);
            }
        }
        
        public static string ImportDeviceResponseFailed {
            get {
                return ResourceManager.GetString("ImportDeviceResponseFailed", resourceCulture);
            }
        }
        
        public static string POST_PlayModeCode {
            get {
                return ResourceManager.GetString("POST_PlayModeCode", resourceCulture);
            }
        }
        
        public static string PreparingForDallatraConnection {
            get {
                return ResourceManager.GetString("PreparingForDallatraConnection", resourceCulture);
            }
        }
        
        public static string Relay {
            get {
                return ResourceManager.GetString("Relay", resourceCulture);
            }
        }
        
        public static string Serial {
            get {
                return ResourceManager.GetString("Serial", resourceCulture);
            }
        }
        
        public static string Space {
            get {
                return ResourceManager.GetString("Space", resourceCulture);
            }
        }
        
        public static string Stack {
            get {
                return ResourceManager.GetString("Stack", resourceCulture);
            }
        }
        
        public static string Tcp {
            get {
                return ResourceManager.GetString("Tcp", resourceCulture);
            }
        }
        
        public static string TrySemiLanNetwork {
            get {
                return ResourceManager.GetString("TrySemiLanNetwork", resourceCulture);
            }
        }
        
        public static string UCAwaitingUserMessage {
            get {
                return ResourceManager.GetString("UCAwaitingUserMessage", resourceCulture);
            }
        }
        
        public static string UCBuildingStack {
            get {
                return ResourceManager.GetString("UCBuildingStack", resourceCulture);
            }
        }
        
        public static string UCConnecting {
            get {
                return ResourceManager.GetString("UCConnecting", resourceCulture);
            }
        }
        
        public static string UCConnectingToRelayServer {
            get {
                return ResourceManager.GetString("UCConnectingToRelayServer", resourceCulture);
            }
        }
        
        public static string UCDialingHardwareSecurityModule {
            get {
                return ResourceManager.GetString("UCDialingHardwareSecurityModule", resourceCulture);
            }
        }
        
        public static string UCEchoTestFailed {
            get {
                return ResourceManager.GetString("UCEchoTestFailed", resourceCulture);
            }
        }
        
        public static string UCFailedHWSMCarrierCheck {
            get {
                return ResourceManager.GetString("UCFailedHWSMCarrierCheck", resourceCulture);
            }
        }
        
        public static string UCFailedHWSMCarrierCheckError {
            get {
                return ResourceManager.GetString("UCFailedHWSMCarrierCheckError", resourceCulture);
            }
        }
        
        public static string UCFailedToConnect {
            get {
                return ResourceManager.GetString("UCFailedToConnect", resourceCulture);
            }
        }
        
        public static string UCInitialisingRelay {
            get {
                return ResourceManager.GetString("UCInitialisingRelay", resourceCulture);
            }
        }
        
        public static string UCRegisteringSocketHandlers {
            get {
                return ResourceManager.GetString("UCRegisteringSocketHandlers", resourceCulture);
            }
        }
        
        public static string UCSearchingForRelayServer {
            get {
                return ResourceManager.GetString("UCSearchingForRelayServer", resourceCulture);
            }
        }
        
        public static string UdcInitiateFailed {
            get {
                return ResourceManager.GetString("UdcInitiateFailed", resourceCulture);
            }
        }
        
        public static string UdcOpenFailed {
            get {
                return ResourceManager.GetString("UdcOpenFailed", resourceCulture);
            }
        }
        
        public static string UdcSearchFailed {
            get {
                return ResourceManager.GetString("UdcSearchFailed", resourceCulture);
            }
        }
        
        public static string Udp {
            get {
                return ResourceManager.GetString("Udp", resourceCulture);
            }
        }
    }
}
