using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;
using ApplicationDatabase = Tests.ConfigurationConfig.ApplicationDatabase;

namespace BraleNix.Tests
{
    /// <summary>
    /// The BraleNix plug-in class (009 BraleNixAPanelPlugin) as the host meets it: through 069's
    /// PluginScanner from the assembly in bin/, and its services resolved from it.
    /// </summary>
    public sealed class PluginTests : IDisposable
    {
        private readonly ApplicationDatabase database = new ApplicationDatabase();
        private readonly NativeFileTests.AesScrambler scrambler = new NativeFileTests.AesScrambler();

        public void Dispose()
        {
            scrambler.Dispose();
            database.Dispose();
        }

        private IServiceProvider CreatePlugin()
        {
            IServiceProvider host = IocBuilder.Create()
                .RegisterInstance<IUdEnvironmentInfo>(database)
                .RegisterInstance<IUdDbConnectionFactory>(database)
                .RegisterInstance<IUdFailureLog>(database)
                .RegisterInstance<IUdScrambler>(scrambler)
                .ToServiceProvider();
            return new BraleNixAPlugin.BraleNixAPanelPlugin(host);
        }

        /// <summary>
        /// The scanner builds the plug-in from bin/ and gets past its probe, activator and views (the device class is
        /// built), then asks for its display name, whose resource file name is hidden (#-721622105): the class is
        /// refused there. Its PLUGIN_SCRIPTS row comes from the setup script.
        /// </summary>
        [Fact]
        public void ScannerStopsAtTheHiddenDisplayNameResource()
        {
            var log = new global::IXRIREL.Tests.PluginTests.Log();

            PluginDataLoader[] loaders = database.ScanPlugin("BraleNixAPlugin.dll", log);

            Assert.Empty(loaders);
            string written = string.Join(Environment.NewLine, log.Lines);
            Assert.Contains("PluginScanner.IsValidPlugin", written);
            Assert.Contains("#-721622105.resources", written);
            Assert.NotNull(CreatePlugin().GetService(typeof(IUdProbe)));
            Assert.Equal(2L, Convert.ToInt64(database.Scalar("SELECT PLUS_BRIDGE_TYPE FROM PLUGIN_SCRIPTS WHERE PLUS_VERSION = '4.12.1'")));
        }

        /// <summary>
        /// The device jobs' manager is built with the family's full TypeMaker, which reads the
        /// panel models from the definition file Versions.xml; the tree has none, so the manager
        /// can't be had from the plug-in.
        /// </summary>
        [Fact]
        public void ManagerNeedsTheMissingVersionsDefinitionFile()
        {
            var error = Assert.Throws<FileNotFoundException>(() => CreatePlugin().GetService(typeof(IUdManager)));
            Assert.Equal("Versions.xml", error.FileName);
        }

        /// <summary>
        /// The import manager offers no format for a file that isn't a native one; a native file is
        /// recognised, and then its format stops at the native format's GUID, a hidden string.
        /// </summary>
        [Fact]
        public void ImportRecognisesNativeFilesOnly()
        {
            IServiceProvider plugin = CreatePlugin();
            var import = (IUdImportManager)plugin.GetService(typeof(IUdImportManager));
            Assert.NotNull(import);
            byte[] backup = Encoding.UTF8.GetBytes("<panel><Metadata><Model>ATS4500</Model><BaseVersion>MR_4.1</BaseVersion><Language>1</Language></Metadata></panel>");

            Assert.Null(import.Probe(new MemoryStream(backup)));
            var native = new MemoryStream();
            global::BraleNix.PanelManager.PanelManager.ExportBackup(scrambler, new MemoryStream(backup), native);
            Assert.Throws<FormatException>(() => import.Probe(new MemoryStream(native.ToArray())));
        }
        /// <summary>
        /// The plug-in answers the host's setting defaults it names in plain text; a name it doesn't know
        /// gives null, so the host keeps its own value.
        /// </summary>
        [Fact]
        public void DefaultParametersAnswerTheirPlainNamedSettings()
        {
            var defaults = (IUdDefaultParameters)CreatePlugin().GetService(typeof(IUdDefaultParameters));

            Assert.Equal("137438953472", defaults["DEVELOP_OPT"]);
            Assert.Equal("0x00000114", defaults["ENCRYPT_DATA_STORAGE"]);
            Assert.Null(defaults["UNKNOWN_SETTING"]);
        }

