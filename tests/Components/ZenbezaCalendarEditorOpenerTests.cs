using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UdPluginApi.Utilities;
using Xunit;
using ZENBEZA.ConfigurationControl;

namespace Tests.Components
{
    /// <summary>
    /// 036's opener of 033's calendar editor (ContextMenuActions.ShowExternalCalendarEditor) on the SQL
    /// Server stand-in with ZENBEZA's setup script (059 Scripts/1.0.sql). Run alone: Mono's test host has
    /// crashed here running it beside the folder's other tests.
    /// </summary>
    [CollectionDefinition("ZENBEZA calendar opener", DisableParallelization = true)]
    [Collection("ZENBEZA calendar opener")]
    public sealed class ZenbezaCalendarEditorOpenerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZenbezaCalendarOpener" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection connection;

        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        public ZenbezaCalendarEditorOpenerTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "Zenbeza.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
            connection.Open();
        }

        public void Dispose()
        {
            connection.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The opener can't load under Mono: it holds 033's calendar, whose ElementHost Mono lacks. The
        /// gateway it builds first, built as it builds it, reads the panel's devices and radio devices
        /// (059's tables), then stops at the panel's type definitions (null stands for the TypeMaker, whose
        /// constructor stops at the hidden XPath: 070 XmlConfigLoader, StringTable -649232767).
        /// </summary>
        [Fact]
        public void TheOpenerStopsAtTheCalendarsElementHostAndItsGatewayAtThePanelsTypeDefinitions()
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                var actions = new ContextMenuActions(new NoLog(), command, null, 1, null, null, null, false);
                var host = Assert.Throws<TypeLoadException>(() => actions.ShowExternalCalendarEditor());
                Assert.Contains("WindowsFormsIntegration", host.Message);

                Type gateway = Assembly.Load("ZENBEZA.ConfigurationControl").GetType("CalendarEventGateway", true);
                var stop = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(gateway, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[] { new NoLog(), 1, null, command.Connection, false }, null));
                Assert.IsType<NullReferenceException>(stop.InnerException);
                Assert.Contains("PrepareDeviceList", stop.InnerException.StackTrace);
            }
        }
    }
}
