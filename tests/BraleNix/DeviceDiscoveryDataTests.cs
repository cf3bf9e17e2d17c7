extern alias BraleNixParts;
using System.Net.NetworkInformation;
using BraleNixParts::BraleNix.Panel.Connection;
using BraleNix.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    /// <summary>
    /// What a BraleNix panel's probe answer says (006 DeviceDiscoveryData): the text encoding of its
    /// language, its encryption mode, hardware variant and MAC address; codes outside the tables read
    /// as unknown.
    /// </summary>
    public class DeviceDiscoveryDataTests
    {
        [Fact]
        public void ProbeAnswerGivesEncodingModeVariantAndMac()
        {
            var known = new DeviceDiscoveryData("ATS4500", null, "1", 10, "panel", null, 1, PhysicalAddress.Parse("000102A1A2A3"), 3);
            var unknown = new DeviceDiscoveryData("ATS4500", null, "1", 19, "panel", null, 2, null, 5);

            Assert.Equal("iso-8859-1", known.Encoding);
            Assert.Equal(EncryptionMode.Architect, known.EncryptionMode);
            Assert.Equal(HardwareVariant.StandardVilkaar, known.HardwareVariant);
            Assert.Equal("00:01:02:A1:A2:A3", known.MacAddress);
            Assert.Null(unknown.Encoding);
            Assert.Equal(EncryptionMode.Unknown, unknown.EncryptionMode);
            Assert.Equal(HardwareVariant.Unknown, unknown.HardwareVariant);
            Assert.Equal(string.Empty, unknown.MacAddress);
        }
    }
}
