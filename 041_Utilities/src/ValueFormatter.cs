/*
 * Turns stored values, which arrive as strings, into display text chosen by a type name.
 * FormatValue routes each type to a converter. Numeric codes become enum member names through the
 * TypeMaker's GetDefType and Enum.GetName, or stay as digits when no member matches. Composite
 * values are colon-separated fields, and zone masks are shown as one zone name per set bit. Any
 * exception raised while converting makes FormatValue return the input unchanged, so a malformed
 * value is shown raw rather than failing. The resource format strings are read once, when each
 * instance is constructed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;

internal sealed class ValueFormatter : IValueTranslator
{
    private readonly TypeMaker m_TypeMaker;
    private readonly IZenbezaSettings m_Settings;
    /// <summary>
    /// The two condition formats are picked by the boolean fourth field in ConvertEventSource. Each
    /// takes {0} as the source text and {1} as the event name.
    /// </summary>
    private readonly string m_EventCondition1 = CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.GetEventCondition1");
    private readonly string m_EventCondition2 = CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.GetEventCondition2");
    /// <summary>
    /// Per-source formats are used only when a source carries a non-zero number, which fills {0}. A
    /// source missing from this map falls back to "name number".
    /// </summary>
    private readonly IDictionary<EventSrcType,string> m_SourceFormats = new Dictionary<EventSrcType,string> {
        { EventSrcType.AreaEventType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceAreaEventType") }, 
        { EventSrcType.CSEventType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceCSEventType") }, 
        { EventSrcType.DGPEventType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceDGPEventType") }, 
        { EventSrcType.ExternalTriggerType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceExternalTriggerType") }, 
        { EventSrcType.FilterEventType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceFilterEventType") }, 
        { EventSrcType.OutputEventType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceOutputEventType") }, 
        { EventSrcType.RASEventType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceRASEventType") }, 
        { EventSrcType.UserEventType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceUserEventType") }, 
        { EventSrcType.ZoneEventType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceZoneEventType") }, 
        { EventSrcType.CameraEventType, CultureResources.GetString("ZENBEZA.Utilities.resources_ValueTranslator.ParseEventSourceCameraEventType") } 
    };

    internal ValueFormatter(TypeMaker typeMaker, IZenbezaSettings settings)
    {
        m_TypeMaker = typeMaker;
        m_Settings = settings;
    }

    /// <summary>
    /// Null and empty input are returned as they are. A null type returns the value untouched. Any
    /// unlisted type is treated as an enum name and the value is parsed as an integer. Every
    /// converter runs inside the try, so parse errors, missing colon fields and unresolved types
    /// all end in the catch, which returns the raw value.
    /// </summary>
    string IValueTranslator.FormatValue(string type, string value)
    {
        if (value == null) return null;
        if (value.Length == 0) return string.Empty;
        try {
            switch (type) {
                case null:
                    return value;
                case "zenbeza_lib_rasEventSource":
                    // Interprets the value as a 32-bit zone mask numbered from Zone1.
                    return ConvertRasEventSource(value, 1);
                case "zenbeza_lib_zoneInhibitConditionType":
                    return ConvertZoneInhibitCondition(value);
                case "CCLUtcCVNetLibTZ":
                    return ConvertTimeZone(ParseBool(value));
                case "CCLUtcCardholderLibVal":
                    return ConvertCardCredentialValue(value);
                case "CCLUtcCardholderLib_DateRange_Type":
                    return ConvertCardDateRange(value);
                case "DGP_Event_Source_T":
                    return ConvertDGPEventSource(value);
                case "zenbeza_lib_assignCardOperationType":
                    return ConvertAssignCardOperationType(value);
                case "zenbeza_lib_sailEventSource":
                    return ConvertEventSource(value);
                case "UtilityData":
                    return ConvertUtilityData(ParseBool(value));
                case "HexValue":
                    // The value is parsed as an integer or boolean and shown as uppercase hex
                    // without a prefix. For example, "255" becomes "FF" and "true" becomes "1".
                    return ParseBool(value).ToString("X");
                case "zenbeza_lib_userSmsCooldown":
                    return ConvertUserSmsCooldown(ParseBool(value));
                case "zenbeza_lib_sailEventTime":
                    return ConvertSailEventSourceEventTime(ParseBool(value));
                case "zenbeza_card_cardType":
                    return ConvertCardType(ParseBool(value));
                case "zenbeza_lib_eventTime":
                    return ConvertEventTime(ParseBool(value));
                default:
                    return ConvertEventType(type, ParseBool(value));
            }
        } catch (Exception) {
            return value;
        }
    }

    private static string ConvertRasEventSource(string value, int start)
    {
        // Each set bit i adds "Zone{i+start}" with no separator between names. For example, "5"
        // with start 1 has bits 0 and 2 set, giving "Zone1Zone3". Text that isn't an integer and
        // the value zero both give "Processor Status".
        return int.TryParse(value, out var number) && number != 0
            ? ConvertRasEventSource(new BitArray(new[] { number }), start)
            : "Processor Status";
    }

    private string ConvertCardCredentialValue(string value) =>
        CardDataConverter.ToString(m_Settings.CardPresentationFormat,
            CardDataConverter.Parse(value));

    private static string ConvertCardDateRange(string value)
    {
        return XmlConvert.ToDateTime(value,
        XmlDateTimeSerializationMode.Utc).ToShortDateString();
    }

    /// <summary>
    /// Moves bit groups within the 32-bit value. Bits 20-27 stay in place, bits 0-7 move to 12-19,
    /// bits 8-15 move to 4-11, bits 16-19 move to 0-3, and bits 28-31 are dropped. For example,
    /// 0x123456 yields 0x100000|0x56000|0x340|0x2, shown as "156342".
    /// </summary>
    private static string ConvertUtilityData(int value)
    {
        value = (value & 0x0FF00000) >> 20 << 20
              | (value & 0x00FF) << 12
              | (value & 0x0FF00) >> 8 << 4
              | (value & 0x0F0000) >> 16;
        return value.ToString("X");
    }

    private static string ConvertEventTime(int value)
    {
        // Reads the four bytes from low to high as hours, minutes, seconds and hundredths. The
        // first field is unpadded. For example, 0x0C1E0A05 gives "5:10:30.12".
        return $"{(byte)value}:{(byte)(value>>8):00}:{(byte)(value>>16):00}.{(byte)(value>>24):00}";
    }

    private string ConvertEventType(string type, int value)
    {
        // Returns the member name when the resolved enum type defines the value, and otherwise the
        // decimal digits. If GetDefType yields null, Enum.GetName throws and the caller's catch
        // applies.
        return Enum.GetName(m_TypeMaker.GetDefType(type), value) ?? value.ToString();
    }

    private static string ConvertUserSmsCooldown(int value)
    {
        // Adds seconds to a fixed midnight and prints only the clock part, so the result wraps
        // every 24 hours. For example, 90000 gives "01:00:00".
        var time = new DateTime(2000, 1, 1, 0, 0, 0).Add(TimeSpan.FromSeconds(value));
        return time.ToString("HH:mm:ss");
    }

    private static string ConvertTimeZone(int value)
    {
        // Zero gets a space instead of a sign, and the output always starts with a space. For
        // example, -3600 gives " -01:00:00" and 0 gives "  00:00:00". Math.Abs overflows on
        // int.MinValue, which the caller's catch turns into the raw value.
        var sign = value == 0 ? ' ' : value > 0 ? '+' : '-';
        var time = new DateTime(2000, 1, 1, 0, 0, 0).Add(TimeSpan.FromSeconds(Math.Abs(value)));
        return $@" {sign}{time:HH:mm:ss}";
    }

    private static string ConvertSailEventSourceEventTime(int value)
    {
        // Shows minutes, seconds and milliseconds only, so whole hours are dropped and the
        // milliseconds are always 000. For example, 125 gives "02:05.000".
        var time = new DateTime(2000, 1, 1, 0, 0, 0).Add(TimeSpan.FromSeconds(value));
        return time.ToString(@"mm:ss.fff");
    }

    private static string ConvertCardType(int value)
    {
        // Counts days from 1 January 2016, with 1 as that date. For example, 32 gives "1/2/2016".
        // The "/" in the pattern is replaced by the current culture's date separator.
        var date = new DateTime(2016, 1, 1).AddDays(value - 1);
        return date.ToString("d/M/yyyy");
    }

    private static int ParseBool(string value)
    {
        // "true" and "false" (case-insensitive) map to 1 and 0. Anything else must parse as an
        // integer, or int.Parse throws.
        if (bool.TryParse(value, out var flag)) return flag ? 1 : 0;
        {
            return int.Parse(value);
        }
    }

    private string ConvertAssignCardOperationType(string value)
    {
        // Expects "operation:count". Operation 2 returns early without reading the count, so "2"
        // alone is accepted.
        var split = value.Split(':');
        var oper = ParseBool(split[0]);
        if (oper == 2)
            return ConvertEventType("zenbeza_lib_tagType", 2);
        var count = ParseBool(split[1]);
        // A zero count is shown as tag type 2, the same as operation 2. Otherwise the output is
        // "<operation name> <count>", so "1:3" becomes the name for 1 followed by " 3".
        if (count == 0)
            return ConvertEventType("zenbeza_lib_tagType", 2);
        return $@"{ConvertEventType("zenbeza_lib_tagType", oper)} {count}";
    }

    private string ConvertDGPEventSource(string value)
    {
        // Expects at least four fields, with empty fields read as 0. For example, "7:1:2:3"
        // becomes "7 [<source 1>:<type 2>] #<object 3>", where each bracketed part is an enum name
        // or digits.
        var values = value.Split(':');
        var id = !string.IsNullOrEmpty(values[0]) ? int.Parse(values[0]) : 0;
        var source = !string.IsNullOrEmpty(values[1]) ? int.Parse(values[1]) : 0;
        var objType = !string.IsNullOrEmpty(values[2]) ? int.Parse(values[2]) : 0;
        var objId = !string.IsNullOrEmpty(values[3]) ? int.Parse(values[3]) : 0;
        return $"{id} [{ConvertEventType("DGP_CS_Event_Source_T", source)}:{ConvertEventType("DGP_Event_Source_T", objType)}] #{ConvertEventType("DGP_Object_T", objId)}";
    }

    /// <summary>
    /// Names each set bit from the given enum type at index+offset, or as "Zone{index+offset}" when
    /// the type can't be resolved. Names are joined with no separator. An index with no enum member
    /// gives a null name, which StringBuilder.Append skips.
    /// </summary>
    private string ConvertRasEventSource(BitArray value, string type, int offset)
    {
        var builder = new StringBuilder();
        var enumType = m_TypeMaker.GetDefType(type);
        Action<int> appendZoneName = idx => {
            builder.Append(
                enumType == null ? $"Zone{idx + offset}" :
                Enum.GetName(enumType, idx + offset));
        };
        ConvertRasEventSource(value, appendZoneName);
        return builder.ToString();
    }

    private static string ConvertRasEventSource(BitArray value, int number)
    {
        var builder = new StringBuilder();
        Action<int> appendZoneName = idx => builder.Append($"Zone{idx + number}");
        ConvertRasEventSource(value, appendZoneName);
        return builder.ToString();
    }

    /// <summary>
    /// Shared walk for both overloads above: it calls the action once per set bit, in ascending bit
    /// order.
    /// </summary>
    private static void ConvertRasEventSource(BitArray value, Action<int> action)
    {
        for (var i = 0; i < value.Length; i++) {
            if (!value[i]) continue;
            action(i);
        }
    }

    private string ConvertEventSource(string value)
    {
        // Expects "source:number:event:flag". An empty first field yields an empty string. A
        // fourth field that isn't "true" or "false" makes bool.Parse throw.
        var values = value.Split(':');
        if (values[0].Length <= 0)
            return string.Empty;
        var source = (EventSrcType)ParseBool(values[0]);
        var format = bool.Parse(values[3]) ? m_EventCondition2 : m_EventCondition1;
        var src = ConvertEventSource(source, ParseBool(values[1]));
        // The event is resolved against the enum named after the source member's text. For an
        // undefined source this is its number, which usually fails to resolve and falls back to
        // digits.
        return string.Format(format, src, ConvertEventType($"{source}", ParseBool(values[2])));
    }

    private string ConvertEventSource(EventSrcType source, int value)
    {
        // The source's own name comes from the RAS event source enum. A zero number shows that
        // name alone.
        var format = ConvertEventType("zenbeza_lib_rasEventSource", (int)source);
        if (value == 0)
            return format;
        return m_SourceFormats.TryGetValue(source, out var fmt) ? 
            string.Format(fmt, value) : string.Format("{0} {1:d}", format, value);
    }

    private string ConvertZoneInhibitCondition(string value)
    {
        // Expects at least seven colon fields, with empty fields read as 0. Fewer fields throw,
        // and the raw value is returned.
        var values = value.Split(':');
        int funcType = !string.IsNullOrEmpty(values[0]) ? int.Parse(values[0]) : 0;
        int flags = !string.IsNullOrEmpty(values[1]) ? int.Parse(values[1]) : 0;
        int zones0 = !string.IsNullOrEmpty(values[2]) ? int.Parse(values[2]) : 0;
        int src = !string.IsNullOrEmpty(values[3]) ? int.Parse(values[3]) : 0;
        int zones1 = !string.IsNullOrEmpty(values[4]) ? int.Parse(values[4]) : 0;
        int zones2 = !string.IsNullOrEmpty(values[5]) ? int.Parse(values[5]) : 0;
        int zones3 = !string.IsNullOrEmpty(values[6]) ? int.Parse(values[6]) : 0;
        // For function type 5, the mask is 128 bits: zones1 covers bits 0-31 (Zone1-Zone32) and
        // zones2 covers bits 64-95 (Zone65-Zone96). Every other type uses 64 bits: zones0 as
        // Zone1-Zone32 and zones3 as Zone33-Zone64.
        var zones = (funcType == 5 ?
            new BitArray(new[] { zones1, 0, zones2, 0 }) : new BitArray(new[] { zones0, zones3 }));
        // The inhibit list is built only when zones1 or zones2 is non-zero. It is printed in
        // parentheses only by Unset, Set and SetWithoutExitTimer.
        var inhibit = (zones1 != 0 || zones2 != 0) ? new BitArray(new[] { zones1, zones2 }) : null;
        var defType = m_TypeMaker.GetDefType("zenbeza_card_cardZonesGroupType");
        var str = new StringBuilder();
        switch ((FunctionType)funcType) {
            case FunctionType.None:
            case FunctionType.InhibitZone:
            case FunctionType.PerformTestCall:
            case FunctionType.PCConnection:
            case FunctionType.EnableServiceIn:
            case FunctionType.ZonesToAck:
            case FunctionType.DGAccess:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                break;
            case FunctionType.PanicAlarm:
            case FunctionType.FireAlarm:
            case FunctionType.MedicalAlarm:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                // The flags are named through the card zones group enum only when that type
                // resolves. Otherwise nothing follows the function name.
                if (defType != null)
                    str.Append(' ').Append(Enum.GetName(defType, flags) ?? flags.ToString());
                break;
            case FunctionType.OpenZones:
            case FunctionType.ZonesInAlarm:
            case FunctionType.Faults:
            case FunctionType.AlarmMemory:
            case FunctionType.ShowInhibited:
            case FunctionType.GsmCredit:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(' ').Append(ConvertEventType("zenbeza_lib_listSourceType", flags));
                break;
            case FunctionType.Unset:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(" [").Append(ConvertRasEventSource(zones, 1)).Append(']');
                if (inhibit != null) {
                    str.Append(" (").Append(ConvertRasEventSource(inhibit, 1)).Append(')');
                }
                break;
            case FunctionType.FireReset:
            case FunctionType.WalkTest:
            case FunctionType.SensorReset:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(" [").Append(ConvertRasEventSource(zones, 1)).Append(']');
                break;
            case FunctionType.Set:
            case FunctionType.SetWithoutExitTimer:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(' ').Append(ConvertEventType("zenbeza_lib_listSourceType", flags));
                str.Append(" [").Append(ConvertRasEventSource(zones, 1)).Append(']');
                if (inhibit != null) {
                    str.Append(" (").Append(ConvertRasEventSource(inhibit, 1)).Append(')');
                }
                break;
            case FunctionType.Partset:
            case FunctionType.SecondPartset:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(' ').Append(ConvertEventType("zenbeza_lib_listSourceType", flags));
                str.Append(' ').Append("[").Append(ConvertRasEventSource(zones, 1)).Append(']');
                break;
            case FunctionType.OutputTest:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(' ').Append(ConvertEventType("zenbeza_lib_listSourceType", flags));
                // Each of src, zones1, zones2 and zones3 is appended as " #n" only when it is
                // non-zero, so all zeros leave just the name and the list source.
                if (src != 0)
                    str.Append(" #").Append(src);
                if (zones1 != 0)
                    str.Append(" #").Append(zones1);
                if (zones2 != 0)
                    str.Append(" #").Append(zones2);
                if (zones3 != 0)
                    str.Append(" #").Append(zones3);
                break;
            case FunctionType.Trigger:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(' ').Append(ConvertEventType("zenbeza_lib_outputType", flags)).Append(" #").Append(src);
                break;
            case FunctionType.DoorBell:
            case FunctionType.DoorBellRAS:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(' ').Append(ConvertEventType("ExternalIndicationType", flags));
                str.Append(" [").Append(ConvertRasEventSource(zones, 1)).Append(']');
                break;
            case FunctionType.RasControl:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(' ').Append(ConvertEventType("UpDown", flags)).Append(" #").Append(src);
                break;
            case FunctionType.UserGroupControl:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(" #").Append(src).Append(' ');
                // Group names come from the cardholder group enum with offset 0, so bit 0 maps to
                // member 0.
                str.Append('[').Append(ConvertRasEventSource(zones, "Card_CardholderGroup", 0)).Append(']');
                break;
            case FunctionType.ProhibitUnset:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(' ').Append(ConvertEventType("ReasonType", flags));
                str.Append(" [").Append(ConvertRasEventSource(zones, 1)).Append(']');
                break;
            case FunctionType.Shunt:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(' ').Append(ConvertEventType("ExternalIndicationType", flags));
                str.Append(" [").Append(ConvertRasEventSource(zones, 1)).Append(']');
                break;
            case FunctionType.DoorRTE:
            case FunctionType.DoorLS:
            case FunctionType.DoorUnlocked:
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append(" [").Append(ConvertRasEventSource(zones, 1)).Append(']');
                break;
            default:
                // Unlisted function types print the raw flags and source. For example, flags 3,
                // src 4 and bit 0 set give "<name>-3 #4 [Zone1]".
                str.Append(ConvertEventType("zenbeza_lib_zoneInhibitConditionType", funcType));
                str.Append('-').Append(flags).Append(' ');
                str.Append('#').Append(src).Append(' ');
                str.Append('[').Append(ConvertRasEventSource(zones, 1)).Append(']');
                break;
        }
        return str.ToString();
    }
}
