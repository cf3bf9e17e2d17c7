using System;
using System.Collections.Generic;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// Provides the console view of a device.
/// </summary>
internal sealed class GuiProvider : IUdGuiProvider
{
    #region Public methods
    /// <summary>
    /// Returns all supported menu access types.
    /// </summary>
    /// <returns></returns>
    IEnumerable<UdGuiType> IUdGuiProvider.GetSupportedGuiTypes()
    {
        return new[] { UdGuiType.Console };
    }

    /// <summary>
    /// Returns requested view instance.
    /// </summary>
    /// <param name="device"></param>
    /// <param name="guiType"></param>
    /// <returns></returns>
    object IUdGuiProvider.GetView(IUdDevice device, UdGuiType guiType)
    {
        if (device == null)
        {
            throw new ArgumentNullException();
        }//if

        // Only ClassicDevice instances have a view; any other device type is an argument error.
        var classic_device = device as ClassicDevice;
        if (classic_device == null)
        {
            throw new ArgumentException();
        }//if

        switch (guiType)
        {
            // Managed is refused outright, while types not listed are reported as not implemented.
            case UdGuiType.Managed:
                throw new InvalidOperationException();
            case UdGuiType.Console:
                return classic_device.GetHostControl();
        }
        throw new NotImplementedException();
    }

    /// <summary>
    /// Closes unique view.
    /// </summary>
    /// <param name="device"></param>
    void IUdGuiProvider.CloseView(IUdDevice device)
    {
        if (device == null)
        {
            throw new ArgumentNullException();
        }//if

        var classic_device = device as ClassicDevice;
        if (classic_device == null)
        {
            throw new ArgumentException();
        }//if

        classic_device.DisposeControls();
    }
    #endregion
}
