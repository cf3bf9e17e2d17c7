/*
 * A serializable description of a plugin, plus the step that turns it into a live instance. The
 * assembly is loaded from a file path, and the named type is created with a service provider built
 * over the application services and the plugin's context string. The result is wrapped in
 * PluginData, which is then handed back to that provider.
 */
using System;
using System.Collections.Concurrent;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using ZalvaRel;
using ZalvaRel.Extensions;

namespace RalroLin.Api
{
    [Serializable]
    public struct PluginDataLoader
    {
        public string AssemblyName
        {
            get;
            set;
        }

        public string FullTypeName
        {
            get;
            set;
        }

        public Guid Class
        {
            get;
            set;
        }

        public UdCommunicationType Type
        {
            get;
            set;
        }

        public Guid ProbeFamilly
        {
            get;
            set;
        }

        public Int32 Identifier
        {
            get;
            set;
        }

        public string Context
        {
            get;
            set;
        }

        public string DbBackupManifest
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// Loads the described plugin from its file into the application and creates it over the
        /// application services, as the scanner created it for the check.
        /// </summary>
        internal (System.Reflection.Assembly, PluginData) Load(string fileName, IServiceProvider appServices)
        {
            var assembly = System.Reflection.Assembly.LoadFile(fileName);
            var provider = new RalroLin.Tools.PluginServiceProvider(appServices, Context);
            // The type needs a constructor taking the provider as its single argument; an unknown
            // FullTypeName makes CreateInstance return null, and that null is wrapped as the
            // instance.
            var instance = assembly.CreateInstance(FullTypeName, false, System.Reflection.BindingFlags.CreateInstance, null, new object[] { provider }, null, null);
            var data = new PluginData(instance, Class, Type, ProbeFamilly, Identifier, Context);
            // PluginData needs the created instance, so it can only be handed to the provider
            // after the plugin's constructor has run.
            provider.SetPluginData(data);
            return (assembly, data);
        }
    }
}
