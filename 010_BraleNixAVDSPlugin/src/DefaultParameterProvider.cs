using UdPluginApi.Plugin;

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
