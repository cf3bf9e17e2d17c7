/*
 * Lookup helpers over plugin collections. GetPlugin uses Single, so it throws when no plugin or
 * several plugins match a type. GetDisplayName returns an empty string when the plugin is null or
 * yields no IUdPluginInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvaRel.IoC;

namespace RalroLin.Api
{
    public static class PluginDataExtensions
    {
        public static PluginData GetPlugin(this IEnumerable<PluginData> plugins, Guid pluginType)
        {
            return plugins.Single(plugin => plugin.PluginType == pluginType);
        }

        public static string GetDisplayName(this IEnumerable<PluginData> plugins, Guid pluginType)
        {
            return GetDisplayName(plugins.GetPlugin(pluginType));
        }

        public static string GetDisplayName(this PluginData plugin)
        {
            return plugin?.Resolve<UdPluginApi.Plugin.IUdPluginInfo>()?.GetDisplayName() ?? string.Empty;
        }
    }
}
