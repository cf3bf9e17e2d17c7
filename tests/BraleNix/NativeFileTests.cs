using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    /// <summary>
    /// Native device files of the BraleNix panel manager (007): a backup exported as a native file
    /// (compressed, then scrambled) is recognised again by its model, and other files are not.
    /// </summary>
    public class NativeFileTests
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

        private const string Backup =
            "<panel><Metadata><Model>ATS4500</Model><BaseVersion>MR_4.1</BaseVersion><Language>1</Language></Metadata></panel>";

        [Fact]
        public void ExportedBackupIsProbedAsItsModel()
        {
            using (var scrambler = new AesScrambler())
            using (var file = new MemoryStream())
            {
                global::BraleNix.PanelManager.PanelManager.ExportBackup(scrambler, new MemoryStream(Encoding.UTF8.GetBytes(Backup)), file);

                Assert.Equal("ATS4500", global::BraleNix.PanelManager.PanelManager.ProbeNativeFile(new NoLog(), scrambler, null, new MemoryStream(file.ToArray())));
            }
        }

        [Fact]
        public void PlainXmlIsNotANativeFile()
        {
            using (var scrambler = new AesScrambler())
                Assert.Null(global::BraleNix.PanelManager.PanelManager.ProbeNativeFile(new NoLog(), scrambler, null, new MemoryStream(Encoding.UTF8.GetBytes(Backup))));
        }
    }
}
