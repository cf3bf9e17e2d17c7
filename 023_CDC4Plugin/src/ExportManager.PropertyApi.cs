/*
 * Declares the formats the plugin offers for export and import. Export yields three format
 * descriptors lazily, creating them anew on each enumeration, while import offers only the native
 * format.
 */
#region Using directives

using System.Collections.Generic;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel.Export;

#endregion

internal sealed class ExportManager : IUdExportManager
{
    IEnumerable<IUdManagerFormatInfo> IUdExportManager.SupportedFormats
    {
        get
        {
            yield return new NativeManagerInfo();
            yield return default( EmptyFormatInfo );
            yield return new C4BFileFormat();
        }
    }
}


internal sealed class ImportManager : IUdImportManager
{
    IEnumerable<IUdManagerFormatInfo> IUdImportManager.SupportedFormats
    {
        get
        {
            yield return new NativeManagerInfo();
        }
    }
}
