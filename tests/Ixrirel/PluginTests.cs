extern alias Ixrirel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalroLin.Api;
using Tests.ConfigurationConfig;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace IXRIREL.Tests
{
    /// <summary>
    /// The ATS1000A plug-in (001) as the programs load it: 069's PluginScanner scans its assembly in
    /// bin/ in a domain of its own, against the application database's PLUGIN_SCRIPTS row
    /// (8D4B2D44…, 028.028.0000); behind the scanner, its services from the plug-in class itself.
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

        internal static global::ATS1000APlugin.ATS1000APanelPlugin Create(ApplicationDatabase database)
        {
            return new global::ATS1000APlugin.ATS1000APanelPlugin(IocBuilder.Create()
                .RegisterInstance<IUdEnvironmentInfo>(database)
                .RegisterInstance<IUdFailureLog>(database)
                .RegisterInstance<IUdDbConnectionFactory>(database)
                .ToServiceProvider());
        }

        /// <summary>
        /// The scanner builds the plug-in (a probe plug-in: [UdPlugin] Usb is its name for Probe)
        /// and asks for its display name, whose resource file name is hidden
        /// (ResourceKeys.rb(1258782949)): the class is refused there.
        /// </summary>
        [Fact]
        public void ScannerStopsAtTheHiddenDisplayNameResource()
        {
            var log = new Log();

            PluginDataLoader[] loaders = database.ScanPlugin("ATS1000APlugin.dll", log);

            Assert.Empty(loaders);
            string written = string.Join(Environment.NewLine, log.Lines);
            Assert.Contains("GetPluginDisplayName", written);
            Assert.Contains("#1258782949.resources", written);
        }

        /// <summary>
        /// The services the scanner asks for after the name: the command catalogue (a panel-link
        /// command only on a connected panel, a view command in any state but a running
        /// configuration transfer), the probe, the USB recogniser and the views.
        /// </summary>
        [Fact]
        public void PluginServesItsCommandsProbeAndViews()
        {
            using (var plugin = Create(database))
            {
                IServiceProvider services = plugin;
                var activator = services.Resolve<IUdActivator>();

                Assert.Equal(24, activator.GetCommandsInfo().Length);
                Assert.True(activator.IsCommandEnabled(3, UdDeviceState.Connected));
                Assert.False(activator.IsCommandEnabled(3, UdDeviceState.Offline));
                Assert.True(activator.IsCommandEnabled(0, UdDeviceState.Offline));
                Assert.False(activator.IsCommandEnabled(0, UdDeviceState.ConfigurationActivity));
                Assert.NotNull(services.GetService(typeof(IUdProbe)));
                Assert.NotNull(services.GetService(typeof(IUdUsb)));
                Assert.Contains(UdGuiType.Features, services.Resolve<IUdGuiProvider>().GetSupportedGuiTypes());
            }
        }

        /// <summary>
        /// The device jobs (create, backup, restore, remove, reports) go through the manager, which
        /// needs the family's TypeMaker: it stops at the missing definition file PanelModel.xml.
        /// </summary>
        [Fact]
        public void ManagerStopsAtTheMissingPanelModelDefinitions()
        {
            using (var plugin = Create(database))
            {
                var stop = Assert.Throws<FileNotFoundException>(() => ((IServiceProvider)plugin).Resolve<IUdManager>());
                Assert.Contains("PanelModel.xml", stop.Message);
            }
        }

        /// <summary>
        /// Export: the native format's GUID is a hidden string (ResourceKeys.rb(1258786912)), so the
        /// list of formats and the backup export stop there.
        /// </summary>
        [Fact]
        public void ExportStopsAtTheHiddenNativeFormatGuid()
        {
            using (var plugin = Create(database))
            {
                var export = ((IServiceProvider)plugin).Resolve<IUdExportManager>();

                Assert.Throws<FormatException>(() => export.GetExportFileFilters().ToList());
                Assert.Throws<FormatException>(() => export.ExportBackup(new MemoryStream(), new MemoryStream(), Guid.Empty));
            }
        }

        /// <summary>
        /// The diagnostics view opens with no scheduler devices (the scheduler's list comes from an
        /// empty control definition) and its four data reports, each checked for "all".
        /// </summary>
        [Fact]
        public void DiagnosticsViewListsItsDataReports()
        {
            using (var view = new global::ATS1000APlugin.DiagnosticsView(database, database, 0, database.CreateConnection, Ixrirel::IXRIREL.CommandControl.DiagnosticReportElement.All))
            {
                var lists = view.Controls.Find("listDevices", true).Concat(view.Controls.Find("listPreview", true)).OfType<System.Windows.Forms.CheckedListBox>().ToList();

                Assert.Equal(2, lists.Count);
                Assert.Equal(4, lists.Sum(list => list.Items.Count));
                Assert.Equal(4, lists.Sum(list => list.CheckedItems.Count));
            }
        }

        /// <summary>
        /// The command &amp; control view builds its layout from resource entries whose names are
        /// hidden (ManifestStringTable -1378810412, the help navigator): it stops in
        /// InitializeComponent, so the view and the report's device list don't open.
        /// </summary>
        [Fact]
        public void CommandControlViewStopsAtItsHiddenLayoutResources()
        {
            var stop = Assert.Throws<NullReferenceException>(() => new Ixrirel::IXRIREL.CommandControl.CommandControlView(database, database, database.CreateConnection, permission => true));

            Assert.Contains("InitializeComponent", stop.StackTrace);
        }
    }
}
