using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using Tests.ConfigurationConfig;

namespace Tests.Zenbeza
{
    /// <summary>
    /// 036's container registrations (RegisterConfigurationControl in IocExtensions.cs). The method
    /// itself is not built yet (EditorTypeProvider, which it names, lacks five of its editor types
    /// and stays out), so its lines are made here as it makes them, on 070's IocBuilder over a host
    /// provider as 040's ZENBEZAPanelPlugin builds its container.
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

        private static IIocBuilder Call(string name, Type service, IIocBuilder builder, params object[] arguments)
        {
            MethodInfo method = typeof(IocBuilderExtensions).GetMethods()
                .Single(m => m.Name == name && m.GetParameters().Length == arguments.Length + 1
                    && (arguments.Length == 0 || m.GetParameters()[1].ParameterType == typeof(Type)));
            return (IIocBuilder)method.MakeGenericMethod(service).Invoke(null, new object[] { builder }.Concat(arguments).ToArray());
        }

        /// <summary>
        /// 036's editors have internal constructors taking the failure log; Register&lt;T&gt;() used
        /// to look at public constructors only and threw at registration.
        /// </summary>
        [Fact]
        public void EditorWithInternalConstructorResolvesWithHostFailureLog()
        {
            Type editor = Control.GetType("ResetValueEditor", true);
            IServiceProvider provider = Call("Register", editor, IocBuilder.Create(new Host())).ToServiceProvider();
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
            IServiceProvider provider = Call("RegisterWeak", resolver, IocBuilder.Create(new Host()), Control.GetType("LookupTables", true), new object[0]).ToServiceProvider();
            object service = provider.GetService(resolver);
            Assert.Same(service, provider.GetService(resolver));
            object[] arguments = { ELocation.BROADCAST_SWITCHES, null };
            Assert.True((bool)resolver.GetMethod("TryResolve", new[] { typeof(ELocation), typeof(string).MakeByRefType() }).Invoke(service, arguments));
            Assert.Equal("#908974725", arguments[1]);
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
    }
}
