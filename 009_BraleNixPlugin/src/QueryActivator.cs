using System;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// Table query activator.
/// </summary>
/// <remarks>
/// This class activates a query mechanism for accessing data via a
/// standardized data-base API.
/// </remarks>
internal sealed class QueryActivator : IUdQueryActivator
{
    /// <summary>
    /// All activations share this one resolver built from the injected factory.
    /// </summary>
    private readonly ConnectionFactoryResolver mechanism;

    internal QueryActivator(IUdDbConnectionFactory connection)
    {
        this.mechanism = new ConnectionFactoryResolver(connection);
    }

    /// <summary>
    /// Each call asks the resolver for a new runner for the given protocol and definition.
    /// </summary>
    IUdQueryRunner IUdQueryActivator.Activate(Guid protocol, string definition)
    {
        return this.mechanism.CreateConnection(protocol, definition);
    }
}
