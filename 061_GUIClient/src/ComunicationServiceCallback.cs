/*
 * Receives communication-service callbacks as an ICommunicationClient and passes each one to the
 * ICommunicationServiceCallback given at construction. Each forwarding method queues its call on
 * the thread pool with Task.Run and returns that task, so the receiver's code does not run on the
 * dispatching thread. Device arrivals and file arrivals are written to the log before they are
 * forwarded. Three callbacks do nothing and are not forwarded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using GUIClient.Api;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Framework;
using ZalvaRel;

namespace GUIClient
{
    /// <summary>
    /// With Multiple concurrency and no synchronization context, incoming callbacks may run in
    /// parallel on worker threads rather than the UI thread, so the forwarded target must cope with
    /// overlapping calls from different threads.
    /// </summary>
    [System.ServiceModel.CallbackBehavior(ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    internal class ComunicationServiceCallback : ICommunicationClient
    {
        internal ComunicationServiceCallback(ILog log, ICommunicationServiceCallback dialog)
        {
            this.log = log;
            // All forwarding goes through this one target, so it must be non-null before any
            // callback arrives.
            this.callbackService = dialog;
        }

        private readonly ILog log;
        private readonly ICommunicationServiceCallback callbackService;

        Task ICommunicationClient.DeviceArrived(ServiceDeviceInfo info)
        {
            // Logging happens before forwarding, so the arrival is recorded even if the receiver
            // later throws; any exception faults the returned task instead of reaching the caller
            // directly.
            return Task.Run(() =>
            {
                // The Dbg instance is created with the info's text and then discarded.
                new Dbg($"{info}");
                log.Add(new LogEvent(983186,
                    log.DefaultComponent,
                    UdLogSeverity.Info,
                    $"DEVICE ARRIVED TO GUI {info.Model} {info.Version} {info.DisplayIdentifier} {info.CustomIdentifier}"));
                callbackService.DeviceArrived(info);
            });
        }

        /// <summary>
        /// Arguments, including the arrays and the dictionary in the next method, are handed over
        /// as they are, with no checks or changes.
        /// </summary>
        Task ICommunicationClient.DeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int actionId, int step, object[] objectValue, int resultType, byte[] file)
        {
            return Task.Run(() => callbackService.DeviceControlViewChanged(deviceIdentifier, deviceType, command, actionId, step, objectValue, resultType, file));
        }

        Task ICommunicationClient.DeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
        {
            return Task.Run(() => callbackService.DeviceFlagsChanged(deviceIdentifier, deviceType, deviceIndex, deviceFlags));
        }

        Task ICommunicationClient.DeviceLiveLogChanged(int deviceIdentifier, DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, int? area, long? details)
        {
            return Task.Run(() => callbackService.DeviceLiveLogChanged(deviceIdentifier, timeStamp, uniqueId, category, eventId, eventSource, sourceId, sourceName, area, details));
        }

        Task ICommunicationClient.DeviceProgressChanged(int deviceIdentifier, bool active, string name, int progress, string message, UdProgressError errorState, int completeCommandId, int commServiceId, bool canceled)
        {
            return Task.Run(() => callbackService.DeviceProgressChanged(deviceIdentifier, active, name, progress, message, errorState, completeCommandId, commServiceId, canceled));
        }

        Task ICommunicationClient.DeviceStateChanged(int deviceIdentifier, UdDeviceState deviceState, int commServiceId)
        {
            return Task.Run(() => callbackService.DeviceStateChanged(deviceIdentifier, deviceState, commServiceId));
        }

        Task ICommunicationClient.DeviceTimeChanged(int deviceIdentifier, TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc)
        {
            return Task.Run(() => callbackService.DeviceTimeChanged(deviceIdentifier, timeSpan, startMonth, startWeek, endMonth, endWeek, utc));
        }

        Task ICommunicationClient.FileInfo(int deviceId, byte[] content, ContentType type, DocumentType docType)
        {
            // The byte length comes from content.Length, so null content throws inside the task,
            // faulting it before the callback is reached.
            return Task.Run(() =>
            {
                log.Add(new LogEvent(983185,
                    log.DefaultComponent,
                    UdLogSeverity.Info,
                    string.Format("File arrived. Device {0}, ContentType: {1}, ContentLength: {2}, DocumentType: {3}", deviceId, type, content.Length, docType)));
                callbackService.FileInfo(deviceId, content, type, docType);
            });
        }

        /// <summary>
        /// This method, PhysicalDeviceInfo and TestCall return an already completed task without
        /// logging or forwarding, so these notifications are acknowledged and dropped.
        /// </summary>
        Task ICommunicationClient.DeviceControlProgressChanged(int deviceIdentifier, int progress, string message, UdLogSeverity severity)
        {
            return Task.CompletedTask;
        }

        Task ICommunicationClient.PhysicalDeviceInfo(ServiceDeviceInfo info)
        {
            return Task.CompletedTask;
        }

        Task ICommunicationClient.TestCall()
        {
            return Task.CompletedTask;
        }
    }
}
