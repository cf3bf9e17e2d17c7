/*
 * Shortcuts that resolve the plugin's PluginData from a context and read its type and identifier,
 * plus a call that flushes the context.
 */
using System;

using UdPluginApi.Framework;
using ZalvaRel.IoC;

namespace RalroLin.Api
{
    public static class ContextExtensions
    {
        public static PluginData GetPluginData( this IUdContext context )
        {
            return context.Resolve<PluginData>();
        }

        public static Guid GetPluginType( this IUdContext context )
        {
            return context.GetPluginData().PluginType;
        }

        public static int GetPluginIdentifier( this IUdContext context )
        {
            return context.GetPluginData().PluginIdentifier;
        }

        public static void RefreshCommonUserSettings( this IUdContext context )
        {
            // The context must implement IFlushable; otherwise the cast yields null and Flush
            // throws NullReferenceException.
            var flushable = context as IFlushable;

            flushable.Flush();
        }
    }
}
