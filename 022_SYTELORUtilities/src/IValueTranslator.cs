/*
 * Contract for turning raw panel values into display text: region, timezone, macro-condition and
 * bus-address names. It also exposes the indices used for the outside, unknown, always and
 * disabled cases, and the text for an empty time. ValueTranslator1 has the same signature as
 * FormatValue, so that method can serve as the translator that XmlReportComparer.TranslateHtml
 * calls for each value element carrying a format.
 */
namespace SYTELOR.Utilities
{
	using System.Collections.Generic;

	public delegate string ValueTranslator1(string format, string value);

    public interface IValueTranslator
    {
        int RegionIndexOutside { get; }

        int RegionIndexUnknown { get; }        

        int TimezoneIndexAlways { get; }

        int TimezoneIndexDisabled { get; }

        string EmptyTime { get; }        

        int MaxDevicesPerU3v { get; }

        IDictionary<int, string> CombinedRegionNames { get; }

        int TimeZoneIDtoIndex(int timeSourceId, string timeZoneName, int timeOffset);

        string FormatValue(string format, string value);

        string FormatRegionName(int index);

        string FormatTimezoneName(int index);

        string FormatTimezoneName(int index, bool controls);

        /// <summary>
        /// info is the group list that MacroItemData.Find searches for macroValue.
        /// </summary>
        string FormatMacroCondition(IList<MacroItemData> info, int macroValue, bool inverted);

        string FormatBusAddressDevice(int bus, object address, object device);
    }
}
