using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SYTELOR.PanelManager;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.Sytelor
{
    /// <summary>
    /// SYTELOR/CDC4 family: native device files (021 PanelManager).
    /// </summary>
    public sealed class SytelorTests
    {
        internal sealed class AesScrambler : IUdScrambler, IDisposable
        {
            private readonly Aes aes = Aes.Create();

            public ICryptoTransform CreateDecryptor() => aes.CreateDecryptor();

            public ICryptoTransform CreateEncryptor() => aes.CreateEncryptor();

            public void Dispose() => aes.Dispose();
        }

        internal sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        // The family name backups carry is a hidden string, shown by its number.
        internal static byte[] Backup(string format) => Encoding.UTF8.GetBytes(
            "<panels><session><info><format>" + format + "</format></info>" +
            "<auxsrc><protodeviceadd><dvctype>CDC4EN</dvctype><dvcversion>10.4.75296</dvcversion></protodeviceadd></auxsrc></session></panels>");

        private static bool ExportThenProbe(byte[] backup)
        {
            using (var scrambler = new AesScrambler())
            using (var exported = new MemoryStream())
            {
                PanelManager.ExportBackup(scrambler, new MemoryStream(backup), exported);
                return PanelManager.ProbeNativeFile(new NoLog(), scrambler, new MemoryStream(exported.ToArray()));
            }
        }

        [Fact]
        public void ExportedBackupIsRecognisedAsNativeFile()
        {
            Assert.True(ExportThenProbe(Backup("#265205095")));
        }

        [Fact]
        public void RestoreRefusesTemplateVersionThatIsNoNumber()
        {
            Assert.IsType<FileLoadException>(PanelManager.CheckSupportedTemplateVersion("10.4"));
            Assert.IsType<FileLoadException>(PanelManager.CheckSupportedTemplateVersion(null));
        }

        [Fact]
        public void ProbeRefusesOtherFamiliesAndPlainFiles()
        {
            Assert.False(ExportThenProbe(Backup("other")));
            using (var scrambler = new AesScrambler())
                Assert.False(PanelManager.ProbeNativeFile(new NoLog(), scrambler, new MemoryStream(Backup("#265205095"))));
        }
    }
}
