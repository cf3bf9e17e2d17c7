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
    /// <summary>
    /// Serializable so the loader description can be carried across serialization boundaries.
    /// </summary>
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
    }
}
