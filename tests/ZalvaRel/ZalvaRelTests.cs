using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel;
using ZalvaRel.IoC;
using ZalvaRel.Settings;
using ZalvaRel.Templates;
using ZalvaRel.Tools;
using UserSettings = ZalvaRel.Settings.UserSettings;

namespace ZalvaRelTests
{
    public class ZalvaRelTests
    {
        private sealed class ListLog : IUdFailureLog
        {
            public readonly List<string> Lines = new List<string>();
            public bool LogOn => true;
            public void Write(string message) { Lines.Add(message); }
        }

        public interface IAppLog { }
        public sealed class AppLog : IAppLog { }
        public interface IGuiClientApp { }
        public interface IWorkingMainForm { }
        public sealed class GuiClientApp : IGuiClientApp, IWorkingMainForm { }
        public interface IApplicationIdleService { }
        public interface IIdleDetector { }
        public sealed class ApplicationIdleService : IApplicationIdleService, IIdleDetector { }
        public interface IWaitMode { IAppLog Log { get; } }
        public sealed class WaitMode : IWaitMode
        {
            public WaitMode(IAppLog log) { Log = log; }
            public IAppLog Log { get; }
        }
        public interface IContextInfo { IAppLog Log { get; } int PluginType { get; } }
        public sealed class ContextInfo : IContextInfo
        {
            internal ContextInfo(IAppLog log, int pluginType) { Log = log; PluginType = pluginType; }
            public IAppLog Log { get; }
            public int PluginType { get; }
        }

        /// <summary>
        /// Registered the way GUIClient's Bootstrap does it, on top of a host container.
        /// </summary>
        [Fact]
        public void Container_resolves_singles_casts_weak_and_parent_services_like_the_bootstrap()
        {
            IServiceProvider host = IocBuilder.Create().RegisterSingle<IAppLog>(sp => new AppLog()).ToServiceProvider();
            IServiceProvider provider = IocBuilder.Create(host)
                .RegisterSingle(sp => new GuiClientApp())
                .RegisterCast<IGuiClientApp, GuiClientApp>()
                .RegisterCast<IWorkingMainForm, GuiClientApp>()
                .Register<IWaitMode>(sp => new WaitMode(sp.Resolve<IAppLog>()))
                .RegisterWeak<IApplicationIdleService>(sp => new ApplicationIdleService())
                .RegisterCast<IIdleDetector, IApplicationIdleService>()
                .ToServiceProvider();

            var app = provider.Resolve<GuiClientApp>();
            Assert.Same(app, provider.Resolve<IGuiClientApp>());
            Assert.Same(app, provider.Resolve<IWorkingMainForm>());

            var wait = provider.Resolve<IWaitMode>();
            Assert.NotSame(wait, provider.Resolve<IWaitMode>());
            Assert.Same(host.Resolve<IAppLog>(), wait.Log);

            var idle = provider.Resolve<IApplicationIdleService>();
            Assert.Same(idle, provider.Resolve<IIdleDetector>());
            GC.KeepAlive(idle);

            Assert.False(provider.TryResolve(out IDisposable missing));
            Assert.Null(missing);
            Assert.Throws<NotSupportedException>(() => provider.Resolve<IDisposable>());
        }

        /// <summary>
        /// The constructor-argument form RalroLin's PluginContext uses: a Type argument is a
        /// service, anything else a value; a missing service fails when resolved.
        /// </summary>
        [Fact]
        public void Container_builds_from_constructor_arguments_and_rejects_missing_services()
        {
            IServiceProvider provider = IocBuilder.Create(IocBuilder.Create().RegisterInstance<IAppLog>(new AppLog()).ToServiceProvider())
                .RegisterSingle<IContextInfo>(typeof(ContextInfo), new object[] { typeof(IAppLog), 7 })
                .ToServiceProvider();
            var info = provider.Resolve<IContextInfo>();
            Assert.Equal(7, info.PluginType);
            Assert.Same(provider.Resolve<IAppLog>(), info.Log);
            Assert.Same(info, provider.Resolve<IContextInfo>());

            IServiceProvider without = IocBuilder.Create()
                .RegisterWeak<IContextInfo>(typeof(ContextInfo), new object[] { typeof(IAppLog), 7 })
                .ToServiceProvider();
            Assert.Throws<NotSupportedException>(() => without.Resolve<IContextInfo>());
        }

