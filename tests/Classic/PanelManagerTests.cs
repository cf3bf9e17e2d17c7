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
    }
}
