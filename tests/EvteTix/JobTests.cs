using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using global::EvteTix.Log;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.EvteTix
{
    /// <summary>
    /// The plug-in's jobs as the host runs them on a device of the plug-in's database (050
    /// Scripts/1.0.sql): the device context answers with its own services and hands the rest to
    /// the plug-in's container, as the host's context does. Each job runs to the point the tree
    /// stops it: the family's definition files (Versions.xml) or a hidden name.
    /// </summary>
    [Collection("EvteTix panel link")]
    public sealed class JobTests : IUdContext, IUdContextInfo, IUdContextLog, IUdDbConnectionFactory, IUdFailureLog, IUdEnvironmentInfo, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EvteTixJobs" + Guid.NewGuid().ToString("N"));
        private readonly string database;
        private readonly global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin plugin;
        private readonly EvteTixTests.AesScrambler scrambler = new EvteTixTests.AesScrambler();
        private readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UdLogSeverity, string>> logged = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<UdLogSeverity, string>>();

        public JobTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "EvteTix.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "050_BraleNixAVDS", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            plugin = new global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin(IocBuilder.Create()
                .RegisterInstance<IUdEnvironmentInfo>(this).RegisterInstance<IUdFailureLog>(this).RegisterInstance<IUdDbConnectionFactory>(this).ToServiceProvider());
        }

        public void Dispose()
        {
            ((IDisposable)plugin).Dispose();
            scrambler.Dispose();
            Directory.Delete(folder, true);
        }

        private T Service<T>() => (T)((IServiceProvider)plugin).GetService(typeof(T));

        /// <summary>
        /// The device's row in the plug-in's Items table, as creating the panel writes it.
        /// </summary>
        private void AddPanel()
        {
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO Items (Caption, Model, ItemID) VALUES ('Lobby', 'ATS1500A', 7)";
                command.ExecuteNonQuery();
            }
        }

        private static string Stop(Action job)
        {
            Exception stop = Record.Exception(job);
            Assert.NotNull(stop);
            return stop.ToString();
        }

        /// <summary>
        /// Removing (and restoring, which clears first) deletes from the device's tables, whose
        /// names and DELETE statement are hidden; backup, its XML report and compare need the
        /// template manager, built on the family's type maker (Versions.xml). An XML compare given
        /// comparison flags is refused before anything is read.
        /// </summary>
        [Fact]
        public void DeviceLifecycleStopsAtTheHiddenRemovalSqlAndTheDefinitionFile()
        {
            var manager = (IUdManager)Activator.CreateInstance(typeof(global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin).Assembly.GetType("PanelPluginManager"),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { this, this, null }, null);

            Assert.Contains("#1068085071", Stop(() => manager.RemoveDevice(this)));
            Assert.Contains("#1068085071", Stop(() => manager.RestoreDevice(this, new MemoryStream(Encoding.UTF8.GetBytes("<PanelEntities />")))));
            Assert.Contains("Versions.xml", Stop(() => manager.BackupDevice(this, new MemoryStream())));
            Assert.Contains("#1068084375", Stop(() => manager.GenerateXmlReport(this, new MemoryStream(Encoding.UTF8.GetBytes("<PanelEntities />")), new MemoryStream())));
            Assert.IsType<NotSupportedException>(Record.Exception(() => manager.GenerateCompareReport(this, UdReportType.Xml, "a", new MemoryStream(Encoding.UTF8.GetBytes("<a />")), "b",
                new MemoryStream(Encoding.UTF8.GetBytes("<b />")), new MemoryStream(), UdComparisonFlags.None)));
            Assert.IsType<ArgumentException>(Record.Exception(() => manager.GenerateCompareReport(this, UdReportType.Xml, "a", new MemoryStream(), "b", new MemoryStream(), new MemoryStream(), (UdComparisonFlags)1)));
        }

        /// <summary>
        /// GUIClient's panel commands open the views on the device instance the activator makes:
        /// the instance's panel connection takes the family's value translator (Versions.xml).
        /// </summary>
        [Fact]
        public void DeviceInstanceForTheViewsStopsAtTheDefinitionFile()
        {
            Assert.Contains("Versions.xml", Stop(() => Service<IUdActivator>().CreateInstance(this)));
        }

        /// <summary>
        /// The event log view loads the panel's row (Items), then its model's type maker from the
        /// family's definition file (Versions.xml).
        /// </summary>
        [Fact]
        public void EventLogViewLoadsThePanelThenStopsAtTheDefinitionFile()
        {
            AddPanel();
            using (var log = new LogControl(this, this))
            {
                string stop = Stop(() => log.Show(7, null));
                Assert.Contains("Versions.xml", stop);
                Assert.Contains("PanelModelData.ValueOf", stop);
            }
        }

        /// <summary>
        /// Removing old events from the event log view (its Delete key) asks whether to export them
        /// first: answered yes, a cancelled save dialog keeps them in the database.
        /// </summary>
        [Fact]
        public void EventLogPurgeKeepsTheEventsWhenTheirExportIsCancelled()
        {
            AddPanel();
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO gk_evts (evt_rid, evt_no, evt_ptype, evt_date, evt_code) VALUES (7, 1, 1, '2020-01-01 10:00:00', 5);"
                    + " INSERT INTO gk_evts (evt_rid, evt_no, evt_ptype, evt_date, evt_code) VALUES (7, 2, 1, '2020-02-01 10:00:00', 5)";
                command.ExecuteNonQuery();
            }

            using (var log = new LogControl(this, this))
            {
                Stop(() => log.Show(7, null));
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                ((System.Collections.Generic.IList<int>)typeof(LogControl).GetField("_idList", flags).GetValue(log)).Add(1);
                using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    // The date dialog takes today, the question is answered yes, the save dialog cancelled.
                    timer.Tick += (sender, e) =>
                    {
                        var dialog = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(form => form.Modal);
                        if (dialog != null)
                        {
                            dialog.DialogResult = dialog.GetType().Name == "DataChoice" ? System.Windows.Forms.DialogResult.OK
                                : dialog.GetType().Name.Contains("MessageBox") ? System.Windows.Forms.DialogResult.Yes : System.Windows.Forms.DialogResult.Cancel;
                        }
                    };
                    timer.Start();
                    typeof(LogControl).GetMethod("Filter_Print", flags).Invoke(log, new object[] { null, EventArgs.Empty });
                }
            }

            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM gk_evts WHERE evt_rid = 7";
                Assert.Equal(2, Convert.ToInt32(command.ExecuteScalar()));
            }
        }

        /// <summary>
        /// The diagnostics dialog (the panel's Diagnostics command) lists the panel's status
        /// devices from its model's control definition (Versions.xml).
        /// </summary>
        [Fact]
        public void DiagnosticsDialogStopsAtTheDefinitionFile()
        {
            AddPanel();
            string stop = Stop(() => new global::BraleNixAVDSPlugin.DiagnosticsView(this, 7, this, global::EvteTix.CommandControl.DiagnosticReportElement.All).Dispose());

            Assert.Contains("Versions.xml", stop);
            Assert.Contains("LoadStatusDevices", stop);
        }

        /// <summary>
        /// Every export format (native, both C4B variants, device template) first backs the device
        /// up, through the template manager on the family's type maker (Versions.xml).
        /// </summary>
        [Fact]
        public void ExportInEveryFormatStopsAtTheDefinitionFile()
        {
            var export = Service<IUdExportManager>();

            foreach (IUdManagerFormatInfo format in export.GetExportFileFilters())
                Assert.Contains("Versions.xml", Stop(() => export.Export(this, new MemoryStream(), new MemoryStream(), format.FormatIdentifier)));
        }

        /// <summary>
        /// Command and control started on a connected (idle) device whose controller can't be built (it stops at
        /// the family's definition file, Versions.xml): the device logs the failure and stays idle. The device is
        /// made in a context that gives its link the family's value translator without the type maker (past
        /// Versions.xml) and on the family's driver file (written as ConnectionTests writes it), its link is
        /// given probe data (which its open reads at hidden names), and its log texts are read past their hidden
        /// resource file name (each text answers its name).
        /// </summary>
        [Fact]
        public void CommandAndControlWhoseControllerFailsLeavesTheDeviceIdle()
        {
            AddPanel();
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            string driver = Path.Combine(Path.GetDirectoryName(new Uri(typeof(global::EvteTix.Panel.Connection.PanelConnection).Assembly.EscapedCodeBase).LocalPath), "EvteTix", "EvteTix.Panel.Connection.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(driver));
            ConnectionTests.WriteFamilyDriver(driver);
            IUdDevice device;
            try
            {
                device = (IUdDevice)Service<IUdActivator>().CreateInstance(new LinkContext(this));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(driver), true);
            }
            object link = device.GetType().GetField("panel", flags).GetValue(device);
            System.Reflection.FieldInfo probe = link.GetType().GetField("deviceDiscoveryData", flags);
            probe.SetValue(link, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(probe.FieldType));
            device.GetType().GetField("deviceState", flags).SetValue(device, UdDeviceState.Idle);
            System.Reflection.FieldInfo texts = typeof(global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin).Assembly.GetType("MessageTexts", true)
                .GetField("resourceManager", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            texts.SetValue(null, new Classic.Tests.WalkTestTests.NamedTexts());
            try
            {
                ((IUdCommandAndControl)device).StartCommandAndControl();
            }
            finally
            {
                texts.SetValue(null, null);
            }

            Assert.Equal(UdDeviceState.Idle, device.DeviceState);
            Assert.Contains(logged, line => line.Key == UdLogSeverity.Error && line.Value.Contains("Versions.xml"));
        }

        /// <summary>
        /// A device context that gives the device's panel link the family's value translator without the type
        /// maker and a pocket cipher (plain bytes), and the rest as the given context does.
        /// </summary>
        private sealed class LinkContext : IUdContext, IUdPocketCipher
        {
            private readonly IServiceProvider context;

            internal LinkContext(IServiceProvider context) => this.context = context;

            public object GetService(Type serviceType) =>
                serviceType == typeof(global::EvteTix.Utilities.IValueTranslator) ? new global::EvteTix.Utilities.ValueTranslator(null)
                : serviceType == typeof(IUdPocketCipher) ? this : context.GetService(serviceType);

            public byte[] EncryptData(string plaintext) => Encoding.UTF8.GetBytes(plaintext);

            public string DecryptData(byte[] encryptedData) => Encoding.UTF8.GetString(encryptedData);
        }

        int IUdContextInfo.DeviceIdentifier => 7;
        string IUdContextInfo.GetDeviceDescription(bool full) => "panel 7";

        object IServiceProvider.GetService(Type serviceType) =>
            serviceType.IsInstanceOfType(this) ? this : serviceType == typeof(IUdScrambler) ? scrambler : ((IServiceProvider)plugin).GetService(serviceType);

        public IDbConnection CreateConnection()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=EvteTix";
            connection.Open();
            return connection;
        }

        bool IUdEnvironmentInfo.IsStandalone => true;
        bool IUdEnvironmentInfo.IsMultiuser => false;
        string IUdEnvironmentInfo.SettingsLocation => folder;
        DateTime IUdEnvironmentInfo.GetCurrentTime() => DateTime.Now;
        bool IUdEnvironmentInfo.IsClient => true;
        bool IUdEnvironmentInfo.IsScheduler => false;
        bool IUdEnvironmentInfo.IsService => false;
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
        void IUdContextLog.Log(UdLogSeverity severity, int code, string message) => logged.Add(new System.Collections.Generic.KeyValuePair<UdLogSeverity, string>(severity, message));
    }
}
