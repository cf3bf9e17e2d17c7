using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using ZENBEZA.ConfigurationControl;
using Tests.ConfigurationConfig;

namespace Tests.Zenbeza
{
    /// <summary>
    /// 036's container registrations (RegisterConfigurationControl in IocExtensions.cs), made on
    /// 070's IocBuilder over a host provider as 040's ZENBEZAPanelPlugin builds its container.
    /// </summary>
    public sealed class ConfigurationControlTests
    {
        private static readonly Assembly Control = Assembly.Load("ZENBEZA.ConfigurationControl");

        private sealed class Host : IServiceProvider, IUdFailureLog
        {
            public bool LogOn => false;
            public void Write(string message) { }
            public object GetService(Type serviceType) => serviceType == typeof(IUdFailureLog) ? this : null;
        }

        private static IServiceProvider Container() => IocBuilder.Create(new Host()).RegisterConfigurationControl().ToServiceProvider();

        /// <summary>
        /// The container's TypeEditorClass is the one EditorTypeProvider makes: its editors are keyed
        /// by hidden strings (ListValueEditor2 by StringTable 908969602), so a key is the string
        /// table's number. The registered editors have internal constructors taking the failure log;
        /// Register&lt;T&gt;() used to look at public constructors only and threw at registration.
        /// </summary>
        [Fact]
        public void EditorMapFromTheFactoryIsKeyedByHiddenNames()
        {
            IServiceProvider provider = Container();
            var editors = (TypeEditorClass)provider.GetService(typeof(TypeEditorClass));
            Assert.Same(editors, provider.GetService(typeof(TypeEditorClass)));
            MethodInfo getEditor = typeof(TypeEditorClass).GetMethod("GetEditor", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.IsType(Control.GetType("ListValueEditor2", true), getEditor.Invoke(editors, new object[] { "#908969602" }));
            Type editor = Control.GetType("ResetValueEditor", true);
            Assert.IsType(editor, provider.GetService(editor));
        }

        /// <summary>
        /// IocExtensions' second line: IDeviceResolver is LookupTables, whose config names are
        /// hidden strings, so a resolved name is the string table's number.
        /// </summary>
        [Fact]
        public void DeviceResolverIsLookupTablesAndStopsAtHiddenConfigName()
        {
            Type resolver = Control.GetType("IDeviceResolver", true);
            IServiceProvider provider = Container();
            object service = provider.GetService(resolver);
            Assert.Same(service, provider.GetService(resolver));
            object[] arguments = { ELocation.BROADCAST_SWITCHES, null };
            Assert.True((bool)resolver.GetMethod("TryResolve", new[] { typeof(ELocation), typeof(string).MakeByRefType() }).Invoke(service, arguments));
            Assert.Equal("#908974725", arguments[1]);
        }

        /// <summary>
        /// DurationStringConverter (EditorTypeProvider's 908968432) reads its own display text back
        /// as the seconds it shows.
        /// </summary>
        [Fact]
        public void DurationTextIsReadBackAsItsSeconds()
        {
            var converter = (System.ComponentModel.TypeConverter)Activator.CreateInstance(Control.GetType("DurationStringConverter", true));
            object text = converter.ConvertTo(null, null, 93784, typeof(string));
            Assert.Equal("1d.2h 3m 4s", text);
            Assert.Equal(93784, converter.ConvertFrom(null, null, text));
        }

        /// <summary>
        /// The areas chosen for an automatic arm function (FunctionSettingsForm, a schedule's action)
        /// are stored in its area mask and read back from it by FunctionMapping.
        /// </summary>
        [Fact]
        public void AutoArmAreasAreStoredAndReadBack()
        {
            Type mapping = Control.GetType("FunctionMapping", true);
            var data = new ZENBEZA.ConfigurationControl.Functions.FunctionData { Function = (int)ZENBEZA.Utilities.FunctionType.AutoArmAreas };
            data = (ZENBEZA.ConfigurationControl.Functions.FunctionData)mapping.GetMethod("ApplyAreaIndexes").Invoke(null,
                new object[] { data, ZENBEZA.Utilities.FunctionType.AutoArmAreas, new List<int> { 1, 3 } });
            Assert.Equal(new List<int> { 1, 3 }, mapping.GetMethod("GetAreaIndexes").Invoke(null, new object[] { data }));
        }

        /// <summary>
        /// CenteredDialogTypeEditor's sensor-id dialog, made as the editor makes it, reads its record
        /// from the table the editor names by a hidden string (StringTable 908889113), in a select
        /// whose keywords are 070 SqlCommandBuilder's hidden strings: the database refuses it.
        /// </summary>
        [Fact]
        public void SensorIdDialogReadsItsRecordFromTheHiddenTableName()
        {
            using (var database = new ApplicationDatabase())
            using (IDbConnection connection = database.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                var keys = new Dictionary<string, int> { { "DGP_ID", 3 }, { "SensZone", 2 } };
                var error = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(Control.GetType("SensorIdDialog", true),
                    new object[] { new Host(), keys, "#908889113", command, null, null }));
                Assert.IsAssignableFrom<System.Data.Common.DbException>(error.InnerException);
                Assert.Contains(" #908889113 ", command.CommandText);
            }
        }

