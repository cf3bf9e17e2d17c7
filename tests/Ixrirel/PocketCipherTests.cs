using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace IXRIREL.Tests
{
    /// <summary>
    /// The host's pocket cipher (069's, as a plug-in's services give it) under IXRIREL's codes, on the
    /// SQL Server stand-in with the tables of 055's setup script.
    /// </summary>
    public sealed class PocketCipherTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "IxrirelCipher" + Guid.NewGuid().ToString("N"));
        private readonly string database;
        private readonly IUdPocketCipher cipher;

        public PocketCipherTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "Ats1000a.db");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "055_AtsAdvanced", "Scripts", "019.019.0082.sql"));
            Type services = typeof(RalroLin.Api.IAppType).Assembly.GetType("RalroLin.Tools.PluginServiceProvider", true);
            cipher = ((IServiceProvider)Activator.CreateInstance(services, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { IocBuilder.Create().ToServiceProvider(), "ATS1000A" }, null)).Resolve<IUdPocketCipher>();
        }

        public void Dispose() => Directory.Delete(folder, true);

        private IDbConnection CreateConnection()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ATS1000A";
            connection.Open();
            return connection;
        }

        /// <summary>
        /// A user's code, stored as the cipher writes it, is found again by the editor's validator
        /// (045 CipherRecordChecker.IsCodeUnique), which encrypts the code given and compares the bytes.
        /// </summary>
        [Fact]
        public void StoredCodeIsFoundAgainByTheValidator()
        {
            MethodInfo isCodeUnique = typeof(IXRIREL.ConfigurationControl.ConfigServiceExtra).Assembly.GetType("IXRIREL.ConfigurationControl.CipherRecordChecker", true).GetMethod("IsCodeUnique");
            using (IDbConnection connection = CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO pessoa.cfg2 (cfg2id, cfg2data, cfgtype, cfg2type) VALUES (1, @data, 5, 3)";
                    IDbDataParameter data = command.CreateParameter();
                    data.ParameterName = "@data";
                    data.Value = cipher.EncryptData("1234");
                    command.Parameters.Add(data);
                    command.ExecuteNonQuery();
                }

                Assert.False((bool)isCodeUnique.Invoke(null, new object[] { cipher, "1234", 5, 0, 3, connection }));
                Assert.True((bool)isCodeUnique.Invoke(null, new object[] { cipher, "4321", 5, 0, 3, connection }));
            }
        }
    }
}
