using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// The scheduler's view of the plug-in's commands and connection parameters. Written in the form of
/// the other families' SchedulerInfo; ZENBEZA's command names are not in the tree, so a command is
/// named by its identifier, and a configuration node holds the connection settings' lines.
/// </summary>
internal sealed class SchedulerInfo : IUdSchedulerInfo
{
    int IUdSchedulerInfo.GetCommandIdentifier(string name)
    {
        // Zero means the name is unsupported; no command uses zero as its identifier.
        int identifier;
        return int.TryParse(name, NumberStyles.None, CultureInfo.InvariantCulture, out identifier) ? identifier : 0;
    }

    string IUdSchedulerInfo.GetCommandName(int identifier)
    {
        return identifier.ToString(CultureInfo.InvariantCulture);
    }

    IUdConfigurationParameters IUdSchedulerInfo.GetConnectionParameters(XmlNode configuration)
    {
        return new ConnectionSettings(configuration.InnerText);
    }

    Dictionary<string, string> IUdSchedulerInfo.GetConnectionParameters(string deviceProfile)
    {
        var configuration = new ConnectionSettings(deviceProfile);
        return new Dictionary<string, string>
        {
            { "Username", configuration.GetUsername() },
            { "Password", configuration.GetPassword() },
            { "Token", configuration.GetToken() },
            { "Pin", configuration.GetPin() },
            { "AccountCode", configuration.GetAccountCode() },
        };
    }
}
