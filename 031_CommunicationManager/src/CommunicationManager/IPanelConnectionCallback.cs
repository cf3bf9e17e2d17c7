/*
 * Declares the WCF callback contract through which the service pushes device events to a connected
 * client: state, progress, flags, clock settings, live log entries, files, control-view updates
 * and device arrival. Every operation is one-way, so the service does not wait for the client to
 * handle a call, and an exception on the client side does not return to the service; one-way
 * operations must return void, as all of these do.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ServiceModel;


namespace CommunicationManager
{
    /*
     * This is the callback interface through which the CommunicationManager client is notified of
     * events from the Service. Event data is sent as simple types.
     */

    public interface IPanelConnectionCallback
    {
        [OperationContract(IsOneWay = true)]
        void DeviceStateChanged(int deviceIdentifier, UdPluginApi.UdDeviceState deviceState, int commServiceId);

        [OperationContract(IsOneWay = true)]
        void DeviceProgressChanged(int deviceIdentifier, bool active, string name, int progress, string message, UdPluginApi.UdProgressError errorState, int completeCommandId, int commServiceId, bool canceled);

        [OperationContract(IsOneWay = true)]
        void DeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags);

        [OperationContract(IsOneWay = true)]
        void DeviceTimeChanged(Int32 deviceIdentifier, TimeSpan timeSpan, Int32 startMonth, Int32 startWeek, Int32 endMonth, Int32 endWeek, Int32 utc);

        [OperationContract(IsOneWay = true)]
        void DeviceLiveLogChanged(int deviceIdentifier, DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, int? area, long? details);

        [OperationContract(IsOneWay = true)]
        void FileInfo(int deviceIdentifier, byte[] content, UdPluginApi.ContentType type, UdPluginApi.DocumentType docType);

        [OperationContract(IsOneWay = true)]
        void TestCall();

        /// <summary>
        /// DeviceArrived and PhysicalDeviceInfo carry the same ServiceDeviceInfo type and differ
        /// only in which operation the service invokes.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeviceArrived(RalroLin.Contract.CommunicationManager.ServiceDeviceInfo info);

        [OperationContract(IsOneWay = true)]
        void DeviceControlProgressChanged(int deviceIdentifier, int progress, string message, UdPluginApi.UdLogSeverity severity);

        /// <summary>
        /// objectValue is typed object[], so each element's runtime type must be one the WCF
        /// serializer can handle, or the callback fails to serialize.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int action, int step, object[] objectValue, int resultType, byte[] file);

        [OperationContract(IsOneWay = true)]
        void PhysicalDeviceInfo(RalroLin.Contract.CommunicationManager.ServiceDeviceInfo info);
    }
}
