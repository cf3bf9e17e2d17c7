using System.Collections.Generic;
using UdPluginApi.Plugin;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Data;

/// <summary>
/// Class that give access to device imports management.
/// This class will be used by UdApp.
/// </summary>
internal sealed class ImportManager: IUdImportManager
{
    #region IUdImportManager Members
    /// <summary>
    /// Gets all supported DaldetiaFileFormat.
    /// </summary>
    IEnumerable<IUdManagerFormatInfo> IUdImportManager.FormatInfo
    {
        get 
        { 
            // Import accepts only the native format, although export lists more.
            yield return new NativeManagerInfo();
        }
    }
    #endregion IUdImportManager Members
}
