using System;
using System.IO;
using Xunit;

namespace Classic.Tests
{
    /// <summary>
    /// Reading a Classic native panel file (Classic.PanelManager.PanelManager.GetPanelModel): the
    /// panel model, firmware and view interface come from the file, and files of another writer or
    /// of an unsupported template version are refused.
    /// </summary>
    public class PanelManagerTests
    {
        private static string NativeFile(string fileVersion, string envRevision)
        {
            return "<Panel><Version><FileVersion>" + fileVersion + "</FileVersion><EnvRevision>" + envRevision +
                   "</EnvRevision><UIVersion>4.21</UIVersion><ViewInterface>VI07</ViewInterface></Version>" +
                   "<System><DeviceName>ATS4000</DeviceName></System></Panel>";
        }

        [Fact]
        public void NativeFileGivesModelFirmwareAndViewInterface()
        {
            var info = Classic.PanelManager.PanelManager.GetPanelModel(new StringReader(NativeFile("1111", "1")), true);

            Assert.Equal("ATS4000", info.Model);
            Assert.Equal("4.21", info.Version.ToString());
            Assert.Equal(7, info.Language);
        }

        [Fact]
        public void FilesOfAnotherWriterOrTemplateVersionAreRefused()
        {
            Assert.ThrowsAny<Exception>(() => Classic.PanelManager.PanelManager.GetPanelModel(new StringReader(NativeFile("2222", "1")), false));
            Assert.ThrowsAny<Exception>(() => Classic.PanelManager.PanelManager.GetPanelModel(new StringReader(NativeFile("1111", "2")), true));
            // The template version is checked for built-in templates only.
            Assert.Equal("ATS4000", Classic.PanelManager.PanelManager.GetPanelModel(new StringReader(NativeFile("1111", "2")), false).Model);
        }

        /// <summary>
        /// A C4 user's card number is read from its six bytes (a byte of 255 among them) when it fits its size.
        /// </summary>
        [Fact]
        public void C4UserCardNumberTakesEveryByteValue()
        {
            string xml = "<Panel><dispositions><dispositionsNetNav><structure><deviceid><model_id>5</model_id></deviceid>" +
                "<DispName>Door</DispName><DispDesc>Hall</DispDesc><BitnessCardVoltageNumber_9_15>26</BitnessCardVoltageNumber_9_15>" +
                "<BitnessCard47_40>0</BitnessCard47_40><BitnessCard39_32>0</BitnessCard39_32><BitnessCard31_24>1</BitnessCard31_24>" +
                "<BitnessCard23_16>0</BitnessCard23_16><BitnessCard15_8>255</BitnessCard15_8><BitnessCard7_0>1</BitnessCard7_0>" +
                "<discflag>0</discflag></structure></dispositionsNetNav></dispositions></Panel>";
            Type loader = typeof(Classic.PanelManager.PanelManager).Assembly.GetType("C4CardLoader", true);
            object instance = Activator.CreateInstance(loader, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
                new object[] { System.Text.Encoding.UTF8.GetBytes(xml) }, null);

            var user = Assert.Single((System.Collections.Generic.IEnumerable<UdPluginApi.Utilities.C4.UdC4UserData>)loader.GetMethod("GetUserData",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(instance, null));
            Assert.Equal(26, user.CardSize);
            Assert.Equal("16842497", user.CardValue);
        }
    }
}
