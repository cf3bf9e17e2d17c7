using System;
using UdPluginApi.Data;

/// <summary>
/// Describes the module for the plugin manager.
/// </summary>
internal sealed class NativeManagerInfo : UdNativeManagerInfo
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NativeManagerInfo"/> class.
    /// </summary>
    internal NativeManagerInfo() :
        base(new Guid(StringDecoder.Decode(-721621381)), StringDecoder.Decode(-721637019))
    {
    }
}
