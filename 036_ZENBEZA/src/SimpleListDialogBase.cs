/*
 * Shows the simple values of a table for a device property, built on DevicePropertyDialog with
 * CDC4Devices.Program. Saving stores the selected value through PersistSelection and closes with
 * OK. A static helper turns the ids one query returns into display text and caches them in a
 * caller-supplied map, using key -1 as a marker that the query has already run for that map.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Data;
using System.Text;
using System.Linq;
using System.Linq.Expressions;

using ZENBEZA.Utilities.common;
using ZENBEZA.Config;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;

/// <summary>
/// Dialog that lists simple values of a table.
/// </summary>
internal sealed partial class SimpleListDialogBase : DevicePropertyDialog
{
    #region Ctor
    internal SimpleListDialogBase(IUdFailureLog log, int nPanelID, int NodeID, int PropertyID, IDbCommand dbCmd, TypeEditorClass typeEditor)
        : base(log, nPanelID, NodeID, PropertyID, dbCmd, CDC4Devices.Program, typeEditor)
    {
        // Names the column the base dialog treats as the row id.
        SetIdColumn(StringTable.GetString2(908915972));
        Text = CultureResources.GetString(StringTable.GetString2(908876063));
    }

    #endregion Ctor

    /// <summary>
    /// SaveChanges().
    /// </summary>
    protected override void SaveChanges()
    {
        PersistSelection(SelectedValue);
        DialogResult = DialogResult.OK;
    }// end

    /// <summary>
    /// GetCachedValueText.
    /// </summary>
    internal static string GetCachedValueText(IDbCommand cmd, int tableID, int fID, TypeMaker typeMaker, Dictionary<int, string> map)
    {
        // Key -1 marks the map as loaded, so a caller that reuses one map queries only once.
        if (!map.ContainsKey(-1))
        {
            var strCmd = StringTable.GetString2(908876080);
            cmd.CommandText = strCmd;
            cmd.Parameters.Clear();
            cmd.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = tableID;

            try
            {
                var list = cmd.GetArray(strCmd);

                foreach (var item in list)
                {
                    var fieldId = Convert.ToInt32(item[0]);
                    var sf = new StringBuilder();
                    // Each id is formatted with the pattern from Resources2.GetBzDisOut_Offset,
                    // with the id as the only argument.
                    sf.Append(string.Format(Resources2.GetBzDisOut_Offset(), fieldId));
                    // A duplicate id makes Add throw; the catch below ends the loop, keeping the
                    // entries added before it.
                    map.Add(fieldId, sf.ToString());
                }
            }
            catch (Exception)
            {
            }
            // Added outside the try, so a failed query still marks the map as loaded and is not
            // retried for it.
            map.Add(-1, string.Empty); //To prevent this function to perform the SELECT statement again.
        }
        // An id the query did not return yields an empty string.
        if (map.ContainsKey(fID))
            return map[fID];
        else
            return string.Empty;
    }// end
}//end
