/*
 * Builds the display lines for locations in the current selection. It runs one combined query over
 * all mapping entries, then formats each row that should be shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using SYTELOR.Config;

using ZalvaRel.Extensions;

internal sealed partial class LocationSelectorForm : Form
{
    /// <summary>
    /// Enumerate the descriptions of the locations using the current selection.
    /// </summary>
    /// <returns>Descriptions</returns>
    private IEnumerable<string> GetDescriptions()
    {
        // A selection key of 0 means no query runs and nothing is returned.
        if (GetSelectionKey() == 0)
        {
            yield break;
        }

        // Each mapping entry adds its own query, and the queries are joined with a separator line
        // so they run as one command.
        command.CommandText = string.Join(
            Environment.NewLine + "" + Environment.NewLine,
            mappingSet.GetEntries().Select(BuildEntryQuery));
        // The command is shared, so its parameters are cleared first to avoid duplicates when it
        // is reused.
        command.Parameters.Clear();
        command.AddParameter("", DbType.Int32).Value = deviceId;
        command.AddParameter("", DbType.Int32).Value = GetSelectionKey();
        command.AddParameter("", DbType.Int32).Value = GetSelectionStart();
        command.AddParameter("", DbType.Int32).Value = GetSelectionEnd();

        // All rows are read into a list before anything is yielded, so the reader is closed before
        // IsDisplayed and the formatters run.
        var rows = new List<Tuple<string, int, string, int>>();
        using (var reader = command.ExecuteReader())
        {
            var valueNameOrdinal = reader.GetOrdinal("");
            var valueOrdinal = reader.GetOrdinal("");
            var typeNameOrdinal = reader.GetOrdinal("");
            var typeOrdinal = reader.GetOrdinal("");
            while (reader.Read())
            {
                rows.Add(new Tuple<string, int, string, int>(
                    reader.GetString(valueNameOrdinal),
                    reader.GetInt32(valueOrdinal),
                    reader.GetString(typeNameOrdinal),
                    reader.GetInt32(typeOrdinal)));
            }
        }

        foreach (var row in rows.Where(IsDisplayed))
        {
            string valueText;
            // Two value names get their own formatters; any other name is used as a resource
            // format applied to the value.
            if (row.Item1 == "")
            {
                valueText = FormatPrimaryValue(row.Item2);
            }
            else if (row.Item1 == "")
            {
                valueText = FormatSecondaryValue(row.Item2);
            }
            else
            {
                valueText = CultureResources.Format(row.Item1, row.Item2);
            }

            var typeText = CultureResources.Format(row.Item3, row.Item4);
            // Each output line puts the value text and the type text into one resource format.
            yield return string.Format(ResourceStrings.GetEighthText(), valueText, typeText);
        }
    }
}
