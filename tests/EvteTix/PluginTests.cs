using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DatabaseProvider;
using RalroLin.Api;
using Tests.ConfigurationConfig;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.EvteTix
{
    /// <summary>
    /// The BraleNixAVDS plug-in (010) as the programs load it: 069's PluginScanner scans its
    /// assembly in bin/ in a domain of its own, against the application database's PLUGIN_SCRIPTS.
    /// </summary>
    public sealed class PluginTests : IDisposable
    {
        private readonly ApplicationDatabase database = new ApplicationDatabase();

        public void Dispose() => database.Dispose();

        internal sealed class Log : MarshalByRefObject, IUdFailureLog
        {
            internal readonly List<string> Lines = new List<string>();

            public bool LogOn => true;

            public void Write(string message) => Lines.Add(message);
        }

        /// <summary>
        /// The scanner finds the plug-in class and its PLUGIN_SCRIPTS row (the application script's
        /// 8C151116…, 4.24.0), builds it and checks its services; the manager needs the family's
        /// TypeMaker, whose definition file (Versions.xml) is not in the tree, so the class is
        /// refused there.
        /// </summary>
        [Fact]
        public void ScannerReachesThePluginsServicesAndStopsAtTheDefinitionFile()
        {
            var log = new Log();

            PluginDataLoader[] loaders = database.ScanPlugin("BraleNixAVDSPlugin.dll", log);

            Assert.Empty(loaders);
            string written = string.Join(Environment.NewLine, log.Lines);
            Assert.Contains("PluginScanner.IsValidPlugin", written);
            Assert.Contains("Definition file not found: Versions.xml", written);
        }

        /// <summary>
        /// The services the scanner asks for, from the plug-in class itself: its name, its commands
        /// (a panel-link command only on an idle connected panel, a view in any state but a running
        /// transfer), the scheduler's download and the probe.
        /// </summary>
        [Fact]
        public void PluginServesItsNameCommandsSchedulerAndProbe()
        {
            using (var plugin = new global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin(Host(database, database)))
            {
                IServiceProvider services = plugin;
                var activator = services.Resolve<IUdActivator>();

                Assert.False(string.IsNullOrEmpty(services.Resolve<IUdPluginInfo>().GetDisplayName()));
                Assert.Contains(activator.GetCommandsInfo(), command => command.Identifier == 3);
                Assert.True(activator.IsCommandEnabled(3, UdDeviceState.Idle));
                Assert.False(activator.IsCommandEnabled(3, UdDeviceState.Busy));
                Assert.True(activator.IsCommandEnabled(0, UdDeviceState.Offline));
                Assert.False(activator.IsCommandEnabled(99, UdDeviceState.Idle));
                Assert.Equal(4, services.Resolve<IUdSchedulerInfo>().GetCommandIdentifier("Download"));
                Assert.NotNull(services.GetService(typeof(IUdProbe)));
                Assert.NotNull(services.GetService(typeof(IUdGuiProvider)));
                Assert.NotNull(services.GetService(typeof(IUdResourceDataProvider)));
            }
        }

        /// <summary>
        /// An incoming panel whose hardware ID the database knows but no panel ID is found for: its
        /// account-code check (the manager's validator, as the host gets it) ends in a firmware
        /// collision without a panel name.
        /// </summary>
        [Fact]
        public void IncomingPanelKnownByHardwareOnlyIsAFirmwareCollision()
        {
            Type type = typeof(global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin).Assembly.GetType("PanelPluginManager");
            var manager = (IUdManager)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[3], null);
            IUdAccountCodeValidation validator = manager.GetPluginAccountValidator(new global::BraleNix.Tests.PluginTests.KnownHardware());

            Assert.Equal(UdAccVerificationStatus.FirmwareVersionCollision, validator.VerifyInPhysicalConnection(Guid.NewGuid(), new global::BraleNix.Tests.PluginTests.KnownHardware(), out string panelName));
            Assert.Equal(string.Empty, panelName);
        }

        internal static IServiceProvider Host(ApplicationDatabase database, IUdDbConnectionFactory connections)
        {
            return IocBuilder.Create()
                .RegisterInstance<IUdEnvironmentInfo>(database)
                .RegisterInstance<IUdFailureLog>(database)
                .RegisterInstance<IUdDbConnectionFactory>(connections)
                .ToServiceProvider();
        }
    }
}
