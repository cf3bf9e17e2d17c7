/*
 * Maps a post-detection filter id to a constructor for the matching database command and passes it
 * the shared connection factory and the caller's JSON value.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Framework;

internal sealed class QueryRunnerFactory
{
    private readonly IUdDbConnectionFactory dbFactory;

    /// <summary>
    /// Each entry defers construction, so JSON parsing and validation happen per request inside the
    /// command's constructor.
    /// </summary>
    private readonly IDictionary<Guid, Func<IUdDbConnectionFactory, string, DatabaseCommandBase>> runners =
        new Dictionary<Guid, Func<IUdDbConnectionFactory, string, DatabaseCommandBase>>
        {
            { new Guid(ResourceStrings.GetString(-549369728)), (factory, jsonValue) => new BatchQuery(factory, jsonValue) },
            { new Guid(ResourceStrings.GetString(-549369001)), (factory, jsonValue) => new ConnectionIdQuery(factory, jsonValue) },
            { new Guid(ResourceStrings.GetString(-549368966)), (factory, jsonValue) => new CDC4Plugin.DeviceConfigCommand(factory, jsonValue) },
        };

    internal QueryRunnerFactory(IUdDbConnectionFactory dbFactory)
    {
        this.dbFactory = dbFactory;
    }

    internal DatabaseCommandBase CreateRunner(Guid postDetectionFilterId, string jsonValue)
    {
        Func<IUdDbConnectionFactory, string, DatabaseCommandBase> create;
        if (!runners.TryGetValue(postDetectionFilterId, out create))
        {
            // Unknown ids give null instead of throwing.
            return null;
        }
        // Constructor exceptions, such as BatchQuery rejecting an empty array, propagate to the
        // caller.
        return create(dbFactory, jsonValue);
    }
}
