/*
 * Disposable store of byte arrays keyed by section and name, supporting listing, writing with
 * optional overwrite, reading and deleting.
 */
using System;

namespace UdPluginApi.Utilities
{
    public interface IUdConfiguration : IDisposable
    {
        string[] List(string section);

        bool Write(string section, string name, byte[] data, bool forceOverwrite);

        byte[] Read(string section, string name);

        bool Delete(string section, string name);
    }
}
