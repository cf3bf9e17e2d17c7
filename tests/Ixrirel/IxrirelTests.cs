using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;
using IXRIREL.Log;
using IXRIREL.Utilities;
using IXRIREL.PanelManager;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Templates;
using ZalvaRel.IoC;
using Xunit;

namespace IXRIREL.Tests
{
    /// <summary>
    /// The IXRIREL event log filter (IXRIREL.Log.FilterEventParams) on the SQL Server stand-in:
    /// the HourCounter ids of one panel's events, narrowed by date and card criteria.
    /// </summary>
    public class LogFilterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "IxrirelLog" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection connection;

        public LogFilterTests()
        {
            Directory.CreateDirectory(folder);
            connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + Path.Combine(folder, "Ixrirel.db") + ";Initial Catalog=Ixrirel";
            connection.Open();
            Execute("CREATE TABLE [dbo].[LogsDesc1] ([HourCounter] [int] NULL, [panelId_FK] [int] NULL, [eventTime] [datetime] NULL, [CardCnt] [int] NULL, [eventId_FK] [int] NULL, [cardtype] [int] NULL, [cardNumber] [int] NULL)",
                    "CREATE TABLE [dbo].[LogsDesc2] ([eventTime] [datetime] NULL, [panelId_FK] [int] NULL, [CardCnt] [int] NULL, [userId] [int] NULL)");
            AddEvent(10, 1, new DateTime(2026, 1, 5, 8, 0, 0), 1234);
            AddEvent(11, 1, new DateTime(2026, 1, 6, 8, 0, 0), 99);
            AddEvent(12, 1, new DateTime(2026, 1, 7, 8, 0, 0), 1234);
            AddEvent(13, 1, new DateTime(2026, 2, 1, 8, 0, 0), 1234);
            AddEvent(14, 2, new DateTime(2026, 1, 6, 8, 0, 0), 1234);
        }

