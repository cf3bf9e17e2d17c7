using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace IXRIREL.Tests
{
    /// <summary>
    /// The host's pocket cipher (069's, as a plug-in's services give it) under IXRIREL's codes, on the
    /// SQL Server stand-in with the tables of 055's setup script; the test is device 7's context.
    /// </summary>
    public sealed class PocketCipherTests : IDisposable, IUdContext, IUdContextInfo, IUdFailureLog, IUdDbConnectionFactory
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

        public int DeviceIdentifier => 7;

        public string GetDeviceDescription(bool full) => "device";

        public bool LogOn => false;

        public void Write(string message)
        {
        }

        public object GetService(Type serviceType) => serviceType == typeof(IUdPocketCipher) ? cipher : serviceType.IsInstanceOfType(this) ? this : null;

        public IDbConnection CreateConnection()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ATS1000A";
            connection.Open();
            return connection;
        }

        // Runs the statement with the codes, as the cipher writes them, for @p0, @p1...
        private void Insert(string sql, params string[] codes)
        {
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < codes.Length; i++)
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = cipher.EncryptData(codes[i]);
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A user's code, stored as the cipher writes it, is found again by the editor's validator
        /// (045 CipherRecordChecker.IsCodeUnique), which encrypts the code given and compares the bytes.
        /// </summary>
        [Fact]
        public void StoredCodeIsFoundAgainByTheValidator()
        {
            MethodInfo isCodeUnique = typeof(IXRIREL.ConfigurationControl.ConfigServiceExtra).Assembly.GetType("IXRIREL.ConfigurationControl.CipherRecordChecker", true).GetMethod("IsCodeUnique");
            Insert("INSERT INTO pessoa.cfg2 (cfg2id, cfg2data, cfgtype, cfg2type) VALUES (1, @p0, 5, 3)", "1234");
            using (IDbConnection connection = CreateConnection())
            {
                Assert.False((bool)isCodeUnique.Invoke(null, new object[] { cipher, "1234", 5, 0, 3, connection }));
                Assert.True((bool)isCodeUnique.Invoke(null, new object[] { cipher, "4321", 5, 0, 3, connection }));
            }
        }

        /// <summary>
        /// The device's manage codes, stored as the cipher writes them, are read back by the panel manager
        /// (048 AdjustPins, run when a device is created) and brought to the panel's PIN length.
        /// </summary>
        [Fact]
        public void PinLengthChangeReadsTheStoredManageCodes()
        {
            Insert("INSERT INTO app_data (accessID, manageCode, manager, deviceID, pinLength) VALUES (1, @p0, @p1, 7, 4)", "1234", "123456");

            new IXRIREL.PanelManager.PanelManager(this).AdjustPins(6);

            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT manageCode, manager, pinLength FROM app_data WHERE deviceID = 7";
                using (IDataReader reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(new[] { "123400", "123456" }, new[] { 0, 1 }.Select(column => cipher.DecryptData((byte[])reader[column])));
                    Assert.Equal(6L, Convert.ToInt64(reader[2]));
                }
            }
        }
    }
}
