using System;
using System.Drawing;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// The backend implementation of the GetPluginIcon method. This allows for the plugin to 
/// provide custom icons for one or more of the respond icons used in the GUI if support for 
/// multiple device types is supported.
/// </summary>
internal sealed class ResourceDataProvider : IUdResourceDataProvider
{
    #region Public Constructor

    public ResourceDataProvider()
    {
    }

    #endregion Public Constructor

    #region IUdResourceDataProvider

    /// <summary>
    /// Gets the resource data for the base device type.
    /// </summary>
    /// <param name="type">The resource data type. This can be an icon, a URL or other higher 
    /// level data.</param>
    /// <param name="identifier">The unique identifier for the data.</param>
    /// <returns>The data resource.</returns>
    object IUdResourceDataProvider.Get(UdResourceDataType type, int identifier)
    {
        // Only icons are served; every other resource type throws.
        switch (type)
        {
            case UdResourceDataType.Icon:
                // The host's integer identifier is cast straight to ResourceImageKind, so its
                // values must match the numbers noted on the cases below.
                return GetIcon((ResourceImageKind)identifier);
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Gets the base device image associated with the selected mode.
    /// </summary>
    /// <param name="id">A valid icon for the device.</param>
    /// <returns>The image for the specified input parameter.</returns>
    private Image GetIcon(ResourceImageKind id)
    {
        switch (id)
        {
            case ResourceImageKind.CdcDevice: //0
                return LocalizedResources.GetImageResource28();
            case ResourceImageKind.CsdDevice: //1
                return LocalizedResources.GetImageResource69();
            case ResourceImageKind.WarningTriangle: //2
                return LocalizedResources.GetImageResource07();
            case ResourceImageKind.Refresh:  //3
                return LocalizedResources.GetImageResource62();
            case ResourceImageKind.Reboot:  //4
                return LocalizedResources.GetImageResource60();
            case ResourceImageKind.Computer:  //5
                return LocalizedResources.GetImageResource26();
            case ResourceImageKind.Upgrade:  //6
                return LocalizedResources.GetImageResource51();
            case ResourceImageKind.Network:  //7
                return LocalizedResources.GetImageResource08();
            // The light and dark variants share one image, and so do the two pairs after it.
            case ResourceImageKind.CommandControlRunLight: //8:
            case ResourceImageKind.CommandControlRunDark: //9
                return LocalizedResources.GetImageResource58();
            case ResourceImageKind.InstrumentViewRunLight: //10
            case ResourceImageKind.InstrumentViewRunDark: //11
                return LocalizedResources.GetImageResource04();
            case ResourceImageKind.Reserved1:
            case ResourceImageKind.Reserved2:
                // Reserved kinds return no image instead of throwing, so the host can ask for
                // them.
                return null;
            default:
                // Any number with no case here, including values outside the enum, throws.
                throw new NotImplementedException();
        }
    }

    #endregion IUdResourceDataProvider
}
