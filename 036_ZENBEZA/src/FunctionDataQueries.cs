/*
 * Reads and writes a panel's function slots through a caller-supplied IDbCommand, using query
 * texts taken from Cpt.Commands. The read queries return rows whose first eight columns follow one
 * layout, and dataReader turns that layout into FunctionData. LoadFunctionEntries also reads a
 * window and an access record from the same row. Methods that bind parameters clear the command's
 * parameters first, because the same command may be passed in for several calls. SaveFunctionData
 * replaces a slot by clearing it and inserting the new values, and first resets door group data
 * when a door group slot gets another function.
 */
using System.Data;
using System.Linq;
using ZalvaRel.Extensions;
using System;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.ConfigurationControl.Helpers;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;
using System.Collections;
using System.Collections.Generic;
using ZENBEZA.ConfigurationControl.Functions;
using System.Windows.Forms;

internal static class FunctionDataQueries
{
    /// <summary>
    /// Looks up the function index for the record named by ttabladata, then runs queryview for that
    /// index and panel and returns the first row. On any failure it logs when logging is on, shows
    /// the message to the user, sets window to -1 and returns null. indice keeps whatever value it
    /// reached, so it is 0 only if the index lookup itself failed.
    /// </summary>
    public static FunctionData TryLoadFunctionData(IUdFailureLog mLog,
                                           string queryview,
                                           int panelId,
                                           TTableData ttabladata,
                                           IDbCommand dbCommand,
                                           out int indice,
                                           out int window)
    {
        // Assigned before the try so the out parameter is set on every exit path.
        indice = 0;
        try
        {
            // Get index function:
            string queryIndex = string.Format(Cpt.Commands.Instance.Query.Get(Query.Select_Idfunc_Idpanel).Text,
                                                                ttabladata.tableName,
                                                                ttabladata.keyFieldName,
                                                                ttabladata.keyValuesList[0]);

            // Only the first value is used; an empty result throws and ends in the catch block.
            ArrayList objs = DBMgr.GetSingleValuesArray(dbCommand, queryIndex);
            // Create full query
            indice = (int)objs[0];
            // Plain Replace is used rather than string.Format, so any other braces in queryview
            // stay as they are; {0} takes the index and {1} the panel id.
            string _query = queryview.Replace("{0}", indice.ToString());
            _query = _query.Replace("{1}", panelId.ToString());
            List<object[]> objresult = DBMgr.GetArray(dbCommand, _query);

            // Column 4 of the first row holds the window; any further rows are ignored.
            window = (int)objresult[0][4];
            return dataReader(objresult[0]);
        }
        catch (Exception ex)
        {
            if (mLog.LogOn)
            {
                mLog.Write(String.Format(Cpt.Commands.Instance.Query.Get(Query.ErrorTypoGetFullData).Text, queryview, panelId, ttabladata, dbCommand.CommandText, ex));
            }
            MessageBox.Show(ex.Message);
            window = -1;
            return null;
        }
    }

    /// <summary>
    /// Returns every row matching the panel, function number and window, each mapped by dataReader;
    /// no match gives an empty list, never null.
    /// </summary>
    public static List<FunctionData> LoadFunctionDataList(IDbCommand iDbCommand, int panelId, int functionNumber, int functionWindow)
    {
        List<FunctionData> functions = new List<FunctionData>();
        string query = Cpt.Commands.Instance.Query.Get(Query.SelectIdfuncIdpanel).Text;

        // Clears parameters left from an earlier use of the same command.
        iDbCommand.Parameters.Clear();
        iDbCommand.AddParameter(Constants.Fields.ID_PANEL, DbType.Int32).Value = panelId;
        iDbCommand.AddParameter(Constants.Fields.ID_INDEX, DbType.Int32).Value = functionNumber;
        iDbCommand.AddParameter(Constants.Fields.WINDOW, DbType.Int32).Value = functionWindow;
        List<object[]> objs = DBMgr.GetArray(iDbCommand, query);
        foreach (object[] row in objs)
        {
            FunctionData functionData = dataReader(row);
            functions.Add(functionData);
        }
        return functions;
    }

    /// <summary>
    /// Lists all function slots of a panel. Columns 0-7 hold the function fields and column 4 the
    /// window. Columns 9-13 hold the access record as two ints, a string and two dates, and they
    /// must be non-null for the casts to succeed.
    /// </summary>
    public static List<FunctionSlot> LoadFunctionEntries(IDbCommand dbCommand, int panelId)
    {
        List<FunctionSlot> functionDuresList = new List<FunctionSlot>();
        string query = Cpt.Commands.Instance.Query.Get(Query.Select_IdPanel_Idfunc_Window).Text;

        dbCommand.Parameters.Clear();
        dbCommand.AddParameter(Constants.Fields.ID_PANEL, DbType.Int32).Value = panelId;

        foreach (object[] row in DBMgr.GetArray(dbCommand, query))
        {
            FunctionData functionData = dataReader(row);
            var accessRecord = new AccessRecord((int)row[9], (int)row[10], (string)row[11], (DateTime)row[12], (DateTime)row[13]);
            functionDuresList.Add(new FunctionSlot(functionData, accessRecord, (int)row[4]));
        }

        return functionDuresList;
    }

