using System.Collections.Generic;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

/// <summary>
/// Class that implements IUdGuiProvider and gives access to device GUI.
/// This class will be used by UdApp.
/// </summary>
internal sealed class GuiProvider: IUdGuiProvider
{
    #region IUdGuiProvider Members
    /// <summary>
    /// Gets the associated GUI types.
    /// </summary>
    IEnumerable<UdGuiType> IUdGuiProvider.GuiType
    {
        get 
        { 
            // Only the upload chart screen is offered for this device family.
            yield return UdGuiType.UploadChart;
        }
    }
    #endregion IUdGuiProvider Members
}
