extern alias Classic;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;

namespace Classic.Tests
{
    /// <summary>
    /// The Classic plug-in's import of native panel files (029 ImportManager over 027 PanelManager), as the host
    /// calls it through IUdImportManager.
    /// </summary>
    public class ClassicPluginTests
    {
        private const string PanelXml = "<Panel><Version><FileVersion>1111</FileVersion><EnvRevision>1</EnvRevision>" +
            "<UIVersion>4.21</UIVersion><ViewInterface>VI07</ViewInterface></Version><System><DeviceName>ATS4000</DeviceName></System></Panel>";

        private sealed class AesScrambler : IUdScrambler
        {
            private readonly Aes aes = Aes.Create();

            public ICryptoTransform CreateDecryptor() => aes.CreateDecryptor();

            public ICryptoTransform CreateEncryptor() => aes.CreateEncryptor();
        }

        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        private sealed class Context : IUdContext, IUdContextInfo
        {
            private readonly IUdScrambler scrambler;

            public Context(IUdScrambler scrambler) => this.scrambler = scrambler;

            public int DeviceIdentifier => 1;

            public string GetDeviceDescription(bool full) => "panel 1";

            public object GetService(Type serviceType) =>
                serviceType == typeof(IUdScrambler) ? scrambler :
                serviceType == typeof(IUdFailureLog) ? new NoLog() :
                serviceType == typeof(IUdContextInfo) ? this : (object)null;
        }

        private static byte[] NativeFile(IUdScrambler scrambler, string xml)
        {
            using (var output = new MemoryStream())
            {
                Classic.PanelManager.PanelManager.ExportBackup(scrambler, new MemoryStream(Encoding.UTF8.GetBytes(xml)), output);
                return output.ToArray();
            }
        }

        [Fact]
        public void NativeFileLoadsAsPanelXml()
        {
            var scrambler = new AesScrambler();
            IUdImportManager manager = new Classic::ImportManager(new NoLog(), () => scrambler);
            var output = new MemoryStream();

            Assert.True(manager.Load(new Context(scrambler), new MemoryStream(NativeFile(scrambler, PanelXml)), output));
            Assert.Equal(PanelXml, Encoding.UTF8.GetString(output.ToArray()));
        }

        [Fact]
        public void PlainFilesAndFilesOfAnotherWriterAreRefused()
        {
            var scrambler = new AesScrambler();
            IUdImportManager manager = new Classic::ImportManager(new NoLog(), () => scrambler);

            Assert.Null(manager.Probe(new MemoryStream(Encoding.UTF8.GetBytes(PanelXml))));
            Assert.Null(manager.Probe(new MemoryStream(NativeFile(scrambler, PanelXml.Replace("1111", "2222")))));
            Assert.ThrowsAny<Exception>(() => manager.Load(new Context(scrambler), new MemoryStream(NativeFile(scrambler, PanelXml.Replace("1111", "2222"))), new MemoryStream()));
        }

        /// <summary>
        /// The commands the activator hands the host: every one is an IUdCommandInfo with its own id, and the ids
        /// AdjustCommandIdentifier gives connect and view without edit permission (65543, 65545) find their own
        /// synchronous instances.
        /// </summary>
        [Fact]
        public void CommandsHaveUniqueIdsAndAdjustedIdsResolve()
        {
            Classic::MenuCommand[] commands = Classic::MenuCommand.GetAllCommands();

            Assert.All(commands, command => Assert.IsAssignableFrom<IUdCommandInfo>(command));
            Assert.Equal(commands.Length, new System.Collections.Generic.HashSet<int>(Array.ConvertAll(commands, c => c.Identifier)).Count);
            foreach (int id in new[] { 7, 9 })
            {
                Classic::MenuCommand adjusted = Classic::MenuCommand.GetCommand(id | 0x10000);
                Assert.Equal(Classic::MenuCommand.GetCommand(id).GetType(), adjusted.GetType());
                Assert.True(adjusted.IsSync);
            }
        }
    }
}
