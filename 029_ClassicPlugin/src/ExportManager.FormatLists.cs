using System.Collections.Generic;
using ClassicPlugin;
using UdPluginApi.Plugin;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Data;

/// <summary>
/// Class that give access to device export management.
/// This class will be used by UdApp.
/// </summary>
internal sealed partial class ExportManager : IUdExportManager
{
    #region IUdExportManager Members
    /// <summary>
    /// Gets the default export format.
    /// </summary>
    public IEnumerable<IUdManagerFormatInfo> DefaultFormatInfo
    {
        get
        {
            // Only the native format is offered as the default.
            yield return new NativeManagerInfo();
        }
    }

    /// <summary>
    /// Gets all supported DaldetiaFileFormat.
    /// </summary>
    public IEnumerable<IUdManagerFormatInfo> FormatInfo
    {
        get 
        {
            // Formats are yielded lazily in this order, so callers that enumerate get a fresh set
            // of objects each time.
            yield return new NativeManagerInfo();

            yield return new C4BFileFormat2015();

            yield return new ZalvaRel.Export.C4BFileFormat();
            
            // The last item yielded is the default value of ManagerFormatInfo, so consumers
            // receive it as an extra entry in the sequence.
            yield return default(ManagerFormatInfo);
        }
    }
    #endregion IUdExportManager Members
}
