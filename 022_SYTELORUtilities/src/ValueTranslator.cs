namespace SYTELOR.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using SYTELOR.Config;
    using ZalvaRel.Configuration;

    /// <summary>
    /// Turns raw panel values into the texts the configuration and reports show. A value named by
    /// an enum definition of the type maker is shown by its member name.
    /// </summary>
    internal sealed class ValueTranslator : IValueTranslator
    {
        private readonly TypeMaker typeMaker;

        internal ValueTranslator(TypeMaker typeMaker)
        {
            this.typeMaker = typeMaker;
        }

        public int RegionIndexOutside => 0;

        public int RegionIndexUnknown => 255;

        public int TimezoneIndexAlways => 0;

        public int TimezoneIndexDisabled => 255;

        public string EmptyTime => "--:--";

        public int MaxDevicesPerU3v => 99;

        /// <summary>
        /// The panels' region name definitions are not part of the sources: no names, so callers
        /// generate them.
        /// </summary>
        public IDictionary<int, string> CombinedRegionNames => null;

        /// <summary>
        /// A time source names the timezone of its own number; one outside the configurable
        /// timezones (Always..Disabled exclusive) gives -1.
        /// </summary>
        public int TimeZoneIDtoIndex(int timeSourceId, string timeZoneName, int timeOffset)
        {
            return timeSourceId > TimezoneIndexAlways && timeSourceId < TimezoneIndexDisabled ? timeSourceId : -1;
        }

        /// <summary>
        /// Blank input gives an empty text; a value that does not convert is shown unchanged.
        /// </summary>
        public string FormatValue(string format, string value)
        {
            if (value == null)
            {
                return null;
            }
            if (value.Trim().Length == 0)
            {
                return string.Empty;
            }
            if (format == null)
            {
                return value;
            }
            try
            {
                return Enum.GetName(typeMaker.GetDefType(format), int.Parse(value, CultureInfo.InvariantCulture)) ?? value;
            }
            catch (Exception)
            {
                return value;
            }
        }

        public string FormatRegionName(int index)
        {
            if (index == RegionIndexOutside)
            {
                return CultureResources.GetString("RegionOutside");
            }
            return index == RegionIndexUnknown ? CultureResources.GetString("RegionUnknown") : CultureResources.Format("RegionName", index);
        }

        /// <summary>
        /// With controls the Always and Disabled entries get their own texts; without, every index
        /// is named as a timezone.
        /// </summary>
        public string FormatTimezoneName(int index, bool controls)
        {
            return controls ? FormatTimezoneName(index) : CultureResources.Format("TimezoneName", index);
        }

        public string FormatTimezoneName(int index)
        {
            if (index == TimezoneIndexAlways)
            {
                return CultureResources.GetString("TimezoneAlways");
            }
            return index == TimezoneIndexDisabled ? CultureResources.GetString("TimezoneDisabled") : CultureResources.Format("TimezoneName", index);
        }

        /// <summary>
        /// Shows the item the value falls in with its offset, or the raw value when it falls in no
        /// item; an inverted condition is marked with "!".
        /// </summary>
        public string FormatMacroCondition(IList<MacroItemData> info, int macroValue, bool inverted)
        {
            MacroItemData item = MacroItemData.Find(info, macroValue);
            string text = item == null ? macroValue.ToString(CultureInfo.InvariantCulture) : item + " " + item.GetOffset(macroValue).ToString(CultureInfo.InvariantCulture);
            return inverted ? "!" + text : text;
        }

        public string FormatBusAddressDevice(int bus, object address, object device)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", bus, address, device);
        }
    }
}