        private sealed class EditContext : System.ComponentModel.ITypeDescriptorContext, System.Windows.Forms.Design.IWindowsFormsEditorService
        {
            public object Instance { get; set; }
            public System.ComponentModel.IContainer Container => null;
            public System.ComponentModel.PropertyDescriptor PropertyDescriptor => null;
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
            public object GetService(Type serviceType) => serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService) ? this : null;
            public void CloseDropDown() { }
            public void DropDownControl(System.Windows.Forms.Control control) { }
            public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form dialog) => System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// DeviceSelectorEditor (EditorTypeProvider's device check list) reads its sixteen devices
        /// through PossibleDevices with the query StringTable 908979887 names: it stops there.
        /// </summary>
        [Fact]
        public void DeviceSelectorEditorListsItsDevicesThroughTheHiddenQuery()
        {
            using (var database = new ApplicationDatabase())
            using (IDbConnection connection = database.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                var bag = new PropBag(null, 7, null, null) { DBCommand = command, AdditionlData = new TTableData { keyValuesList = new List<long> { 1 } } };
                var context = new EditContext { Instance = bag };
                var editor = (System.Drawing.Design.UITypeEditor)Activator.CreateInstance(Control.GetType("DeviceSelectorEditor", true), true);
                var error = Assert.ThrowsAny<System.Data.Common.DbException>(() => editor.EditValue(context, context, null));
                Assert.Contains("#908979887", error.Message);
            }
        }

        /// <summary>
        /// A door's option list (OptionListConverter.DoorOptionConverter, EditorTypeProvider's
        /// 908969638) on the family's database: the loop point's sixteen intervals on its zone, but
        /// not the slot its link holds as the previous one (only Rte may reuse it); a slot with a
        /// gate shows the gate.
        /// </summary>
        [Fact]
        public void DoorOptionsListTheLoopPointsFreeIntervals()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ZenbezaOptions" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                string database = System.IO.Path.Combine(folder, "Zenbeza.db");
                string script = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
                global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
                using (var connection = System.Data.Common.DbProviderFactories.GetFactory("SqlServerStub").CreateConnection())
                {
                    connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
                    connection.Open();
                    IDbCommand command = connection.CreateCommand();
                    foreach (string sql in new[] {
                        "INSERT INTO TBL_PANEL (ZONE_SCHEME, PANEL_ID) VALUES ('3', 7)",
                        "INSERT INTO TBL_LPDC_LP (LPDC_LP_ID, LPDC_DPE_ID) VALUES (1, 2)",
                        "INSERT INTO TBL_LPDC_LP_LINK (LPDC_LP_ID, LPDC_DPE_ID, PANEL_ID, CHILD_ID, NEXT_SLOT, PREVIOUS_SLOT, LOCKED) VALUES (1, 2, 7, 0, 3, 5, 0)",
                        "INSERT INTO TBL_GATE_TYPE (GT_ID, GT_DESC_STRING, GT_AREA, GT_INNER_AREA, GT_PANEL_ID, GT_DELETED) VALUES (50, 'Gate', 1, 0, 7, 0)" })
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                    var bag = new PropBag(null, 7, null, null) { DBCommand = command, AdditionlData = new TTableData { keyValuesList = new List<long> { 1 } } };
                    var converter = (System.ComponentModel.TypeConverter)Activator.CreateInstance(Control.GetType("OptionListConverter+DoorOptionConverter", true));
                    var expected = new[] { "" }.Concat(Enumerable.Range(1, 16).Where(slot => slot != 5).Select(slot => slot == 2 ? "#2/2 - #50 Gate" : "#" + slot + "/2"));
                    Assert.Equal(expected, converter.GetStandardValues(new EditContext { Instance = bag }).Cast<string>());
                }
            }
            finally
            {
                System.IO.Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The device check list (DeviceSelectorEditor) saves the ticked devices of a KEYVALUES record with
        /// their names, and reads the same ticks back.
        /// </summary>
        [Fact]
        public void DeviceSelectorEditorReadsBackTheDevicesItSaved()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ZenbezaDevices" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                string database = System.IO.Path.Combine(folder, "Zenbeza.db");
                string script = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
                global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
                using (var connection = System.Data.Common.DbProviderFactories.GetFactory("SqlServerStub").CreateConnection())
                {
                    connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
                    connection.Open();
                    IDbCommand command = connection.CreateCommand();
                    foreach (string sql in new[] {
                        "INSERT INTO KEYVALUES (AUTOID, ELAPSEDTIME2) VALUES (4, '30')",
                        "INSERT INTO DRAGDEVICE (ID, NAME) VALUES (1, 'Door'), (2, 'Siren')" })
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                    Type type = Control.GetType("DeviceSelectorEditor", true);
                    object editor = Activator.CreateInstance(type, true);
                    BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                    type.GetMethod("SaveSelectedIndexes", flags).Invoke(editor, new object[] { connection, new long[] { 4 }, new[] { 2 } });

                    Assert.Equal(new[] { 2 }, (IEnumerable<int>)type.GetMethod("LoadSelectedIndexes", flags).Invoke(editor, new object[] { connection, new long[] { 4 } }));
                    command.CommandText = "SELECT ELAPSEDTIME2, NAME2 FROM KEYVALUES";
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        Assert.True(reader.Read());
                        Assert.Equal("30 Siren", reader.GetString(0) + " " + reader.GetString(1));
                    }
                }
            }
            finally
            {
                System.IO.Directory.Delete(folder, true);
            }
        }
    }
}
