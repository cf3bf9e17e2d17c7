// Joined from EvteTix 014 (Resources.cs) into the IXRIREL family.
// The connection's log texts (PanelConnection's Resources.Log_* names); its resource file is not
// in the tree. Plain format strings with the arguments each call passes.
namespace IXRIREL.Panel.Connection
{
    internal static class Resources
    {
        internal const string Log_Described_CaughtExceptionFormat = "ConnectionState {0} open={1}: {2}";
        internal const string Log_DisablePingFormat = "DisablePing open={0}: {1}";
        internal const string Log_DisposeTimeout = "Dispose: {0}";
        internal const string Log_DropConnection_CaughtExceptionFormat = "DropConnection: {0}";
        internal const string Log_PanelDisconnectMessageFormat = "Disconnect: {0}";
        internal const string Log_PanelDisconnectMessage_TimeoutFormat = "Disconnect timeout: {0}";
        internal const string Log_PingConnection_CaughtExceptionFormat = "PingConnection: {0}";
        internal const string Log_PrivilegesAccessFaultFormat = "ChangeAccess {0}/{1} ({2}) fault: {3}";
        internal const string Log_PrivilegesAccessForbiddenFormat = "ChangeAccess {0}/{1} ({2}) forbidden: {3}";
        internal const string Log_PrivilegesAccessTimeoutFormat = "ChangeAccess {0}/{1} ({2}) timeout: {3}";
        internal const string Log_ProbeCustomTextFormat = "QueryCustomText {0} {1} {2}: {3}";
        internal const string Log_RealseSecurityTimeoutFormat = "ResetEncryption timeout: {0}";
        internal const string Log_SendMessage_ExceptionFormat = "SendCommand {0}: {1}";
        internal const string Log_SendMessage_TimeoutFormat = "SendCommand {0} timeout: {1}";
        internal const string Log_SendToC_TimeoutFormat = "Send {0} timeout: {1}";
        internal const string Log_SendTo_ExceptionFormat = "Send {0}: {1}";
        internal const string Log_SetEncryption_CompletionExceptionFormat = "SetEncryption completion: {0}";
        internal const string Log_SetEncryption_ConfirmExceptionFormat = "SetEncryption confirm {0}: {1}";
        internal const string Log_SetEncryption_GenerateExceptionFormat = "SetEncryption generate: {0}";
        internal const string Log_SetEncryption_MatchExceptionFormat = "SetEncryption match {0}: {1}";
    }
}
