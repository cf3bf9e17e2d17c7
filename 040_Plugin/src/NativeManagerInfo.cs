using System;

/// <summary>
/// Registers the native manager's identifier and name with the host.
/// </summary>
internal sealed class NativeManagerInfo : UdPluginApi.Data.UdNativeManagerInfo
{
    /// <summary>
    /// The native format's identifier, as the constructor registers it (a hidden string).
    /// </summary>
    internal static Guid FileFilterIdentifier => new Guid(ResourceStringDecoder.GetString(-523756792));

    internal NativeManagerInfo() : base(
        new Guid(ResourceStringDecoder.GetString(-523756792)),
        ResourceStringDecoder.GetString(-523732423))
    {
    }
}
