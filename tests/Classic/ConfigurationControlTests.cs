using System;
using Xunit;

namespace Classic.Tests
{
    /// <summary>
    /// The Classic configuration editor's value rules (025): the seven-part address a panel property takes and the
    /// h:m:s durations it stores as seconds.
    /// </summary>
    public class ConfigurationControlTests
    {
        [Fact]
        public void SevenPartAddressesFollowTheModuleRules()
        {
            var validator = new SevenPartAddressValidator();

            Assert.True(validator.Validate(null, ""));
            Assert.True(validator.Validate(null, "0.0.0.0.0.0.0"));
            Assert.True(validator.Validate(null, "40.1.2.3.4.5.6"));
            Assert.True(validator.Validate(null, "26.0.0.3.4.5.255"));
            // A module below 32 takes no first two parts, module 0 no parts at all, and 25 or 49 is no module.
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "26.1.0.0.0.0.0"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "0.0.0.0.0.0.1"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "25.0.0.0.0.0.0"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "49.0.0.0.0.0.0"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "40.1.2.3.4.5.256"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "40.1.2.3.4.5"));
        }

        [Fact]
        public void DurationsAreShownAsHoursMinutesSecondsAndReadBackAsSeconds()
        {
            var converter = new DurationStringConverter();

            Assert.Equal("01:01:01", converter.ConvertTo(null, null, 3661, typeof(string)));
            Assert.Equal("00:00:00", converter.ConvertTo(null, null, DBNull.Value, typeof(string)));
            Assert.Equal(3661, converter.ConvertFrom(null, null, "01:01:01"));
            Assert.True(converter.Validate(null, "1:02:03.5"));
            Assert.False(converter.Validate(null, "1:02"));
        }
    }
}
