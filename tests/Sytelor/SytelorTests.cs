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

        internal sealed class ListLog : IUdFailureLog
        {
            public readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();

            public bool LogOn => true;

            public void Write(string message) => Lines.Add(message);
        }

        internal sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        // A backup of the family, its format naming the family (the name the native check expects is hidden).
        internal static byte[] Backup(string format) => Encoding.UTF8.GetBytes(
            "<panels><session><info><format>" + format + "</format></info>" +
            "<auxsrc><protodeviceadd><dvctype>CDC4EN</dvctype><dvcversion>10.4.75296</dvcversion></protodeviceadd></auxsrc></session></panels>");

        /// <summary>
        /// A backup names its family in its format, which the native check compares with a hidden string
        /// (021 PanelManager.ParseBackupHeader, StringDecoder 265205095): an exported backup of the family is refused
        /// there, at the format.
        /// </summary>
        [Fact]
        public void ExportedBackupStopsAtTheHiddenFamilyName()
        {
            var log = new ListLog();
            using (var scrambler = new AesScrambler())
            using (var exported = new MemoryStream())
            {
                PanelManager.ExportBackup(scrambler, new MemoryStream(Backup("SYTELOR")), exported);

                Assert.False(PanelManager.ProbeNativeFile(log, scrambler, new MemoryStream(exported.ToArray())));
            }
            Assert.Contains(nameof(FileLoadException), Assert.Single(log.Lines));
        }

        [Fact]
        public void RestoreRefusesTemplateVersionThatIsNoNumber()
        {
            Assert.IsType<FileLoadException>(PanelManager.CheckSupportedTemplateVersion("10.4"));
            Assert.IsType<FileLoadException>(PanelManager.CheckSupportedTemplateVersion(null));
        }

    }
}
