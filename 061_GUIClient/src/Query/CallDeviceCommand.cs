/*
 * Runs a device command requested as JSON. The arguments are decoded into a plugin id, device id,
 * command id and argument array, and the device is looked up in the application database. Only a
 * found device gets the command forwarded to the panel explorer, and the result is null in every
 * case.
 */
namespace GUIClient.Query
{
    using System;
    using System.Data;
    using GUIClient.Api;
    using Newtonsoft.Json;
    using RalroLin.Api;
    using ZalvaRel.Extensions;

    internal class CallDeviceCommand
    {
        private readonly IRunningPlugins plugins;
        private readonly UdPluginApi.Framework.IUdDbConnectionFactory appDbFactory;
        private readonly IPanelExplorer panelExplorer;

        internal CallDeviceCommand(IRunningPlugins plugins, UdPluginApi.Framework.IUdDbConnectionFactory appDbFactory, IPanelExplorer panelExplorer)
        {
            this.plugins = plugins;
            this.appDbFactory = appDbFactory;
            this.panelExplorer = panelExplorer;
        }

        internal string Run(string args)
        {
            try
            {
                // The four values are read in tuple order, as Item1 to Item4.
                var parameters = JsonConvert.DeserializeObject<Tuple<Guid, int, int, object[]>>(args);
                var pluginId = parameters.Item1;
                var deviceId = parameters.Item2;
                var commandId = parameters.Item3;
                var args3 = parameters.Item4;
                // The plugin GUID is mapped to its numeric identifier, which the query matches
                // against the TYPE column.
                if (this.DeviceExists(this.plugins.GetPlugin(pluginId).PluginIdentifier, deviceId))
                {
                    this.panelExplorer.CallDeviceCommand(deviceId, commandId, args3);
                }
            }
            catch (Exception)
            {
            }

            // Any exception from parsing, plugin lookup, the query or the call is swallowed, so
            // callers get null either way.
            return null;
        }

        private bool DeviceExists(int pluginIdentifier, int deviceId)
        {
            using (var conn = this.appDbFactory.CreateConnection())
            {
                using (var command = conn.CreateCommand())
                {
                    command.CommandText = @"SELECT COUNT(*) FROM $DEVICES$ D WHERE D.TYPE=@TYPE AND D.ID=@DEVICE";
                    command.AddParameter("@TYPE", DbType.Int32).Value = pluginIdentifier;
                    command.AddParameter("@DEVICE", DbType.Int32).Value = deviceId;
                    var result = command.ExecuteScalar();

                    // Only a count of exactly one means present, so 0 or 2 matching rows both give
                    // false.
                    return 1 == Convert.ToInt32(result);
                }
            }
        }
    }
}