        [Fact]
        public void Settings_file_round_trips_and_a_missing_or_broken_file_gives_defaults()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zalvarel-" + Guid.NewGuid());
            string file = Path.Combine(folder, "sub", "user.xml");
            try
            {
                var log = new ListLog();
                var missing = BaseSettings<UserSettings>.LoadFromFile(log, file);
                Assert.False(missing.Key);
                Assert.NotNull(missing.Value);
                Assert.Single(log.Lines);

                var settings = missing.Value;
                settings.UserCulture = "de-DE";
                settings.DeviceIds = new[] { 3, 5 };
                settings.DatabaseConnection = "Downloader";
                settings.Modified = true;
                settings.SaveToFile(file);

                var loaded = UserSettings.LoadFromFile(log, file);
                Assert.True(loaded.Key);
                Assert.Equal("de-DE", loaded.Value.UserCulture);
                Assert.Equal(new[] { 3, 5 }, loaded.Value.DeviceIds);
                Assert.Equal("Downloader", loaded.Value.DatabaseConnection);
                Assert.False(loaded.Value.Modified);

                File.WriteAllText(file, "<UserSettings><UserCulture>");
                Assert.False(BaseSettings<UserSettings>.LoadFromFile(log, file).Key);
                Assert.Equal(2, log.Lines.Count);
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Without XzDecoder.exe beside the assembly both directions fall back to GZip.
        /// </summary>
        [Fact]
        public void Files_zip_and_unzip_through_the_gzip_fallback()
        {
            string file = Path.Combine(Path.GetTempPath(), "zalvarel-" + Guid.NewGuid() + ".bin");
            try
            {
                var log = new ListLog();
                byte[] content = Encoding.UTF8.GetBytes(new string('x', 5000) + "end");
                byte[] zipped = ZalvaRel.UdFiles.ZipByteArray(log, content);
                Assert.Equal(0x1f, zipped[0]);
                Assert.Equal(0x8b, zipped[1]);
                Assert.True(ZalvaRel.UdFiles.UnzipByteArrayToFile(log, zipped, file));
                Assert.Equal(content, File.ReadAllBytes(file));
                Assert.NotEmpty(log.Lines);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void Per_user_configuration_keeps_options_between_instances()
        {
            string family = "zalvarel-" + Guid.NewGuid();
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), family);
            try
            {
                var log = new ListLog();
                using (IUdConfiguration configuration = new UdConfiguration(log, Environment.SpecialFolder.LocalApplicationData, family, "reports"))
                {
                    Assert.Empty(configuration.List("queries"));
                    Assert.True(configuration.Write("queries", "first", new byte[] { 1, 2 }, false));
                    Assert.True(configuration.Write("queries", "second", new byte[] { 3 }, false));
                    Assert.False(configuration.Write("queries", "first", new byte[] { 9 }, false));
                    Assert.True(configuration.Write("queries", "second", new byte[] { 4 }, true));
                }
                using (IUdConfiguration configuration = new UdConfiguration(log, Environment.SpecialFolder.LocalApplicationData, family, "reports"))
                {
                    Assert.Equal(new[] { "first", "second" }, configuration.List("queries"));
                    Assert.Equal(new byte[] { 1, 2 }, configuration.Read("queries", "first"));
                    Assert.Equal(new byte[] { 4 }, configuration.Read("queries", "second"));
                    Assert.True(configuration.Delete("queries", "first"));
                    Assert.Equal(new[] { "second" }, configuration.List("queries"));
                }
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A date converted to a type other than string goes to the base converter, which refuses it.
        /// </summary>
        [Fact]
        public void Date_converter_refuses_a_non_string_destination()
        {
            var converter = new ZalvaRel.Configuration.DateConverter();
            Assert.Throws<NotSupportedException>(() => converter.ConvertTo(null, null, new DateTime(2024, 1, 2), typeof(int)));
        }

        /// <summary>
        /// One switch on the command line enables it: the program path is no switch and is not counted.
        /// </summary>
        [Fact]
        public void Command_line_with_one_switch_is_enabled()
        {
            var commandLine = new CommonCommandLineArgs { Args = new Dictionary<string, string> { { "user", "admin" } } };
            Assert.True(commandLine.Enabled);
        }

        /// <summary>
        /// Class names that mix upper and lower case are all found in the class list.
        /// </summary>
        [Fact]
        public void Loader_context_finds_each_class_of_a_mixed_case_list()
        {
            ZalvaRel.Configuration.ILoaderContext context = new ZalvaRel.Configuration.DefaultLoaderContext("Zone alarm Beta", 0, false, null);
            Assert.All(new[] { "alarm", "Beta", "Zone" }, name => Assert.True(context.IsClassDefined(name)));
            Assert.False(context.IsClassDefined("gamma"));
        }

        /// <summary>
        /// Selecting on a device list that holds no rows leaves it without a selection.
        /// </summary>
        [Fact]
        public void Empty_device_list_selects_nothing()
        {
            using (var listBox = new System.Windows.Forms.ListBox())
            {
                var list = new ZalvaRel.Configuration.DevicesList(new ListLog(), listBox, null, null, null, null, null, false);
                list.SelectItem(3);
                list.SelectItems(new[] { 3 });
                Assert.Equal(-1, listBox.SelectedIndex);
            }
        }
    
        /// <summary>
        /// Comparing two device reports lists what differs per device, and a device found on one
        /// side only with that side's data; a device on both sides is reported by its own timelines,
        /// and the report keeps its stylesheet instruction.
        /// </summary>
        [Fact]
        public void Report_comparer_lists_changed_and_one_sided_devices()
        {
            var left = new XmlDocument();
            left.LoadXml("<Report><Device device='P'><Timeline name='a'><Value>1</Value></Timeline></Device><Device device='Z1'><Value>5</Value></Device><Device device='Z2'><Value>7</Value></Device><Device device='Z3'><Timeline name='a'><Value>1</Value></Timeline></Device></Report>");
            var right = new XmlDocument();
            right.LoadXml("<Report><Device device='P'></Device><Device device='Z2'><Value>7</Value></Device><Device device='Z3'><Timeline name='b'><Value>1</Value></Timeline></Device></Report>");
            var output = new MemoryStream();

            new XmlReportComparer(new ListLog(), "stored", "panel", left, right, output).Process(
                new KeyValuePair<string, string>("Panel", "P"),
                new[] { new KeyValuePair<string, string>("Zone 1", "Z1"), new KeyValuePair<string, string>("Zone 2", "Z2"), new KeyValuePair<string, string>("Zone 3", "Z3") });

            XDocument report = XDocument.Parse(Encoding.UTF8.GetString(output.ToArray()).TrimStart('\uFEFF'));
            Assert.Contains(report.Nodes().OfType<XProcessingInstruction>(), pi => pi.Target == "xml-stylesheet");
            XElement compare = report.Root;
            XElement panel = compare.Elements("Device").Single(d => (string)d.Attribute("name") == "Panel");
            Assert.Equal(new[] { "1", "" }, panel.Element("Timeline").Elements("Panel").Select(p => p.Value));
            XElement zone1 = compare.Elements("Device").Single(d => (string)d.Attribute("device") == "Z1");
            Assert.Equal(new[] { "5", "" }, zone1.Elements("Panel").Select(p => p.Value));
            Assert.DoesNotContain(compare.Elements("Device"), d => (string)d.Attribute("device") == "Z2" || (string)d.Attribute("name") == "Zone 2");
            XElement zone3 = compare.Elements("Device").Single(d => (string)d.Attribute("name") == "Zone 3");
            Assert.Equal(new[] { "a", "b" }, zone3.Elements("Timeline").Select(t => (string)t.Attribute("name")));
        }
            /// <summary>
        /// Template compare as 015's PanelManager runs it, with the manager registered in 015's form
        /// (RegisterWeak&lt;UdDeviceTemplateManager&gt;() after the provider): both templates become
        /// delta reports through the plug-in's translator (a small one made for the test) and the
        /// comparison keeps the equal value and shows the changed one from both sides.
        /// </summary>
        [Fact]
        public void Template_manager_registered_by_type_compares_two_templates()
        {
            IServiceProvider services = IocBuilder.Create()
                .RegisterInstance<IUdFailureLog>(new ListLog())
                .RegisterWeak<IUdDeviceTemplateProvider>(p => new TemplateProvider())
                .RegisterWeak<UdDeviceTemplateManager>()
                .ToServiceProvider();
            var manager = services.Resolve<UdDeviceTemplateManager>();
            var output = new MemoryStream();

            bool equal;
            using (XmlReader left = XmlReader.Create(Delta(manager, "<export vartype='3'><table name='Zones'><column name='Name'>Hall</column><column name='Delay'>10</column></table></export>")))
            using (XmlReader right = XmlReader.Create(Delta(manager, "<export vartype='3'><table name='Zones'><column name='Name'>Hall</column><column name='Delay'>20</column></table></export>")))
            using (XmlWriter writer = XmlWriter.Create(output))
            {
                equal = UdDeviceTemplateManager.CompareReports(left, right, writer);
            }

            Assert.False(equal);
            XElement diff = XDocument.Parse(Encoding.UTF8.GetString(output.ToArray()).TrimStart('\uFEFF')).Root;
            Assert.Equal("Zones", (string)diff.Attribute("msdata"));
            Assert.Equal(new[] { "<regular>Hall</regular>", "<future>10</future><current>20</current>" },
                diff.Elements("current").Select(row => string.Concat(row.Elements())));
        }

        /// <summary>
        /// Empty elements of a report the manager translates to HTML are closed where they stand,
        /// and the translation ends.
        /// </summary>
        [Fact]
        public void Template_manager_translates_empty_elements_of_a_report()
        {
            var manager = new UdDeviceTemplateManager(new ListLog(), new TemplateProvider());
            var output = new StringWriter();
            System.Threading.Tasks.Task translation = System.Threading.Tasks.Task.Run(() =>
            {
                using (XmlReader reader = XmlReader.Create(new StringReader("<html><span id='a' /><title /><td /></html>")))
                using (XmlWriter writer = XmlWriter.Create(output))
                {
                    manager.TranslateHtml(reader, writer, false);
                }
            });

            Assert.True(translation.Wait(10000));
            Assert.Equal(new[] { "span", "title", "td" }, XElement.Parse(output.ToString()).Elements().Select(e => e.Name.LocalName));
        }

        /// <summary>
        /// A select without conditions ends at its table, and an IN list is built from a LINQ sequence.
        /// </summary>
        [Fact]
        public void Sql_builder_takes_blank_conditions_and_a_linq_sequence()
        {
            Assert.EndsWith(" Zones", ZalvaRel.Configuration.SqlCommandBuilder.BuildSelectSQLCommand("Zones", "Name", string.Empty, null));
            Assert.EndsWith("1,2)", ZalvaRel.Configuration.SqlCommandBuilder.BuildINConditions("Zones.Id", new[] { 1, 2 }.Select(i => i)));
        }

        /// <summary>
        /// A configuration with a comment in a device's options block loads; a field without min and
        /// max gives 0 and 0, and the custom delete commands in the configuration's namespace are read.
        /// </summary>
        [Fact]
        public void Property_parser_reads_comments_missing_bounds_and_custom_commands()
        {
            var parser = new ZalvaRel.Configuration.XmlPropertyParser(new ListLog(), new MemoryStream(Encoding.UTF8.GetBytes(
                "<entities xmlns='urn:t'><device name='Zone' table='Zones'><customDelete><storedProcedure>DeleteZone</storedProcedure></customDelete>" +
                "<options><!-- delay --><name>Zones.Delay</name></options></device></entities>")),
                new ZalvaRel.Configuration.DefaultLoaderContext(null, 0, false, null), null, "urn:t");

            ZalvaRel.Configuration.TPair minMax = parser.GetMinMaxValue("Zone", "Zones.Delay", out _);
            Assert.Equal(new[] { 0, 0 }, new[] { minMax.first, minMax.second });
            Assert.Equal(new[] { "DeleteZone" }, parser.GetDeviceCustomDelete("Zone"));
        }

        /// <summary>
        /// A custom report program is found by the Id of its map in the package the provider loads.
        /// </summary>
        [Fact]
        public void Custom_reports_manager_finds_a_program_by_its_map_id()
        {
            var manager = new ZalvaRel.CustomReports.UdCustomReportsManager(new ListLog(), new ReportsProvider());

            Assert.NotNull(manager.LoadProgram("zones"));
            Assert.Null(manager.LoadProgram("doors"));
        }

        private sealed class ReportsProvider : ZalvaRel.CustomReports.IUdCustomReportsProvider
        {
            public System.Xml.XPath.XPathDocument LoadPrograms() => new System.Xml.XPath.XPathDocument(new StringReader(
                "<uapc:uapc-package xmlns:uapc='urn:uapc'><uapc:technical-schemas><uapc:map Id='zones'/></uapc:technical-schemas></uapc:uapc-package>"));
            public void Log(Exception exception) { }
            public IUdConfiguration GetConfiguration() => throw new NotSupportedException();
            public string FormatDescription(string textIdentifier) => textIdentifier;
            public string FormatValue(string typeIdentifier, string value) => value;
            public System.Data.IDbConnection CreateDatabaseConnection() => throw new NotSupportedException();
            public void PrepareReportQuery(System.Data.IDbCommand command, string reportType) { }
            public string GetDeviceInfo(ZalvaRel.CustomReports.UdCustomReportDeviceInfo info) => string.Empty;
        }

        private static Stream Delta(UdDeviceTemplateManager manager, string template)
        {
            var buffer = new MemoryStream();
            using (XmlReader reader = XmlReader.Create(new StringReader(template)))
            using (XmlWriter writer = XmlWriter.Create(buffer))
            {
                manager.ConvertToDeltaReport(reader, writer);
            }
            return new MemoryStream(buffer.ToArray());
        }

        /// <summary>
        /// The plug-in's side of templates, made for the test: its delta-report translator lists each
        /// column of each table in order.
        /// </summary>
        private sealed class TemplateProvider : IUdDeviceTemplateProvider
        {
            public void CheckTemplateVersion(System.Data.IDbConnection databaseConnection, string family, string templateVersion) { }
            public Stream LoadTemplateProgram() => throw new NotSupportedException();
            public Stream LoadTemplateToReportTranslator() => throw new NotSupportedException();
            public Stream LoadHtmlTranslator() => throw new NotSupportedException();
            public string TranslateValue(string format, string value) => value;
            public string GetResourceString(string identifier) => identifier;

            public Stream LoadTemplateToDeltaReportTranslator() => new MemoryStream(Encoding.UTF8.GetBytes(
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
                "<xsl:template match='/export'><root msdata='{table/@name}'>" +
                "<xsl:for-each select='table/column'><current rowOrder='{position()}' id='{position()}'><xsl:value-of select='.'/></current></xsl:for-each>" +
                "</root></xsl:template></xsl:stylesheet>"));
        }
    }
}
