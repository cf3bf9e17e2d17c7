using System;
using System.Collections.Generic;

/// <summary>
/// The queries 036's function and special-day code reads from its catalogue (Cpt.Commands).
/// </summary>
internal enum Query
{
    GetListFilterDescription,
    GetListScheSpecialDayDescription,
    UpdatePassport7DuressData,
    GetSingleScheSpecialDayExist,
    UpdateScheSpecialDayNameById,
    Select_Idfunc_Idpanel,
    ErrorTypoGetFullData,
    SelectIdfuncIdpanel,
    Select_IdPanel_Idfunc_Window,
    SelectFuncData,
    CheckDoorGroupWithWindowInFuncHistoryTablesByPanelIdfNumberFWindowForSetDataTable,
    ResetDoorGroupInSetDataTable,
    DeleteFunctionTableByPanelIdfNumberFWindow,
    InsertToDBFunctionHistoryByIdPanelIdFunWinModFndev,
    Selectfunction,
    // TimeSpanConverter3's minute:second formats (to text for a negative and a positive span, and back).
    ConvertToWhenINeg,
    ConvertToWhenIPos,
    ConvertFromTrySet,
}

namespace Cpt
{
    /// <summary>
    /// The query catalogue (Cpt.Commands.Instance.Query.Get(Query.X).Text). Its texts are in no part.
    /// Written from its callers: only the queries whose table and columns the code shows, and whose
    /// callers bind their values as parameters, have a text here (the special days of
    /// ScheSpecialDay: SCHE_SPECIALDAYS, ID_PANEL, ID_INDEX); any other query stops where it is
    /// read (KeyNotFoundException naming it).
    /// </summary>
    internal sealed class Commands
    {
        public static readonly Commands Instance = new Commands();

        public QueryCatalogue Query { get; } = new QueryCatalogue();

        private Commands()
        {
        }
    }

    internal sealed class QueryCatalogue
    {
        private static readonly Dictionary<global::Query, string> texts = new Dictionary<global::Query, string>
        {
            // FunctionScheduleBuilder.GetSpecialDaysList: the panel's special days (@ID_PANEL).
            { global::Query.GetListScheSpecialDayDescription, "SELECT * FROM SCHE_SPECIALDAYS WHERE ID_PANEL = @ID_PANEL" },
            // FunctionScheduleBuilder.DeleteSpecialDay: one special day (@ID_INDEX) of the panel (@ID_PANEL).
            { global::Query.UpdatePassport7DuressData, "DELETE FROM SCHE_SPECIALDAYS WHERE ID_INDEX = @ID_INDEX AND ID_PANEL = @ID_PANEL" },
        };

        public QueryText Get(global::Query query)
        {
            string text;
            if (!texts.TryGetValue(query, out text))
                throw new KeyNotFoundException("Query catalogue: the SQL of " + query + " is in no part");
            return new QueryText(text);
        }
    }

    internal sealed class QueryText
    {
        public QueryText(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
