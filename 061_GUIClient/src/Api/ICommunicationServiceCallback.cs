using System;
using System.Collections.Generic;
using RalroLin.Contract.CommunicationManager;

namespace GUIClient.Api
{
    /// <summary>
    /// The main window's side of the communication service callbacks.
    /// </summary>
    internal interface ICommunicationServiceCallback
    {
        void DeviceArrived(ServiceDeviceInfo info);

        void DeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int actionId, int step, object[] objectValue, int resultType, byte[] file);

        void DeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags);

        void DeviceLiveLogChanged(int deviceIdentifier, DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, int? area, long? details);

        void DeviceProgressChanged(int deviceIdentifier, bool active, string name, int progress, string message, UdPluginApi.UdProgressError errorState, int completeCommandId, int commServiceId, bool canceled);

        void DeviceStateChanged(int deviceIdentifier, UdPluginApi.UdDeviceState deviceState, int commServiceId);

        void DeviceTimeChanged(int deviceIdentifier, TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc);

        void FileInfo(int deviceId, byte[] content, UdPluginApi.ContentType type, UdPluginApi.DocumentType docType);
    }
}
