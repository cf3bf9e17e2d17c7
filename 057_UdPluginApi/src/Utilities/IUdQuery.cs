using System;

namespace UdPluginApi.Utilities
{
    /// <summary>
    /// Provides database access for plugins.
    /// </summary>
    /// <remarks>
    /// Main purpose is to request another plugin's interface and
    /// call it using host application's database context.
    /// </remarks>
    public interface IUdQuery
    {
        /// <summary>
        /// Routes a call to another plugin, chosen by its Guid, using a query id and string
        /// arguments.
        /// </summary>
        string Run(Guid plugin, Guid id, string args);
    }
}
