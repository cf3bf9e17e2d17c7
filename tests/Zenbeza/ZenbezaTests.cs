using System;
using System.IO;
using UdPluginApi.Framework;
using Xunit;
using ZalvaRel.IoC;
using ZENBEZA.Panel.Connection;
using ZENBEZA.PanelManager;
using ZENBEZA.Utilities;

namespace Tests.Zenbeza
{
    /// <summary>
    /// ZENBEZA family: card-number text (041), event-log entry text (041), the utilities'
    /// registrations (041), the plug-in settings file (039) and the probed panel data (038).
    /// </summary>
    public sealed class ZenbezaTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zenbeza_" + Guid.NewGuid().ToString("N"));

        public ZenbezaTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void ExtendedCardTextRoundTripsAndShowsInBasicForm()
        {
            byte[] data = CardDataConverter.Parse("26.0.0.3.200.100.50");

            Assert.Equal("26.0.0.3.200.100.50", CardDataConverter.ToString(1, data));
            Assert.Equal("0.26.50.100.200.3.0.0.0.0.0.0.0.0.0", CardDataConverter.ToString(0, data));
        }

        [Fact]
        public void BasicCardTextIsParsedBackToItsBytes()
        {
            byte[] data = CardDataConverter.Parse("26.0.0.3.200.100.50");

            Assert.Equal(data, CardDataConverter.Parse("0.26.50.100.200.3.0.0.0.0.0.0.0.0.0"));
        }

        [Fact]
        public void ExtendedCardTextWithBitsAboveTheCountIsRefused()
        {
            Assert.Throws<ArgumentException>(() => CardDataConverter.Parse("26.0.0.4.0.0.0"));
        }

        [Fact]
        public void EventTextComesFromTheDetailsUnlessGiven()
        {
            const string details = "{\"EvtTxtVal\":\"Door forced\",\"FuseType\":2}";

            Assert.Equal("Door forced", new EventLogUtils(null, 0, details).EventText);
            Assert.Equal("Mains fault", new EventLogUtils("Mains fault", 0, details).EventText);
            Assert.Null(new EventLogUtils(null, 0, " ").EventText);
        }

        [Fact]
        public void EventTimeStoredAsIsoTextIsShownInTheDetails()
        {
            var entry = new EventLogUtils(null, 0, "{\"EvtTim\":\"2020-01-02T03:04:05Z\"}");

            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss.fff"),
                entry.GetDetails(null, null));
        }

        [Fact]
        public void SouthernDaylightTimeSpansTheTurnOfTheYear()
        {
            // +10:00, daylight from the first Sunday of October to the first Sunday of April.
            var zone = new AtsTimeZoneInfo(13, 9, 1, 3, 1);

            Assert.Equal(new DateTime(2020, 1, 15, 11, 0, 0), zone.ConvertToLocal(new DateTime(2020, 1, 15, 0, 0, 0, DateTimeKind.Utc)));
            Assert.Equal(new DateTime(2020, 7, 15, 10, 0, 0), zone.ConvertToLocal(new DateTime(2020, 7, 15, 0, 0, 0, DateTimeKind.Utc)));
        }

        [Fact]
        public void RegisterUtilsGivesTheCdc4PluginGuids()
        {
            IServiceProvider services = IocBuilder.Create().RegisterUtils().ToServiceProvider();

            var guids = services.Resolve<IExternalGuids>();

            Assert.Equal(new Guid("A9417605-C8FC-44BD-811F-D3EF4F78B02E"), guids.CDC4Plugin);
            Assert.Same(guids, services.Resolve<IExternalGuids>());
        }

        [Fact]
        public void PluginSettingsAreSavedToAndLoadedFromTheSettingsFolder()
        {
            var environment = new Environment(folder);
            var settings = new PluginSettings
            {
                xmlReportsLocation = folder,
                htmlReportsLocation = folder,
                CardPresentationFormat = 0,
                GenerateCardType = 2,
            };

            PluginSettings.Save(environment, settings);
            PluginSettings loaded = PluginSettings.Load(environment);

            Assert.Equal(0, loaded.CardPresentationFormat);
            Assert.Equal(2, loaded.GenerateCardType);
            Assert.Equal(folder, loaded.xmlReportsLocation);
            Assert.Equal(1, PluginSettings.Load(new Environment(Path.Combine(folder, "none"))).CardPresentationFormat);
        }

        [Fact]
        public void PluginSettingsWithAMissingReportFolderAreNotSaved()
        {
            var environment = new Environment(folder);
            var settings = new PluginSettings { xmlReportsLocation = Path.Combine(folder, "missing") };

            Assert.Throws<FormatException>(() => PluginSettings.Save(environment, settings));
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void ProbedEncryptionModeIsReadByItsNumberAndUnknownNumbersAreUnknown()
        {
            DeviceDiscoveryData Probed(int mode) =>
                new DeviceDiscoveryData("ZB", null, "123", 0, "Panel", null, mode, null, 0);

            Assert.Equal(EncryptionMode.None, Probed(0).EncryptionMode);
            Assert.Equal(EncryptionMode.Aes128, Probed(1).EncryptionMode);
            Assert.Equal(EncryptionMode.Aes256, Probed(5).EncryptionMode);
            Assert.Equal(EncryptionMode.Unknown, Probed(3).EncryptionMode);
        }

        private sealed class Environment : IUdEnvironmentInfo
        {
            public Environment(string settingsLocation) => SettingsLocation = settingsLocation;

            public bool IsStandalone => true;
            public bool IsMultiuser => false;
            public string SettingsLocation { get; }
            public DateTime GetCurrentTime() => DateTime.Now;
            public bool IsClient => true;
            public bool IsScheduler => false;
            public bool IsService => false;
        }
    }
}
