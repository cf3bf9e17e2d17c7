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

namespace Tests.Sytelor
{
    /// <summary>
    /// CDC4Plugin.dll as 069's PluginScanner scans a program's folder (GUIClient's plug-in loading): in a domain of
    /// its own, with its PLUGIN_SCRIPTS row from the application script (053 app*.sql) and the scanner's services.
    /// </summary>
    public sealed class Cdc4PluginScanTests : IDisposable
    {
        private readonly global::Tests.ConfigurationConfig.ApplicationDatabase database = new global::Tests.ConfigurationConfig.ApplicationDatabase();

        public void Dispose() => database.Dispose();

        /// <summary>
        /// The program's DatabaseInitializer with the provider it builds behind the hidden application plug-in id
        /// (StringLookup -1350910027) set from the test's database.
        /// </summary>
        private object Initializer(IServiceProvider services)
        {
            Type initializerType = typeof(IocExtensions).Assembly.GetType("DatabaseInitializer");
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
        public void ScannerAcceptsTheCdc4PluginFromItsAssembly()
        {
            IServiceProvider services = IocBuilder.Create().RegisterAppTools(DefaultAppType.GuiClient, SessionType.NormalLogging, Guid.Empty).ToServiceProvider();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            MethodInfo load = typeof(IocExtensions).Assembly.GetType("PluginScanner").GetMethod("LoadPlugins", BindingFlags.Static | BindingFlags.NonPublic);
            var log = new ScanLog();

            var loaders = (IEnumerable<PluginDataLoader>)load.Invoke(null, new[] { services.Resolve<IAppType>(), log, Initializer(services),
                Path.Combine(folder, "CDC4Plugin.dll"), AppDomain.CurrentDomain.Evidence, new AppDomainSetup { ApplicationBase = folder } });

            Assert.True(loaders.Count() == 1, log.Text);
            PluginDataLoader loader = loaders.Single();
            Assert.Equal("CDC4Plugin.CDC4Plugin", loader.FullTypeName);
            Assert.Equal(new Guid("A3506B7B-DA76-4DE1-A3A4-DE6AA96318C6"), loader.Class);
            Assert.Equal(5, loader.Identifier);
        }

        private sealed class ScanLog : MarshalByRefObject, IUdFailureLog
        {
            public string Text = string.Empty;

            public bool LogOn => true;

            public void Write(string message) => Text += message;
        }
    }
}
