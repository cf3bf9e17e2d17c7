using System;
using System.Linq;
using RalroLin.Api;
using UdPluginApi.Utilities;
using Xunit;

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

        [Fact]
        public void ScannerAcceptsTheCdc4PluginFromItsAssembly()
        {
            var log = new ScanLog();

            PluginDataLoader[] loaders = database.ScanPlugin("CDC4Plugin.dll", log);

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
