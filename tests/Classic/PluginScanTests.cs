extern alias Classic;
using System;
using System.Linq;
using RalroLin.Api;
using UdPluginApi.Utilities;
using Xunit;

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

        [Fact]
        public void ScannerAcceptsTheClassicPluginFromItsAssembly()
        {
            var log = new NoLog();
            PluginDataLoader[] loaders = database.ScanPlugin("ClassicPlugin.dll", log);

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
