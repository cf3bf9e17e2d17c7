using System;
using System.Collections.Generic;
using System.IO;
using Ace;
using Ace.Messages;
using AcePanel;
using Classic.Panel.Connection;
using Classic.Utilities;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Xunit;

namespace Classic.Tests
{
    /// <summary>
    /// The Classic panel connection (026) over a driver file in 065's format.
    /// </summary>
    public class PanelTests
    {
        private sealed class RecordingLog : IUdFailureLog
        {
            public readonly List<string> Lines = new List<string>();

            public bool LogOn => true;

            public void Write(string message)
            {
                Lines.Add(message);
            }
        }

        internal sealed class Events : IPanelConnectionEvents
        {
            public IUdConnection GetConnection() => null;
            public byte[] GetMasterEncryptionKey() => new byte[16];
            public string GetConnectionPassword() => string.Empty;
            public string GetOutgoingPassword() => string.Empty;
            public int GetPanelAddress(bool extended) => 0;
            public bool IsMultiDrop() => false;
            public void CommunicationTimeout(string message) { }
            public void UpdateMemoryModel(int model) { }
            public string GetFirmwareFromDb() => null;
            public IUdAccountValidatorHelper GetAccountCodeValidatorHelper() => null;
            public IUdAuthorizationParametersHelper GetAuthorizationHelper() => null;
        }

        /// <summary>
        /// Reading the panel clock on a link that was never opened gives DateTime.MinValue and a
        /// failure-log line instead of an exception.
        /// </summary>
        [Fact]
        public void PanelClockOnClosedLinkReportsMinValue()
        {
            byte[] driver = new DriverImage(0x41545334).Add("Ats:Test", 0x21, 7).With("Zone", DriverValue.Unsigned, 2, 2).ToArray();
            var log = new RecordingLog();
            var connection = new ClassicConnection(log, null, MessageDriverLoader.LoadDriver(new MemoryStream(driver)), 1, new Events());

            object time = ((IPanelConnection)connection).PerformGetOperation(GetOperation.DateTimeOperation);

            Assert.Equal(DateTime.MinValue, time);
            Assert.Single(log.Lines);
        }

        /// <summary>
        /// A check rule's Key attribute names the message property and its Value attribute the value it must hold.
        /// </summary>
        [Fact]
        public void CheckRuleMatchesItsKeyAgainstItsValue()
        {
            var rule = new System.Xml.XmlDocument();
            rule.LoadXml("<Rule Error=\"Tamper\" Message=\"Zone open\" Key=\"State\" Value=\"1\" />");
            var mapper = new ParameterMapper(rule.DocumentElement);

            Assert.True(mapper.Matches(new object[] { "Zone", "State" }, new object[] { "5", "1" }));
            Assert.False(mapper.Matches(new object[] { "Zone", "State" }, new object[] { "5", "0" }));
        }
    }
}
