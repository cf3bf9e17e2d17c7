/*
 * Runs with a database context and a callback shaped like IUdQuery.Run(plugin, id, args).
 */
using System;

namespace UdPluginApi.Utilities
{
    public interface IUdQueryRunner
    {
        string Execute(string databaseContext, Func<Guid, Guid, string, string> query);
    }
}
