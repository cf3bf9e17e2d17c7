using System.Collections.Generic;

namespace ZENBEZA.PanelManager
{
    public partial class PluginReportsPostprocessor
    {
        private abstract partial class ReportBuilderBase
        {
            /// <summary>
            /// Executes the database command and enumerates the integer values of the given column.
            /// </summary>
            protected IEnumerable<int> ReadIds(string columnName)
            {
                // The command runs on the first MoveNext, and disposing the enumerator early still
                // disposes the reader.
                using (var data = databaseCommand.ExecuteReader())
                {
                    while (data.Read())
                    {
                        // The ordinal is looked up again for every row, and GetInt32 throws on a
                        // null or non-integer value.
                        yield return data.GetInt32(data.GetOrdinal(columnName));
                    }
                    data.Close();
                }
            }
        }
    }
}
