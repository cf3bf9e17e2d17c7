namespace RalroLin.Api
{
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates methods for device locking service and for lock information database.
    /// </summary>
    public interface IDeviceLocker
    {
        /// <summary>
        /// Checks whether the device is available, i.e. whether the device is not locked by any
        /// session (communication service or client).
        /// </summary>
        /// <param name="deviceIdentifier">Device to lock.</param>
        /// <param name="sessionIdentifier">Current session identifier.</param>
        /// <returns>True, if the device is available, false - if it is locked.</returns>
        bool IsDeviceAvailable(int deviceIdentifier, int sessionIdentifier);

        /// <summary>
        /// Locks a device, assigns it to the current session lock operation.
        /// </summary>
        /// <param name="appSession">Current application session.</param>
        /// <param name="level">Device locking level.</param>
        /// <param name="deviceId">Device to lock.</param>
        /// <param name="operatorName">Name of the operator.</param>
        /// <param name="PcID">Current PC identifier.</param>
        /// <returns>True, if the device has been locked successfully, false otherwise.</returns>
        /// <remarks>
        /// May return false if the device cannot be locked (e.g. it has already been locked by
        /// another session).
        /// </remarks>
        bool LockDevice(IApplicationSession appSession, EditLevel level, int deviceId,
            string operatorName, string PcID);

        /// <summary>
        /// Releases the device, allowing editing it by other sessions.
        /// </summary>
        /// <param name="deviceId">Device to release.</param>
        /// <returns>True, if the device has been successfully released, false,
        /// if the device wasn't locked.</returns>
        bool ReleaseDevice(int deviceId);

        /// <summary>
        /// Selects devices that should be released by the service, from the provided collection.
        /// </summary>
        /// <param name="deviceIdentifiers">A collection of device identifiers to be filtered.
        /// </param>
        /// <returns>A subset of the collection.</returns>
        IEnumerable<int> SelectDevicesToBeReleased(IEnumerable<int> deviceIdentifiers);

        /// <summary>
        /// Gets the name of the operator holding the lock of the device; empty when it is not
        /// locked.
        /// </summary>
        string GetOperatorName(int deviceIdentifier);

        /// <summary>
        /// Checks whether the device is locked by any session.
        /// </summary>
        bool IsDeviceLocked(int deviceIdentifier);

        /// <summary>
        /// Marks a device whose lock is held by another session, so that the holder releases it
        /// (its <see cref="SelectDevicesToBeReleased"/> then selects the device).
        /// </summary>
        void MarkDeviceToBeReleased(int deviceIdentifier);
    }
}