    /// <summary>
    /// Returns the function at one panel, number and window, or null unless exactly one row
    /// matches; two matching rows also give null.
    /// </summary>
    public static FunctionData LoadSingleFunctionData(IDbCommand dbCommand, int panelId, int functionNumber, int functionWindow)
    {
        string query = Cpt.Commands.Instance.Query.Get(Query.SelectFuncData).Text;
        dbCommand.Parameters.Clear();
        dbCommand.AddParameter(Constants.Fields.ID_PANEL, DbType.Int32).Value = panelId;
        dbCommand.AddParameter(Constants.Fields.ID_INDEX, DbType.Int32).Value = functionNumber;
        dbCommand.AddParameter(Constants.Fields.WINDOW, DbType.Int32).Value = functionWindow;

        List<object[]> _arrLoad = DBMgr.GetArray(dbCommand, query);

        if (_arrLoad.Count == 1)
        {
            return dataReader(_arrLoad[0]);
        }

        return null;
    }

    /// <summary>
    /// Maps one row. Columns 0-3 are required ints and are passed first to FunctionData. Columns
    /// 5-7 are the optional second, third and fourth device indices, where DBNull becomes 0. Column
    /// 4 is not used here; callers read it as the window.
    /// </summary>
    private static FunctionData dataReader(object[] obj)
    {
        int deviceIndex2 = 0;
        if (obj[5] != DBNull.Value)
            deviceIndex2 = (int)obj[5];
        int deviceIndex3 = 0;
        if (obj[6] != DBNull.Value)
            deviceIndex3 = (int)obj[6];
        int deviceIndex4 = 0;
        if (obj[7] != DBNull.Value)
            deviceIndex4 = (int)obj[7];

        return new FunctionData((int)obj[0],
                                   (int)obj[1],
                                   (int)obj[2],
                                   (int)obj[3],
                                   deviceIndex2,
                                   deviceIndex3,
                                   deviceIndex4);
    }

    /// <summary>
    /// Stores fd in the slot given by panel, number and window, replacing what the slot held.
    /// </summary>
    public static void SaveFunctionData(FunctionData fd, int panelId, int functionNumber, int functionWindow, IDbCommand dbCommand)
    {
        // When the new function is not a door group, a slot that currently holds a door group gets
        // its door group settings reset for this panel and index before it is overwritten.
        if (fd.Function != (int)FunctionType.DoorGroup)
        {
            // This template takes window, number, panel, while the insert below takes panel,
            // window, number; each argument order must match its own template.
            string _insertQuery = String.Format(Cpt.Commands.Instance.Query.Get(Query.CheckDoorGroupWithWindowInFuncHistoryTablesByPanelIdfNumberFWindowForSetDataTable).Text,
                            functionWindow,
                            functionNumber,
                            panelId);
            ArrayList exist = DBMgr.GetSingleValuesArray(dbCommand, _insertQuery);
            // The check runs before the delete so it still sees the function being replaced; a
            // missing or different result skips the reset.
            if (exist.Count == 1 && (FunctionType)exist[0] == FunctionType.DoorGroup)
            { //It is DoorGroup
                string updateQuery = Cpt.Commands.Instance.Query.Get(Query.ResetDoorGroupInSetDataTable).Text;
                dbCommand.Parameters.Clear();
                dbCommand.AddParameter(Constants.Fields.ID_PANEL, DbType.Int32).Value = panelId;
                dbCommand.AddParameter(Constants.Fields.ID_INDEX, DbType.Int32).Value = functionNumber;
                DBMgr.ModifyData(dbCommand, updateQuery);
            }
        }

        string _deleteQuery = String.Format(Cpt.Commands.Instance.Query.Get(Query.DeleteFunctionTableByPanelIdfNumberFWindow).Text,
                        functionWindow,
                        functionNumber,
                        panelId);
        // The slot is cleared before the insert below writes fd's values.
        DBMgr.ModifyData(dbCommand, _deleteQuery);
        
        string _updateQueryHistory = String.Format(Cpt.Commands.Instance.Query.Get(Query.InsertToDBFunctionHistoryByIdPanelIdFunWinModFndev).Text,
                                                    panelId,
                                                    functionWindow,
                                                    functionNumber,
                                                    fd.Function,
                                                    fd.Mode,
                                                    fd.DeviceIndex,
                                                    fd.Areas,
                                                    fd.DeviceIndex2,
                                                    fd.DeviceIndex3,
                                                    fd.DeviceIndex4);

        DBMgr.ModifyData(dbCommand, _updateQueryHistory);
    }

    /// <summary>
    /// Returns each distinct function type used in one window of a panel, in order of first
    /// appearance. Distinct compares the boxed ints by value, so a repeated type appears once.
    /// </summary>
    public static List<FunctionType> LoadFunctionTypes(IDbCommand iDbCommand, int panelId, int functionWindow)
    {
        string queryFunction = string.Format(Cpt.Commands.Instance.Query.Get(Query.Selectfunction).Text, functionWindow, panelId);
        return DBMgr.GetSingleValuesArray(iDbCommand, queryFunction).ToArray().Distinct().Select(_ => (FunctionType)_).ToList();
    }
}
