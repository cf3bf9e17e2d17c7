/*
 * Carries a progress report that also serves as IUdProgressData. It adds setters for members the
 * interface exposes read-only (Active, Canceled, DeviceIdentifier).
 */
using System;
using UdPluginApi.Data;

namespace UdPluginApi.Events
{
    public class EventUdProgressParameters : EventArgs, IUdProgressData
    {
        public EventUdProgressParameters(bool active, string name, string message, int percent, int deviceId, UdProgressError errorState, int completeCommandId, bool canceled)
        {
            Active = active;
            Name = name;
            Message = message;
            Progress = percent;
            DeviceIdentifier = deviceId;
            ErrorState = errorState;
            CompleteCommandIdentifier = completeCommandId;
            Canceled = canceled;
        }
        public bool Active { get; set; }
        public int CompleteCommandIdentifier { get; set; }
        public int DeviceIdentifier { get; set; }
        public UdProgressError ErrorState { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public int Progress { get; set; }
        /// <summary>
        /// Example: Progress 40, Name "Sync", device 7 prints "40%, DeviceIdentifier: 7, Name:
        /// Sync, Message: …".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}%, DeviceIdentifier: {3}, Name: {1}, Message: {2}, ErrorState: {4}, Complete action", Progress, Name, Message, DeviceIdentifier, ErrorState, CompleteCommandIdentifier);
        }

        public bool Canceled { get; set; }

        /// <summary>
        /// The constructor does not set State, so it starts at ProgressState.None (0), also named
        /// Inactive and Unknown. Exceptions starts false and ProcessName null.
        /// </summary>
        public ProgressState State { get; set; }

        public bool Exceptions { get; set; }

        public string ProcessName { get; set; }
    }
}
