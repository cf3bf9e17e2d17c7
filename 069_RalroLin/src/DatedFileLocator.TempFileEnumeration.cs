/*
 * Lists the files in the application data folder whose names start with the given prefix and match
 * a regular expression built around the escaped prefix. A file is kept only if its first regex
 * group parses exactly as a date in a fixed format. A missing folder, or an error while listing,
 * ends the sequence quietly instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

internal static partial class DatedFileLocator
{
    internal static IEnumerable<string> EnumerateTempFiles(string prefix)
    {
        string path = GetAppDataFolder();
        if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
        {
            yield break;
        }
        // Regex.Escape makes characters such as '.' in the prefix match only themselves, while the
        // wildcard search pattern below uses the raw prefix.
        Regex regex = new Regex(StringLookup.yq(-1350915084) + Regex.Escape(prefix) + StringLookup.yq(-1350915092), RegexOptions.Singleline);
        string searchPattern = prefix + StringLookup.yq(-1350915327);
        IEnumerable<string> enumerable;
        try
        {
            enumerable = Directory.EnumerateFiles(path, searchPattern);
        }
        catch (Exception)
        {
            enumerable = null;
        }
        if (enumerable == null)
        {
            yield break;
        }
        // The enumerator is stepped by hand so that an exception from MoveNext ends the sequence.
        // A yield return cannot sit inside a try block that has a catch.
        IEnumerator<string> enumerator = enumerable.GetEnumerator();
        while (true)
        {
            try
            {
                if (!enumerator.MoveNext())
                {
                    break;
                }
            }
            catch (Exception)
            {
                break;
            }
            string filePath = enumerator.Current;
            string fileName = Path.GetFileName(filePath);
            Match match = regex.Match(fileName);
            DateTime dateTime;
            // A file that passes the wildcard but fails the regex or the exact date parse is
            // skipped.
            if (match.Success && DateTime.TryParseExact(match.Groups[1].Value, StringLookup.yq(-1350915296), CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                yield return filePath;
            }
        }
    }
}
