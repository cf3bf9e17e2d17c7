using System;
using System.Collections.Generic;
using System.IO;
using BraleNix.PanelManager;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Templates;

/// <summary>
/// Detects and imports native BraleNix files (joined from EvteTix's PanelImportManager, 010, onto
/// BraleNix's PanelManager, whose ProbeNativeFile answers the panel model or null).
/// </summary>
internal sealed class ImportManager : IUdImportManager
{
    private readonly IUdFailureLog log;
    private readonly Func<IUdScrambler> scramblerFactory;
    private readonly IUdDeviceTemplateProvider templateProvider;

    internal ImportManager(IUdFailureLog log, Func<IUdScrambler> scramblerFactory, IUdDeviceTemplateProvider templateProvider)
    {
        this.log = log;
        this.scramblerFactory = scramblerFactory;
        this.templateProvider = templateProvider;
    }

    IEnumerable<IUdManagerFormatInfo> IUdImportManager.GetImportFileFilters()
    {
        yield return new NativeManagerInfo();
    }

    IUdManagerFormatInfo IUdImportManager.Probe(Stream stream)
    {
        // A null model means the file is no native file of this plug-in.
        return PanelManager.ProbeNativeFile(log, scramblerFactory(), templateProvider, stream) == null ? null : new NativeManagerInfo();
    }

    bool IUdImportManager.Import(IUdContext context, Stream stream)
    {
        return new PanelManager(context).ImportDevice(stream) != null;
    }

    bool IUdImportManager.Load(IUdContext context, Stream scrambledStream, Stream unscrambledStream)
    {
        return PanelManager.LoadDevice(log, scramblerFactory(), scrambledStream, unscrambledStream);
    }
}
