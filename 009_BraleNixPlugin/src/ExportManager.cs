/*
 * Lists the export formats on offer and routes each export request to PanelManager according to
 * the format Guid. Regular export handles four format identifiers. Backup export accepts only
 * cTypeOfC4BFileFormat and runs it through a scrambler fetched per call.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

using ZalvaRel;
using ZalvaRel.Export;
using ZalvaRel.Templates;

using BraleNix.PanelManager;
using BraleNixAPlugin;

internal sealed partial class ExportManager : IUdExportManager
{
    /// <summary>
    /// A factory rather than an instance, so ExportBackup obtains a scrambler at the moment it
    /// runs.
    /// </summary>
    private readonly Func<IUdScrambler> mGetScrambler;

    internal ExportManager(Func<IUdScrambler> _getScrambler)
    {
        mGetScrambler = _getScrambler;
    }

    IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportFileFilters()
    {
        yield return new NativeManagerInfo();
        yield return new C4BFileFormat();
        yield return new C4BFileFormatObsolete2();
        yield return new ManagerFormatInfo();
    }

    IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportBackupFileFilters()
    {
        yield return new NativeManagerInfo();
    }

    void IUdExportManager.Export(IUdContext _context, Stream _data, Stream _target, Guid _format)
    {
        // Checked first, against a constant; the later branches build a format-info object only to
        // read its identifier. A Guid matching none of them throws NotImplementedException.
        if (cTypeOfC4BFileFormat == _format)
        {
            new PanelManager(_context).ExportDevice(_target, UdDeviceTemplateOptions.UdVars);
            return;
        }
        if (((IUdManagerFormatInfo)new C4BFileFormat()).FormatIdentifier == _format)
        {
            // The two C4B formats differ only in the number passed: 3 here, 2 for
            // C4BFileFormatObsolete2.
            new PanelManager(_context).ExportC4B(_data, _target, 3);
            return;
        }
        if (((IUdManagerFormatInfo)new C4BFileFormatObsolete2()).FormatIdentifier == _format)
        {
            new PanelManager(_context).ExportC4B(_data, _target, 2);
            return;
        }
        if (((IUdManagerFormatInfo)new ManagerFormatInfo()).FormatIdentifier == _format)
        {
            new PanelManager(_context).ExportDevice(_target, UdDeviceTemplateOptions.PlugInVars);
            return;
        }
        throw new NotImplementedException();
    }

    void IUdExportManager.ExportBackup(Stream _source, Stream _target, Guid _format)
    {
        if (cTypeOfC4BFileFormat == _format)
        {
            PanelManager.ExportBackup(mGetScrambler(), _source, _target);
            return;
        }
        throw new NotImplementedException();
    }
}
