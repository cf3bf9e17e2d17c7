namespace RalroLin.Contract.CommunicationManager
{
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using UdPluginApi;

    /// <summary>
    /// Describes a communication client callback interface.
    /// </summary>
    public interface ICommunicationClient
    {
        /// <summary>
        /// A callback called whenever a device state changes, for instance the device has been
        /// connected, disconnected, cancelled etc.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="deviceState">Device state.</param>
        /// <param name="commServiceId">Multi drop identifier.</param>
        /// <returns>A task object.</returns>
        Task DeviceStateChanged(int deviceIdentifier, UdDeviceState deviceState, int commServiceId);

        /// <summary>
        /// Callback when a progress is changed, i.e. the device dialog is progressing.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="active">True if the progress is active, false otherwise.</param>
        /// <param name="name">Name of the plugin.</param>
        /// <param name="progress">Progress value, between 0 and 100.</param>
        /// <param name="message">Optional message.</param>
        /// <param name="errorState">Error state.</param>
        /// <param name="completeCommandId">Command ID.</param>
        /// <param name="commServiceId">Multi drop identifier.</param>
        /// <param name="canceled">True if the device has been cancelled.</param>
        /// <returns>A task object.</returns>
        Task DeviceProgressChanged(int deviceIdentifier, bool active, string name, int progress, string message, UdProgressError errorState, int completeCommandId, int commServiceId, bool canceled);

        /// <summary>
        /// Callback when a device flags have been changed.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="deviceType">Device type.</param>
        /// <param name="deviceIndex">Device index (get from database).</param>
        /// <param name="deviceFlags">A list of device flag and a value.</param>
        /// <returns>A task object.</returns>
        Task DeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags);

        /// <summary>
        /// Callback when the device timezone information has been changed.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="timeSpan">Timespam, according to the current time zone.</param>
        /// <param name="startMonth">Start month of daylight savings.</param>
        /// <param name="startWeek">Week in month of the start of daylight savings.</param>
        /// <param name="endMonth">End month of daylight savings.</param>
        /// <param name="endWeek">Week in month of the end of daylight savings.</param>
        /// <param name="utc">Offset of local time from UTC time in minutes.</param>
        /// <returns>A task object.</returns>
        Task DeviceTimeChanged(int deviceIdentifier, System.TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc);

        /// <summary>
        /// Callback when the device log has been changed.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="timeStamp">Event timestamp.</param>
        /// <param name="uniqueId">Event unique identifier.</param>
        /// <param name="category">Event category.</param>
        /// <param name="eventId">Event ID.</param>
        /// <param name="eventSource">Event source type.</param>
        /// <param name="sourceId">Source ID.</param>
        /// <param name="sourceName">Source name.</param>
        /// <param name="area">Event area, optional.</param>
        /// <param name="details">Details, optional.</param>
        /// <returns>A task object.</returns>
        Task DeviceLiveLogChanged(int deviceIdentifier, System.DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, int? area, long? details);

        /// <summary>
        /// Callback when a device file is changed, i.e. a document file has been retrieved.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="content">File content.</param>
        /// <param name="type">Content type.</param>
        /// <param name="docType">Document type.</param>
        /// <returns>A task object.</returns>
        Task FileInfo(int deviceIdentifier, byte[] content, ContentType type, DocumentType docType);

        /// <summary>
        /// Tests the callback channel.
        /// </summary>
        /// <returns>A task object.</returns>
        Task TestCall();

        /// <summary>
        /// Informs about the device which should be imported into the database connection.
        /// </summary>
        /// <param name="info">Device information.</param>
        /// <returns>A task object.</returns>
        Task DeviceArrived(ServiceDeviceInfo info);

        /// <summary>
        /// Callback when the control progress has been changed.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="progress">Progress state from 0 to 100.</param>
        /// <param name="message">Optional progress message.</param>
        /// <param name="severity">Control severity (logging level).</param>
        /// <returns>A task object.</returns>
        Task DeviceControlProgressChanged(int deviceIdentifier, int progress, string message, UdLogSeverity severity);

        /// <summary>
        /// Callback when the control view has been changed.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="deviceType">Identifier of the device type.</param>
        /// <param name="command">Name of the command.</param>
        /// <param name="action">Currently executed action.</param>
        /// <param name="step">Currently executed step.</param>
        /// <param name="objectValue">Current object value.</param>
        /// <param name="resultType">Result type.</param>
        /// <param name="file">File name.</param>
        /// <returns>A task object.</returns>
        Task DeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int action, int step, object[] objectValue, int resultType, byte[] file);

        /// <summary>
        /// Informs about nfo from a device when it's connected
        /// </summary>
        /// <param name="info">Device Information</param>
        /// <returns>a task object</returns>
        Task PhysicalDeviceInfo(ServiceDeviceInfo info);
    }
}
