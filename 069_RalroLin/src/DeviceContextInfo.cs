using System;
using System.Data;
using System.Text;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using ZalvaRel.Extensions;

// Provides information about the device of a context.
internal sealed class DeviceContextInfo : IUdContextInfo
{
    // factory of database connections
    private readonly ConnectionFactory cDbFactory;

    // information about the plugin serving the device
    private readonly IUdPluginInfo cPluginInfo;

    // identifier of the device
    private readonly Int32 cDeviceIdentifier;

    // the last loaded description of the device
    private String cDescription;

    // Creates the object.
    private DeviceContextInfo(ConnectionFactory inDbFactory, IUdPluginInfo inPluginInfo, Int32 inDeviceIdentifier)
    {
        // remember
        cDbFactory = inDbFactory;
        cPluginInfo = inPluginInfo;
        cDeviceIdentifier = inDeviceIdentifier;
    }

    // The identifier of the device.
    Int32 IUdContextInfo.DeviceIdentifier
    {
        // access
        get { return cDeviceIdentifier; }
    }

    // Loads the description of the device, optionally prefixed by the plugin name.
    String IUdContextInfo.GetDeviceDescription(Boolean inIncludePlugin)
    {
        // connect to the database
        using (var aConnection = cDbFactory.CreateConnection())
        {
            // create a standard command
            using (var aCommand = aConnection.CreateCommand())
            {
                // The query must return the description in column zero; only the first row is
                // read.
                aCommand.CommandText = StringLookup.yq(-1350916978);

                // add command parameters
                aCommand.AddParameter(StringLookup.yq(-1350925346), DbType.Int32).Value = cDeviceIdentifier;
                // Prepare happens after the parameter is added, so the statement is prepared with
                // its full parameter set.
                aCommand.Prepare();

                // execute
                using (var aReader = aCommand.ExecuteReader())
                {
                    // remember the description
                    if (aReader.Read())
                    {
                        // If no row is found, cDescription keeps the value from an earlier call
                        // rather than being reset, so a removed device can still report a stale
                        // description.
                        cDescription = !aReader.IsDBNull(0) ? aReader.GetString(0) : null;
                    }
                }
            }
        }

        // prefix with the plugin name
        if (inIncludePlugin)
        {
            // A null description still yields the plugin name followed by ": " and nothing else.
            return new StringBuilder().Append(cPluginInfo.GetDisplayName()).Append(':').Append(' ').Append(cDescription).ToString();
        }

        // May be null when the device has no description or was never found.
        return cDescription;
    }
}
