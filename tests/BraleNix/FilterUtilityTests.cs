using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using BraleNix.Utilities;
using ZalvaRel.Configuration;
using Xunit;

namespace BraleNix.Tests
{
    /// <summary>
    /// Device pick lists of the event filter (BraleNix.Utilities.FilterUtility) read from the
    /// device table on the SQL Server stand-in.
    /// </summary>
    public class FilterUtilityTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BraleNixFilter" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection connection;

        public FilterUtilityTests()
        {
            Directory.CreateDirectory(folder);
            connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + Path.Combine(folder, "BraleNix.db") + ";Initial Catalog=BraleNix";
            connection.Open();
            Execute("CREATE TABLE device (panel_id int, device_type nvarchar(32), name nvarchar(64), device_index int)",
                    "INSERT INTO device VALUES (1, 'ZonesDev', 'Front door', 1)",
                    "INSERT INTO device VALUES (1, 'ZonesDev', 'Back door', 2)",
                    "INSERT INTO device VALUES (2, 'ZonesDev', 'Other panel', 1)",
                    "INSERT INTO device VALUES (1, 'PCConnDev', 'PC 1', 1)",
                    "INSERT INTO device VALUES (1, 'PCConnDev', 'PC 5', 5)");
        }

        public void Dispose()
        {
            connection.Dispose();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void ListsThePanelsDevicesPerRequestedTypeInTableOrder()
        {
            // The type maker's enum types are named after the device types; these stand for them.
            Type[] types = DefineTypes("UserDev", "ZonesDev", "Dl", "PCConnDev");

            List<List<ItemData>> lists;
            using (IDbCommand command = connection.CreateCommand())
                lists = FilterUtility.BuildDeviceLists(types, command, 1, 3, name => "<" + name + ">", null);

            Assert.Equal(4, lists.Count);
            // ZonesDev: the "any" entry, then this panel's zones only.
            Assert.Equal(new[] { "<TypeAny>:0", "Front door:1", "Back door:2" }, lists[0].Select(Show));
            // Dl has no device rows.
            Assert.Null(lists[1]);
            // PC connections: no "any" entry, only indexes below the given device index.
            Assert.Equal(new[] { "PC 1:1" }, lists[2].Select(Show));
            // No stored users: users 1 to 255 after the "any" entry.
            Assert.Equal(256, lists[3].Count);
            Assert.Equal("<Filter_User_Device>:255", Show(lists[3][255]));
        }

        /// <summary>
        /// The log view's card list (BraleNix.Log.LogControl), filled from the type maker's card enum: its
        /// "all" entry is the first, the default and no filter; picking a card filters on its name. The
        /// event type list's "all" entry is no filter too.
        /// </summary>
        [Fact]
        public void LogCardListKeepsAllFirstAndFiltersOnThePickedCard()
        {
            ModuleBuilder module = AppDomain.CurrentDomain
                .DefineDynamicAssembly(new AssemblyName("BraleNixLogTypes" + Guid.NewGuid().ToString("N")), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("Types");
            foreach (string name in new[] { "ATTRIB_EVENT_TYPE", "ATTRIB_EVENT_DETAILS_3" })
            {
                EnumBuilder type = module.DefineEnum(name, TypeAttributes.Public, typeof(int));
                type.DefineLiteral("Access", 1);
                type.DefineLiteral("Card", 2);
                type.CreateType();
            }
            var typeMaker = (TypeMaker)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TypeMaker));
            typeof(TypeMaker).GetField("assembly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(typeMaker, module.Assembly);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;

            using (var log = new BraleNix.Log.LogControl(null, null))
            {
                FieldInfo report = typeof(BraleNix.Log.LogControl).GetField("reportParameters", flags);
                report.SetValue(log, Activator.CreateInstance(report.FieldType, true));
                typeof(BraleNix.Log.LogControl).GetField("typeMaker", flags).SetValue(log, typeMaker);
                typeof(BraleNix.Log.LogControl).GetMethod("BuildFilterToolStrip", flags).Invoke(log, new object[] { new System.Windows.Forms.ToolStrip() });
                var cards = (System.Windows.Forms.ToolStripComboBox)typeof(BraleNix.Log.LogControl).GetField("filterCardComboBox", flags).GetValue(log);
                MethodInfo build = typeof(BraleNix.Log.LogControl).GetMethod("BuildEventFilter", flags);
                Func<string, object> filter = name =>
                {
                    object built = build.Invoke(log, null);
                    return built.GetType().GetProperty(name, flags).GetValue(built);
                };

                Assert.Null(filter("ScopeFilter"));
                cards.SelectedItem = "Access";
                Assert.Equal("Access", filter("ScopeFilter"));
                cards.SelectedIndex = 0;
                Assert.Null(filter("ScopeFilter"));
                // The event type list's all entry sets no type filter either.
                var types = (System.Windows.Forms.ToolStripComboBox)typeof(BraleNix.Log.LogControl).GetField("filterEvtTypeComboBox", flags).GetValue(log);
                types.SelectedItem = types.Items.OfType<string>().Single();
                Assert.Null(filter("IdFilter"));
            }
        }

        private static string Show(ItemData item)
        {
            return item.caption + ":" + item.index;
        }

        private static Type[] DefineTypes(params string[] names)
        {
            ModuleBuilder module = AppDomain.CurrentDomain
                .DefineDynamicAssembly(new AssemblyName("BraleNixFilterTypes" + Guid.NewGuid().ToString("N")), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("Types");
            return names.Select(name => module.DefineEnum(name, TypeAttributes.Public, typeof(int)).CreateType()).ToArray();
        }

        private void Execute(params string[] statements)
        {
            foreach (string statement in statements)
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = statement;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
