extern alias Classic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using RalroLin;
using RalroLin.Api;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace Classic.Tests
{
    /// <summary>
    /// ClassicPlugin.dll as 069's PluginScanner scans a program's folder: in a domain of its own, with its
    /// PLUGIN_SCRIPTS row from the application script (053 app*.sql) and the scanner's own services.
    /// </summary>
    public sealed class PluginScanTests : IDisposable
    {
        private readonly global::Tests.ConfigurationConfig.ApplicationDatabase database = new global::Tests.ConfigurationConfig.ApplicationDatabase();

        public void Dispose() => database.Dispose();

        /// <summary>
        /// The program's DatabaseInitializer with the provider it builds behind the hidden application
        /// plug-in id (StringLookup -1350910027) set from the test's database.
        /// </summary>
        private object Initializer(IServiceProvider services)
        {
            Assembly ralroLin = typeof(IocExtensions).Assembly;
            Type initializerType = ralroLin.GetType("DatabaseInitializer");
            object initializer = services.GetService(initializerType);
            Type providerType = initializerType.GetNestedType("PluginProvider", BindingFlags.NonPublic);
            object provider = FormatterServices.GetUninitializedObject(providerType);
            foreach (FieldInfo field in typeof(global::DatabaseProvider.DBProvider).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                field.SetValue(provider, field.GetValue(database.Provider));
            }
            providerType.GetField("_connectionString", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(provider, database.Context);
            initializerType.GetField("_provider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(initializer, provider);
            return initializer;
        }

        [Fact]
        public void ScannerAcceptsTheClassicPluginFromItsAssembly()
        {
            IServiceProvider services = IocBuilder.Create().RegisterAppTools(DefaultAppType.GuiClient, SessionType.NormalLogging, Guid.Empty).ToServiceProvider();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            MethodInfo load = typeof(IocExtensions).Assembly.GetType("PluginScanner").GetMethod("LoadPlugins", BindingFlags.Static | BindingFlags.NonPublic);

            var log = new NoLog();
            var loaders = (IEnumerable<PluginDataLoader>)load.Invoke(null, new[] { services.Resolve<IAppType>(), log, Initializer(services),
                Path.Combine(folder, "ClassicPlugin.dll"), AppDomain.CurrentDomain.Evidence, new AppDomainSetup { ApplicationBase = folder } });

            Assert.True(loaders.Count() == 1, log.Text);
            PluginDataLoader loader = loaders.Single();
            Assert.Equal("ClassicPlugin.ClassicPlugin", loader.FullTypeName);
            Assert.Equal(new Guid("28630D7E-A20B-4a99-9DD7-181B4C4217C9"), loader.Class);
            Assert.Equal(4, loader.Identifier);
        }

        private sealed class NoLog : MarshalByRefObject, IUdFailureLog
        {
            public bool LogOn => true;

            public string Text = string.Empty;

            public void Write(string message) => Text += message;
        }
    }
}
