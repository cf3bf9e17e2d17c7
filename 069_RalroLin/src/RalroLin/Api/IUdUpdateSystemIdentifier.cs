namespace RalroLin.Api
{
    using UdPluginApi.Plugin;

    /// <summary>
    /// Encapsulates a method to update a device system identifier.
    /// </summary>
    public interface IUdUpdateSystemIdentifier
    {
        /// <summary>
        /// Updates a system identifier of the given device.
        /// </summary>
        /// <param name="deviceId">Identifier of the device to assing a custom identifier to.
        /// </param>
        /// <param name="pluginData">Device plugin data, known by the application.</param>
        /// <param name="info">Device information, with the custom identifier to assign.</param>
        /// <returns>True, if the system identifier has been assigned correctly, false otherwise.</returns>
        bool UpdateSystemIdentifier(int deviceId, PluginData pluginData, IUdDeviceInfo info);
    }
}
