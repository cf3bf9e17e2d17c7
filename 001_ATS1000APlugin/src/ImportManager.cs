/*
 * Handles a single native file format for import: the filter list and every successful probe
 * report it. Probe checks a stream with the panel manager's native-file test, and Import and Load
 * each create a new PanelManager over the caller's context for that one call.
 */
using System;
using System.Collections.Generic;
using System.IO;

using IXRIREL.PanelManager;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Templates;

internal sealed class ImportManager : IUdImportManager
{
    private readonly IUdFailureLog _log;
    /// <summary>
    /// Invoked on each Probe, so every check uses whatever scrambler the factory returns at that
    /// moment.
    /// </summary>
    private readonly Func<IUdScrambler> _scrambler;
    private readonly IUdDeviceTemplateProvider _templates;

    internal ImportManager(IUdFailureLog log, Func<IUdScrambler> scrambler, IUdDeviceTemplateProvider templates)
    {
        _log = log;
        _scrambler = scrambler;
        _templates = templates;
    }

    IEnumerable<IUdManagerFormatInfo> IUdImportManager.GetImportFileFilters()
    {
        yield return new NativeManagerInfo();
    }

    IUdManagerFormatInfo IUdImportManager.Probe(Stream source)
    {
        // Null tells the caller the stream is not in this format.
        if (!PanelManager.ProbeNativeFile(_log, _scrambler(), _templates, source))
            return null;
        return new NativeManagerInfo();
    }

    bool IUdImportManager.Import(IUdContext context, Stream source)
    {
        var manager = new PanelManager(context);
        return manager.ImportDevice(source);
    }

    bool IUdImportManager.Load(IUdContext context, Stream source, Stream destination)
    {
        var manager = new PanelManager(context);
        return manager.LoadDevice(source, destination);
    }
}
