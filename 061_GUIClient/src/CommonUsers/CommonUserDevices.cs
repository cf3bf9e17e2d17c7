using System.Collections.Generic;
using RalroLin.Api;
using UdPluginApi.Framework;

namespace GUIClient.CommonUsers
{
    /// <summary>
    /// A context for each of the customer's panels that one plug-in drives, keyed by panel
    /// identifier, as the plug-in's common users operations take them.
    /// </summary>
    internal sealed class CommonUserDevices : Dictionary<int, IUdContext>
    {
        /// <param name="devices">The customer's panels: panel identifier and plug-in identifier.</param>
        internal CommonUserDevices(IContextFactory contextFactory, IEnumerable<KeyValuePair<int, int>> devices, int pluginId)
        {
            foreach (var device in devices)
            {
                if (device.Value == pluginId && !this.ContainsKey(device.Key))
                {
                    this.Add(device.Key, contextFactory.Temporary(device.Key));
                }
            }
        }
    }
}
