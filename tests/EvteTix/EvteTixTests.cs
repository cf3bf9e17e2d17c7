using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using EvteTix.Utilities;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// EvteTix family: native device files (015 PanelManager) and card-number text (016).
    /// </summary>
    public sealed class EvteTixTests
    {
        internal sealed class AesScrambler : IUdScrambler, IDisposable
        {
            private readonly Aes aes = Aes.Create();

            public ICryptoTransform CreateDecryptor() => aes.CreateDecryptor();

            public ICryptoTransform CreateEncryptor() => aes.CreateEncryptor();

            public void Dispose() => aes.Dispose();
        }

        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        [Fact]
        public void ExportedBackupIsCompressedThenScrambled()
        {
            using (var scrambler = new AesScrambler())
            using (var file = new MemoryStream())
            {
                const string backup = "<PanelEntities><firmware>FD01_1.0</firmware></PanelEntities>";
                global::EvteTix.PanelManager.PanelManager.ExportBackup(scrambler, new MemoryStream(Encoding.UTF8.GetBytes(backup)), file);

                using (var decrypted = new CryptoStream(new MemoryStream(file.ToArray()), scrambler.CreateDecryptor(), CryptoStreamMode.Read))
                using (var unzipped = new GZipStream(decrypted, CompressionMode.Decompress))
                using (var reader = new StreamReader(unzipped, Encoding.UTF8))
                    Assert.Equal(backup, reader.ReadToEnd());
            }
        }

        [Fact]
        public void PlainXmlIsNotANativeFile()
        {
            using (var scrambler = new AesScrambler())
            {
                var plain = new MemoryStream(Encoding.UTF8.GetBytes("<PanelEntities><firmware>FD01_1.0</firmware></PanelEntities>"));
                Assert.Null(global::EvteTix.PanelManager.PanelManager.ProbeNativeFile(new NoLog(), scrambler, null, plain));
            }
        }

        [Fact]
        public void CardNumberTextRoundTripsAndEmptyCardHasNoText()
        {
            const string text = "1.2.3.4.5.6.7.8.9.10.11.12.13.14.15";

            Assert.Equal(0, CardDataConverter.DetectFormat(text));
            Assert.Equal(text, CardDataConverter.ToString(0, CardDataConverter.ParseExact(0, text)));
            Assert.Null(CardDataConverter.ToString(0, new byte[15]));
            Assert.Throws<ArgumentException>(() => CardDataConverter.DetectFormat("12-34"));
        }

        /// <summary>
        /// A type 5 card (a fixed 40-bit number) in PS text: its leading "05" group and each byte are separated by
        /// dots, most significant byte first (the first byte was once joined to "05").
        /// </summary>
        [Fact]
        public void Type5CardPsTextSeparatesEveryGroup()
        {
            Assert.Equal("05.50.40.30.20.10", CardDataConverter.ToString(1, new byte[] { 5, 10, 20, 30, 40, 50, 0, 0, 0, 0, 0, 0, 0, 0, 0 }));
        }
    }
}
