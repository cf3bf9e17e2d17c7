/*
 * Describes the command-and-control session on a device: start, stop, reconnect with a login, and
 * log. It also requests device flags and a reset code, and performs operations, reports, and arm
 * or disarm. PerformOperation's parameters match EventUdDevicePerformOperationParameters.
 */
using UdPluginApi.Data;

namespace UdPluginApi.Plugin
{
    public interface IUdCommandAndControl
    {
        void StartCommandAndControl();
        void StopCommandAndControl();
        void ReconnectCommandAndControl(string login);
        void LogCommandAndControl(UdLogSeverity severity, int code, string message);
        void RequestDeviceFlags(int deviceType);
        int RequestResetCode();
        void PerformOperation(int deviceType, int commandId, int[] deviceList, int actionType, params object[] args);
        void PerformCommandReport(DocumentType docType, params object[] args);
        void PerformArmAll();
        void PerformArmWithZones();
        void PerformDisarmAll();
    }
}
