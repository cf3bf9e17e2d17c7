using System;
using System.Data;
using System.Data.Common;
using System.IO;
using BraleNixAVDSPlugin;
using BraleNixAVDSPlugin.CheckCompatibility;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace Tests.EvteTix
{
    /// <summary>
    /// 010's VdS compatibility report (the plug-in's "refresh" status command, through its
    /// CompatibilityReportView): it reads the panel's configuration with the SQL and table names of
    /// the family's culture resources (050 Scripts/1.0.sql holds the tables) and validates the
    /// checks by the family's type maker, which needs the definition file (Versions.xml).
    /// </summary>
    public sealed class VdsReportTests : IUdFailureLog, IUdAccountCodeHelper, IUdDbConnectionFactory, IUdEnvironmentInfo, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EvteTixVds" + Guid.NewGuid().ToString("N"));
        private readonly string database;

        public VdsReportTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "EvteTix.db");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "050_BraleNixAVDS", "Scripts", "1.0.sql"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        public IDbConnection CreateConnection()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=EvteTix";
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The plug-in gives the report its type maker (UdContext.Resolve&lt;TypeMaker&gt;), which
        /// reads the family's definition file, not in the tree.
        /// </summary>
        [Fact]
        public void VdsReportsTypeMakerStopsAtTheDefinitionFile()
        {
            var plugin = new global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin(IocBuilder.Create()
                .RegisterInstance<IUdEnvironmentInfo>(this).RegisterInstance<IUdFailureLog>(this).RegisterInstance<IUdDbConnectionFactory>(this).ToServiceProvider());
            try
            {
                Exception stop = Record.Exception(() => ((IServiceProvider)plugin).GetService(typeof(TypeMaker)));
                Assert.Contains("Versions.xml", stop?.ToString());
            }
            finally
            {
                ((IDisposable)plugin).Dispose();
            }
        }

        /// <summary>
        /// The report reads the panel's system values in one query on 050's DevicesConfig table (its
        /// many-values checks run their own SQL, not as columns of that query); the row found is
        /// validated by the type maker's dictionaries (here none: the definition file is missing),
        /// where the report stops.
        /// </summary>
        [Fact]
        public void VdsReportReadsTheConfigurationThenNeedsTheTypeMaker()
        {
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO DevicesConfig (PanelId, Name, GetAccountCode, GetReporting, Battery60mA, GraceTime, NOTEBattery60mA, VdsParamZone1302Desc) VALUES (7, 'Main', 0, 0, 1, 0, 1, 0)";
                command.ExecuteNonQuery();
            }

            using (var report = new VdsCompatibilityReport(this, null, this, 7, "op", CreateConnection()))
            {
                Exception stop = Record.Exception(() => report.GetCheckCompatibilityReport(CompatibilityCheckReportElement.VdSTypeA, "VdS"));

                Assert.True(stop is NullReferenceException, stop?.ToString());
            }
        }

        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
        string IUdAccountCodeHelper.GetPanelAccountCode(int deviceIdentifier) => "1234";
        string IUdAccountCodeHelper.GetPanelName(int deviceIdentifier) => "Lobby";
        bool IUdEnvironmentInfo.IsStandalone => true;
        bool IUdEnvironmentInfo.IsMultiuser => false;
        string IUdEnvironmentInfo.SettingsLocation => folder;
        DateTime IUdEnvironmentInfo.GetCurrentTime() => DateTime.Now;
        bool IUdEnvironmentInfo.IsClient => true;
        bool IUdEnvironmentInfo.IsScheduler => false;
        bool IUdEnvironmentInfo.IsService => false;
    }
}
