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

        string FormatValue(string format, string value);

        string FormatRegionName(int index);

        string FormatTimezoneName(int index);

        string FormatMacroCondition(IList<MacroItemData> info, int macroValue, bool inverted);

        string FormatBusAddressDevice(int bus, object address, object device);
    }
}
