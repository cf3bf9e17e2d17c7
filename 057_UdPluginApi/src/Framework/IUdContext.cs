using System;

namespace UdPluginApi.Framework
{
    /// <summary>
    /// The context a plug-in works in: the host's services, reached through GetService (Resolve/TryResolve).
    /// </summary>
    public interface IUdContext : IServiceProvider
    {
    }
}
