extern alias Ixrirel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using IXRIREL.ConfigurationControl;
using IXRIREL.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;

namespace IXRIREL.Tests
{
    /// <summary>
    /// The ATS1000A configuration editor (045's ConfigPresenter over ZalvaRel's ConfigurationControl,
    /// as 001's device opens it) on the SQL Server stand-in with the tables of 055's setup script.
    /// </summary>
    // Both write the family driver file beside the assemblies: not in parallel.
    [Collection("IXRIREL driver file")]
    public sealed class ConfigurationEditorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "IxrirelConfig" + Guid.NewGuid().ToString("N"));
        private readonly string database;

        private sealed class Context : IUdContext, IUdContextInfo, IUdContextAuthorization, IUdFailureLog, IUdPocketCipher, IUdDbConnectionFactory, IUdDeviceExists, IUdEnvironmentInfo
        {
            private readonly string database;
            private readonly IServiceProvider plugin;

            /// <summary>
            /// The device's services are the host's, then those the plug-in registers (as 001's
            /// container does: the configuration editors, panel manager and utilities).
            /// </summary>
            internal Context(string database, int deviceId)
            {
                this.database = database;
                DeviceIdentifier = deviceId;
                plugin = ZalvaRel.IoC.IocBuilder.Create(new HostServices(this)).RegisterConfigurationControl().RegisterUtils().ToServiceProvider();
            }

            public int DeviceIdentifier { get; }
            public string GetDeviceDescription(bool full) => "device";
            public bool IsAuthorized(UdPermissionType permissionType) => true;
            public bool LogOn => false;
            public void Write(string message) { }
            public byte[] EncryptData(string plaintext) => Encoding.ASCII.GetBytes(plaintext);
            public string DecryptData(byte[] encryptedData) => Encoding.ASCII.GetString(encryptedData);
            public bool Test(int deviceIdentifier) => true;
            public bool IsStandalone => true;
            public bool IsMultiuser => false;
            public string SettingsLocation => Path.GetDirectoryName(database);
            public DateTime GetCurrentTime() => DateTime.Now;
            public bool IsClient => true;
            public bool IsScheduler => false;
            public bool IsService => false;

            public IDbConnection CreateConnection()
            {
                DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ATS1000A";
                connection.Open();
                return connection;
            }

            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : plugin.GetService(serviceType);
        }

        private sealed class HostServices : IServiceProvider
        {
            private readonly Context host;

            internal HostServices(Context host) => this.host = host;

            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(host) ? host : null;
        }

        public ConfigurationEditorTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "Ats1000a.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "055_AtsAdvanced", "Scripts", "019.019.0082.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
        }

        public void Dispose() => Directory.Delete(folder, true);

        private ConfigPresenter Open(Context device, ZalvaRel.Configuration.ConfigurationControl view)
        {
            return new ConfigPresenter(device, view, new ConfigServiceExtra(device), false, new Dictionary<string, List<int>>());
        }

        /// <summary>
        /// The editor's service is built through the plug-in's registrations up to the panel model
        /// definitions, which are not in the tree: it stops there, at PanelModel.xml.
        /// </summary>
        [Fact]
        public void EditorStopsAtTheMissingPanelModelDefinitions()
        {
            var device = new Context(database, 5);
            using (var view = new ZalvaRel.Configuration.ConfigurationControl(device, false, false, string.Empty, 0, new Dictionary<ZalvaRel.Configuration.TabDeviceIdentifier, string>(), new Dictionary<ZalvaRel.Configuration.TabDeviceIdentifier, string>()))
            {
                var stop = Assert.Throws<FileNotFoundException>(() => Open(device, view));
                Assert.Contains("PanelModel.xml", stop.Message);
            }
        }

        /// <summary>
        /// Command &amp; control (IUdCommandAndControl.StartCommandAndControl creates the controller):
        /// the controller reads the panel's model and firmware from ud_panel, then looks up the
        /// firmware's control definition: it stops where PanelVersion checks the firmware text
        /// against its hidden pattern (ResourceStrings.LookupString(1723671106)).
        /// </summary>
        [Fact]
        public void CommandControlStopsAtTheHiddenFirmwarePattern()
        {
            var device = new Context(database, 5);
            using (IDbConnection connection = device.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO ud_panel (caption, model, fw_version, panel_id) VALUES ('Hall', 'ATS1000A', '1.4', 5)";
                command.ExecuteNonQuery();
            }

            var stop = Assert.Throws<ArgumentOutOfRangeException>(() => new Ixrirel::IXRIREL.CommandControl.CommandControlController(device, null, 5, device));
            Assert.Equal("1.4", stop.ActualValue);
        }

        /// <summary>
        /// The device, as GUIClient creates it through the plug-in's activator before any of its
        /// commands or views (event log, editor, command &amp; control, downloads): its panel
        /// connection loads the family's message driver, then asks the device for its value
        /// translator, which needs the family's full TypeMaker and stops at the missing definition
        /// file PanelModel.xml.
        /// </summary>
        [Fact]
        public void DeviceStopsAtTheMissingPanelModelDefinitions()
        {
            // The device's panel connection loads the family's message driver file, which is not in
            // the tree: one is written in 065's format (as ConnectionTests does).
            string driver = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Ixrirel::IXRIREL.Panel.Connection.PanelConnection).Assembly.EscapedCodeBase).LocalPath), "IXRIREL", "IXRIREL.Panel.Connection.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(driver));
            ConnectionTests.WriteFamilyDriver(driver);
            var device = new Context(database, 5);
            try
            {
            using (var plugin = new global::ATS1000APlugin.ATS1000APanelPlugin(device))
            {
                var activator = (UdPluginApi.Plugin.IUdActivator)((IServiceProvider)plugin).GetService(typeof(UdPluginApi.Plugin.IUdActivator));

                var stop = Assert.Throws<FileNotFoundException>(() => activator.CreateInstance(device));
                Assert.Contains("PanelModel.xml", stop.Message);
            }
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(driver), true);
            }
        }

        /// <summary>
        /// A schedule row (045's ItemSelectorControl, one per stored range of the list panel) with
        /// nothing chosen reads as -1 everywhere; those settings, stored and shown again, give the
        /// empty row back.
        /// </summary>
        [Fact]
        public void AnEmptyScheduleRowIsShownAgainAsEmpty()
        {
            Type rowType = typeof(ConfigService).Assembly.GetType("ItemSelectorControl", true);
            var lists = new List<List<ZalvaRel.Configuration.ItemData>>(new List<ZalvaRel.Configuration.ItemData>[7]);
            using (var row = (System.Windows.Forms.Control)Activator.CreateInstance(rowType, typeof(DayOfWeek), new Type[7], lists, typeof(DayOfWeek)))
            {
                object empty = rowType.GetMethod("GetSelection").Invoke(row, null);
                rowType.GetMethod("SetSelection").Invoke(row, new[] { empty });
                object shown = rowType.GetMethod("GetSelection").Invoke(row, null);
                Assert.Equal(-1, (int)shown.GetType().GetField("StartHour").GetValue(shown));
            }
        }

        /// <summary>
        /// A holiday set's seasonal window (045's SeasonalWindow) from 1 December to 28 February
        /// holds the January days in between.
        /// </summary>
        [Fact]
        public void ASeasonalWindowOverTheNewYearHoldsJanuary()
        {
            Type windowType = typeof(ConfigService).Assembly.GetType("IXRIREL.ConfigurationControl.SeasonalWindow", true);
            object window = Activator.CreateInstance(windowType);
            foreach (var part in new[] { Tuple.Create("StartDay", (object)1), Tuple.Create("StartMonth", (object)12), Tuple.Create("EndDay", (object)28), Tuple.Create("EndMonth", (object)2), Tuple.Create("SetEnabled", (object)true) })
            {
                windowType.GetMethod(part.Item1, new[] { part.Item2.GetType() }).Invoke(window, new[] { part.Item2 });
            }

            Assert.True((bool)windowType.GetMethod("IsInWindow").Invoke(window, new object[] { new DateTime(2024, 1, 10) }));
        }

        /// <summary>
        /// A holiday set's seasonal window that is switched off, its months still zero, holds no day.
        /// </summary>
        [Fact]
        public void ADisabledSeasonalWindowHoldsNoDay()
        {
            object window = Activator.CreateInstance(typeof(ConfigService).Assembly.GetType("IXRIREL.ConfigurationControl.SeasonalWindow", true));
            Assert.Equal(false, window.GetType().GetMethod("IsInWindow").Invoke(window, new object[] { new DateTime(2024, 5, 6) }));
        }
    }
}
