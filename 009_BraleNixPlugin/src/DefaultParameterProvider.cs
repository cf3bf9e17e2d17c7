using UdPluginApi.Framework;
using UdPluginApi.Plugin;

#region Default Parameters.

/// <summary>
/// Default parameters.
/// </summary>
/// <remarks>
/// This class is instantiated by the framework when the default parameters
/// are requested.
/// </remarks>
internal sealed class DefaultParameterProvider : IUdDefaultParameters
{
    private readonly IUdEnvironmentInfo environment;

    internal DefaultParameterProvider(IUdEnvironmentInfo environment)
    {
        this.environment = environment;
    }

    /// <summary>
    /// Retrieve the plugin defined value for a setting.
    /// </summary>
    /// <remarks>
    /// This method is invoked by the framework when a plugin defined value
    /// is required for a setting.
    /// </remarks>
    string IUdDefaultParameters.this[string name]
    {
        get
        {
            // Unknown names return null so the framework falls back to its own value.
            switch (name)
            {
                // These three settings share one value.
                case Settings.pathDriver:
                case Settings.pathResource:
                case Settings.newAPI: return Settings.pathDriverValue;
                // Boolean settings are returned as their ToString text, "False".
                case Settings.slotContact: return false.ToString();
                case Settings.panelResetConfigPanel: return false.ToString();
                // This setting reuses the resource path value.
                case Settings.panelResetConfigOffline: return Settings.pathResourceValue;
                // Returned as literal text; the framework parses it.
                case @"DEVELOP_OPT": return @"137438953472";
                case @"ENCRYPT_DATA_STORAGE": return @"0x00000114";
                default: return null;
            }
        }
    }
}
#endregion
