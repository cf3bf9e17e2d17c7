using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZalvaRel.Configuration;

namespace Tests.EvteTix
{
    /// <summary>
    /// 012's gate-mapping editor (DeviceListDisplay, registered again in ConfigServiceExtra's editor
    /// table) on a panel of 050's schema: the panel's UI devices (HDWR_UIDEVICE) and gate mappings
    /// (ChannelEventType, kept when LogKind maps them to the panel), and the dialog that binds them.
    /// </summary>
    public sealed class GateMappingTests : ITypeDescriptorContext, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EvteTixGates" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection connection;
        private readonly PropBag bag;

        public GateMappingTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "EvteTix.db");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "050_BraleNixAVDS", "Scripts", "1.0.sql"));
            connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=EvteTix";
            connection.Open();
            bag = new PropBag(null, 7, null, null) { DBCommand = connection.CreateCommand(), AdditionlData = new TTableData { keyValuesList = new List<long> { 3 } } };
        }

        public void Dispose()
        {
            connection.Dispose();
            Directory.Delete(folder, true);
        }

        private void Execute(string sql)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        object ITypeDescriptorContext.Instance => bag;
        IContainer ITypeDescriptorContext.Container => null;
        PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor => null;
        void ITypeDescriptorContext.OnComponentChanged() { }
        bool ITypeDescriptorContext.OnComponentChanging() => true;
        object IServiceProvider.GetService(Type serviceType) => null;

        /// <summary>
        /// With UI devices and gates mapped to the panel, the editor makes its dialog, then reads
        /// the stress line's bindings by hidden SQL (StringLookup 653550259), where it stops before
        /// showing anything.
        /// </summary>
        [Fact]
        public void EditorReadsDevicesAndGatesThenStopsAtTheHiddenBindingsQuery()
        {
            Execute("INSERT INTO HDWR_UIDEVICE (CODE, PORT, UNIT, PANEL_ID, ID, TYPE) VALUES (11, 1, 2, 7, 100, 4), (12, 2, 2, 7, 101, 4)");
            Execute("INSERT INTO ChannelEventType (Id, Ordinal, Name, FirstDay, LastDay, DeviceId) VALUES (5, 1, 'North gate', '2024-01-01', '2024-12-31', 7), (6, 2, 'South gate', '2024-01-01', '2024-12-31', 7)");
            Execute("INSERT INTO LogKind (Id, EventType, Range) VALUES (1, 7, '255')");

            Exception stop = Record.Exception(() => new DeviceListDisplay().EditValue(this, this, 0));

            Assert.Contains("#653550259", stop?.ToString());
        }

        /// <summary>
        /// A gate the panel's event types don't map (LogKind's range, a mask of gate ids) isn't
        /// offered.
        /// </summary>
        [Fact]
        public void EditorOffersOnlyTheGatesMappedToThePanel()
        {
            Execute("INSERT INTO ChannelEventType (Id, Ordinal, Name, FirstDay, LastDay, DeviceId) VALUES (5, 1, 'North gate', '2024-01-01', '2024-12-31', 7), (6, 2, 'South gate', '2024-01-01', '2024-12-31', 7)");
            Execute("INSERT INTO LogKind (Id, EventType, Range) VALUES (1, 7, '2')");

            var mappings = (IEnumerable<ValidityPeriod>)typeof(DeviceListDisplay).GetMethod("LoadMappings", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(new DeviceListDisplay(), new object[] { bag.DBCommand, 7 });

            Assert.Equal(new[] { 6 }, mappings.Select(gate => gate.GetId()).ToArray());
        }

        /// <summary>
        /// The dialog shows each device's bound gates and gives back the edited bindings: a device
        /// with one gate has it as its first, a device with none is left out.
        /// </summary>
        [Fact]
        public void DialogShowsAndReturnsTheDevicesBindings()
        {
            var devices = new Dictionary<int, UIDeviceData> { { 11, new UIDeviceData(11, 2, "1") }, { 12, new UIDeviceData(12, 2, "2") } };
            var gates = new Dictionary<int, ValidityPeriod> { { 5, new ValidityPeriod(5, 1, "North", DateTime.MinValue, DateTime.MaxValue) }, { 6, new ValidityPeriod(6, 2, "South", DateTime.MinValue, DateTime.MaxValue) } };

            using (var dialog = new MappingDialog(devices, gates, bag))
            {
                dialog.LoadChildren(new Dictionary<int, IntRange> { { 11, new IntRange(11, 5, 6) }, { 12, new IntRange(12, 9, null) } });

                IDictionary<int, IntRange> edited = dialog.GetMainDataModel();

                Assert.Equal(new[] { 11 }, edited.Keys.ToArray());
                Assert.Equal(5, edited[11].minValue);
                Assert.Equal(6, edited[11].maxValue);
            }
        }
    }
}
