/*
 * Disposable read-only device description: two identifiers, model and version strings.
 */
using System;

namespace UdPluginApi.Plugin
{
    public interface IUdDeviceInfo : IDisposable
    {
        string SystemIdentifier { get; }

        string DisplayIdentifier { get; }

        string Model { get; }

        string Version { get; }
    }
}
