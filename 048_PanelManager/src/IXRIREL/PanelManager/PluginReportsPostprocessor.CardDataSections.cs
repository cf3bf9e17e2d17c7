// Joined from the EvteTix panel manager (015 PluginReportsPostprocessor.CardDataSections.cs) into the IXRIREL family.
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

namespace IXRIREL.PanelManager
{
    /// <summary>
    /// Card data sections added to a panel report; the value is the report code of the section's rows.
    /// The codes of the sections whose captions name a byte are that byte.
    /// </summary>
    public enum ReportField : byte
    {
        smUnimod2004Data = 0,
        smAFData = 1,
        smAirProx1SlowData = 2,
        smAirProx1FastData = 3,
        smAirProx2SlowData = 4,
        smAirProx2FastData = 5,
        smC4HiDisplayV2Data = 7,
        smUniKeyData = 14,
        smC4HitagData = 15,
        smC4KeyDotData = 28,
        smHitoData = 250
    }

    public partial class PluginReportsPostprocessor
    {
        abstract partial class ReportProcessorBase
        {
            /// <summary>
            /// Adds every card data section to the loaded report and writes it back to its file.
            /// </summary>
            public void Generate()
            {
                foreach (ReportField field in Enum.GetValues(typeof(ReportField)))
                    ApplyChanges(document, field);
                document.Save(sourceFileName);
            }

            /// <summary>
            /// The stored rows of one card data section of the panel.
            /// </summary>
            protected IEnumerable<Dictionary<string, object>> GetByteResults(byte reportCode)
            {
                dbCommand.Parameters.Clear();
                dbCommand.CommandText = "SELECT AbsoluteBytePosition, WordFormat, DecimalActiveByte, HexActiveByte FROM ReportByteResults WHERE PanelId = @panelId AND ReportCode = @reportCode ORDER BY AbsoluteBytePosition";
                dbCommand.AddParameter("panelId", DbType.Int32).Value = panelId;
                dbCommand.AddParameter("reportCode", DbType.Int32).Value = (int)reportCode;
                var rows = new List<Dictionary<string, object>>();
                using (IDataReader reader = dbCommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, object>();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.GetValue(i);
                        rows.Add(row);
                    }
                }
                dbCommand.Parameters.Clear();
                return rows;
            }
        }
    }
}
