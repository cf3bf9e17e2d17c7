/*
 * Parses one pipe-separated log line into a record. Field 0 is the category, field 1 a command,
 * field 2 a code, fields 3 and 5 resource keys or literal templates for title and details, field 4
 * is returned as is, and fields from 6 onward are template arguments. The constructor computes
 * every value eagerly, and the static helpers group records by unique key and order file names by
 * category.
 */
using BraleNix.Config;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

sealed class LogRecord
{
    // this dictionary holds all the link between the file name and the id in the records sheets.
    static readonly IDictionary<string, string> calculateRecordsCorrespondance
        = new Dictionary<string, string>()
        {
            { "cReadStatus", "CRP_STATUS" },
            { "cReadIdentity", "CRP_DEF" },
            { "cReadOptions", "CRP_LIMITS" },
            { "cClearResidualTotalizations", "CRP_LIMITS" },
            { "cReadDataVersions", "CRP_DATA_VERSIONS" },
            { "cReadLeakageCounters", "CRP_LEAKAGE_COUNTERS" },
            { "cReadPriceInformation", "CRP_PRIC_DETAILS" },
            { "cReadChannelAddressEntryParameter", "CRP_RECOG_OPTIONS" },
            { "cReadChannelAddressEntryParameterF", "CRP_RECOG_OPTIONS_F" },
            { "cReadRelayPriceListParameter", "CRP_PLUG_OPTIONS_F" },
            { "cReadRelayParameter", "CRP_PARM_INTERFACE" },
            { "cReadChannelRelayParameter", "CRP_PARM_REL" },
            { "cReadChannelSwitchParameter", "CRP_PARM_SWI" },
            { "cReadMagneticValveParameter", "CRP_PARM_VM" },
            { "cReadSwitchParameter", "CRP_PARM_SW" },
            { "cReadSwitchGroupParameter", "CRP_PARM_INTERFACE" },
            { "cReadTestPumpConfiguration", "CRP_TEST_PUMP_CONFIGURATION" },
            { "cReadFilterBagsInformation", "CRP_FILTER_BAGS_INFORMATION" },
        };

    /// <summary>
    /// Shared by all instances and incremented atomically, so concurrent constructors each get a
    /// distinct number.
    /// </summary>
    static long count = 0;
    readonly string magic;// Magic key in result.xml
    readonly string category;
    readonly string filename;
    readonly string errormsg;
    readonly string title;
    readonly string memid;
    readonly string details;

    internal LogRecord(string source)
    {
        // source needs at least six fields, otherwise index access throws.
        string[] v = source.Split('|');

        category = v[0];

        // The key layout is command|code|category|counter, with fixed placeholders for a blank
        // command or a blank message; for example, the third record built ends with "|0000003".
        // Because the counter differs per instance, no two records share a key.
        magic = (string.IsNullOrWhiteSpace(v[1]) ? StringTable.ki(-700307479) : v[1]) + '|' + v[2] + '|' +
                (!string.IsNullOrWhiteSpace(v[3]) ? v[0] : StringTable.ki(-700307487)) + '|' +
                Interlocked.Increment(ref count).ToString("0000000");
        // Every '/' in the translated name becomes '-'.
        filename = TranslateFileName(v[1]).Replace('/', '-');
        // The code has its leading zeros and whitespace or control characters trimmed before
        // formatting, so "0042" becomes "42" and "000" becomes empty.
        errormsg = string.IsNullOrEmpty(v[1]) ? FormatHelper.di() : CultureResources.Format(v[1], v[2].TrimStart('0', ' ', '\t', '\n', '\f', '\r', '\v', '\a'));

        int i;
        object[] args;
        string cleansedMessage = !string.IsNullOrWhiteSpace(v[3]) ? ResourceMapper(v[3]) : null;
        memid = !string.IsNullOrWhiteSpace(v[4]) ? v[4] : null;
        string cleansedMemid = !string.IsNullOrWhiteSpace(v[5]) ? ResourceMapper(v[5]) : null;

        // Blank arguments become empty strings so that their placeholders still resolve.
        // string.Format below throws if a template refers to more arguments than were supplied.
        args = new object[v.Length - 6];
        for (i = 6; i < v.Length; ++i)
            args[i - 6] = !string.IsNullOrWhiteSpace(v[i]) ? ResourceMapper(v[i]) : string.Empty;

        title = !string.IsNullOrWhiteSpace(cleansedMessage) ? string.Format(cleansedMessage, args) : null;
        details = !string.IsNullOrWhiteSpace(cleansedMemid) ? string.Format(cleansedMemid, args) : null;
    }

    internal string GetUniqueKey()
    {
        return magic;
    }

    internal string GetCategory()
    {
        return category;
    }

    internal string GetFileName()
    {
        return filename;
    }

    internal string GetMessage()
    {
        return errormsg;
    }

    internal string GetFormattedTitle()
    {
        return title;
    }

    internal string GetDetailsUrl()
    {
        return memid;
    }

    internal string GetFormattedDetails()
    {
        return details;
    }

    internal static IEnumerable<KeyValuePair<string, IEnumerable<LogRecord>>> GroupByCategory(IEnumerable<LogRecord> source)
    {
        // Since each unique key carries the counter, every group holds exactly one record. ToList
        // materializes the groups at once.
        return source
            .GroupBy(m => m.GetUniqueKey(), m => m, (key, g) => new KeyValuePair<string, IEnumerable<LogRecord>>(key, g))
            .ToList();
    }

    internal static IEnumerable<string> SortedFileNames(IEnumerable<LogRecord> source)
    {
        // Produces one entry per distinct file name, ordered by the category of the first record
        // with that name. OrderBy is stable, so ties keep their first-appearance order.
        return source
            .GroupBy(m => m.GetFileName(), m => m.GetCategory(), (fileName, categories) => new { FileName = fileName, Category = categories.First() })
            .OrderBy(q => q.Category)
            .Select(q => q.FileName)
            .ToList();
    }

    private static string ResourceMapper(string text)
    {
        // Falls back to the text itself when the direct lookup returns null.
        return CultureResources.GetStringDirect(text) ?? text;
    }

    private string TranslateFileName(string command)
    {
        // Mapped commands use the mapped resource key. Other commands try a direct resource and
        // fall back to the command itself, and a found text is formatted with an empty argument to
        // fill a {0} placeholder.
        if (string.IsNullOrWhiteSpace(command))
            return string.Empty;

        string key;
        if (calculateRecordsCorrespondance.TryGetValue(command, out key))
            return CultureResources.GetString(key);

        string text = CultureResources.GetStringDirect(command);
        if (string.IsNullOrWhiteSpace(text))
            return command;

        return string.Format(text, string.Empty);
    }
}
