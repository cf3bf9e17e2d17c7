using System;
using System.Collections.Generic;
using BraleNix.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    /// <summary>
    /// Event-log detail to text (BraleNix.Utilities.EventLogUtils): the packed details the panel
    /// code writes are read back into device texts, with the device names from the callback.
    /// </summary>
    public class EventLogUtilsTests
    {
        [Fact]
        public void AccessReaderDetailListsEachPresentDeviceWithItsName()
        {
            var asked = new List<KeyValuePair<ATSDevices, int>>();
            Func<ATSDevices, int, string> names = (device, number) =>
            {
                asked.Add(new KeyValuePair<ATSDevices, int>(device, number));
                return device == ATSDevices.UserDev ? "Alice" : null;
            };

            // Reader 3, user 5, no region, lift 2; event 282 carries an access-reader detail.
            long detail = EventLogUtils.MakeAccessReaderDetails(3, 5, 0, 2);
            string text = EventLogUtils.GetName(282, detail, null, names);

            Assert.Equal(new[]
            {
                new KeyValuePair<ATSDevices, int>(ATSDevices.ReaderDev, 3),
                new KeyValuePair<ATSDevices, int>(ATSDevices.UserDev, 5),
                new KeyValuePair<ATSDevices, int>(ATSDevices.EUDC_LiftDev, 2)
            }, asked);
            Assert.Equal("EventDetail_ReaderDev, EventDetail_UserDev - Alice, EventDetail_LiftDev", text);
        }

        [Fact]
        public void DeviceKindDetailNamesRasOnlyForItsKinds()
        {
            Func<ATSDevices, int, string> names = (device, number) => device + "#" + number;

            Assert.Equal("EventDetail_RasDev - RasDev#9", EventLogUtils.GetName(116, (4L << 32) | 9, null, names));
            Assert.Equal("CS_Device_Text", EventLogUtils.GetName(116, (2L << 32) | 9, null, names));
            Assert.Equal(string.Empty, EventLogUtils.GetName(116, (6L << 32) | 9, null, names));
        }

        [Fact]
        public void ShockSensorTriggerAndUnknownEventsGiveTheirTexts()
        {
            Assert.Equal("ShockSensorTestTriggerPulse", EventLogUtils.GetName(146, 2, null, null));
            Assert.Equal(string.Empty, EventLogUtils.GetName(146, 3, null, null));
            Assert.Equal(string.Empty, EventLogUtils.GetName(9999, 1, null, null));
        }
    }
}
