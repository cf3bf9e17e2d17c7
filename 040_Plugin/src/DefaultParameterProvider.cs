using UdPluginApi.Plugin;

/// <summary>
/// Plug-in defined values for the host's settings. ZENBEZA defines none here, so every name gives
/// null and the framework keeps its own value.
/// </summary>
internal sealed class DefaultParameterProvider : IUdDefaultParameters
{
    string IUdDefaultParameters.this[string name] => null;
}
