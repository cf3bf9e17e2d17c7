using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    /// <summary>
    /// A device's records through the BraleNix panel manager (007) on the SQL Server stand-in, with the
    /// tables of the family's setup script (051 Scripts/1.0.sql).
    /// </summary>
    public class PanelManagerDeviceTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BraleNixDevice" + Guid.NewGuid().ToString("N"));
        private readonly string database;

        internal sealed class Context : IUdContext, IUdContextInfo, IUdFailureLog, IUdPocketCipher, IUdDbConnectionFactory
        {
            private readonly string database;

            internal Context(string database, int deviceId)
            {
                this.database = database;
                DeviceIdentifier = deviceId;
            }

            public int DeviceIdentifier { get; }

            public string GetDeviceDescription(bool full) => "device";

            public bool LogOn => false;

            public void Write(string message)
            {
            }

            public byte[] EncryptData(string plaintext) => Encoding.ASCII.GetBytes(plaintext.PadRight(16, '\0'));

            public string DecryptData(byte[] encryptedData) => Encoding.ASCII.GetString(encryptedData);

            public IDbConnection CreateConnection()
            {
                DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=BraleNix";
                connection.Open();
                return connection;
            }

            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        }

        public PanelManagerDeviceTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "BraleNix.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "051_BraleNixA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private void Execute(Context context, string sql, params object[] values)
        {
            using (IDbConnection connection = context.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }

        private List<string> Pins(Context context, string column)
        {
            var pins = new List<string>();
            using (IDbConnection connection = context.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT " + column + " FROM USER_T WHERE " + column + " IS NOT NULL ORDER BY USERRIF";
                using (IDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        pins.Add(context.DecryptData((byte[])reader[0]).TrimEnd('\0'));
            }
            return pins;
        }

        [Fact]
        public void PinLengthChangePadsAndCutsTheDevicesPins()
        {
            var device = new Context(database, 7);
            Execute(device, "INSERT INTO SYSTEM_T (PINLEN, CFGRECID, SITEFMW) VALUES (4, 7, NULL)");
            Execute(device, "INSERT INTO USER_T (USERRIF, USRPIN, DURESSPIN, CFGRECID) VALUES (1, @p0, @p1, 7)", device.EncryptData("1234"), device.EncryptData("123456"));
            Execute(device, "INSERT INTO USER_T (USERRIF, USRPIN, DURESSPIN, CFGRECID) VALUES (2, @p0, NULL, 7)", device.EncryptData("12345"));

            new global::BraleNix.PanelManager.PanelManager(device).AdjustPins(5);

            Assert.Equal(new[] { "12340", "12345" }, Pins(device, "USRPIN"));
            Assert.Equal("12345", Pins(device, "DURESSPIN").Single());
            using (IDbConnection connection = device.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT PINLEN FROM SYSTEM_T WHERE CFGRECID = 7";
                Assert.Equal(5L, Convert.ToInt64(command.ExecuteScalar()));
            }
        }

        /// <summary>
        /// Restoring a backup that doesn't parse leaves the device's lookup rows as they were.
        /// </summary>
        [Fact]
        public void RestoringATruncatedBackupKeepsTheDevicesLookupRows()
        {
            var device = new Context(database, 7);
            foreach (string table in new[] { "U_ENTENT", "U_EXTENT", "U_CONENT", "U_CONEXT", "U_DTEMP", "U_DCHT_T", "U_PCDAT_T", "U_DT_T", "U_DES_T", "U_CENT_T", "U_F_T" })
                Execute(device, "CREATE TABLE " + table + " (CFGRECID int)");
            Execute(device, "INSERT INTO U_ENTENT (CFGRECID) VALUES (7)");

            Exception stop = Record.Exception(() => new global::BraleNix.PanelManager.PanelManager(device).RestoreDevice(new MemoryStream(Encoding.UTF8.GetBytes("<panel><users>"))));

            Assert.IsType<System.Xml.XmlException>(stop);
            using (IDbConnection connection = device.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM U_ENTENT WHERE CFGRECID = 7";
                Assert.Equal(1L, Convert.ToInt64(command.ExecuteScalar()));
            }
        }
    }
}
