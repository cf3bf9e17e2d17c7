using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;
using ApplicationDatabase = Tests.ConfigurationConfig.ApplicationDatabase;
using Context = BraleNix.Tests.PanelManagerDeviceTests.Context;

namespace BraleNix.Tests
{
    /// <summary>
    /// The BraleNix plug-in's query activator (009 QueryActivator, ConnectionFactoryResolver) resolved from the plug-in
    /// class, on the SQL Server stand-in with the tables of the family's setup script (051 Scripts/1.0.sql).
    /// </summary>
    public sealed class QueryActivatorTests : IDisposable
    {
        private static readonly Guid PanelTypeTemplates = new Guid("70f7da58-188d-464b-8f7e-ebe18166b600");

        private readonly string folder = Path.Combine(Path.GetTempPath(), "BraleNixQuery" + Guid.NewGuid().ToString("N"));
        private readonly ApplicationDatabase host = new ApplicationDatabase();
        private readonly Context context;

        public QueryActivatorTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "BraleNix.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "051_BraleNixA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            context = new Context(database, 1);
        }

        public void Dispose()
        {
            host.Dispose();
            Directory.Delete(folder, true);
        }

        private IUdQueryActivator Activator()
        {
            IServiceProvider services = IocBuilder.Create()
                .RegisterInstance<IUdEnvironmentInfo>(host)
                .RegisterInstance<IUdFailureLog>(host)
                .RegisterInstance<IUdDbConnectionFactory>(context)
                .ToServiceProvider();
            IServiceProvider plugin = new BraleNixAPlugin.BraleNixAPanelPlugin(services);
            return (IUdQueryActivator)plugin.GetService(typeof(IUdQueryActivator));
        }

        private object Scalar(string sql)
        {
            using (IDbConnection connection = context.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (sql.StartsWith("SELECT"))
                    return command.ExecuteScalar();
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The panel type templates' anonymization clears who made the named plug-in's templates, and no other
        /// plug-in's; it answers the number cleared.
        /// </summary>
        [Fact]
        public void PanelTypeTemplateAnonymizationClearsThePluginsCreators()
        {
            Scalar("INSERT INTO [PANEL_TYPE_TEMPLATES] ([PLUGIN_NAME], [NAME], [CREATED_BY]) VALUES (N'BraleNixA', N'Shop', N'op')");
            Scalar("INSERT INTO [PANEL_TYPE_TEMPLATES] ([PLUGIN_NAME], [NAME], [CREATED_BY]) VALUES (N'Other', N'Bank', N'op')");

            string answer = Activator().Activate(PanelTypeTemplates, "BraleNixA").Execute(null, null);

            Assert.Equal("1", answer);
            Assert.Equal(DBNull.Value, Scalar("SELECT [CREATED_BY] FROM [PANEL_TYPE_TEMPLATES] WHERE [NAME] = N'Shop'"));
            Assert.Equal("op", Scalar("SELECT [CREATED_BY] FROM [PANEL_TYPE_TEMPLATES] WHERE [NAME] = N'Bank'"));
        }

        /// <summary>
        /// A data type the plug-in doesn't know gives no runner (null), not an error.
        /// </summary>
        [Fact]
        public void UnknownDataTypeGivesNoRunner()
        {
            Assert.Null(Activator().Activate(Guid.NewGuid(), "BraleNixA"));
        }
    }
}
