/*
 * Turns a query id and argument string into a runner.
 */
using System;

namespace UdPluginApi.Utilities
{
    public interface IUdQueryActivator
    {
        IUdQueryRunner Activate(Guid id, string args);
    }
}
