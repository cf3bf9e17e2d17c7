using System;
using System.IO;
using System.Reflection;
using RalroLin.Api;
using UdPluginApi.Framework;

// Provides the locations of settings files.
internal sealed class SettingsLocations : ISettingsLocations
{
    // information about the running environment
    private readonly IUdEnvironmentInfo cEnvironment;

    // Creates the object.
    private SettingsLocations(IUdEnvironmentInfo inEnvironment)
    {
        // remember
        cEnvironment = inEnvironment;
    }

    // The location of the service settings.
    String ISettingsLocations.Service
    {
        // access
        get { return Path.Combine(GetServiceBaseLocation(), StringLookup.yq(-1350917777)); }
    }

    // The location of the user settings.
    String ISettingsLocations.User
    {
        // access
        get { return Path.Combine(cEnvironment.SettingsLocation, StringLookup.yq(-1350918008)); }
    }

    // Determines the folder the service settings are stored in.
    private String GetServiceBaseLocation()
    {
        // single user installations use the settings location
        if (!cEnvironment.IsMultiuser)
        {
            // Single-user installations keep service and user settings under the same base folder,
            // told apart only by the file name.
            return cEnvironment.SettingsLocation;
        }

        // multiuser installations keep them beside the executing assembly
        return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }
}
