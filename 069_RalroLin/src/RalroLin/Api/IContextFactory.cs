namespace RalroLin.Api
{
    using System;
    using UdPluginApi.Data;
    using UdPluginApi.Framework;

    /// <summary>
    /// Defines inteface for context service.
    /// </summary>
    public interface IContextFactory
    {
        /// <summary>
        /// Closes the context.
        /// </summary>
        /// <param name="context">Context itself.</param>
        void Close(IUdContext context);

        /// <summary>
        /// Finds a context of the given device.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <returns>Context object.</returns>
        IUdContext Find(int deviceIdentifier);

        /// <summary>
        /// Start of device operator.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="isAuthorized">Device access permissions checker.</param>
        /// <param name="operatorName">Not used.</param>
        /// <returns>Context.</returns>
        IUdContext Standard(int deviceIdentifier, Predicate<UdPermissionType> isAuthorized, string operatorName);

        /// <summary>
        /// Start of communication operator.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="contextConnection">Database connection.</param>
        /// <returns>An existing context.</returns>
        IUdContext Communication(int deviceIdentifier, IUdConnection contextConnection);

        /// <summary>
        /// Start of service operator.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <param name="serviceName">Name of the communication service.</param>
        /// <returns>A created context.</returns>
        IUdContext Service(int deviceIdentifier, string serviceName);

        /// <summary>
        /// This method should allow extracting the data from an opened context.
        /// </summary>
        /// <param name="deviceIdentifier">Identifier of the device.</param>
        /// <returns>A temporary context, the data may be extracted from this context.</returns>
        IUdContext Temporary(int deviceIdentifier);
    }
}
