using System;
using System.Drawing;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// Images the host shows for the plug-in's devices. The plug-in's images are not in the tree: every
/// key gives a blank image.
/// </summary>
internal sealed class ResourceDataProvider : IUdResourceDataProvider
{
    object IUdResourceDataProvider.Get(UdResourceDataType dataType, int resourceIdentifier)
    {
        if (dataType == UdResourceDataType.Image)
            return new Bitmap(16, 16);
        throw new NotImplementedException();
    }
}

/// <summary>
/// Plug-in values of the host's settings: the plug-in defines none, so the host keeps its own.
/// </summary>
internal sealed class DefaultParameterProvider : IUdDefaultParameters
{
    string IUdDefaultParameters.this[string name]
    {
        get { return null; }
    }
}
