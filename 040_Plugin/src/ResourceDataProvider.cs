using System;
using System.Drawing;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// The commands' images for the host. The plug-in's image resources are not in the tree: each is a
/// blank placeholder. Only images are supported.
/// </summary>
internal sealed class ResourceDataProvider : IUdResourceDataProvider
{
    object IUdResourceDataProvider.Get(UdResourceDataType type, int key)
    {
        if (type == UdResourceDataType.Image)
            return new Bitmap(16, 16);
        throw new NotImplementedException();
    }
}