        /// <summary>
        /// Without the firmware update address in the settings (BraleNix.FirmwareUpdateUrl), the plug-in's
        /// smart notifications list no channel and format no message; with it (in a domain whose
        /// configuration names it), the address is the channel while the database holds a panel, and a
        /// panel's version is the message for it.
        /// </summary>
        [Fact]
        public void NotificationChannelsNeedTheUpdateAddressSetting()
        {
            var channels = (IUdSmartNotyficationChannels)CreatePlugin().GetService(typeof(IUdSmartNotyficationChannels));
            string folder = Path.Combine(Path.GetTempPath(), "BraleNixChannels" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            XDocument configuration = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            configuration.Root.Add(new XElement("appSettings", new XElement("add", new XAttribute("key", "BraleNix.FirmwareUpdateUrl"), new XAttribute("value", "http://127.0.0.1/firmware/"))));
            configuration.Save(Path.Combine(folder, "Tests.dll.config"));
            AppDomain domain = AppDomain.CreateDomain("BraleNix.FirmwareUpdateUrl", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Path.Combine(folder, "Tests.dll.config") });
            try
            {
                Assert.Empty(channels.GetChannels(null));
                Assert.Null(channels.FormatMessage(new Uri("http://127.0.0.1/firmware/"), "MR_4.1"));

                domain.SetData("folder", folder);
                domain.DoCallBack(ReadChannels);

                Assert.Equal(new[] { "http://127.0.0.1/firmware/" }, (string[])domain.GetData("channels"));
                Assert.Equal(new global::BraleNix.Utilities.PanelVersion("MR_4.1").ToString(), domain.GetData("message"));
                Assert.Null(domain.GetData("other"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The plug-in's smart notifications over a BraleNix database (051's script) holding a panel.
        /// </summary>
        private static void ReadChannels()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            string file = Path.Combine((string)domain.GetData("folder"), "BraleNix.db");
            ApplicationDatabase.CreateStandIn(file, Path.Combine(domain.BaseDirectory, "..", "..", "051_BraleNixA", "Scripts", "1.0.sql"));
            var panels = new PanelManagerDeviceTests.Context(file, 7);
            using (System.Data.IDbConnection connection = panels.CreateConnection())
            using (System.Data.IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO SYSTEM_T (PINLEN, CFGRECID) VALUES (4, 7)";
                command.ExecuteNonQuery();
            }

            using (var environment = new ApplicationDatabase())
            {
                IServiceProvider host = IocBuilder.Create().RegisterInstance<IUdEnvironmentInfo>(environment).RegisterInstance<IUdDbConnectionFactory>(panels).RegisterInstance<IUdFailureLog>(panels).ToServiceProvider();
                IServiceProvider plugin = new BraleNixAPlugin.BraleNixAPanelPlugin(host);
                var channels = (IUdSmartNotyficationChannels)plugin.GetService(typeof(IUdSmartNotyficationChannels));
                domain.SetData("channels", channels.GetChannels(null).Select(uri => uri.ToString()).ToArray());
                domain.SetData("message", channels.FormatMessage(new Uri("http://127.0.0.1/firmware/"), "MR_4.1"));
                domain.SetData("other", channels.FormatMessage(new Uri("http://127.0.0.1/other/"), "MR_4.1"));
            }
        }

        /// <summary>
        /// An incoming panel whose hardware ID the database knows but no panel ID is found for: its
        /// account-code check (the manager's validator, as the host gets it) ends in BadFirmwareVersion.
        /// </summary>
        [Fact]
        public void IncomingPanelKnownByHardwareOnlyIsABadFirmwareVersion()
        {
            Type type = typeof(BraleNixAPlugin.BraleNixAPanelPlugin).Assembly.GetType("PanelPluginManager");
            var manager = (IUdManager)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[3], null);
            IUdAccountCodeValidation validator = manager.GetPluginAccountValidator(new KnownHardware());

            Assert.Equal(UdAccVerificationStatus.BadFirmwareVersion, validator.VerifyInPhysicalConnection(Guid.NewGuid(), new KnownHardware(), out string message));
            Assert.Equal(string.Empty, message);
        }

        internal sealed class KnownHardware : IUdAccountValidatorHelper, IUdDeviceInfo, IUdCustomDeviceInfo
        {
            public string CustomIdentifier => "1234";
            public string SystemIdentifier => "panel";
            public string DisplayIdentifier => "panel";
            public string Model => "ATS4500";
            public string Version => "MR_4.1";
            public void Dispose() { }
            public bool IsGuidInDB(Guid uuid) => true;
            public bool IsAccountCodeInDB(string panelCode) => false;
            public bool TryReadPanelCodeAndHardwareID(int deviceIdentifier, out string panelCode, out Guid uuid) { panelCode = null; uuid = Guid.Empty; return false; }
            public Guid? GetHardwareIDByPanelCode(string panelCode) => null;
            public string GetPanelCodeByHardwareID(Guid uuid) => null;
            public int? GetPanelId(Guid guid) => null;
            public int? GetPanelId(string panelCode) => null;
            public bool CheckPanelFirmware(int deviceIdentifier, IUdDeviceInfo info) => true;
            public string GetPanelName(int deviceIdentifier) => "Lobby";
            public void AdjustHwID(int deviceIdentifier, Guid uuid) { }
            public void AdjustAccountCode(int deviceIdentifier, string panelCode) { }
            public void HardwareIDToDatabase(Guid uuid, string panelCode) { }
            public void Error(int deviceId, int code, string format, params object[] args) { }
        }
    }
}