        public void Dispose()
        {
            connection.Dispose();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void FindsThePanelsEventsInTheDateRangeNewestFirst()
        {
            var filter = new FilterEventParams(null);
            filter.SetDate1(new DateTime(2026, 1, 1));
            filter.SetDate2(new DateTime(2026, 1, 31, 23, 59, 59));

            Assert.Equal(new[] { 12, 11, 10 }, filter.Build(connection, 1).ToArray());
        }

        [Fact]
        public void CardNumberNarrowsTheRange()
        {
            var filter = new FilterEventParams(null);
            filter.SetDate1(new DateTime(2026, 1, 1));
            filter.SetDate2(new DateTime(2026, 12, 31));
            filter.SetCardNumber(1234);

            Assert.Equal(new[] { 13, 12, 10 }, filter.Build(connection, 1).ToArray());
        }

        /// <summary>
        /// The log view's user list (IXRIREL.Log.LogControl), filled from the type maker's enums and the event
        /// labels (here none: their classification file is in no part): picking its "all" entry, which sorts
        /// after the blank label, sets no user filter.
        /// </summary>
        [Fact]
        public void LogUserListsAllEntrySetsNoUserFilter()
        {
            ModuleBuilder module = AppDomain.CurrentDomain
                .DefineDynamicAssembly(new AssemblyName("IxrirelLogTypes" + Guid.NewGuid().ToString("N")), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("Types");
            foreach (string name in new[] { "EventId_Tp", "CardType_tp" })
            {
                EnumBuilder type = module.DefineEnum(name, TypeAttributes.Public, typeof(int));
                type.DefineLiteral("Access", 1);
                type.CreateType();
            }
            var typeMaker = (TypeMaker)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TypeMaker));
            typeof(TypeMaker).GetField("assembly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(typeMaker, module.Assembly);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            FieldInfo labels = typeof(LabelHelper).GetField("classification", BindingFlags.Static | BindingFlags.NonPublic);
            object fileLabels = labels.GetValue(null);
            labels.SetValue(null, new Lazy<IDictionary<int, string>>(() => new Dictionary<int, string>()));
            try
            {
                using (var log = new LogControl(null, null))
                {
                    FieldInfo export = typeof(LogControl).GetField("exportThread", flags);
                    export.SetValue(log, Activator.CreateInstance(export.FieldType, true));
                    typeof(LogControl).GetField("typeMaker", flags).SetValue(log, typeMaker);
                    typeof(LogControl).GetMethod("CreateToolStrip", flags).Invoke(log, new object[] { new System.Windows.Forms.ToolStrip() });
                    var users = (System.Windows.Forms.ToolStripComboBox)typeof(LogControl).GetField("filterUserCombo", flags).GetValue(log);

                    users.SelectedItem = users.Items.OfType<string>().Single();
                    var filter = (FilterEventParams)typeof(LogControl).GetMethod("GetFilterQuery", flags).Invoke(log, null);

                    Assert.Null(typeof(FilterEventParams).GetField("excludedEventIds", flags).GetValue(filter));
                }
            }
            finally
            {
                labels.SetValue(null, fileLabels);
            }
        }

        private void AddEvent(int hourCounter, int panel, DateTime time, int card)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO [LogsDesc1] VALUES (@h, @p, @t, 1, 5, 1, @c)";
                Add(command, "h", hourCounter);
                Add(command, "p", panel);
                Add(command, "t", time);
                Add(command, "c", card);
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO [LogsDesc2] VALUES (@t, @p, 1, 7)";
                command.ExecuteNonQuery();
            }
        }

        private static void Add(IDbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        private void Execute(params string[] statements)
        {
            foreach (var sql in statements)
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
        }
    }

    /// <summary>
    /// Values shown in IXRIREL reports and log views (IXRIREL.Utilities): card numbers and the
    /// value translator's formats.
    /// </summary>
    public class ValueFormatTests
    {
        [Fact]
        public void BasicCardNumberRoundTripsAndBadTextIsRefused()
        {
            Assert.Equal(0, CardDataConverter.DetectFormat("1.2.34.6"));
            // One byte per field, 15 bytes in all: the text comes back with the zero fields.
            byte[] data = CardDataConverter.ParseExact(CardDataConverter.DefaultFormat, "1.2.34.6");
            Assert.Equal("1.2.34.6.0.0.0.0.0.0.0.0.0.0.0", CardDataConverter.ToString(0, data));
            Assert.Throws<ArgumentException>(() => CardDataConverter.DetectFormat("2.2.34.6"));
        }

        [Fact]
        public void C4CardNumberParses()
        {
            Assert.Equal("26.0.0.0.1.2.3", CardDataConverter.ToString(1, CardDataConverter.Parse("C4.26.0.0.0.1.2.3")));
        }

        [Fact]
        public void SouthernZoneHasDaylightTimeOverNewYear()
        {
            // UTC+10, daylight time from the first week of October to the first week of April.
            var zone = new AtsTimeZoneInfo(13, 9, 1, 3, 1);

            Assert.Equal(11, zone.ConvertToLocal(new DateTime(2026, 1, 15, 0, 0, 0, DateTimeKind.Utc)).Hour);
            Assert.Equal(10, zone.ConvertToLocal(new DateTime(2026, 7, 15, 0, 0, 0, DateTimeKind.Utc)).Hour);
        }

        [Fact]
        public void TranslatorClosesSelfClosingElements()
        {
            byte[] html = Encoding.UTF8.GetBytes("<html><body><img src=\"a\"/><p>x</p></body></html>");
            var settings = new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false) };

            string result = Encoding.UTF8.GetString(new XHtmlTranslator(null).Translate(html, settings));

            Assert.Equal("<html><body><img src=\"a\" /><p>x</p></body></html>", result);
        }

        [Fact]
        public void TranslatorFormatsCodesAndKeepsUnreadableValues()
        {
            IValueTranslator translator = new ValueTranslator(null);

            Assert.Equal("00156342", translator.FormatValue("Digits", (0x00123456).ToString()));
            Assert.Equal("0000001E", translator.FormatValue("Duration", "30"));
            Assert.Equal("04-03-02-01", translator.FormatValue("Bitmask", (0x01020304).ToString()));
            Assert.Equal("abc", translator.FormatValue("Duration", "abc"));
        }
    }

    /// <summary>
    /// The ATS1000A plug-in's native files and templates (IXRIREL.PanelManager, as 001's import
    /// manager and its container call them): a plain XML file is no native file, and templates of
    /// another plug-in or of an unreadable version are refused.
    /// </summary>
    public class NativeFileTests
    {
        private sealed class AesScrambler : IUdScrambler, IDisposable
        {
            private readonly Aes aes = Aes.Create();

            public ICryptoTransform CreateDecryptor() => aes.CreateDecryptor();

            public ICryptoTransform CreateEncryptor() => aes.CreateEncryptor();

            public void Dispose() => aes.Dispose();
        }

        private sealed class Log : IUdFailureLog
        {
            internal readonly List<string> Lines = new List<string>();

            public bool LogOn => true;

            public void Write(string message) => Lines.Add(message);
        }

        /// <summary>
        /// A backup the device exports as a native file (compressed, then scrambled: ExportBackup, which 001's
        /// export manager calls) is read back by the probe (001's import manager) down to the backup's template
        /// key, and stops at the key's hidden element name (ReadTemplateKey: StringPool 1068079697 read as an
        /// XPath), where plain XML never gets.
        /// </summary>
        [Fact]
        public void ExportedBackupIsProbedToItsHiddenKeyElement()
        {
            using (var scrambler = new AesScrambler())
            using (var file = new MemoryStream())
            {
                var log = new Log();
                IXRIREL.PanelManager.PanelManager.ExportBackup(scrambler, new MemoryStream(Encoding.UTF8.GetBytes("<PanelManager><firmware>PanelManager</firmware><panelId>5</panelId></PanelManager>")), file);

                Assert.False(IXRIREL.PanelManager.PanelManager.ProbeNativeFile(log, scrambler, null, new MemoryStream(file.ToArray())));
                Assert.Contains("ReadTemplateKey", Assert.Single(log.Lines));
            }
        }

        [Fact]
        public void PlainXmlIsNoNativeFile()
        {
            using (var scrambler = new AesScrambler())
            {
                var plain = new MemoryStream(Encoding.UTF8.GetBytes("<PanelManager><firmware>PanelManager</firmware></PanelManager>"));
                Assert.False(IXRIREL.PanelManager.PanelManager.ProbeNativeFile(new Log(), scrambler, null, plain));
            }
        }

        [Fact]
        public void TemplatesOfAnotherPluginOrUnreadableVersionAreRefused()
        {
            IServiceProvider services = IocBuilder.Create()
                .RegisterSingle<IValueTranslator>(sp => new ValueTranslator(null))
                .RegisterPanelManager()
                .ToServiceProvider();
            var templates = (IUdDeviceTemplateProvider)services.GetService(typeof(IUdDeviceTemplateProvider));

            Assert.Throws<FileLoadException>(() => templates.CheckTemplateVersion(null, "OtherPlugin", "5"));
            Assert.Throws<FileLoadException>(() => templates.CheckTemplateVersion(null, "PanelManager", null));
            Assert.Throws<FileLoadException>(() => templates.CheckTemplateVersion(null, "PanelManager", "v5"));
        }
    }
}
