/*
 * Looks up rows that refer to an item id and, when any exist, lists their names in a localized
 * error box and returns false; with no rows it returns true.
 */
using System.Data;
using ZalvaRel.Configuration;

internal static class DependencyChecker
{
    public static bool CheckNoDependencies(System.Data.IDbCommand command, int itemId)
    {
        // The literals 3 and 1 are spliced into the string-table query text, and the item id fills
        // its placeholder.
        string query = string.Format(StringTable.ni(-593029651) + 3.ToString() + StringTable.ni(-593024352) + 1.ToString() + StringTable.ni(-593024360), itemId);
        System.Collections.Generic.List<object[]> rows = ZalvaRel.Configuration.DBMgr.GetArray(command, query);
        if(rows.Count > 0)
        {
            string names = string.Empty;
            string message;
            foreach(object[] row in rows)
            {
                // Each row's first column is appended with a separator; a null value adds only the
                // separator, and trailing commas are trimmed afterwards.
                names = names + row[0]?.ToString() + StringTable.ni(-593024352);
            }

            names = names.TrimEnd(new char[] { ',' });
            message = string.Format(Classic.Config.CultureResources.GetString(StringTable.ni(-593024377)), names);
            System.Windows.Forms.MessageBox.Show(null, message, Classic.Config.CultureResources.GetString(StringTable.ni(-593024283)), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxDefaultButton.Button1);
            return false;
        }

        return true;
    }
}
