// Written from its caller (DgpPropertyGridController's scheduled-action page), after the other pages' readers
// (PropertyDialogBase.GetCachedLabel): the text of one scheduled action of a DGP, from the page's own table (DGPSchedule,
// keyed by DGPMacroLogic_ID and TypeIndex as the page's table data names them).
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;

internal static class AccessModeDialog
{
    /// <summary>
    /// The DGP's action names are read once per cache (key -1 marks it loaded); an unknown action, or a failed query, gives
    /// an empty string.
    /// </summary>
    internal static string BuildModeText(IDbCommand command, int dgpId, int actionIndex, TypeMaker typeMaker, Dictionary<int, string> names)
    {
        return GetCachedName(command, "SELECT TypeIndex, Name FROM DGPSchedule WHERE DGPMacroLogic_ID = @DGPMacroLogic_ID", dgpId, actionIndex, names);
    }

    /// <summary>
    /// One entry's name from a DGP page's table (TypeIndex, Name rows of the DGP), the table read once per cache (key -1
    /// marks it loaded); an unknown entry, or a failed query, gives an empty string.
    /// </summary>
    internal static string GetCachedName(IDbCommand command, string sql, int dgpId, int index, Dictionary<int, string> names)
    {
        if (!names.ContainsKey(-1))
        {
            command.CommandText = sql;
            command.Parameters.Clear();
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = "@DGPMacroLogic_ID";
            parameter.DbType = DbType.Int32;
            parameter.Value = dgpId;
            command.Parameters.Add(parameter);
            try
            {
                foreach (object[] row in DBMgr.GetArray(command, sql))
                {
                    int key = Convert.ToInt32(row[0]);
                    if (!names.ContainsKey(key))
                        names.Add(key, Convert.ToString(row[1]));
                }
                names.Add(-1, string.Empty);
            }
            catch (Exception)
            {
            }
        }
        return names.ContainsKey(index) ? names[index] : string.Empty;
    }
}
