using System;
using ConfigurationConfig;
using RalroLin;
using RalroLin.Api;
using ZalvaRel.IoC;
using Minetec;

namespace DbBackup
{
    internal static class Program
    {
        /// <summary>
        /// Parsed from the constant in UdPlugin, so an invalid string there fails at type
        /// initialisation.
        /// </summary>
        internal static readonly Guid ApplicationPlugin = new Guid(UdPlugin.Class);

        /// <summary>
        /// Registers the application tools as a plugin with manual session close on every use.
        /// </summary>
        private static IServiceProvider Bootstrap() => IocBuilder.Create()
            .RegisterAppTools(DefaultAppType.AsPlugin, RalroLin.Api.SessionType.ManualCloseEveryUse, ApplicationPlugin)
            .RegisterConfigurationConfig()
            .ToServiceProvider();
    }
}
