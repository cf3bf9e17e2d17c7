using ATS1000APlugin;
using UdPluginApi.Data;
using UdPluginApi.Framework;

/// <summary>
/// The activator's connection-parameter editor: the PIN (connection line 1) is entered in PINView,
/// the other lines are taken from the defaults, and the host's callback validates the result.
/// (Written from PluginActivator's calls; the class was not in the tree.)
/// </summary>
internal static class ConfigurationValidator
{
    internal static IUdConfigurationParameters Configure(string configuration, IUdConfigurationParameters defaultValues, ValidateConfigurationParameters validateCallback, bool showTestDialog, out bool canceled)
    {
        var parameters = new ConfigurationParameters(defaultValues);
        var pin = PINView.Show(null, parameters.ConnectionLine1());
        canceled = false;
        if (!ConfigurationParameters.ValidateFirstLine(pin))
        {
            canceled = true;
            return null;
        }
        parameters.ConnectionLine1(pin);
        if (validateCallback != null && !validateCallback(parameters))
        {
            canceled = true;
            return null;
        }
        return parameters;
    }
}
